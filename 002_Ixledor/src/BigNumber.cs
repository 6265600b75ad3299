using System;
using System.Numerics;

/// <summary>
/// An arbitrary-precision integer whose byte form is big-endian two's complement.
/// </summary>
internal sealed class BigNumber
{
    private readonly BigInteger value;

    public BigNumber(string text) { throw new NotImplementedException(); }
    public BigNumber(string text, int radix) { throw new NotImplementedException(); }
    public BigNumber(byte[] bytes) { throw new NotImplementedException(); }

    public BigNumber Xor(BigNumber other) { throw new NotImplementedException(); }
    public byte[] ToByteArray() { throw new NotImplementedException(); }
    public long LongValue() { throw new NotImplementedException(); }
}
