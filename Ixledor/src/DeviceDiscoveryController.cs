/*
 * Connects a realtime network scanner to a list of discovered machines keyed by IP in
 * listDictionary. The constructor sets the scanner's segments, filter and intervals and subscribes
 * to its machine and service events. Each event handler looks up the IP and then works on the
 * matching list item: items are added and removed through the list panel's Invoke and refreshed
 * through each item's own Invoke. Found and changed machines get vendor, icon and host name filled
 * in before the item is redrawn. Network changes and the start, stop, rescan and pause calls are
 * passed on to the scanner.
 */
using log4net;
using System;
using System.Collections.Generic;
using Scannify;
using Scannify.Realtime;
using Scanner = Scannify.Scanner;
using Ixledor.Library.Network;
using Ixledor.ServiceComms.IxledorNOWServiceClient;
using Ixledor.UiElements;

internal partial class DeviceDiscoveryController : MoveableComponent
{
    /// <summary>
    /// Defaults to automatic service scanning and no machine filter.
    /// </summary>
    public DeviceDiscoveryController(NetworkScanManager manager)
        : this(manager, true, null)
    {
    }

    public DeviceDiscoveryController(NetworkScanManager manager, bool autoServiceScan, RealtimeScanner.MachineFilterHandler filter)
        : base("Stream-View", manager)
    {
        // With this callback registered, every network change recomputes the scan segments through
        // UpdateSegments.
        EventNotification.SetNetworkEventCallback(new EventNotification.NetworkEventCallback(OnNetworkEvent));
        scanner = new RealtimeScanner();
        scanner.AutoServiceScan = autoServiceScan;
        scanner.MachineFilter = filter;
        UpdateSegments();
        scanner.MachineFound += new Scanner.MachineFoundHandler(OnMachineFound);
        scanner.MachineChanged += new Scanner.MachineFoundHandler(OnMachineChanged);
        scanner.MachineRemoved += new Scanner.MachineFoundHandler(OnMachineRemoved);

        scanner.ServiceFound += new Scanner.ServiceFoundHandler(OnServiceFound);
        scanner.ServiceChanged += new Scanner.ServiceFoundHandler(OnServiceChanged);
        scanner.ServiceRemoved += new Scanner.ServiceFoundHandler(OnServiceRemoved);

        // Intervals are in seconds: 600 is ten minutes for network and service scans, and 300 is
        // five minutes for mDNS service scans.
        scanner.NetworkScanIntervalSeconds = 600;
        scanner.ServiceScanIntervalSeconds = 600;
        scanner.MdnsServiceScanIntervalSeconds = 300;
    }

    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(DeviceDiscoveryController));

    /// <summary>
    /// The finalizer also stops the scanner, so it is stopped even when OnStopping was never
    /// called.
    /// </summary>
    ~DeviceDiscoveryController()
    {
        scanner.Stop();
    }

    private void OnNetworkEvent()
    {
        UpdateSegments();
    }

    /// <summary>
    /// Builds the segment list in three steps. First it asks the local service whether sharing is
    /// active and, if so, records the service's IP as a segment to exclude. Next it drops segments
    /// that share a hash code with a different segment. Last it removes every segment whose network
    /// part matches an excluded one. A failed service call is only logged, and then no segment is
    /// excluded.
    /// </summary>
    private void UpdateSegments()
    {
        List<NetworkSegmentAddress> segments = RealtimeScanner.GetAllNetworkSegments();
        List<NetworkSegmentAddress> excluded = new List<NetworkSegmentAddress>();
        IxledorWCFClient client = null;
        try
        {
            client = new IxledorWCFClient();
            SharingStatus status = client.GetStatus();
            if (status == SharingStatus.SHARING_ACTIVE)
            {
                IxledorInfo info = client.GetInfo();
                excluded.Add(new NetworkSegmentAddress(info.ip, StringTable.GetString(411619862)));
            }
        }
        catch (Exception ex)
        {
            log.Error(StringTable.GetString(411619842), ex);
        }
        finally
        {
            // Close is tried first; if it throws, Abort releases the client instead, and no
            // exception from cleanup escapes.
            try
            {
                if (client != null)
                {
                    client.Close();
                    client = null;
                }
            }
            catch (Exception)
            {
                if (client != null)
                    client.Abort();
            }
        }

        // Both loops walk ToArray copies so that Remove can change segments during iteration. The
        // Contains check skips a segment already removed as a duplicate. Of two segments that are
        // not Equal but have the same hash code, the one met first stays.
        foreach (NetworkSegmentAddress segment in segments.ToArray())
        {
            if (!segments.Contains(segment))
                continue;
            foreach (NetworkSegmentAddress other in segments.ToArray())
            {
                if (!other.Equals(segment) && other.GetHashCode().Equals(segment.GetHashCode()))
                {
                    segments.Remove(other);
                }
            }
        }

        foreach (NetworkSegmentAddress segment in segments.ToArray())
        {
            foreach (NetworkSegmentAddress excludedSegment in excluded)
            {
                if ((excludedSegment.ip & excludedSegment.mask) == (segment.ip & segment.mask))
                {
                    segments.Remove(segment);
                }
            }
        }

        scanner.setSegments(segments);
    }

    public override void OnClientsChanged()
    {
    }

    /// <summary>
    /// Goes through the virtual OnMachineRemoved, so a subclass override also handles removals
    /// requested by the list.
    /// </summary>
    public override void OnClientRemoved(IxledorNOWClientData data)
    {
        OnMachineRemoved(data.IP, data.MacString);
    }

    /// <summary>
    /// Only refreshes an item that is already listed; a service event for an unknown IP is logged
    /// and dropped. The dictionary lock is released before the item lock is taken, so the two are
    /// never held together here.
    /// </summary>
    private void OnServiceRemoved(string ip, BaseServiceData serviceData, bool rescanOperation)
    {
        ServiceRemovedContext context = new ServiceRemovedContext();
        context.serviceData = serviceData;
        log.Debug(StringTable.GetString(411620817) + ip + StringTable.GetString(411620812) + context.serviceData.getIdentifier() + StringTable.GetString(411620812) + rescanOperation + StringTable.GetString(411622728));

        lock (listDictionary) { listDictionary.TryGetValue(ip, out context.item); }
        if (context.item != null)
        {
            lock (context.item)
            {
                try
                {
                    context.item.Invoke(new UpdateHandler(context.RefreshItem));
                }
                catch (Exception ex)
                {
                    log.Error(StringTable.GetString(411620852), ex);
                }
            }
        }
    }

    /// <summary>
    /// Follows the same steps as OnServiceRemoved with a ServiceChangedContext; a failure inside
    /// Invoke is logged, not rethrown.
    /// </summary>
    private void OnServiceChanged(string ip, BaseServiceData serviceData, bool rescanOperation)
    {
        ServiceChangedContext context = new ServiceChangedContext();
        context.serviceData = serviceData;
        log.Debug(StringTable.GetString(411620757) + ip + StringTable.GetString(411620812) + context.serviceData.getIdentifier() + StringTable.GetString(411620812) + rescanOperation + StringTable.GetString(411622728));

        lock (listDictionary) { listDictionary.TryGetValue(ip, out context.item); }
        if (context.item != null)
        {
            lock (context.item)
            {
                try
                {
                    context.item.Invoke(new UpdateHandler(context.RefreshItem));
                }
                catch (Exception ex)
                {
                    log.Error(StringTable.GetString(411620736), ex);
                }
            }
        }
    }

    /// <summary>
    /// Follows the same steps as OnServiceRemoved with a ServiceFoundContext.
    /// </summary>
    private void OnServiceFound(string ip, BaseServiceData serviceData, bool rescanOperation)
    {
        ServiceFoundContext context = new ServiceFoundContext();
        context.serviceData = serviceData;
        log.Debug(StringTable.GetString(411620769) + ip + StringTable.GetString(411620812) + context.serviceData.getIdentifier() + StringTable.GetString(411620812) + rescanOperation + StringTable.GetString(411622728));

        lock (listDictionary) { listDictionary.TryGetValue(ip, out context.item); }
        if (context.item != null)
        {
            lock (context.item)
            {
                try
                {
                    context.item.Invoke(new UpdateHandler(context.RefreshItem));
                }
                catch (Exception ex)
                {
                    log.Error(StringTable.GetString(411620701), ex);
                }
            }
        }
    }

    /// <summary>
    /// Unlike in the service handlers, both the lookup and the RemoveItem dispatch on the list
    /// panel run inside the listDictionary lock. No other handler here can look up or add this IP
    /// until Invoke returns. The MAC is only logged.
    /// </summary>
    protected virtual void OnMachineRemoved(string ip, string MacString)
    {
        MachineRemovedArgs args = new MachineRemovedArgs();
        args.ip = ip;
        args.owner = this;
        log.Debug(StringTable.GetString(411620720) + args.ip + StringTable.GetString(411620812) + MacString + StringTable.GetString(411622728));

        lock (listDictionary)
        {
            listDictionary.TryGetValue(args.ip, out args.item);

            if (args.item != null)
            {
                try
                {
                    scanManager.GetListPanel().Invoke(new UpdateHandler(args.RemoveItem));
                }
                catch (Exception ex)
                {
                    log.Error(StringTable.GetString(411620719), ex);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the details of a listed machine. An unknown IP is ignored, since only
    /// OnMachineFound adds items.
    /// </summary>
    private void OnMachineChanged(string ip, string MacString)
    {
        log.Debug(StringTable.GetString(411620620) + ip + StringTable.GetString(411620812) + MacString + StringTable.GetString(411622728));

        QWCComponent target = null;
        lock (listDictionary) { listDictionary.TryGetValue(ip, out target); }
        if (target != null)
        {
            lock (target)
            {
                IxledorNOWClientData info = (IxledorNOWClientData)target.getPhysicalComponent().Tag;

                // A new MAC clears vendor and icon, so both are looked up again for the new
                // address below.
                if (!MacString.Equals(info.MacString))
                {
                    info.MacString = MacString;
                    info.vendor = null;
                    info.icon = null;
                }

                if (info.vendor == null)
                {
                    info.vendor = Vendors.Vendors.getSingleton().GetVendorName(info.MacString);
                }

                if (info.icon == null)
                {
                    info.icon = Vendors.Vendors.getSingleton().GetRawIconName(info.MacString);
                }

                // A missing or empty icon name from the vendor lookup falls back to the generic
                // unknown-machine icon.
                if (String.IsNullOrEmpty(info.icon))
                {
                    info.icon = "icon_Unknownmachine.png";
                }

                try
                {
                    // Reverse DNS runs while the item is locked. A host name that is empty or
                    // equals the IP text leaves the earlier hostname in place, and lookup errors
                    // are only logged.
                    System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(info.IP);
                    if (hostEntry != null)
                    {
                        if (!String.IsNullOrEmpty(hostEntry.HostName) && !hostEntry.HostName.Equals(info.IP))
                        {
                            info.hostname = hostEntry.HostName;
                        }
                    }
                    else
                        log.Info("host entry for this machine is null");
                }
                catch (Exception ex)
                {
                    log.Error("Exception caught when doing a host name lookup", ex);
                }

                // Redraws only after all fields are updated, still under the item lock.
                target.getPhysicalComponent().refreshDisplay();
            }
        }
    }

    /// <summary>
    /// The scanner's MachineFound event is bound to this virtual overload, so a subclass override
    /// replaces it for scanner events.
    /// </summary>
    protected virtual void OnMachineFound(string ip, string MacString)
    {
        OnMachineFound(ip, MacString, null);
    }

    /// <summary>
    /// Adds a list item for a new IP through the list panel, then fills in vendor, icon and host
    /// name. For an IP that is already listed, the add is skipped and only missing fields are
    /// filled; its stored MAC is not replaced here, as it is in OnMachineChanged.
    /// </summary>
    protected virtual void OnMachineFound(string ip, string MacString, string hostname)
    {
        MachineFoundContext context = new MachineFoundContext();
        context.ip = ip;
        context.mac = MacString;
        context.hostname = hostname;
        context.owner = this;
        log.Debug(StringTable.GetString(411620591) + context.ip + StringTable.GetString(411620812) + context.mac + StringTable.GetString(411622728));

        lock (listDictionary)
        {
            listDictionary.TryGetValue(context.ip, out context.item);
            if (context.item == null)
            {
                try
                {
                    scanManager.GetListPanel().Invoke(new UpdateHandler(context.AddItem));
                }
                catch (Exception ex)
                {
                    log.Error(StringTable.GetString(411620507), ex);
                }
            }
        }

        // context.item is read again after AddItem has run, and details are filled in only if an
        // item exists by now.
        if (context.item != null)
        {
            lock (context.item)
            {
                IxledorNOWClientData info = (IxledorNOWClientData)context.item.getPhysicalComponent().Tag;

                if (info.vendor == null)
                {
                    info.vendor = Vendors.Vendors.getSingleton().GetVendorName(info.MacString);
                }

                if (info.icon == null)
                {
                    info.icon = Vendors.Vendors.getSingleton().GetRawIconName(info.MacString);
                }

                if (String.IsNullOrEmpty(info.icon))
                {
                    info.icon = "icon_Unknownmachine.png";
                }

                try
                {
                    // A host name passed in by the caller wins over DNS; DNS is asked only when
                    // none was given.
                    if (context.hostname != null)
                    {
                        info.hostname = context.hostname;
                    }
                    else
                    {
                        System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(info.IP);
                        if (hostEntry != null)
                        {
                            if (!String.IsNullOrEmpty(hostEntry.HostName) && !hostEntry.HostName.Equals(info.IP))
                            {
                                info.hostname = hostEntry.HostName;
                            }
                        }
                        else
                            log.Info("host entry for this machine is null");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception caught when doing a host name lookup", ex);
                }

                context.item.getPhysicalComponent().refreshDisplay();
            }
        }
    }

    /// <summary>
    /// A client without an IP is not rescanned.
    /// </summary>
    public override void OnClientRescan(IxledorNOWClientData info)
    {
        if (!String.IsNullOrEmpty(info.IP))
            scanner.rescan(info.IP);
    }

    public override void OnRescanAll()
    {
        scanner.rescanAll();
    }

    /// <summary>
    /// A listed item that reports itself busy is not rescanned. An IP that is not yet listed goes
    /// to hintAtIp instead of rescan.
    /// </summary>
    public override void OnRescanIp(string ip)
    {
        QWCComponent item = null;
        lock (listDictionary) { listDictionary.TryGetValue(ip, out item); }
        if (item != null)
        {
            lock (item)
            {
                if (item.getPhysicalComponent().isBusy())
                    return;
            }

            scanner.rescan(ip);
        }
        else
        {
            scanner.hintAtIp(ip);
        }
    }

    public override void OnStopping()
    {
        scanner.Stop();
    }

    public override void OnStarting()
    {
        scanner.Start();
    }

    /// <summary>
    /// Network and service scanning are paused and resumed separately, by passing true or false to
    /// the scanner.
    /// </summary>
    public void PauseNetworkScanning()
    {
        scanner.PauseNetworkScanning(true);
    }

    public void ResumeNetworkScanning()
    {
        scanner.PauseNetworkScanning(false);
    }

    public void PauseServiceScanning()
    {
        scanner.PauseServiceScanning(true);
    }

    public void ResumeServiceScanning()
    {
        scanner.PauseServiceScanning(false);
    }

    private sealed partial class ServiceRemovedContext
    {
        /// <summary>
        /// item is the list entry found for the IP, or null; the context carries it and the service
        /// data into the delegate run through Invoke.
        /// </summary>
        public QWCComponent item;
        public BaseServiceData serviceData;
    }

    private sealed partial class ServiceChangedContext
    {
        public QWCComponent item;
        public BaseServiceData serviceData;
    }

    private sealed partial class ServiceFoundContext
    {
        public QWCComponent item;
        public BaseServiceData serviceData;
    }

    private sealed partial class MachineFoundContext
    {
        /// <summary>
        /// item starts as the entry found for ip and is read again after AddItem runs; hostname may
        /// be null, and then DNS is used.
        /// </summary>
        public QWCComponent item;
        public DeviceDiscoveryController owner;
        public string ip;
        public string mac;
        public string hostname;
    }

    private sealed partial class MachineRemovedArgs
    {
        /// <summary>
        /// Carries the entry found under the lock into RemoveItem, which runs on the list panel.
        /// </summary>
        public QWCComponent item;
        public DeviceDiscoveryController owner;
        public string ip;
    }
}
