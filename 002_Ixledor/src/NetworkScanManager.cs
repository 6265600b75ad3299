using System;
using Ixledor.UiElements;

/// <summary>
/// Runs the discovery components while network scans are allowed.
/// </summary>
internal sealed class NetworkScanManager
{
    private static NetworkScanManager instance;

    public static NetworkScanManager GetInstance() { return instance; }

    public void SetScansAllowed(bool allowScans) { throw new NotImplementedException(); }

    public ListPanel GetListPanel() { throw new NotImplementedException(); }
}
