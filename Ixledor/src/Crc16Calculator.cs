/// <summary>
/// CRC-16 calculator using the reflected polynomial 0xA001.
/// </summary>
internal sealed class Crc16Calculator
{
    private System.Text.ASCIIEncoding encoding;
    private readonly ushort[] table = new ushort[256];

    public Crc16Calculator()
    {
        // Builds one table entry per possible byte value.
        for (ushort i = 0; i < table.Length; i++)
        {
            ushort value = 0;
            ushort bits = i;
            for (byte j = 0; j < 8; j++)
            {
                // Standard reflected bit loop, fed low bit first.
                if (((value ^ bits) & 0x0001) != 0)
                {
                    value = (ushort)((value >> 1) ^ 0xA001);
                }
                else
                {
                    value >>= 1;
                }
                bits >>= 1;
            }
            table[i] = value;
        }
    }

    /// <summary>
    /// Computes CRC for given data number.
    /// </summary>
    /// <param name="data">Input data.</param>
    /// <returns>CRC number.</returns>
    public int Compute(byte[] data)
    {
        // Initial value is zero, so an empty array yields 0.
        ushort value = 0;
        for (int i = 0; i < data.Length; i++)
        {
            // Indexes the table with the low byte of the running value XOR the input byte.
            var index = (byte)(value ^ data[i]);
            value = (ushort)((value >> 8) ^ table[index]);
        }
        return value;
    }

    public byte[] ComputeBytes(byte[] data)
    {
        ushort checksum = (ushort)Compute(data);
        var bytes = new byte[2];
        // High byte comes first, so 0x1234 becomes { 0x12, 0x34 }.
        bytes[0] = (byte)((checksum >> 8));
        bytes[1] = (byte)((checksum & 0xFF));

        return bytes;
    }

    /// <summary>
    /// Computes CRC for given data string.
    /// </summary>
    /// <param name="dataString">Input string.</param>
    /// <returns>CRC number.</returns>
    public int Compute(string dataString)
    {
        encoding = new System.Text.ASCIIEncoding();
        // ASCII encoding turns every non-ASCII character into '?' before the checksum.
        byte[] byteString = encoding.GetBytes(dataString);
        return Compute(byteString);
    }
}
