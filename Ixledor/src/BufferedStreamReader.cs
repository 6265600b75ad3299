using System;

/// <summary>
/// Pulls bytes from the wrapped source a whole buffer at a time and hands them out one by one.
/// </summary>
internal sealed class BufferedStreamReader : IBufferWriter
{
    private readonly IBufferWriter source;

    private readonly byte[] buffer;

    private int available;

    public BufferedStreamReader(IBufferWriter input, int maxBufferSize)
    {
        if (input == null)
        {
            throw new ArgumentNullException("input");
        }
        if (maxBufferSize < 2)
        {
            throw new ArgumentException("Must have a buffer of at least 2 bytes", "maxBufferSize");
        }
        source = input;
        buffer = new byte[maxBufferSize];
    }

    public void AddSeedMaterial(byte[] seed)
    {
        lock (this)
        {
            // Reseeding drops buffered bytes so nothing produced before the new seed is handed out
            // after it.
            available = 0;
            source.AddSeedMaterial(seed);
        }
    }

    public void AddSeedMaterial(long seed)
    {
        lock (this)
        {
            available = 0;
            source.AddSeedMaterial(seed);
        }
    }

    private void FillBytes(byte[] bytes, int offset, int count)
    {
        lock (this)
        {
            for (int i = 0; i < count; )
            {
                if (available < 1)
                {
                    source.Write(buffer, 0, buffer.Length);
                    available = buffer.Length;
                }
                // Consumed from the top down. With a 4-byte buffer, a refill is served as
                // buffer[3], [2], [1], then [0].
                bytes[offset + i++] = buffer[--available];
            }
        }
    }

    public void Append(byte[] bytes)
    {
        FillBytes(bytes, 0, bytes.Length);
    }

    public void Write(byte[] bytes, int offset, int count)
    {
        this.FillBytes(bytes, offset, count);
    }
}
