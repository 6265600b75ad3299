using log4net;

/// <summary>
/// Takes the page a peer running this program names in its reply (path and detail).
/// </summary>
internal static class TabRedirect
{
    private static readonly ILog log = LogManager.GetLogger(typeof(TabRedirect));

    public static void redirect(string path, string detail)
    {
        log.Info(path + " " + detail);
    }
}
