using Ixledor.UiElements;

/// <summary>
/// The panels of connected and saved hotspot clients. NetworkScanManager makes them on the UI
/// thread with the dashboard.
/// </summary>
internal static class DevicePanelContainer
{
    private static ListPanel connected;
    private static ListPanel saved;

    public static ListPanel getConnectedPanel() { return connected; }
    public static ListPanel getSavedPanel() { return saved; }

    internal static void CreatePanels()
    {
        connected = new ListPanel();
        saved = new ListPanel();
    }
}
