using System.IO;

internal delegate void ItemChangedHandler(object sender, ItemEventArgs e);

/// <summary>
/// Read takes no length, so each implementation defines how much it fills.
/// </summary>
internal interface IByteStream
{
    void Write(byte[] buffer, int offset, int length);
    int Read(byte[] buffer, int offset);
    int ReadByte();
    void WriteByte(byte value);
}

/// <summary>
/// AddSeedMaterial and Append both take a whole buffer, and Write takes an offset and length.
/// </summary>
internal interface IBufferWriter
{
    void AddSeedMaterial(byte[] seed);
    void AddSeedMaterial(long seed);
    void Append(byte[] buffer);
    void Write(byte[] buffer, int offset, int length);
}

/// <summary>
/// Both methods return an int count.
/// </summary>
internal interface IStreamWriter
{
    int Write(string text, Stream stream);
    int Write(byte[] buffer, int offset, int length, Stream stream);
}
