using System;

/// <summary>
/// The text form of licence keys.
/// </summary>
internal static class KeyCodec
{
    public static readonly string Alphabet = "0123456789ABCDEFGHJKLMNPQRSTUVWX";

    public static string Encode(byte[] data) { throw new NotImplementedException(); }
    public static string Encode(int value) { throw new NotImplementedException(); }
    public static byte[] Decode(string text) { throw new NotImplementedException(); }
    public static long ParseNumber(string text) { throw new NotImplementedException(); }
}
