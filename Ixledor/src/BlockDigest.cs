/// <summary>
/// Accumulates written bytes in a four-byte buffer, passing each full block to the subclass's
/// ProcessBlock and counting every byte. PadMessage then closes the stream and hands off to the
/// subclass's length and finalisation steps. Reset returns the stream to empty.
/// </summary>
internal abstract class BlockDigest : IByteStream
{
	private long bytesProcessed = 0;
	private int bufferOffset = 0;

	// byte-buffer being processed by ProcessBlock
	private readonly byte[] buffer = new byte[4];

	protected BlockDigest()
	{
	}

	public void Write(byte[] data, int offset, int count)
	{
		while ((bufferOffset > 0) && (count > 0))
		{
			WriteByte(data[offset]);
			offset++;
			count--;
		}

		while (count > buffer.Length)
		{
			ProcessBlock(data, offset);
			offset += buffer.Length;
			count -= buffer.Length;
			bytesProcessed += buffer.Length;
		}

		// Bytes remaining in the data are kept in the buffer until the next call
		while (count > 0)
		{
			WriteByte(data[offset]);
			offset++;
			count--;
		}
	}

	public void WriteByte(byte rgbData)
	{
		buffer[bufferOffset++] = rgbData;

		if (bufferOffset == buffer.Length)
		{
			ProcessBlock(buffer, 0);
			bufferOffset = 0;
		}

		bytesProcessed++;
	}

	public void PadMessage()
	{
		// The bit count is taken before padding, so the length covers only the message bytes.
		long bits = bytesProcessed * 8;

		WriteByte(0x80);

		// For example, after 5 bytes the offset is 1. The 0x80 byte makes it 2, and two zeros fill
		// and process the block, wrapping the offset to 0.
		while (bufferOffset != 0)
		{
			WriteByte(0);
		}

		ProcessLength(bits);

		FinalizeHash();
	}

	public virtual void Reset()
	{
		bytesProcessed = 0;
		bufferOffset = 0;

		for (int i = 0; i < buffer.Length; i++)
		{
			buffer[i] = 0;
		}
	}


	public abstract int Read(byte[] data, int offset);
	public abstract int ReadByte();
	internal abstract void FinalizeHash();
	internal abstract void ProcessLength(long bits);
	internal abstract void ProcessBlock(byte[] data, int offset);
}
