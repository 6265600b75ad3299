using System.Net.NetworkInformation;

/// <summary>
/// Calls back when the machine's network addresses change.
/// </summary>
internal static class EventNotification
{
    public delegate void NetworkEventCallback();

    private static NetworkEventCallback callback;

    /// <summary>
    /// Sets the one callback; a later call replaces an earlier one.
    /// </summary>
    public static void SetNetworkEventCallback(NetworkEventCallback networkCallback)
    {
        if (callback == null)
        {
            NetworkChange.NetworkAddressChanged += delegate { callback(); };
        }
        callback = networkCallback;
    }
}
