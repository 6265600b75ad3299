using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using log4net;
using Ixledor.ServiceComms.IxledorNOWServiceClient;

/// <summary>
/// The dashboard window: the hotspot's state and the controls of the hotspot service. It polls the
/// service and hands each change to the tray icon (MainForm.OnStatusChanged) and to the tray menu.
/// </summary>
internal sealed class AsyncAction : Form
{
    private static readonly ILog log = LogManager.GetLogger(typeof(AsyncAction));

    public static bool IsRunning;
    private static AsyncAction instance;

    private readonly MainForm owner;
    private readonly LicenseManager licensing;

    private Label statusLabel;
    private Label messageLabel;
    private Label nameLabel;
    private Label sourceLabel;
    private Label clientsLabel;
    private Label upTimeLabel;
    // The device discovery panels are hosted here.
    private Panel devicePanels;
    private Timer pollTimer;

    // The service's state as last polled.
    private SharingStatus status = SharingStatus.ERROR;
    private HotspotSettings settings;
    private IxledorInfo info;
    private int clientCount;
    private NxDomainState dnsFilter;
    private bool serviceEnabled;
    private bool serviceAutoStart;
    private string handedState;

    public AsyncAction(MainForm owner, bool firstLaunch, LicenseManager licensing)
    {
        instance = this;
        this.owner = owner;
        this.licensing = licensing;
        InitializeComponent();
        if (UiOptionsStore.GetOptions().height > 0)
        {
            Height = UiOptionsStore.GetOptions().height;
        }
        NetworkScanManager.Start(devicePanels);
        SetNetworkScansDisabled(!UiOptionsStore.GetOptions().allowNetworkScans);
        // The handle lets other threads and the second-start hand-over BeginInvoke on the window
        // before it was ever shown.
        CreateHandle();
        IsRunning = true;
        pollTimer.Start();
    }

    private void InitializeComponent()
    {
        FlowLayoutPanel rows = new FlowLayoutPanel();
        rows.FlowDirection = FlowDirection.TopDown;
        rows.Dock = DockStyle.Top;
        rows.AutoSize = true;
        rows.Padding = new Padding(8);
        statusLabel = AddRow(rows);
        statusLabel.Font = new Font(Font, FontStyle.Bold);
        messageLabel = AddRow(rows);
        nameLabel = AddRow(rows);
        sourceLabel = AddRow(rows);
        clientsLabel = AddRow(rows);
        upTimeLabel = AddRow(rows);

        devicePanels = new Panel();
        devicePanels.Dock = DockStyle.Fill;

        pollTimer = new Timer();
        pollTimer.Interval = 2000;
        pollTimer.Tick += delegate { Poll(); };

        Text = AppInfo.GetTheme().NameShort;
        ClientSize = new Size(320, 360);
        StartPosition = FormStartPosition.CenterScreen;
        ShowInTaskbar = false;
        Controls.Add(devicePanels);
        Controls.Add(rows);
    }

    private static Label AddRow(FlowLayoutPanel rows)
    {
        Label label = new Label();
        label.AutoSize = true;
        rows.Controls.Add(label);
        return label;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            pollTimer.Dispose();
        }
        base.Dispose(disposing);
    }

    public static AsyncAction GetInstance() { return instance; }

    /// <summary>
    /// Reads the service's state, shows it, and hands a change on to the tray icon and menu.
    /// A stopped or unreachable service is an error with no hotspot.
    /// </summary>
    internal void Poll()
    {
        IxledorWCFClient client = new IxledorWCFClient();
        try
        {
            serviceEnabled = client.IsServiceEnabled();
            serviceAutoStart = client.IsServiceAutoStart();
            status = client.GetStatus();
            settings = client.GetSettings();
            info = client.GetInfo();
            dnsFilter = client.GetNxDomainState();
            clientCount = Array.FindAll(client.GetClients(), c => c.state == ClientState.Complete).Length;
        }
        catch (Exception e)
        {
            log.Debug(e.Message);
            status = SharingStatus.ERROR;
            info = null;
            clientCount = 0;
        }
        finally
        {
            client.Close();
        }
        ShowState();

        SharingMode mode = settings == null ? null : settings.currentAPMode;
        bool unprotected = mode != null && mode.enc == EncryptionMethod.NONE;
        string state = string.Join("|", status, mode == null ? "" : mode.mode.ToString(), unprotected, clientCount, dnsFilter, serviceEnabled, serviceAutoStart);
        if (state != handedState)
        {
            handedState = state;
            if (owner != null)
            {
                owner.OnStatusChanged(status, settings, unprotected, clientCount, 0);
            }
            TrayContextMenu.Instance().RefreshPausedState();
            TrayContextMenu.Instance().RefreshDnsFilterState();
            TrayContextMenu.Instance().RefreshServiceAutoState();
            TrayContextMenu.Instance().RefreshServiceEnabledState();
        }
    }

    private void ShowState()
    {
        statusLabel.Text = status.ToString();
        if (info == null)
        {
            nameLabel.Text = sourceLabel.Text = clientsLabel.Text = upTimeLabel.Text = string.Empty;
            return;
        }
        nameLabel.Text = info.hostName + StringTable.GetString(411621056) + info.ip;
        sourceLabel.Text = info.upstreamInterface == null ? string.Empty : StringTable.GetString(411691869) + info.upstreamInterface.Name;
        clientsLabel.Text = clientCount + StringTable.GetString(clientCount == 1 ? 411691664 : 411691774);
        TimeSpan upTime = new TimeSpan(info.upTime);
        upTimeLabel.Text = StringTable.GetString(411691853) + new TimeSpan(upTime.Days, upTime.Hours, upTime.Minutes, upTime.Seconds);
    }

    /// <summary>
    /// Keeps the dashboard's height for the next start.
    /// </summary>
    public void SaveConfig()
    {
        UiOptionsStore.GetOptions().height = Height;
    }

    public void ShowFirstLaunch() { ShowWindow(); }

    public void SetStatusText(string text) { messageLabel.Text = text; }

    public IxledorInfo GetHotspotInfo() { return info; }

    public HotspotSettings GetHotspotSettings() { return settings; }

    public int GetClientCount() { return clientCount; }

    public void ToggleVisibility()
    {
        if (Visible)
            HideWindow();
        else
            ShowWindow();
    }

    public void ShowWindow()
    {
        Show();
        WindowState = FormWindowState.Normal;
        Activate();
    }

    public void HideWindow() { Hide(); }

    /// <summary>
    /// Closing the window hides it; it closes for real when the program exits.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        if (e.CloseReason == CloseReason.UserClosing)
        {
            e.Cancel = true;
            HideWindow();
        }
        base.OnFormClosing(e);
    }

    public void showFromCcv() { ShowWindow(); }

    public void ShowInvalidThisComputerDialogFromCCV()
    {
        HtmlMessageForm.ShowMessage("This license is not valid for this computer.", true);
    }

    public void ShowMaxUsersDialogFromCCV()
    {
        HtmlMessageForm.ShowMessage("The most users this license allows are connected.", true);
    }

    public SharingStatus GetSharingStatus() { return status; }

    public bool IsPaused() { return status == SharingStatus.SHARING_PAUSED; }

    public void SetPaused(bool paused) { CallService(c => c.SetPaused(paused)); }

    public NxDomainState GetDnsFilterState() { return dnsFilter; }

    public void SetDnsFilterState(NxDomainState state) { CallService(c => c.SetNxDomainState(state)); }

    public bool IsServiceEnabled() { return serviceEnabled; }

    public void SetServiceEnabled(bool enabled) { CallService(c => c.SetServiceEnabled(enabled)); }

    public bool IsServiceAutoStart() { return serviceAutoStart; }

    public void SetServiceAutoStart(bool autoStart) { CallService(c => c.SetServiceAutoStart(autoStart)); }

    /// <summary>
    /// Hides the list of network machines while scans are off; the hotspot's clients stay.
    /// </summary>
    public void SetNetworkScansDisabled(bool disabled)
    {
        if (NetworkScanManager.GetInstance() != null)
            NetworkScanManager.GetInstance().GetListPanel().Visible = !disabled;
    }

    /// <summary>
    /// Runs on a worker thread; a failure goes to the caller. The next poll shows the result.
    /// </summary>
    public void RestartService()
    {
        IxledorWCFClient client = new IxledorWCFClient();
        try
        {
            client.RestartService();
        }
        finally
        {
            client.Close();
        }
    }

    private void CallService(Action<IxledorWCFClient> call)
    {
        IxledorWCFClient client = new IxledorWCFClient();
        try
        {
            call(client);
        }
        catch (Exception e)
        {
            log.Error(e.Message, e);
        }
        finally
        {
            client.Close();
        }
        Poll();
    }

    /// <summary>
    /// Lists the machine's ready drives, each item tagged with its DriveInfo.
    /// </summary>
    public static void FillDrivesMenu(ToolStripMenuItem drivesMenu)
    {
        drivesMenu.DropDownItems.Clear();
        foreach (DriveInfo drive in DriveInfo.GetDrives())
        {
            if (drive.IsReady)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(drive.Name);
                item.Tag = drive;
                drivesMenu.DropDownItems.Add(item);
            }
        }
    }

    /// <summary>
    /// Writes the hotspot's Wi-Fi settings to the drive as a Windows Connect Now file
    /// (SMRTNTKY\WSETTING.WFC), so another computer joins the hotspot from the drive.
    /// </summary>
    public static void WriteNetworkSettings(DriveInfo drive, HotspotSettings hotspot)
    {
        try
        {
            string folder = Path.Combine(drive.RootDirectory.FullName, "SMRTNTKY");
            Directory.CreateDirectory(folder);
            EncryptionMethod enc = hotspot.currentAPMode.enc;
            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(folder, "WSETTING.WFC"), xmlSettings))
            {
                writer.WriteStartElement("wirelessProfile", "http://www.microsoft.com/provisioning/WirelessProfile/2004");
                writer.WriteStartElement("config");
                writer.WriteElementString("configId", Guid.NewGuid().ToString().ToUpperInvariant());
                writer.WriteElementString("configAuthorId", Guid.NewGuid().ToString().ToUpperInvariant());
                writer.WriteElementString("configAuthor", AppInfo.GetTheme().NameShort);
                writer.WriteEndElement();
                writer.WriteElementString("ssid", hotspot.ssid);
                writer.WriteElementString("connectionType", "ESS");
                writer.WriteElementString("channel2Dot4", "0");
                writer.WriteElementString("channel5Dot0", "0");
                writer.WriteStartElement("primaryProfile");
                writer.WriteElementString("authentication", enc == EncryptionMethod.WPA ? "WPA2PSK" : "open");
                writer.WriteElementString("encryption", enc == EncryptionMethod.WPA ? "AES" : enc == EncryptionMethod.WEP ? "WEP" : "none");
                writer.WriteElementString("networkKey", hotspot.passphrase ?? string.Empty);
                writer.WriteElementString("keyProvidedAutomatically", "0");
                writer.WriteElementString("ieee802Dot1xEnabled", "0");
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
        catch (Exception ex)
        {
            Ixledor.Errors error = new Ixledor.Errors();
            error.errorText = "The hotspot's network settings could not be written to " + drive.Name;
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_WPS_WCN_CREATE;
            ErrorDialogs.ShowErrorDialog(error, AppInfo.GetTheme().NameShort, log, ex);
        }
    }
}
