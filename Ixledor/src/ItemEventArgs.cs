using System;

internal sealed class ItemEventArgs : EventArgs
{
    public ItemEventArgs(string exp, long idx, string txt, string seedString)
    {
        _expr = exp;
        _serialIndex = idx;
        _text = txt;
        _seedString = seedString;
    }

    public string GetKey()
    {
        return _expr;
    }

    public void SetKey(string value)
    {
        _expr = value;
    }

    public long GetNumber()
    {
        return _serialIndex;
    }

	public void SetNumber(long value)
	{
		_serialIndex = value;
	}

    public string GetData()
    {
        return _text;
    }

    public void SetData(string value)
    {
        _text = value;
    }

    public string GetProduct()
    {
        return _seedString;
    }

    public void SetProduct(string value)
    {
        _seedString = value;
    }

    private string _expr;
    private long _serialIndex;
    private string _text;
    private string _seedString;
}
