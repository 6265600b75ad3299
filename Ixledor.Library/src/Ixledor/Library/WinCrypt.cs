using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;

namespace Ixledor.Library
{
    public static class WinCrypt
    {
        /// <summary>
        /// The Authenticode signing time of a program file: the signing-time attribute of its
        /// signature or of the signature's timestamp. A DateTime of zero ticks when the file is
        /// missing, unsigned or unreadable.
        /// </summary>
        public static DateTime GetSigningTime(string file)
        {
            try
            {
                byte[] signature = ReadSignature(File.ReadAllBytes(file));
                if (signature == null)
                    return new DateTime(0);
                SignedCms cms = new SignedCms();
                cms.Decode(signature);
                foreach (SignerInfo signer in cms.SignerInfos)
                {
                    DateTime time = FindSigningTime(signer.SignedAttributes);
                    if (time.Ticks != 0)
                        return time;
                    foreach (SignerInfo counter in signer.CounterSignerInfos)
                    {
                        time = FindSigningTime(counter.SignedAttributes);
                        if (time.Ticks != 0)
                            return time;
                    }
                }
            }
            catch (Exception)
            {
            }
            return new DateTime(0);
        }

        private static DateTime FindSigningTime(CryptographicAttributeObjectCollection attributes)
        {
            foreach (CryptographicAttributeObject attribute in attributes)
            {
                foreach (AsnEncodedData value in attribute.Values)
                {
                    Pkcs9SigningTime signingTime = value as Pkcs9SigningTime;
                    if (signingTime != null)
                        return signingTime.SigningTime;
                }
            }
            return new DateTime(0);
        }

        /// <summary>
        /// The PKCS#7 blob of the PE file's certificate table (data directory 4), or null.
        /// </summary>
        private static byte[] ReadSignature(byte[] pe)
        {
            if (pe.Length < 0x40 || pe[0] != 'M' || pe[1] != 'Z')
                return null;
            int header = BitConverter.ToInt32(pe, 0x3C);
            int optional = header + 4 + 20;
            if (optional + 2 > pe.Length || BitConverter.ToUInt32(pe, header) != 0x4550)
                return null;
            int directories = optional + (BitConverter.ToUInt16(pe, optional) == 0x20B ? 112 : 96);
            int entry = directories + 4 * 8;
            if (entry + 8 > pe.Length)
                return null;
            int offset = BitConverter.ToInt32(pe, entry);
            int size = BitConverter.ToInt32(pe, entry + 4);
            if (offset <= 0 || size <= 8 || offset + size > pe.Length)
                return null;
            // WIN_CERTIFICATE: length, revision, type, then the certificate itself.
            int length = BitConverter.ToInt32(pe, offset);
            byte[] signature = new byte[Math.Min(length, size) - 8];
            Array.Copy(pe, offset + 8, signature, 0, signature.Length);
            return signature;
        }
    }
}
