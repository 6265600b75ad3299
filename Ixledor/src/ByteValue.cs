using System;
using System.Text;

internal abstract class ByteValue
	: KeyNode, IStatusSource, IDataSource
{
	internal byte[] Data;

	internal ByteValue(byte[] contents)
	{
		if (contents == null)
			throw new ArgumentNullException("contents");

		Data = contents;
	}

    protected override bool NodeEquals(KeyNode obj)
	{
		DataNode that = obj as DataNode;
		if (that == null)
			return false;

		return ArrayHelper.AreEqual(
			this.GetData(),
			that.GetData());
	}

    protected override Int32 NodeHashCode()
    {
        byte[] hb = GetData();
        Int32 hc = 0;

        for (int i = 0; i != hb.Length; i++)
        {
            hc ^= (hb[i] & 0xFF) << (i % 4);
        }

        return hc;
    }

	public virtual byte[] GetData()
	{
		return Data;
	}

	public override string ToString()
	{
		byte[] derEnc = HexEncoder.Encode(Data);
		return "#" + Encoding.ASCII.GetString(derEnc, 0, derEnc.Length);
	}
}
