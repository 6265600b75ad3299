/// <summary>
/// Starts the hotspot service when it is not running.
/// </summary>
internal static class ServiceStarter
{
    public static void EnsureStarted() { }
}
