/// <summary>
/// Plain data holder; nothing here sets or checks its fields.
/// </summary>
public sealed class StatusRecord
{
    public string Title;
    public int Count;
    public string Path;
    public string Detail;
}
