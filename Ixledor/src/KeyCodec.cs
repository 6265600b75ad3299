using System;
using System.Text;

/// <summary>
/// The text form of licence keys: 32 symbols, five bits each. Byte arrays are written as a bit
/// stream, most significant bit first; numbers are written least significant digit first, so
/// digits appended at the end are the high ones.
/// </summary>
internal static class KeyCodec
{
    public static readonly string Alphabet = "0123456789ABCDEFGHJKLMNPQRSTUVWX";

    /// <summary>
    /// A last group of fewer than five bits is filled with zero bits.
    /// </summary>
    public static string Encode(byte[] data)
    {
        StringBuilder text = new StringBuilder();
        int bits = 0;
        int pending = 0;
        foreach (byte b in data)
        {
            bits = (bits << 8) | b;
            pending += 8;
            while (pending >= 5)
            {
                pending -= 5;
                text.Append(Alphabet[(bits >> pending) & 31]);
            }
            bits &= (1 << pending) - 1;
        }
        if (pending > 0)
        {
            text.Append(Alphabet[(bits << (5 - pending)) & 31]);
        }
        return text.ToString();
    }

    /// <summary>
    /// All seven digits of the value; callers keep as many low digits as they need.
    /// </summary>
    public static string Encode(int value)
    {
        StringBuilder text = new StringBuilder();
        uint rest = unchecked((uint)value);
        for (int i = 0; i < 7; i++)
        {
            text.Append(Alphabet[(int)(rest & 31)]);
            rest >>= 5;
        }
        return text.ToString();
    }

    /// <summary>
    /// The reverse of Encode(byte[]): bits left over after the last whole byte are the fill and
    /// are dropped. A character outside the alphabet throws FormatException.
    /// </summary>
    public static byte[] Decode(string text)
    {
        byte[] data = new byte[text.Length * 5 / 8];
        int bits = 0;
        int pending = 0;
        int index = 0;
        foreach (char c in text)
        {
            bits = (bits << 5) | Digit(c);
            pending += 5;
            if (pending >= 8)
            {
                pending -= 8;
                data[index++] = (byte)(bits >> pending);
            }
            bits &= (1 << pending) - 1;
        }
        return data;
    }

    public static long ParseNumber(string text)
    {
        long value = 0;
        for (int i = text.Length - 1; i >= 0; i--)
        {
            value = value * 32 + Digit(text[i]);
        }
        return value;
    }

    private static int Digit(char c)
    {
        int digit = Alphabet.IndexOf(c);
        if (digit < 0)
        {
            throw new FormatException("Not a key character: " + c);
        }
        return digit;
    }
}
