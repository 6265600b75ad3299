/*
 * Limits discovery to machines that have a transfer reply. The scanner filter accepts an IP only
 * when FetchTransferReply returns a record. Each found machine is listed with the record's title
 * as its host name and is then redirected to the record's path and detail.
 */
using log4net;
using System;
using Scannify.Realtime;

internal sealed class FilteredDeviceDiscoveryController : DeviceDiscoveryController
{
    public FilteredDeviceDiscoveryController(NetworkScanManager manager)
        : base(manager, true, new RealtimeScanner.MachineFilterHandler(IsKnownDevice))
    {
        label = StringTable.GetString(411626257);
    }

    private static readonly log4net.ILog log = LogManager.GetLogger(typeof(FilteredDeviceDiscoveryController));

    /// <summary>
    /// Without a record the machine is still listed, DNS supplies the host name, and no redirect
    /// happens.
    /// </summary>
    protected override void OnMachineFound(string ip, string MacString)
    {
        StatusRecord info = FileTransferManager.FetchTransferReply(ip);
        AddKnownDevice(ip, MacString, info);

        if (info != null)
            TabRedirect.redirect(info.Path, info.Detail);
    }

    private void AddKnownDevice(string ip, string MacString, StatusRecord info)
    {
        base.OnMachineFound(ip, MacString, info != null ? info.Title : null);
    }

    /// <summary>
    /// Errors count as unknown: they are logged and the machine is filtered out.
    /// </summary>
    private static bool IsKnownDevice(string ip, string mac)
    {
        try
        {
            StatusRecord info = FileTransferManager.FetchTransferReply(ip);
            if (info != null)
                return true;
        }
        catch (Exception ex)
        {
            log.Error(StringTable.GetString(411620542), ex);
        }
        return false;
    }
}
