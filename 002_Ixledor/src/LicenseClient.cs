using System;

/// <summary>
/// The signature side of LicenseStore.
/// </summary>
internal sealed class LicenseClient
{
    private readonly bool signatureOnBigPayload;

    public LicenseClient(bool signatureOnBigPayload)
    {
        this.signatureOnBigPayload = signatureOnBigPayload;
    }

    public static bool IsUnsupportedRuntime() { return false; }

    public byte[] ComputeSha1(byte[] data) { throw new NotImplementedException(); }

    public bool SignAndVerify(string publicKey, byte[] data, string signature, out string detail)
    {
        detail = null;
        return false;
    }

    public string GetMachineId() { throw new NotImplementedException(); }

    public void ReadSecretPair(out string privateKey, out string publicKey) { throw new NotSupportedException(); }

    public string VerifyAndDecrypt(string privateKey, byte[] hash) { throw new NotSupportedException(); }
}
