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

    public void __nedb9537620832a3ae1e0dbac(byte[] seed)
    {
        lock (this)
        {
            // Reseeding drops buffered bytes so nothing produced before the new seed is handed out
            // after it.
            available = 0;
            source.__nedb9537620832a3ae1e0dbac(seed);
        }
    }

    public void __nedb9537620832a3ae1e0dbac(long seed)
    {
        lock (this)
        {
            available = 0;
            source.__nedb9537620832a3ae1e0dbac(seed);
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
                    source.__nedb9537620832a3ae1e0dbac(buffer, 0, buffer.Length);
                    available = buffer.Length;
                }
                int current = i;
                i = current + 1;
                // Consumed from the top down. With a 4-byte buffer, a refill is served as
                // buffer[3], [2], [1], then [0].
                bytes[offset + current] = buffer[(available = available - 1)];
            }
        }
    }

    public void Append(byte[] bytes)
    {
        FillBytes(bytes, 0, bytes.Length);
    }

    public void __nedb9537620832a3ae1e0dbac(byte[] bytes, int offset, int count)
    {
        this.FillBytes(bytes, offset, count);
    }
}
