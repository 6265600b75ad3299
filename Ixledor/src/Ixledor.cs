using System;
using System.Collections;
using System.Text;

internal sealed class TextValue : LicenseStoreException
{
    public TextValue(string message)
        : base(message)
    {
    }
}

internal abstract class EncodableCollection : KeyNode, IEnumerable
{
    private readonly ArrayList items;

    protected internal EncodableCollection(int capacity)
    {
        items = new ArrayList(capacity);
    }

    public int GetCount()
    {
        return items.Count;
    }

    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    protected internal void AddItem(KeyedValue item)
    {
        items.Add(item);
    }

    protected override bool NodeEquals(KeyNode other)
    {
        EncodableCollection that = other as EncodableCollection;
        if (that == null)
            return false;

        if (GetCount() != that.GetCount())
            return false;

        IEnumerator mine = GetEnumerator();
        IEnumerator theirs = that.GetEnumerator();
        while (mine.MoveNext() && theirs.MoveNext())
        {
            if (!((KeyedValue)mine.Current).GetStatus().Equals(theirs.Current))
                return false;
        }

        return true;
    }

    protected override int NodeHashCode()
    {
        int hash = 0;
        foreach (object item in this)
        {
            if (item != null)
            {
                hash ^= item.GetHashCode();
            }
        }
        return hash;
    }

    public override string ToString()
    {
        return CollectionFormatter.Format(items);
    }
}

internal abstract class Oids
{
    protected Oids()
    {
    }

    public static readonly OidValue ObjectIdentifier01 = new OidValue(StringTable.GetString(411591322));
    public static readonly OidValue ObjectIdentifier02 = new OidValue(StringTable.GetString(411591347));
    public static readonly OidValue ObjectIdentifier03 = new OidValue(StringTable.GetString(411591336));
    public static readonly OidValue ObjectIdentifier04 = new OidValue(StringTable.GetString(411591239));
    public static readonly OidValue ObjectIdentifier05 = new OidValue(StringTable.GetString(411591282));
    public static readonly OidValue ObjectIdentifier06 = new OidValue(StringTable.GetString(411591275));
    public static readonly OidValue ObjectIdentifier07 = new OidValue(StringTable.GetString(411591168));
    public static readonly OidValue ObjectIdentifier08 = new OidValue(StringTable.GetString(411591322));
    public static readonly OidValue ObjectIdentifier09 = new OidValue(StringTable.GetString(411591347));
    public static readonly OidValue ObjectIdentifier10 = new OidValue(StringTable.GetString(411591225));
    public static readonly OidValue ObjectIdentifier11 = new OidValue(StringTable.GetString(411592148));
    public static readonly OidValue ObjectIdentifier12 = new OidValue(StringTable.GetString(411592141));
    public static readonly OidValue ObjectIdentifier13 = new OidValue(StringTable.GetString(411592186));
    public static readonly OidValue ObjectIdentifier14 = new OidValue(StringTable.GetString(411592083));
    public static readonly OidValue ObjectIdentifier15 = new OidValue(StringTable.GetString(411592072));
    public static readonly OidValue ObjectIdentifier16 = new OidValue(StringTable.GetString(411592097));
    public static readonly OidValue ObjectIdentifier17 = new OidValue(StringTable.GetString(411592030));
    public static readonly OidValue ObjectIdentifier18 = new OidValue(StringTable.GetString(411592055));
    public static readonly OidValue ObjectIdentifier19 = new OidValue(StringTable.GetString(411592035));
    public static readonly OidValue ObjectIdentifier20 = new OidValue(StringTable.GetString(411591960));
    public static readonly OidValue ObjectIdentifier21 = new OidValue(StringTable.GetString(411591988));
}

internal sealed class AlgorithmRegistry
{
    internal static readonly Hashtable NameByOid;
    internal static readonly Hashtable OidByName;
    internal static readonly Hashtable EntryByOid;

    static AlgorithmRegistry()
    {
        NameByOid = new Hashtable();
        OidByName = new Hashtable();
        EntryByOid = new Hashtable();

        EntryByOid[Oids.ObjectIdentifier05] = CreateSource(411591968, 411591839, 411591754, 411591713, BigNumber.Second, 411591723);
        EntryByOid[Oids.ObjectIdentifier08] = CreateSource(411591968, 411591839, 411591754, 411591713, BigNumber.Second, 411591723);
        EntryByOid[Oids.ObjectIdentifier06] = CreateSource(411592583, 411592563, 411592495, 411592347, BigNumber.Second, 411592311);
        EntryByOid[Oids.ObjectIdentifier09] = CreateSource(411592227, 411597215, 411597131, 411597095, BigNumber.First, 411597099);
        EntryByOid[Oids.ObjectIdentifier07] = CreateSource(411592227, 411597215, 411597131, 411597095, BigNumber.First, 411597099);

        OidByName[StringTable.GetString(411596935)] = Oids.ObjectIdentifier05;
        OidByName[StringTable.GetString(411596966)] = Oids.ObjectIdentifier06;
        OidByName[StringTable.GetString(411596865)] = Oids.ObjectIdentifier07;
        OidByName[StringTable.GetString(411596896)] = Oids.ObjectIdentifier08;
        OidByName[StringTable.GetString(411596812)] = Oids.ObjectIdentifier09;

        NameByOid[Oids.ObjectIdentifier05] = StringTable.GetString(411596935);
        NameByOid[Oids.ObjectIdentifier06] = StringTable.GetString(411596966);
        NameByOid[Oids.ObjectIdentifier07] = StringTable.GetString(411596865);
        NameByOid[Oids.ObjectIdentifier08] = StringTable.GetString(411596896);
        NameByOid[Oids.ObjectIdentifier09] = StringTable.GetString(411596812);
    }

    private static ConnectionSource CreateSource(int fieldId, int orderId, int firstCoefficientId, int secondCoefficientId, BigNumber pointX, int pointYId)
    {
        BigNumber field = new BigNumber(StringTable.GetString(fieldId));
        BigNumber order = new BigNumber(StringTable.GetString(orderId));
        PrimeCurve curve = new PrimeCurve(field, new BigNumber(StringTable.GetString(firstCoefficientId)), new BigNumber(StringTable.GetString(secondCoefficientId)));
        return new ConnectionSource(curve, curve.CreatePoint(pointX, new BigNumber(StringTable.GetString(pointYId)), false), order);
    }

    public static ConnectionSource GetEntry(OidValue oid)
    {
        return (ConnectionSource)EntryByOid[oid];
    }
}

internal abstract class AbstractTextValue : KeyNode, IDescribable
{
    public abstract string GetLabel();

    protected AbstractTextValue()
    {
    }

    protected override int NodeHashCode()
    {
        return GetLabel().GetHashCode();
    }

    public override string ToString()
    {
        return GetLabel();
    }
}

internal sealed class HexValue : AbstractTextValue
{
    private readonly byte[] data;

    public HexValue(byte[] data)
    {
        this.data = data;
    }

    private static readonly char[] HexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

    public int GetPadBits()
    {
        return 0;
    }

    protected override bool NodeEquals(KeyNode other)
    {
        HexValue that = other as HexValue;
        if (that == null)
            return false;

        return ArrayHelper.AreEqual(data, that.data);
    }

    protected override int NodeHashCode()
    {
        int hash = 0;
        for (int i = 0; i != data.Length; i++)
        {
            hash ^= (data[i] & 0xFF) << (i % 4);
        }
        return hash;
    }

    internal override void Encode(AsnWriter writer)
    {
        byte[] bytes = new byte[GetBytes().Length + 1];
        bytes[0] = (byte)GetPadBits();
        Array.Copy(GetBytes(), 0, bytes, 1, bytes.Length - 1);
        writer.WriteTagged(3, bytes);
    }

    public byte[] GetBytes()
    {
        return data;
    }

    public override string GetLabel()
    {
        StringBuilder label = new StringBuilder("#");
        byte[] bytes = ToBytesSafe();
        for (int i = 0; i != bytes.Length; i++)
        {
            uint value = bytes[i];
            label.Append(HexDigits[(value >> 4) & 0xF]);
            label.Append(HexDigits[bytes[i] & 0xF]);
        }
        return label.ToString();
    }
}
