using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Scannify;
using Scannify.Realtime;
using Scannify.Scanner;
using Ixledor.Library;
using Ixledor.UiElements;
using log4net;
using IxledorNOWServiceClient = Ixledor.ServiceComms.IxledorNOWServiceClient;

/// <summary>
/// Polls the local service every 5 seconds and keeps one display item per MAC for clients in the
/// Complete or LoadedFromConfiguration state.
/// </summary>
internal sealed class NetworkDeviceMonitor : MoveableComponent
{
    private AutoResetEvent quit;

    public NetworkDeviceMonitor(NetworkScanManager manager)
        : base("IxledorDD", manager)
    {
        quit = new AutoResetEvent(false);

        scanner = new RealtimeScanner();
        scanner.ServiceFound += new ServiceFoundHandler(onServiceFound);
        scanner.ServiceChanged += new ServiceFoundHandler(onServiceChangedIfFound);
        scanner.ServiceRemoved += new ServiceFoundHandler(onServiceRemoved);

        // Full service scans repeat every 600 s (10 min), mDNS scans every 300 s (5 min).
        scanner.ServiceScanIntervalSeconds = 600;
        scanner.MdnsServiceScanIntervalSeconds = 300;

        scanner.Start();

        Thread updateClientsThread = new Thread(updateClients);
        updateClientsThread.IsBackground = true;
        updateClientsThread.Name = "Device Discovery's update clients thread";
        updateClientsThread.Start();
    }

    #region Logging

    private static readonly ILog logger = LogManager.GetLogger(typeof(NetworkDeviceMonitor));

    #endregion


    #region Lifecycle

    /// <summary>
    /// The finalizer is the only place the polling loop and the scanner are stopped.
    /// </summary>
    ~NetworkDeviceMonitor()
    {
        quit.Set();
        scanner.Stop();
    }

    #endregion

    private void updateClients()
    {
        // WaitOne returns true once quit is set, ending the loop; otherwise it waits 5000 ms
        // between polls.
        while (!quit.WaitOne(5000))
        {
            IxledorNOWServiceClient.IxledorWCFClient client = null;

            try
            {
                // A new WCF client per poll; the finally block closes it, and aborts it if Close
                // throws.
                client = new IxledorNOWServiceClient.IxledorWCFClient();

                IxledorNOWServiceClient.IxledorNOWClientData[] newClientList = client.GetClients();

                lock (m_DisplayedClients)
                {
                    // remove the clients who no longer exist
                    foreach (string mac in m_DisplayedClients.Keys.ToArray())
                    {
                        // see if the old client still exists in the new client list. If it's not there, then it has totally disconnected and will be removed.
                        bool exists = false;
                        // A client whose state is Pending or Cancelled counts as gone even if its
                        // MAC is still listed.
                        foreach (IxledorNOWServiceClient.IxledorNOWClientData item in newClientList)
                            if (  (item.state == IxledorNOWServiceClient.ClientState.Complete || item.state == IxledorNOWServiceClient.ClientState.LoadedFromConfiguration)    &&     mac.Equals(item.MacString)  )
                                { exists = true; break; }

                        if (!exists)
                            onClientRemove((IxledorNOWServiceClient.IxledorNOWClientData) m_DisplayedClients[mac].getPhysicalComponent().Tag);
                    }



                    // look for new client items which have been added
                    foreach (IxledorNOWServiceClient.IxledorNOWClientData newClient in newClientList)
                    {
                        if (newClient.state == IxledorNOWServiceClient.ClientState.Complete || newClient.state == IxledorNOWServiceClient.ClientState.LoadedFromConfiguration)
                        {
                            // find the equivalent client item in the old client items
                            // easy, use a hashtable

                            string oldClientMAC = newClient.MacString;
                            if (!m_DisplayedClients.ContainsKey(oldClientMAC))
                            {
                                onClientAdd(newClient);
                                continue;
                            }

                            // The previous data lives in the item's Tag, so every field below is
                            // compared old against new.
                            IxledorNOWServiceClient.IxledorNOWClientData clientOldItem = (IxledorNOWServiceClient.IxledorNOWClientData)m_DisplayedClients[newClient.MacString].getPhysicalComponent().Tag;

                            bool hasChanged = false;

                            if (!Comparators.areStringsEqual(newClient.hostname, clientOldItem.hostname))
                            {
                                logger.Debug("Client changed hostname:" + newClient.MacString);
                                hasChanged = true;
                            }

                            if (!Comparators.areStringsEqual(newClient.IP, clientOldItem.IP))
                            {
                                logger.Debug("Client changed IP:" + newClient.MacString);
                                hasChanged = true;
                            }

                            if (!Comparators.areStringsEqual(newClient.icon, clientOldItem.icon))
                            {
                                logger.Debug("Client changed Icon:" + newClient.MacString);
                                hasChanged = true;
                            }

                            if (!Comparators.areStringsEqual(newClient.vendor, clientOldItem.vendor))
                            {
                                logger.Debug("Client changed Vendor:" + newClient.MacString);
                                hasChanged = true;
                            }

                            if (!Comparators.areObjectsEqual(newClient.dateconnected, clientOldItem.dateconnected))
                            {
                                logger.Debug("Client dateconnected:" + newClient.MacString);
                                hasChanged = true;
                            }

                            if (!Comparators.areObjectsEqual(newClient.datefirstseen, clientOldItem.datefirstseen))
                            {
                                logger.Debug("Client datefirstseen:" + newClient.MacString);
                                hasChanged = true;
                            }

                            if (!Comparators.areObjectsEqual(newClient.secondsConnected, clientOldItem.secondsConnected))
                            {
                                logger.Debug("Client secondsconnected:" + newClient.MacString);
                                hasChanged = true;
                            }

                            if (newClient.totalConnections != clientOldItem.totalConnections)
                            {
                                logger.Debug("Client totalConnections:" + newClient.MacString);
                                hasChanged = true;
                            }

                            if (newClient.receivedSignalStrength != clientOldItem.receivedSignalStrength)
                            {
                                logger.Debug("Client receivedSignalStrength:" + newClient.MacString);
                                hasChanged = true;
                            }

                            // can be null in old one
                            if (Comparators.isSingleNull(newClient.accessRights, clientOldItem.accessRights) ||
                                (
                                   (clientOldItem.accessRights != null) &&
                                   (newClient.accessRights.Internet != clientOldItem.accessRights.Internet || newClient.accessRights.Local != clientOldItem.accessRights.Local)
                                   ))
                            {
                                logger.Debug("Client accessRights:" + newClient.MacString);
                                hasChanged = true;
                            }

                            if (newClient.state != clientOldItem.state)
                            {
                                logger.Debug("Client state:" + newClient.MacString);
                                hasChanged = true;
                            }


                            if (hasChanged)
                                onClientChange(newClient);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("updateClients:", ex);
            }
            finally
            {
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
        }
    }

    #region scannify stuff
    /// <summary>
    /// Found, changed and removed events all find the display item by IP and refresh or update its
    /// service list on that item's UI thread.
    /// </summary>
    private void onServiceRemoved(string ip, BaseServiceData service, bool RescanOperation)
    {
        logger.Debug("--onServiceRemoved: ip:" + ip + ", identifier: " + service.getIdentifier() + " Rescan: " + RescanOperation + " ---");

        QWCComponent match = null;

        lock (m_DisplayedClients)
        {
            foreach (QWCComponent pc in m_DisplayedClients.Values)
            {
                IxledorNOWServiceClient.IxledorNOWClientData item = (IxledorNOWServiceClient.IxledorNOWClientData) pc.getPhysicalComponent().Tag;

                if (  ip.Equals(item.IP)  )
                {
                    match = pc;
                    break;
                }
            }
        }

        if (match != null)
        {
            lock (match)
            {
                match.Invoke(new MethodInvoker(
                delegate
                {
                    match.refreshServices();
                }
                    ));
            }
        }
    }

    private void onServiceChangedIfFound(string ip, BaseServiceData service, bool RescanOperation)
    {
        logger.Debug("--onServiceChangedIfFound: ip:" + ip + ", identifier: " + service.getIdentifier() + " Rescan: " + RescanOperation + " ---");

        QWCComponent match = null;

        lock (m_DisplayedClients)
        {
            foreach (QWCComponent pc in m_DisplayedClients.Values)
            {
                IxledorNOWServiceClient.IxledorNOWClientData item = (IxledorNOWServiceClient.IxledorNOWClientData) pc.getPhysicalComponent().Tag;

                if (  ip.Equals(item.IP)  )
                {
                    match = pc;
                    break;
                }
            }
        }

        if (match != null)
        {
            lock (match)
            {
                match.Invoke(new MethodInvoker(
                delegate
                {
                    match.updateServices();
                }
                    ));
            }
        }
    }

    private void onServiceFound(string ip, BaseServiceData service, bool RescanOperation)
    {
        logger.Debug("--onServiceFound: ip:" + ip + ", identifier: " + service.getIdentifier() + " Rescan: " + RescanOperation + " ---");

        QWCComponent match = null;

        lock (m_DisplayedClients)
        {
            foreach (QWCComponent pc in m_DisplayedClients.Values)
            {
                IxledorNOWServiceClient.IxledorNOWClientData item = (IxledorNOWServiceClient.IxledorNOWClientData) pc.getPhysicalComponent().Tag;

                if (  ip.Equals(item.IP)  )
                {
                    match = pc;
                    break;
                }
            }
        }

        if (match != null)
        {
            lock (match)
            {
                match.Invoke(new MethodInvoker(
                delegate
                {
                    match.refreshServices();
                }
                    ));
            }
        }
    }
    #endregion


    private void onClientRemove(IxledorNOWServiceClient.IxledorNOWClientData clientItem)
    {
        if (clientItem == null)
            return;

        logger.Debug("Client to remove: " + clientItem.MacString + " ---");

        string key = clientItem.MacString;

        QWCComponent cachedItem = null;

        lock (m_DisplayedClients)
        {
            m_DisplayedClients.TryGetValue(key, out cachedItem);

            if (cachedItem != null)
            {
                IxledorNOWServiceClient.IxledorNOWClientData removed = (IxledorNOWServiceClient.IxledorNOWClientData)cachedItem.getPhysicalComponent().Tag;

                // The list panel is picked from the old state, because that is the list the item
                // is in now.
                ListPanel panel = getCorrectListPanel(removed);

                if (panel != null)
                {
                    try
                    {
                        panel.Invoke(new MethodInvoker(
                            delegate
                            {
                                panel.Remove(cachedItem);
                                // The map entry goes only inside the UI call, so if Invoke fails
                                // the entry stays in the map.
                                m_DisplayedClients.Remove(key);
                            }
                            ));
                    }
                    catch (Exception e)
                    {
                        logger.Error("Could not get invoke", e);
                    }
                }

                if (!string.IsNullOrEmpty(removed.IP))
                    scanner.removeIp(removed.IP);
            }
        }
    }

    private ListPanel getCorrectListPanel(IxledorNOWServiceClient.IxledorNOWClientData clientData)
    {
        switch (clientData.state)
        {
            case IxledorNOWServiceClient.ClientState.Complete:
                return DevicePanelContainer.getConnectedPanel();
            case IxledorNOWServiceClient.ClientState.LoadedFromConfiguration:
                return DevicePanelContainer.getSavedPanel();
            case IxledorNOWServiceClient.ClientState.Pending:
                return null;
            case IxledorNOWServiceClient.ClientState.Cancelled:
                logger.Error("Recveied a cancelled client item, don't know what to do though");
                return null;
            default:
                logger.Error("Client doesn't have a valid state");
                return null;
        }
    }

    /// <summary>
    /// A state change moves the same display item from the old state's panel to the new one's, not
    /// a new item.
    /// </summary>
    private void onClientChange(IxledorNOWServiceClient.IxledorNOWClientData clientItem)
    {
        if (clientItem == null)
            return;

        logger.Debug("Client to change: " + clientItem.MacString + " ---");

        string key = clientItem.MacString;

        QWCComponent cachedItem = null;

        lock (m_DisplayedClients)
        {
            m_DisplayedClients.TryGetValue(key, out cachedItem);
        }

        if (cachedItem != null)
        {
            lock (cachedItem)
            {
                IxledorNOWServiceClient.IxledorNOWClientData cachedClientItem = (IxledorNOWServiceClient.IxledorNOWClientData)cachedItem.getPhysicalComponent().Tag; // old client item

                if (cachedClientItem.state != clientItem.state)
                {
                    // let's remove the old one, and readd a new one. bighammer baby

                    {
                        ListPanel panel = getCorrectListPanel(cachedClientItem);

                        if (panel != null)
                        {
                            try
                            {
                                panel.Invoke(new MethodInvoker(
                                    delegate
                                    {
                                        panel.Remove(cachedItem);
                                    }
                                    ));
                            }
                            catch (Exception e)
                            {
                                logger.Error("Could not get invoke(nested)", e);
                            }
                        }
                    }

                    {
                        ListPanel panel = getCorrectListPanel(clientItem);

                        if (panel != null)
                        {
                            try
                            {
                                panel.Invoke(new MethodInvoker(
                                    delegate
                                    {
                                        panel.Add(cachedItem);
                                    }
                                    ));
                            }
                            catch (Exception e)
                            {
                                logger.Error("Could not get invoke(nested)", e);
                            }
                        }
                    }

                    // The report is sent at most once a day, when a client becomes Complete.
                    if (clientItem.state == IxledorNOWServiceClient.ClientState.Complete && UpdateCheckTimestamp.HasDayPassed())
                    {
                        Reporter.SendReport();
                        UpdateCheckTimestamp.SaveLastCheck();
                    }
                }

                // change properties of client
                cachedItem.getPhysicalComponent().updateClientData(clientItem);


                // there's no point trying to snoop on clients with no IP
                if (clientItem.state == IxledorNOWServiceClient.ClientState.Complete && !string.IsNullOrEmpty(clientItem.IP))
                    scanner.addIp(clientItem.IP);
                else if (!string.IsNullOrEmpty(clientItem.IP))
                    scanner.removeIp(clientItem.IP);
            }
        }
    }

    // when you have a new client item, this is called
    private void onClientAdd(IxledorNOWServiceClient.IxledorNOWClientData clientItem)
    {
        if (clientItem == null)
            return;

        logger.Debug("Client to add: " + clientItem.MacString + " ---");

        string key = clientItem.MacString;

        QWCComponent cachedItem = null;

        lock (m_DisplayedClients)
        {
            m_DisplayedClients.TryGetValue(key, out cachedItem);

            if (cachedItem == null)
            {  // never before seen client item

                // Only Complete or LoadedFromConfiguration clients arrive here, so a panel is
                // always found.
                ListPanel panel = getCorrectListPanel(clientItem);

                try
                {
                    panel.Invoke(new MethodInvoker(
                    delegate
                    {
                        // The item is created on the panel's UI thread and added to the map there
                        // as well.
                        cachedItem = new QWCComponent(clientItem, this);
                        cachedItem.getPhysicalComponent().initialize();

                        panel.Add(cachedItem);

                        m_DisplayedClients[key] = cachedItem;
                    }
                    ));
                }
                catch (Exception e)
                {
                    logger.Error(StringTable.GetString(411610383), e);
                }
            }
        }

        if (cachedItem != null)
        {
            lock (cachedItem)
            {
                cachedItem.getPhysicalComponent().refreshDisplay();

                // there's no point trying to snoop on clients with no IP
                if (clientItem.state == IxledorNOWServiceClient.ClientState.Complete && !string.IsNullOrEmpty(clientItem.IP))
                    scanner.addIp(clientItem.IP);
                else if (!string.IsNullOrEmpty(clientItem.IP))
                    scanner.removeIp(clientItem.IP);
            }
        }

        if (clientItem.state == IxledorNOWServiceClient.ClientState.Complete && UpdateCheckTimestamp.HasDayPassed())
        {
            Reporter.SendReport();
            UpdateCheckTimestamp.SaveLastCheck();
        }
    }

    #region Component functions

    public override void OnStarting()
    {
    }

    public override void OnClientRemoved(IxledorNOWServiceClient.IxledorNOWClientData clientItem)
    {
        onClientRemove(clientItem);
    }

    public override void OnClientRescan(IxledorNOWServiceClient.IxledorNOWClientData cd)
    {
        if (!string.IsNullOrEmpty(cd.IP))
            scanner.rescan(cd.IP);
    }

    public override void OnRescanAll()
    {
        scanner.rescanAll();
    }


    public override void OnRescanIp(string ip)
    {
        QWCComponent qwc = null;

        lock (m_DisplayedClients)
        {
            // Keys are MAC strings, so looking up by IP only finds a match when the two are the
            // same string.
            m_DisplayedClients.TryGetValue(ip, out qwc);
        }

        if (qwc != null)
        {
            lock (qwc)
            {
                // No rescan while the item reports busy.
                if (qwc.getPhysicalComponent().isBusy())
                    return;
            }
        }

        scanner.rescan(ip);
    }

    public override void OnStopping()
    {
    }

    public override void OnPaused()
    {
    }
    #endregion
}
