using System;
using Ixledor.UiElements;

/// <summary>
/// The panels of connected and saved hotspot clients.
/// </summary>
internal static class DevicePanelContainer
{
    public static ListPanel getConnectedPanel() { throw new NotImplementedException(); }
    public static ListPanel getSavedPanel() { throw new NotImplementedException(); }
}
