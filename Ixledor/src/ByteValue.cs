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
        byte[] bytes = GetData();
        Int32 hash = 0;

        for (int i = 0; i != bytes.Length; i++)
        {
            hash ^= (bytes[i] & 0xFF) << (i % 4);
        }

        return hash;
    }

	public virtual byte[] GetData()
	{
		return Data;
	}

	public override string ToString()
	{
		byte[] hex = HexEncoder.Encode(Data);
		return "#" + Encoding.ASCII.GetString(hex, 0, hex.Length);
	}
}
