/// <summary>
/// SHA-1 digest. A 16-word block is expanded to an 80-word schedule, and the output is 20 bytes.
/// </summary>
internal sealed class Sha1Hasher : BlockDigest
{
    private int h1;

    private int h2;

    private int h3;

    private int h4;

    private int h5;

    private int wordOffset;

    private readonly int[] words = new int[80];

    public Sha1Hasher()
    {
        Reset();
    }

    private static int Majority(int x, int y, int z)
    {
        return x & y | x & z | y & z;
    }

    public override int ReadByte()
    {
        // Returns the digest length, 20 bytes, rather than reading data.
        return 20;
    }

    public override int Read(byte[] output, int offset)
    {
        // The state is written only after padding. Reset then clears it, so each message yields
        // one digest.
        PadMessage();
        WriteWord(h1, output, offset);
        WriteWord(h2, output, offset + 4);
        WriteWord(h3, output, offset + 8);
        WriteWord(h4, output, offset + 12);
        WriteWord(h5, output, offset + 16);
        Reset();
        return 20;
    }

    public override void Reset()
    {
        base.Reset();
        // Standard SHA-1 initial values as signed ints, e.g. -271733879 is 0xEFCDAB89.
        h1 = 1732584193;
        h2 = -271733879;
        h3 = -1732584194;
        h4 = 271733878;
        h5 = -1009589776;
        wordOffset = 0;
        for (int i = 0; i != words.Length; i++)
        {
            words[i] = 0;
        }
    }

    private static void WriteWord(int word, byte[] output, int offset)
    {
        // Big-endian: 0x01234567 is written as 01 23 45 67.
        byte byte0 = (byte)(word >> 24);
        int i = offset;
        offset = i + 1;
        output[i] = byte0;
        byte byte1 = (byte)(word >> 16);
        i = offset;
        offset = i + 1;
        output[i] = byte1;
        byte byte2 = (byte)(word >> 8);
        i = offset;
        offset = i + 1;
        output[i] = byte2;
        byte byte3 = (byte)word;
        i = offset;
        offset = i + 1;
        output[i] = byte3;
    }

    private static int Choose(int x, int y, int z)
    {
        return x & y | (~x) & z;
    }

    private static int Parity(int x, int y, int z)
    {
        return x ^ y ^ z;
    }

    internal override void FinalizeHash()
    {
        // Each schedule word is the XOR of four earlier words rotated left by 1. The uint cast
        // makes the right shift logical.
        for (int i = 16; i < 80; i++)
        {
            int temp = words[i - 3] ^ words[i - 8] ^ words[i - 14] ^ words[i - 16];
            words[i] = temp << 1 | (int)((uint)temp >> 31);
        }
        int stateA = h1;
        int stateB = h2;
        int stateC = h3;
        int stateD = h4;
        int stateE = h5;
        int index = 0;
        // Each loop runs 4 times with 5 steps, giving 20 rounds per stage. Every step updates one
        // variable and rotates another left by 30. After five steps the names are back in their
        // starting roles, so no shuffling is needed.
        for (int j = 0; j < 4; j++)
        {
            // 1518500249 is 0x5A827999. The later stages use 0x6ED9EBA1, then 0x8F1BBCDC and
            // 0xCA62C1D6 written as negative ints.
            stateE += (stateA << 5 | (int)((uint)stateA >> 27)) + Choose(stateB, stateC, stateD) + words[index++] + 1518500249;
            stateB = stateB << 30 | (int)((uint)stateB >> 2);
            stateD += (stateE << 5 | (int)((uint)stateE >> 27)) + Choose(stateA, stateB, stateC) + words[index++] + 1518500249;
            stateA = stateA << 30 | (int)((uint)stateA >> 2);
            stateC += (stateD << 5 | (int)((uint)stateD >> 27)) + Choose(stateE, stateA, stateB) + words[index++] + 1518500249;
            stateE = stateE << 30 | (int)((uint)stateE >> 2);
            stateB += (stateC << 5 | (int)((uint)stateC >> 27)) + Choose(stateD, stateE, stateA) + words[index++] + 1518500249;
            stateD = stateD << 30 | (int)((uint)stateD >> 2);
            stateA += (stateB << 5 | (int)((uint)stateB >> 27)) + Choose(stateC, stateD, stateE) + words[index++] + 1518500249;
            stateC = stateC << 30 | (int)((uint)stateC >> 2);
        }
        for (int k = 0; k < 4; k++)
        {
            stateE += (stateA << 5 | (int)((uint)stateA >> 27)) + Parity(stateB, stateC, stateD) + words[index++] + 1859775393;
            stateB = stateB << 30 | (int)((uint)stateB >> 2);
            stateD += (stateE << 5 | (int)((uint)stateE >> 27)) + Parity(stateA, stateB, stateC) + words[index++] + 1859775393;
            stateA = stateA << 30 | (int)((uint)stateA >> 2);
            stateC += (stateD << 5 | (int)((uint)stateD >> 27)) + Parity(stateE, stateA, stateB) + words[index++] + 1859775393;
            stateE = stateE << 30 | (int)((uint)stateE >> 2);
            stateB += (stateC << 5 | (int)((uint)stateC >> 27)) + Parity(stateD, stateE, stateA) + words[index++] + 1859775393;
            stateD = stateD << 30 | (int)((uint)stateD >> 2);
            stateA += (stateB << 5 | (int)((uint)stateB >> 27)) + Parity(stateC, stateD, stateE) + words[index++] + 1859775393;
            stateC = stateC << 30 | (int)((uint)stateC >> 2);
        }
        for (int l = 0; l < 4; l++)
        {
            stateE += (stateA << 5 | (int)((uint)stateA >> 27)) + Majority(stateB, stateC, stateD) + words[index++] - 1894007588;
            stateB = stateB << 30 | (int)((uint)stateB >> 2);
            stateD += (stateE << 5 | (int)((uint)stateE >> 27)) + Majority(stateA, stateB, stateC) + words[index++] - 1894007588;
            stateA = stateA << 30 | (int)((uint)stateA >> 2);
            stateC += (stateD << 5 | (int)((uint)stateD >> 27)) + Majority(stateE, stateA, stateB) + words[index++] - 1894007588;
            stateE = stateE << 30 | (int)((uint)stateE >> 2);
            stateB += (stateC << 5 | (int)((uint)stateC >> 27)) + Majority(stateD, stateE, stateA) + words[index++] - 1894007588;
            stateD = stateD << 30 | (int)((uint)stateD >> 2);
            stateA += (stateB << 5 | (int)((uint)stateB >> 27)) + Majority(stateC, stateD, stateE) + words[index++] - 1894007588;
            stateC = stateC << 30 | (int)((uint)stateC >> 2);
        }
        for (int m = 0; m <= 3; m++)
        {
            stateE += (stateA << 5 | (int)((uint)stateA >> 27)) + Parity(stateB, stateC, stateD) + words[index++] - 899497514;
            stateB = stateB << 30 | (int)((uint)stateB >> 2);
            stateD += (stateE << 5 | (int)((uint)stateE >> 27)) + Parity(stateA, stateB, stateC) + words[index++] - 899497514;
            stateA = stateA << 30 | (int)((uint)stateA >> 2);
            stateC += (stateD << 5 | (int)((uint)stateD >> 27)) + Parity(stateE, stateA, stateB) + words[index++] - 899497514;
            stateE = stateE << 30 | (int)((uint)stateE >> 2);
            stateB += (stateC << 5 | (int)((uint)stateC >> 27)) + Parity(stateD, stateE, stateA) + words[index++] - 899497514;
            stateD = stateD << 30 | (int)((uint)stateD >> 2);
            stateA += (stateB << 5 | (int)((uint)stateB >> 27)) + Parity(stateC, stateD, stateE) + words[index++] - 899497514;
            stateC = stateC << 30 | (int)((uint)stateC >> 2);
        }
        // Additions wrap modulo 2^32 under default unchecked arithmetic.
        h1 += stateA;
        h2 += stateB;
        h3 += stateC;
        h4 += stateD;
        h5 += stateE;
        // Only words 0 to 15 are cleared. Words 16 to 79 are rebuilt from them on the next block.
        wordOffset = 0;
        for (int n = 0; n < 16; n++)
        {
            words[n] = 0;
        }
    }

    internal override void ProcessLength(long bitLength)
    {
        // If a data word already sits at index 15, the length would overwrite it, so that block is
        // processed first.
        if (wordOffset > 14)
        {
            FinalizeHash();
        }
        // High and low halves of the bit count. Example: a 3-byte message gives 0 and 24.
        words[14] = (int)(bitLength >> 32);
        words[15] = (int)(bitLength & 4294967295L);
    }

    internal override void ProcessBlock(byte[] input, int offset)
    {
        int[] wordArray = words;
        int current = wordOffset;
        wordOffset = current + 1;
        // Packs four bytes big-endian: 61 62 63 80 becomes 0x61626380.
        wordArray[current] = (((input[offset] & 255) << 24 | (input[offset + 1] & 255) << 16 | (input[offset + 2] & 255) << 8 | input[offset + 3] & 255));
        // 16 words make one 64-byte block.
        if (wordOffset == 16)
        {
            FinalizeHash();
        }
    }
}
