using System.IO;

internal class AsnWriter
	: StreamWrapper
{
	public AsnWriter(Stream os)
        : base(os)
	{
	}

	internal void WriteTagged(int tag, byte[] val)
	{
		WriteByte((byte)tag);
		WriteLength(val.Length);
		Write(val, 0, val.Length);
	}

	private void WriteLength(int length)
	{
		if (length > 127)
		{
			int size = 1;
			uint val = (uint)length;

			while ((val >>= 8) != 0)
			{
				size++;
			}

			WriteByte((byte)(size | 0x80));

			for (int i = (size - 1) * 8; i >= 0; i -= 8)
			{
				WriteByte((byte)(length >> i));
			}
		}
		else
		{
			WriteByte((byte)length);
		}
	}

	protected void WriteNull()
	{
		WriteByte(0x05);
		WriteByte(0x00);
	}

	public virtual void WriteObject(
		KeyedValue obj)
	{
		if (obj == null)
		{
			WriteNull();
		}
		else
		{
			obj.GetStatus().Encode(this);
		}
	}
}
