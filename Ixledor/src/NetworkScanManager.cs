using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ixledor.UiElements;

/// <summary>
/// Runs the discovery components while network scans are allowed: the hotspot client list
/// (NetworkDeviceMonitor) and the machines on the network, all of them and those running this
/// program (DeviceDiscoveryController, FilteredDeviceDiscoveryController). It owns their panels.
/// </summary>
internal sealed class NetworkScanManager
{
    private static NetworkScanManager instance;

    private readonly ListPanel listPanel = new ListPanel();
    private readonly List<MoveableComponent> components = new List<MoveableComponent>();

    internal NetworkScanManager()
    {
        DevicePanelContainer.CreatePanels();
    }

    public static NetworkScanManager GetInstance() { return instance; }

    /// <summary>
    /// Shows the panels of connected clients, saved clients and network machines in host, on the
    /// UI thread, and starts the components; scans run if the options allow them.
    /// </summary>
    public static void Start(Control host)
    {
        NetworkScanManager manager = new NetworkScanManager();
        TableLayoutPanel panels = new TableLayoutPanel();
        panels.ColumnCount = 1;
        panels.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        panels.AutoScroll = true;
        panels.Dock = DockStyle.Fill;
        foreach (ListPanel panel in new[] { DevicePanelContainer.getConnectedPanel(), DevicePanelContainer.getSavedPanel(), manager.listPanel })
        {
            panel.AutoSize = true;
            panel.Dock = DockStyle.Top;
            panels.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            panels.Controls.Add(panel);
            // The components post to the panels from their threads, which needs the handles.
            IntPtr handle = panel.Handle;
        }
        host.Controls.Add(panels);
        panels.BringToFront();
        instance = manager;
        // The components post to the panels from their threads, so they start once the UI
        // thread runs its messages.
        manager.listPanel.BeginInvoke(new MethodInvoker(delegate
        {
            manager.components.Add(new NetworkDeviceMonitor(manager));
            manager.components.Add(new DeviceDiscoveryController(manager));
            manager.components.Add(new FilteredDeviceDiscoveryController(manager));
            manager.SetScansAllowed(UiOptionsStore.GetOptions().allowNetworkScans);
        }));
    }

    /// <summary>
    /// Starts the components' scans, or stops them.
    /// </summary>
    public void SetScansAllowed(bool allowScans)
    {
        foreach (MoveableComponent component in components)
        {
            if (allowScans)
                component.OnStarting();
            else
                component.OnStopping();
        }
    }

    public ListPanel GetListPanel() { return listPanel; }
}
