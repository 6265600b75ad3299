using System;
using System.Globalization;
using System.Runtime.CompilerServices;

[System.ComponentModel.ToolboxItem(true)]
[System.Drawing.ToolboxBitmap(typeof(LicenseStore), "SerialsManager.bmp")]
internal sealed class LicenseStore : System.ComponentModel.Component
{
    private ItemChangedHandler validate;
    private string _privateKey;
    private string _publicKey;
    private bool cancel;
    private long[] _revokedSerials;
    public static bool Activated = false;
    private LicenseClient _rsaHelper;
    private string _localPubKey;
    private string _localPrivKey;
    public LicenseStore( bool signatureOnBigPayload ) 
    {
        _rsaHelper = new LicenseClient(signatureOnBigPayload);
    }
    public LicenseStore(string priv, string pub) : this(priv, pub, true) { }
    public LicenseStore(string priv, string pub, bool signatureOnBigPayload ) : this(signatureOnBigPayload)
	{
        _localPubKey = pub;
        _localPrivKey = priv;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddHandler(ItemChangedHandler handler)
    {
        validate += handler;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveHandler(ItemChangedHandler handler)
    {
        validate -= handler;
    }

    public string GetProductKey()
    {
        return _privateKey;
    }

    public void SetProductKey(string value)
    {
        _privateKey = value;
    }

    public string GetPublicKey()
    {
        return _publicKey;
    }

    public void SetPublicKey(string value)
    {
        _publicKey = value;
    }

    public string GetPassword()
    {
        return _localPubKey;
    }

    public void SetPassword(string value)
    {
        _localPubKey = value;
    }

    public string GetLicensee()
    {
        return _localPrivKey;
    }

    public void SetLicensee(string value)
    {
        _localPrivKey = value;
    }

    public long[] GetRevokedNumbers()
    {
        return _revokedSerials;
    }

    public void SetRevokedNumbers(long[] value)
    {
        _revokedSerials = value;
    }

    public DateTime GetMinDate()
    {
        return LicenseDates.BaseDate;
    }

    public DateTime GetMaxDate()
    {
        return LicenseDates.BaseDate.AddDays(32767D);
    }

    public static string GetIdentifier()
    {
        return "SwmV01";
    }

    public bool IsGenerating()
    {
        return cancel;
    }

    public bool IsEncoderAvailable()
    {
        return LicenseClient.IsUnsupportedRuntime();
    }

    public void InitializeEncoder()
    {
        _rsaHelper.ReadSecretPair(out _privateKey, out _publicKey);
    }
    public string CreateRandomKey()
    {
        return CreateKey( new System.Random().Next( 0, Int32.MaxValue - 1 ) );
    }

    public string CreateKey(long idx)
	{
		return CreateKeyWithData(idx, null);
	}

	public string CreateKeyWithData( long idx, string payload )
	{
		return CreateKeyWithExpiry(idx, DateTime.MaxValue, payload);
	}

	public string CreateKeyWithExpiry(long idx, DateTime expr, string payload )
	{
        //if out of range, throw error
        if (expr != DateTime.MaxValue)
        {
            if (expr > GetMaxDate())
            {
                throw new StoreException("Out of range, max date: " + GetMaxDate().ToShortDateString());
            }

            if (expr < GetMinDate())
            {
                throw new StoreException("Out of range, min date: " + GetMinDate().ToShortDateString());
            }
        }

        if (_privateKey == null || _privateKey.Trim().Length == 0)
        {
            throw new StoreException("Private key invalid, request private key first");
        }

        BigNumber totalBits = new BigNumber(StringTable.GetString(411576393));

        BigNumber bigSerial = new BigNumber(idx.ToString(), 10);
        totalBits = totalBits.Xor(bigSerial);

        byte[] expoBits;
        if (payload != null && payload.Length > 0)
        {
            expoBits = ToByteArrayHack(payload);
            totalBits = totalBits.Xor(new BigNumber(expoBits));
        }
        
        if (expr != DateTime.MaxValue)
        {
            TimeSpan timeDiff = expr - LicenseDates.BaseDate;
            int exprToBinary = timeDiff.Days;
            totalBits = totalBits.Xor(new BigNumber(exprToBinary.ToString()));
        }
        Byte[] signatureValue = _rsaHelper.ComputeSha1(totalBits.ToByteArray());
        string serialized = _rsaHelper.VerifyAndDecrypt(_privateKey, signatureValue);
		if (serialized.Length == 23)
		{
			serialized += "-";
		}
		else if (serialized.Length == 21)
		{
			serialized += "0";
		}
		serialized += "-" + KeyCodec.Encode(bigSerial.ToByteArray());
		if (expr != DateTime.MaxValue || (payload != null && payload.Length > 0))
        {
            serialized += "-";
            if (expr != DateTime.MaxValue && (payload == null || payload.Length == 0))
            {
                //type 3 license, expires but no ID
                serialized += 'B';
                serialized += KeyCodec.Encode((expr - LicenseDates.BaseDate).Days).Substring(0, 3);
            }
            else if (expr == DateTime.MaxValue && payload != null && payload.Length > 0)
            {
                //type 0 license, doesn't expire but has ID
                serialized += 'A';
                serialized += KeyCodec.Encode(ToByteArrayHack(payload));
            }
            else
            {
                //type 2 license, expires and has an ID
                serialized += 'C';
                serialized += KeyCodec.Encode((expr - LicenseDates.BaseDate).Days).Substring(0, 3);
                serialized += KeyCodec.Encode(ToByteArrayHack(payload));
            }
        }
        OnKeyGenerated(serialized, idx, payload);
        return serialized;
    }

    public string[] CreateKeys(long start, long end, string payload)
    {
        System.Collections.Generic.List<string> retVal = new System.Collections.Generic.List<string>();
        cancel = true;
        for (long idx = start; idx <= end; ++idx)
        {
            retVal.Add(CreateKeyWithData(idx, payload));

            if (!cancel)
            {
                break;
            }

        }
        cancel = false;
        return retVal.ToArray();
    }

    public string[] CreateKeysWithExpiry(long start, long end, DateTime expr, string payload)
    {
        System.Collections.Generic.List<string> retVal = new System.Collections.Generic.List<string>();
        cancel = true;
        for (long idx = start; idx <= end; ++idx)
        {
            retVal.Add(CreateKeyWithExpiry(idx, expr, payload));

            if (!cancel)
            {
                break;
            }

        }
        cancel = false;
        return retVal.ToArray();
    }

    public bool Validate(string serial)
    {
        string sOutput;

        return ValidateKey(serial, out sOutput);
    }

    public bool ValidateKey(string serial, out string udpMessage)
    {
		if (!IsLicensed())
		{
			throw new System.Security.SecurityException("Invalid key entered");
		}

		if (_publicKey == null || _publicKey.Length == 0)
		{
			throw new System.Security.SecurityException("License Not Validated");
		}

		udpMessage = String.Empty;


		try
		{
			serial = FilterString(serial);
			udpMessage += "Filtered serial key";
			udpMessage += string.Format("\r Serial: {0}", serial);

            int delimiter = SeedStringOffset(serial);
			udpMessage += string.Format("\r RSA Key Length: {0}", delimiter);

            string sPrivateKey = serial.Substring(0, delimiter);

            string sSerial = GetSerial(serial);
			udpMessage += string.Format("\r Serial text: {0}", sSerial);

			long idxSerial = GetKeyNumber(serial);
			udpMessage += string.Format("\r Serial Index: {0}", idxSerial);

			if (IsRevoked(idxSerial))				
			{
				udpMessage += string.Format("\r Index {0} revoked", 0);

				return false;
			}

			string sPriv;
			DateTime minExpr;
			GetPublicAndExpiration(serial, out sPriv, out minExpr, ref udpMessage);
			udpMessage += "\r Getting Public and expiration";

			string message;
			bool bValid = TryValidateSerial(sPrivateKey, sSerial, minExpr, sPriv, out message);
			udpMessage += message;

			if (bValid)
			{
				LicenseStore.Activated = true;
			}

			return bValid;
		}
		catch (System.Exception x)
		{
			udpMessage += x;
			return false;
		}
	}

    public long GetKeyNumber(string serial)
    {
        return new BigNumber(KeyCodec.Decode(GetSerial(serial))).LongValue();
    }

    public string GetEmbeddedData(string serial)
    {
        serial = FilterString(serial);
        if (!HasValidFormat(serial))
        {
            return null;
        }

        string sLic;
        System.DateTime dtExp;
        GetPublicAndExpiration(serial, out sLic, out dtExp);
        if (sLic == null)
        {
            return null;
        }

        return ToStringHack(KeyCodec.Decode(sLic));
    }

    public bool HasExpiry(string serial)
    {
        serial = FilterString(serial);
        if (!HasValidFormat(serial))
        {
            return false;
        }

        string sLic;
        System.DateTime dtExp;
        GetPublicAndExpiration(serial, out sLic, out dtExp);

        return dtExp != System.DateTime.MaxValue;
    }

    public System.DateTime GetExpiry(string serial)
    {
        serial = FilterString(serial);
        if (!HasValidFormat(serial))
        {
            return System.DateTime.MaxValue;
        }

        string sLic;
        System.DateTime dtExp;
        GetPublicAndExpiration(serial, out sLic, out dtExp);

        return dtExp;
    }

    public bool IsExpired(string serial)
    {
        if (!HasExpiry(serial))
        {
            return false;
        }

        return GetExpiry(serial) < System.DateTime.Now;
    }

    public bool HasValidFormat(string serial)
    {
        serial = FilterString(serial);
        return !(serial.LastIndexOf("-") == serial.IndexOf("-"));
    }

    public void StopGeneration()
    {
        cancel = false;
    }

    public string GetHardwareId()
    {
        return _rsaHelper.GetMachineId();
    }

    public bool Initialize(string localPriv, string localPub)
    {
        _localPrivKey = localPriv;
        _localPubKey = localPub;
        return IsLicensed();
    }

    protected void OnKeyGenerated(string exp, long idx, string txt)
    {
        if (validate != null)
        {
            validate(this, new ItemEventArgs(exp, idx, txt, _privateKey));
        }
    }

    private string GetSerial(string serial)
    {
        serial = FilterString(serial);
        int dashLength = serial.Length - serial.IndexOf("-") - 1;
        if (HasValidFormat(serial))
        {
            dashLength -= serial.Length - serial.LastIndexOf("-");
        }

        string sOriginal = serial.Substring(serial.IndexOf("-") + 1, dashLength);
        return sOriginal;
    }

    private void GetPublicAndExpiration(string serial, out string pubKeyFromSerial, out System.DateTime expFromSerial)
    {
        string sOutput = String.Empty;
        GetPublicAndExpiration(serial, out pubKeyFromSerial, out expFromSerial, ref sOutput);
    }
    private void GetPublicAndExpiration(string serial, out string pubKeyFromSerial, out System.DateTime expFromSerial, ref string udpMessage)
    {
        udpMessage += string.Format("\r GetPublicAndExpiration(string {0} ...)", serial);
        serial = FilterString(serial);
        udpMessage += string.Format("\r     filter serial: {0}", serial);
		if (!HasValidFormat(serial))
		{
			udpMessage += "\r     no seed string";
			pubKeyFromSerial = null;
			expFromSerial = System.DateTime.MaxValue;
			return;
		}
		string sLicense = serial.Substring(serial.LastIndexOf("-") + 1);
		udpMessage += string.Format("\r     sLic: {0}", sLicense);

        if (sLicense[0] == 'A')
		{
			udpMessage += "\r     license[0] == 'A'";

			expFromSerial = System.DateTime.MaxValue;
			pubKeyFromSerial = sLicense.Substring(1);
		}
		else if (sLicense[0] == 'B')
		{
			udpMessage += "\r     licenses[0] == 'B'";
			expFromSerial = LicenseDates.BaseDate.AddDays(0.5 + KeyCodec.ParseNumber(sLicense.Substring(1, 3) + KeyCodec.Alphabet[0].ToString(CultureInfo.CurrentCulture)));
			pubKeyFromSerial = null;
		}
		else if (sLicense[0] == 'C')
		{
			udpMessage += "\r     licenses[0] == 'C'";
			expFromSerial = LicenseDates.BaseDate.AddDays(0.5 + KeyCodec.ParseNumber(sLicense.Substring(1, 3) + KeyCodec.Alphabet[0].ToString(CultureInfo.CurrentCulture)));
			pubKeyFromSerial = sLicense.Substring(4);
		}
		else
		{
			udpMessage += "\r     else";
			expFromSerial = System.DateTime.MaxValue;
			pubKeyFromSerial = sLicense;
		}
		udpMessage += string.Format("\r     pubKeyFromSerial: {0}", pubKeyFromSerial);
		udpMessage += string.Format("\r     expFromSerial: {0}", expFromSerial);
	}

    private static string FilterString(string serial)
    {
        serial = serial.Replace(" ", string.Empty);
        serial = serial.Replace("--", "-");
        serial = serial.Replace("---", "-");
        return serial;
    }

    private static int SeedStringOffset(string serial)
    {
        serial.Replace(" ", string.Empty);
        return serial.IndexOf("-");
    }

    private bool TryValidateSerial(string signature, string serialString, DateTime serialExpiration, string pathToPublicKey, out string udpMessage)
    {
        udpMessage = string.Empty;

        BigNumber bigSerial;
        byte[] serialBytes;
        BigNumber serialNumber;

        byte[] expoBytes;
        BigNumber bigExpo;
        byte[] hashBytes;
        string detail;

        bool bValid, bValid2;
        bool result;

        try
        {
            bigSerial = new BigNumber(StringTable.GetString(411576393));
			udpMessage += StringTable.GetString(411577733);
			serialBytes = KeyCodec.Decode(serialString);
			udpMessage += StringTable.GetString(411577761);
			serialNumber = new BigNumber(serialBytes);
			udpMessage += StringTable.GetString(411577695);
			bigSerial = bigSerial.Xor(serialNumber);
            udpMessage += StringTable.GetString(411577717);
            udpMessage += string.Format(StringTable.GetString(411577706), bigSerial);

            if (pathToPublicKey != null)
            {
				udpMessage += "\r     pathToPublicKey != null";
				expoBytes = KeyCodec.Decode(pathToPublicKey);
                udpMessage += StringTable.GetString(411577637);

                foreach (byte expoByte in expoBytes)
                {
                    udpMessage += string.Format("\r             foreach (byte _expoByte in _expoBytes): {0}", expoByte);
                }

                udpMessage += StringTable.GetString(411577563);
                bigExpo = new BigNumber(expoBytes);
                udpMessage += string.Format("\r         bigExpo: {0}", bigExpo);
                bigSerial = bigSerial.Xor(bigExpo);
                udpMessage += "\r         bigSerial.Xor(bigExpo)";
            }

            udpMessage += string.Format(StringTable.GetString(411577499), bigSerial);

            if (serialExpiration != System.DateTime.MaxValue)
            {
                udpMessage += "\r     serialExpiration != System.DateTime.MaxValue";

                udpMessage += string.Format("\r         licenseExpiration: {0}", serialExpiration);
                udpMessage += string.Format("\r         MinValidExpiration(): {0}", GetMinDate());
                udpMessage += string.Format("\r         (licenseExpiration.Value - MinValidExpiration()): {0}", (serialExpiration - GetMinDate()));
                udpMessage += string.Format("\r         (licenseExpiration.Value - MinValidExpiration()).Days: {0}", (serialExpiration - GetMinDate()).Days);

                bigSerial = bigSerial.Xor(new BigNumber((serialExpiration - GetMinDate()).Days.ToString(CultureInfo.CurrentCulture)));
                udpMessage += StringTable.GetString(411577384);
            }

            udpMessage += string.Format(StringTable.GetString(411578314), bigSerial);
            hashBytes = _rsaHelper.ComputeSha1(bigSerial.ToByteArray());
            udpMessage += StringTable.GetString(411578349);

            bValid = _rsaHelper.SignAndVerify(_publicKey, hashBytes, signature, out detail);

            udpMessage += string.Format("\r Sig success pubkey: {0}", bValid);
            udpMessage += StringTable.GetString(411578277) + detail;
            if (bValid == true)
            {
                result = true;
            }
            else
            {
                bValid2 = _rsaHelper.SignAndVerify(_publicKey, bigSerial.ToByteArray(), signature, out detail);
                udpMessage += string.Format("\r CheckSig success (privkey) {0}", bValid2);
                udpMessage += StringTable.GetString(411578186) + detail;
                result = bValid2;
            }
        }
        catch (System.Exception x) 
		{ 
			udpMessage += string.Format("\r SERIAL_EXCEPTION {0}", x);
			result =  false; 
		}

		return result;
	}

	private static byte[] ToByteArrayHack(string s)
    {
        System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
        return encoding.GetBytes(s);
    }

    private static string ToStringHack(byte[] b)
    {
        System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
        return encoding.GetString(b);
    }

    private bool IsRevoked(long serial)
    {
        if (_revokedSerials == null)
        {
            return false;
        }

        foreach (long _Serial in _revokedSerials)
        {
            if (serial == _Serial)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsLicensed()
    {
        return true;
    }
}
