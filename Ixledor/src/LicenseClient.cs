using System;
using System.Net.NetworkInformation;
using System.Numerics;
using System.Text;
using System.Xml;

/// <summary>
/// The signature side of LicenseStore. A public key is the text form of an RSA public key,
/// &lt;RSAKeyValue&gt;&lt;Modulus&gt;…&lt;/Modulus&gt;&lt;Exponent&gt;…&lt;/Exponent&gt;&lt;/RSAKeyValue&gt;
/// with Base64 big-endian numbers; a signature is the key text of a number s, and it verifies
/// data when s to the power of the exponent, modulo the modulus, equals the SHA-1 hash of the data
/// modulo the modulus. Key text that is no such key verifies nothing.
/// </summary>
internal sealed class LicenseClient
{
    private readonly bool signatureOnBigPayload;

    public LicenseClient(bool signatureOnBigPayload)
    {
        this.signatureOnBigPayload = signatureOnBigPayload;
    }

    /// <summary>
    /// The verification needs System.Numerics, which came with CLR 4.
    /// </summary>
    public static bool IsUnsupportedRuntime()
    {
        return Environment.Version.Major < 4;
    }

    public byte[] ComputeSha1(byte[] data)
    {
        Sha1Hasher hasher = new Sha1Hasher();
        hasher.Write(data, 0, data.Length);
        byte[] hash = new byte[hasher.ReadByte()];
        hasher.Read(hash, 0);
        return hash;
    }

    /// <summary>
    /// Never throws: a key or signature that cannot be read gives false, with the reason in
    /// detail.
    /// </summary>
    public bool SignAndVerify(string publicKey, byte[] data, string signature, out string detail)
    {
        try
        {
            XmlDocument key = new XmlDocument();
            key.XmlResolver = null;
            key.LoadXml(publicKey);
            BigInteger modulus = ToNumber(Convert.FromBase64String(key.SelectSingleNode("RSAKeyValue/Modulus").InnerText));
            BigInteger exponent = ToNumber(Convert.FromBase64String(key.SelectSingleNode("RSAKeyValue/Exponent").InnerText));
            BigInteger s = ToNumber(KeyCodec.Decode(signature));
            if (s <= BigInteger.One || s >= modulus)
            {
                detail = "signature out of range";
                return false;
            }
            bool valid = BigInteger.ModPow(s, exponent, modulus) == ToNumber(ComputeSha1(data)) % modulus;
            detail = valid ? "signature matches" : "signature does not match";
            return valid;
        }
        catch (Exception e)
        {
            detail = e.Message;
            return false;
        }
    }

    /// <summary>
    /// Key text of the SHA-1 hash of the machine name and the hardware addresses of the network
    /// adapters.
    /// </summary>
    public string GetMachineId()
    {
        StringBuilder machine = new StringBuilder(Environment.MachineName);
        foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            {
                machine.Append(adapter.GetPhysicalAddress());
            }
        }
        return KeyCodec.Encode(ComputeSha1(Encoding.UTF8.GetBytes(machine.ToString())));
    }

    /// <summary>
    /// Key making belongs to the vendor and is not part of this program.
    /// </summary>
    public void ReadSecretPair(out string privateKey, out string publicKey) { throw new NotSupportedException(); }

    /// <summary>
    /// Key making belongs to the vendor and is not part of this program.
    /// </summary>
    public string VerifyAndDecrypt(string privateKey, byte[] hash) { throw new NotSupportedException(); }

    /// <summary>
    /// Big-endian bytes read as a number that is never negative.
    /// </summary>
    private static BigInteger ToNumber(byte[] bytes)
    {
        byte[] little = new byte[bytes.Length + 1];
        for (int i = 0; i < bytes.Length; i++)
        {
            little[i] = bytes[bytes.Length - 1 - i];
        }
        return new BigInteger(little);
    }
}
