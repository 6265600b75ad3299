// Stand-in for the program's hidden string table. The real table decodes an encrypted blob that
// is not in the tree; this one returns the id's decimal text and decodes nothing.
internal static partial class StringTable
{
    public static string GetString(int id)
    {
        return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
