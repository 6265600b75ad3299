/// <summary>
/// Watches for the hotspot being idle for the chosen number of minutes (-1: never).
/// </summary>
internal static class IdleMonitor
{
    private static int timeoutMinutes = 3;

    public static void SetTimeout(int minutes) { timeoutMinutes = minutes; }
    public static void Start() { }
    public static void Stop() { }
}
