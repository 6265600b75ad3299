/*
 * Keeps a process-wide registry of named limit items, creates empty items by type name, and
 * checks, resets and saves them; each addition and reset is followed by
 * FeatureLimits.SaveFile.Save. TimeSpanLimit extends Feature with a start time and a duration. It
 * expires once the elapsed time passes the duration, and it appends both values to the int array
 * it saves.
 */
using log4net;
using System;
using System.Collections.Generic;

public sealed class FeatureLimitManager
{
    // Making this a singleton so clients don't need to keep track of it
    private static FeatureLimitManager instance = null;

    // Tied to above singleton so that it can be created only once per running
    // instance to avoid reading from disk multiple times which might lead to stale data
    // Should be safe since we will be calling SaveFile.Save() on every insert/update call
    internal Dictionary<string, IStateItem> registry = null;

    public FeatureLimitManager()
    {
        registry = new Dictionary<string, IStateItem>();
    }

    // Must lock out threads in the critical region for safety (creation)
    private static object instanceSync = new object();

    /// <summary>
    /// The lock makes creation and OpenSettings happen only once. Because instance is assigned
    /// before OpenSettings runs and C# locks are re-entrant, a GetInstance call on the same thread
    /// during OpenSettings gets this instance rather than building a second one.
    /// </summary>
    public static FeatureLimitManager GetInstance()
    {
        lock (instanceSync)
        {
            if (instance == null)
            {
                instance = new FeatureLimitManager();
                FeatureLimits.SaveFile.OpenSettings();
            }
        }

        return instance;
    }

    /// <summary>
    /// Maps a saved type name to a new empty item. The DateLimit and TimeLimit names equal what
    /// those classes' getName returns, and an unknown name gives null.
    /// </summary>
    public static IStateItem CreateLimit(string identifier)
    {
        if (identifier == StringTable.GetString(411631105))
            return new Feature();
        else if (identifier == StringTable.GetString(411627854))
            return new DateLimit();
        else if (identifier == "TimeLimit")
            return new TimeSpanLimit();

        return null;
    }

    public void Register(IStateItem value, string name)
    {
        // Null values, empty names and names already present are ignored silently, so the first
        // registration of a name stays. Only a real addition is saved.
        if (value != null && !string.IsNullOrEmpty(name) && registry.ContainsKey(name) == false)
        {
            registry[name] = value;
            FeatureLimits.SaveFile.Save();
        }
    }

    public void Unregister(string name)
    {
        // Unlike Register, no Save follows the removal.
        if (!string.IsNullOrEmpty(name))
            registry.Remove(name);
    }

    public IStateItem Find(string name)
    {
        if (registry.ContainsKey(name))
            return registry[name];
        else
            return null;
    }

    /// <summary>
    /// An unregistered feature never counts as expired.
    /// </summary>
    public bool IsLimitExpired(string feature)
    {
        IStateItem flow;
        registry.TryGetValue(feature, out flow);
        return flow != null && flow.isOver();
    }

    /// <summary>
    /// use() restarts the item and the result is saved; an unknown name does nothing.
    /// </summary>
    public void ResetLimit(string feature)
    {
        IStateItem flow;
        registry.TryGetValue(feature, out flow);
        if (flow != null)
        {
            flow.use();
            FeatureLimits.SaveFile.Save();
        }
    }
}

public sealed class TimeSpanLimit : Feature
{
    protected System.DateTime startTime;
    protected TimeSpan duration;

    public TimeSpanLimit()
    {
        startTime = System.DateTime.Now;
        duration = TimeSpan.FromTicks(0);
    }

    public TimeSpanLimit(int stocks, TimeSpan timespan)
        : base(stocks)
    {
        this.duration = timespan;
    }

    public override string getName()
    {
        return "TimeLimit";
    }

    /// <summary>
    /// Elapsed time strictly longer than duration ends the limit and sets the Feature count to 0.
    /// For example, a 2-hour duration started 3 hours ago is over, since 3h &gt; 2h. Otherwise the
    /// base Feature decides. With the parameterless constructor duration is zero, so any elapsed
    /// time ends it.
    /// </summary>
    public override bool isOver()
    {
        TimeSpan currentTimespan = DateTime.Now - startTime;
        int comparison = currentTimespan.CompareTo(duration);
        if (comparison > 0)
        {
            count = 0;
            return true;
        }
        else
            return base.isOver();
    }

    /// <summary>
    /// Restarts the period at now before the base use runs.
    /// </summary>
    public override void use()
    {
        startTime = System.DateTime.Now;
        base.use();
    }

    /// <summary>
    /// Six ints: [0] and [1] hold the base Feature state, [2] and [3] the low and high halves of
    /// the start time's ToBinary, and [4] and [5] the low and high halves of the duration ticks.
    /// Each 64-bit value is first XORed with its own fixed constant.
    /// </summary>
    public override int[] getState()
    {
        int[] baseState = base.getState();
        long startTimeLong = startTime.ToBinary() ^ 3551423971587600713L;
        int startTime1 = (int)(startTimeLong & 0xffffffff);
        int startTime2 = (int)(startTimeLong >> 32);
        long timespantick = duration.Ticks ^ 2695164026943907175L;
        int timespanPart1 = (int)(timespantick & 0xffffffff);
        int timespanPart2 = (int)(timespantick >> 32);
        int[] state = new int[6];
        state[0] = baseState[0];
        state[1] = baseState[1];
        state[2] = startTime1;
        state[3] = startTime2;
        state[4] = timespanPart1;
        state[5] = timespanPart2;

        return state;
    }

    public override void Deserialize(int[] state)
    {
        // Any length other than exactly six throws. The first two ints go to the base Feature, and
        // the rest are rebuilt in reverse of getState; the uint cast keeps a negative low half
        // from overwriting the high bits.
        if (state.Length == 6)
        {
            int[] baseState = new int[2];
            baseState[0] = state[0];
            baseState[1] = state[1];
            base.Deserialize(baseState);

            long startTimeLong = state[3];
            startTimeLong <<= 32;
            startTimeLong |= (uint)state[2];
            startTimeLong ^= 3551423971587600713L;

            startTime = DateTime.FromBinary(startTimeLong);

            long timespantick = state[5];
            timespantick <<= 32;
            timespantick |= (uint)state[4];
            timespantick ^= 2695164026943907175L;

            duration = TimeSpan.FromTicks(timespantick);
        }
        else
            throw new Exception("Not enough information to deserialize the time limit");
    }

    public override string GetSummary()
    {
        return base.GetSummary();
    }
}
