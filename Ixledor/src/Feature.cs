using System;

/// <summary>
/// A use-count limit: isOver() holds while fewer than the allowed number of uses ("stocks") have
/// been made, like DateLimit before its date. Stored XOR-masked like DateLimit.
/// </summary>
public class Feature : IStateItem
{
    protected int count;
    protected int stocks;

    public Feature()
    {
    }

    public Feature(int stocks)
    {
        this.stocks = stocks;
    }

    public virtual string getName()
    {
        return StringTable.GetString(411631105);
    }

    public virtual bool isOver()
    {
        return count < stocks;
    }

    public virtual void use()
    {
        count++;
    }

    public virtual int[] getState()
    {
        return new int[] { count ^ 1379720327, stocks ^ 1802646437 };
    }

    public virtual void Deserialize(int[] state)
    {
        if (state.Length != 2)
            throw new Exception("Not enough information to deserialize the feature limit");
        count = state[0] ^ 1379720327;
        stocks = state[1] ^ 1802646437;
    }

    public virtual string GetSummary()
    {
        return Math.Max(stocks - count, 0) + " / " + stocks;
    }

    public string GetTypeKey()
    {
        return getName();
    }

    public int[] GetSettings()
    {
        return getState();
    }

    public void Restore(int[] settings)
    {
        Deserialize(settings);
    }
}
