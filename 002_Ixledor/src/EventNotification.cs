using System;

/// <summary>
/// Calls back when the machine's network addresses change.
/// </summary>
internal static class EventNotification
{
    public delegate void NetworkEventCallback();

    public static void SetNetworkEventCallback(NetworkEventCallback callback) { throw new NotImplementedException(); }
}
