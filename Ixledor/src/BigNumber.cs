using System;
using System.Globalization;
using System.Numerics;

/// <summary>
/// An arbitrary-precision integer whose byte form is big-endian two's complement.
/// </summary>
internal sealed class BigNumber
{
    private const string Digits = "0123456789abcdefghijklmnopqrstuvwxyz";

    private readonly BigInteger value;

    private BigNumber(BigInteger value)
    {
        this.value = value;
    }

    public BigNumber(string text) : this(text, 10)
    {
    }

    /// <summary>
    /// Digits of the radix with an optional leading minus sign.
    /// </summary>
    public BigNumber(string text, int radix)
    {
        bool negative = text.StartsWith("-");
        string digits = negative ? text.Substring(1) : text;
        if (digits.Length == 0)
        {
            throw new FormatException("No digits in " + text);
        }
        foreach (char c in digits)
        {
            int digit = Digits.IndexOf(Char.ToLowerInvariant(c));
            if (digit < 0 || digit >= radix)
            {
                throw new FormatException("Not a base " + radix.ToString(CultureInfo.InvariantCulture) + " number: " + text);
            }
            value = value * radix + digit;
        }
        if (negative)
        {
            value = -value;
        }
    }

    public BigNumber(byte[] bytes)
    {
        byte[] little = (byte[])bytes.Clone();
        Array.Reverse(little);
        value = new BigInteger(little);
    }

    public BigNumber Xor(BigNumber other)
    {
        return new BigNumber(value ^ other.value);
    }

    public byte[] ToByteArray()
    {
        byte[] bytes = value.ToByteArray();
        Array.Reverse(bytes);
        return bytes;
    }

    /// <summary>
    /// The low 64 bits, so larger values wrap instead of throwing.
    /// </summary>
    public long LongValue()
    {
        return unchecked((long)(ulong)(value & ulong.MaxValue));
    }

    public override string ToString()
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }
}
