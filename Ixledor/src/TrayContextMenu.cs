using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.IO;
using log4net;
using Ixledor.Plugin;
using Ixledor.Plugin.UI;
using Ixledor.Plugin.Settings;
using IxledorNOWServiceClient = Ixledor.ServiceComms.IxledorNOWServiceClient;
using Ixledor.ui.Options;

/// <summary>
/// Represents the context menu for the ixledor icon in the notification area of the Windows Task Bar
/// </summary>
sealed partial class TrayContextMenu : ContextMenuStrip
{
    //the menu
    ToolStripItem item_window = null;

    private ToolStripMenuItem item_show_popups;
    private ToolStripMenuItem item_active;
    private ToolStripMenuItem item_domains;
    private ToolStripMenuItem item_service_enabled;
    private ToolStripMenuItem item_service_auto;
    private ToolStripMenuItem item_drives;
    private ToolStripMenuItem item_idle_1_min;
    private ToolStripMenuItem item_idle_3_min;
    private ToolStripMenuItem item_idle_5_min;
    private ToolStripMenuItem item_idle_never;
    private ToolStripMenuItem item_access_icons;
    private ToolStripMenuItem item_network_scans;
    private ToolStripMenuItem item_file_sharing;

    //logger
    private static readonly ILog log = LogManager.GetLogger(typeof(TrayContextMenu));

    //keep a single instance for the application's life
    static TrayContextMenu instance = new TrayContextMenu();

    /// <summary>
    /// Every caller shares the one menu built when the class is first used, so the state shown in
    /// its items lives as long as the application.
    /// </summary>
    internal static TrayContextMenu Instance()
    {
        return instance;
    }

    /// <summary>
    /// Constructor for TrayContextMenu
    /// </summary>
    public TrayContextMenu()
    {
        //Add the menu items and set up the event handlers
        this.Items.Clear();

        this.Opening += new System.ComponentModel.CancelEventHandler(this.OnMenuOpening);

        item_window = new ToolStripMenuItem(StringTable.GetString(411610161) + AppInfo.GetTheme().NameShort, null, new EventHandler(this.OnWindowToggleClick));
        this.Items.Add(item_window);

        this.Items.Add(new ToolStripSeparator());

        ToolStripMenuItem settings_menu = new ToolStripMenuItem(StringTable.GetString(411610149));
        this.Items.Add(settings_menu);

        ToolStripMenuItem service_menu = new ToolStripMenuItem(StringTable.GetString(411611091));
        this.Items.Add(service_menu);

        item_show_popups = new ToolStripMenuItem(StringTable.GetString(411611083), null, new EventHandler(OnShowPopupsClick));
        RefreshShowPopupsState();
        settings_menu.DropDownItems.Add(item_show_popups);

        item_active = new ToolStripMenuItem(StringTable.GetString(411611112), null, new EventHandler(OnPauseClick));
        settings_menu.DropDownItems.Add(item_active);
        RefreshPausedState();

        item_access_icons = new ToolStripMenuItem(StringTable.GetString(411611020), null, new EventHandler(OnAccessIconsClick));
        settings_menu.DropDownItems.Add(item_access_icons);
        RefreshAccessIconsState();

        item_file_sharing = new ToolStripMenuItem(StringTable.GetString(411611053), null, new EventHandler(OnFileTransferClick));
        RefreshFileTransferState();
        service_menu.DropDownItems.Add(item_file_sharing);

        item_network_scans = new ToolStripMenuItem(StringTable.GetString(411610950), null, new EventHandler(OnNetworkScanClick));
        RefreshNetworkScanState();
        service_menu.DropDownItems.Add(item_network_scans);

        service_menu.DropDownItems.Add(new ToolStripSeparator());

        item_domains = new ToolStripMenuItem(StringTable.GetString(411611002), null, new EventHandler(OnDnsFilterClick));
        RefreshDnsFilterState();
        service_menu.DropDownItems.Add(item_domains);

        service_menu.DropDownItems.Add(new ToolStripSeparator());

        item_service_enabled = new ToolStripMenuItem(StringTable.GetString(411610898), null, new EventHandler(OnServiceEnabledClick));
        service_menu.DropDownItems.Add(item_service_enabled);

        item_service_auto = new ToolStripMenuItem(StringTable.GetString(411610892), null, new EventHandler(OnServiceAutoClick));
        service_menu.DropDownItems.Add(item_service_auto);

        // The enabled state is refreshed last because it also sets whether the auto item can be
        // clicked.
        RefreshServiceAutoState();
        RefreshServiceEnabledState();

        // The idle items exist only when this flag is set. Every other use of item_idle_* must
        // therefore stay inside this branch, or they are null.
        if (AppInfo.GetTheme().ShowIdleTimerSettings)
        {
            service_menu.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem idle_menu = new ToolStripMenuItem(StringTable.GetString(411610938));

            item_idle_1_min = new ToolStripMenuItem(StringTable.GetString(411610834), null, new EventHandler(OnIdle1MinClick));
            idle_menu.DropDownItems.Add(item_idle_1_min);
            item_idle_3_min = new ToolStripMenuItem(StringTable.GetString(411610819), null, new EventHandler(OnIdle3MinClick));
            idle_menu.DropDownItems.Add(item_idle_3_min);
            item_idle_5_min = new ToolStripMenuItem(StringTable.GetString(411610864), null, new EventHandler(OnIdle5MinClick));
            idle_menu.DropDownItems.Add(item_idle_5_min);
            item_idle_never = new ToolStripMenuItem(StringTable.GetString(411610849), null, new EventHandler(OnIdleNeverClick));
            idle_menu.DropDownItems.Add(item_idle_never);

            service_menu.DropDownItems.Add(idle_menu);
            RefreshIdleTimeoutState();
        }

        service_menu.DropDownItems.Add(StringTable.GetString(411610768), null, new EventHandler(OnFeedbackClick));

        /* Third Party Items */
        ToolStripMenuItem third_party_apps = new ToolStripMenuItem(StringTable.GetString(411610761));
        this.Items.Add(third_party_apps);
        try
        {
            AvailablePlugins available_plugins = PluginHostImpl.GetInstance().GetMenuPlugins();

            foreach (AvailablePlugin plugin in available_plugins)
            {
                try
                {
                    // The cast and add sit in their own try so a plugin whose instance is not an
                    // IMenuPlugin is logged and skipped without dropping the others.
                    IMenuPlugin menu_plugin = (IMenuPlugin)plugin.Instance;
                    this.Items.Add(menu_plugin.Menu);
                }
                catch (Exception e)
                {
                    log.Error(StringTable.GetString(411610808) + plugin.Instance.Name, e);
                }
            }
        }
        catch (Exception e)
        {
            // A failure to list the plugins leaves the submenu empty but still builds the rest of
            // the menu.
            log.Error(StringTable.GetString(411610689), e);
        }

        /* Other Menu Items */
        ToolStripMenuItem restart_item = new ToolStripMenuItem(StringTable.GetString(411610720), null, new EventHandler(OnRestartServiceClick));
        // Without licence feature 6 the restart item is still shown, greyed out with a suffix on
        // its text.
        if (!LicenseManager.GetInstance().IsFeatureEnabled(6))
        {
            restart_item.Enabled = false;
            restart_item.Text += StringTable.GetString(411610629);
        }
        third_party_apps.DropDownItems.Add(restart_item);

        item_drives = new ToolStripMenuItem(StringTable.GetString(411610672));
        item_drives.DropDownOpening += new EventHandler(OnDriveMenuOpening);
        item_drives.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.OnDriveItemClicked);
        // Filled once here as well: a submenu without items never opens, so it would never refill.
        AsyncAction.FillDrivesMenu(item_drives);
        third_party_apps.DropDownItems.Add(item_drives);

        this.Items.Add(new ToolStripSeparator());

        if (AppInfo.GetTheme().ShowUpdateCheck)
        {
            this.Items.Add(StringTable.GetString(411607506), null, new EventHandler(OnCheckUpdatesClick));
        }
        this.Items.Add(StringTable.GetString(411607498), null, new EventHandler(OnSupportClick));

        // The store entry is shown only when licence feature 11 is absent.
        if (!LicenseManager.GetInstance().IsFeatureEnabled(11))
        {
            this.Items.Add(StringTable.GetString(411607526), null, new EventHandler(OnStoreClick));
        }

        ToolStripMenuItem tool_help = new ToolStripMenuItem(StringTable.GetString(411607453));
        this.Items.Add(tool_help);

        if (Ixledor.Library.OS.IsAtLeastVista())
        {
            tool_help.DropDownItems.Add(StringTable.GetString(411607433), null, new System.EventHandler(OnOpenSystemToolAltClick));
        }

        if (Ixledor.Library.OS.IsAtLeastVista())
        {
            tool_help.DropDownItems.Add(StringTable.GetString(411607458), null, new System.EventHandler(OnOpenSystemToolClick));
        }

        tool_help.DropDownItems.Add(StringTable.GetString(411607386), null, new System.EventHandler(OnOpenUrlClick));

        ToolStripMenuItem help_items = new ToolStripMenuItem(StringTable.GetString(411607420));
        this.Items.Add(help_items);

        if (AppInfo.GetTheme().ShowHelp)
        {
            help_items.DropDownItems.Add(StringTable.GetString(411607393), null, new System.EventHandler(OnHelpClick));
        }

        help_items.DropDownItems.Add(StringTable.GetString(411607345) + AppInfo.GetTheme().NameShort, null, new System.EventHandler(OnOpenWebPageClick));
        help_items.DropDownItems.Add(StringTable.GetString(411607253), null, new System.EventHandler(OnLaunchWithOptionsClick));

        this.Items.Add(StringTable.GetString(411607293) + AppInfo.GetTheme().NameShort, null, new System.EventHandler(OnShowOptionsClick));
        this.Items.Add(StringTable.GetString(411607264), null, new System.EventHandler(OnShowDeviceListClick));
        this.Items.Add(StringTable.GetString(411607186) + AppInfo.GetTheme().NameShort, null, new System.EventHandler(OnShowAboutClick));
        this.Items.Add(new ToolStripSeparator());

        this.Items.Add(StringTable.GetString(411607169), null, new EventHandler(this.ConfirmAndExit));
    }

    /// <summary>
    /// Asks for confirmation while sharing is running, then exits
    /// </summary>
    public void ConfirmAndExit(object sender, EventArgs e)
    {

        // saveConfig ends up true only when sharing is running and the user answers Yes. When
        // sharing is stopped, or the user answers No, Exit receives false.
        bool saveConfig = true;
        switch (AsyncAction.GetInstance().GetSharingStatus())
        {
            case IxledorNOWServiceClient.SharingStatus.SHARING_ACTIVE:
                saveConfig = true;
                break;
            default:
                saveConfig = false;
                break;
        }

        if (saveConfig)
        {
            DialogResult result = MessageBox.Show(StringTable.GetString(411607178), StringTable.GetString(411607178), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

            saveConfig = (result == DialogResult.Yes);
        }

        MainForm.GetInstance().Exit(saveConfig);
    }

    /// <summary>
    /// Updates the text of the window item before the menu opens
    /// </summary>
    private void OnMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // The window can be shown or hidden from elsewhere, so the label is recomputed each time
        // the menu opens.
        if (AsyncAction.GetInstance().Visible)
        {
            item_window.Text = StringTable.GetString(411607214) + AppInfo.GetTheme().NameShort;
        }
        else
        {
            item_window.Text = StringTable.GetString(411607122) + AppInfo.GetTheme().NameShort;
        }
    }

    /// <summary>
    /// Handler to show or hide the main window
    /// </summary>
    public void OnWindowToggleClick(object sender, EventArgs e)
    {
        // The target may be null, and clicks arriving then are ignored.
        if (AsyncAction.GetInstance() == null)
        {
            return;
        }
        if (AsyncAction.GetInstance().Visible)
        {
            AsyncAction.GetInstance().HideWindow();
            return;
        }
        AsyncAction.GetInstance().ShowWindow();
    }

    private void OnFeedbackClick(object sender, EventArgs e)
    {
        FeedbackDialog dialog = new FeedbackDialog();
        dialog.ShowDialog();
    }

    private void OnDriveItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
        // Drive entries without a DriveInfo tag are ignored, so only real drives reach the call
        // below.
        if (e.ClickedItem.Tag == null)
        {
            return;
        }
        AsyncAction.WriteNetworkSettings((DriveInfo)e.ClickedItem.Tag, AsyncAction.GetInstance().GetHotspotSettings());
    }

    private void OnDriveMenuOpening(object sender, EventArgs e)
    {
        // The drive submenu is rebuilt every time it opens, so it reflects drives attached since
        // the last opening.
        AsyncAction.FillDrivesMenu(item_drives);
    }

    private void OnFileTransferClick(object sender, EventArgs e)
    {
        // The toggle is saved before the service changes. The service is started or stopped only
        // when its running state differs from the new setting.
        UiOptionsStore.GetOptions().allowFileTransfer = !UiOptionsStore.GetOptions().allowFileTransfer;
        UiOptionsStore.SaveOptions();
        FileTransferService service = FileTransferService.GetInstance();
        if (UiOptionsStore.GetOptions().allowFileTransfer && !service.IsRunning())
        {
            service.Start();
        }
        else if (!UiOptionsStore.GetOptions().allowFileTransfer && service.IsRunning())
        {
            service.Stop();
        }
        RefreshFileTransferState();
    }

    public void RefreshFileTransferState()
    {
        item_file_sharing.Checked = UiOptionsStore.GetOptions().allowFileTransfer;
        // Firewall rules follow the setting on every refresh, including the one made while the
        // menu is built.
        if (UiOptionsStore.GetOptions().allowFileTransfer)
        {
            FirewallRules.OpenFileTransferPort();
        }
        else
        {
            FirewallRules.CloseFileTransferPort();
        }
    }

    private void OnNetworkScanClick(object sender, EventArgs e)
    {
        UiOptionsStore.GetOptions().allowNetworkScans = !UiOptionsStore.GetOptions().allowNetworkScans;
        UiOptionsStore.SaveOptions();
        if (NetworkScanManager.GetInstance() != null)
        {
            NetworkScanManager.GetInstance().SetScansAllowed(UiOptionsStore.GetOptions().allowNetworkScans);
        }
        RefreshNetworkScanState();
    }

    public void RefreshNetworkScanState()
    {
        item_network_scans.Checked = UiOptionsStore.GetOptions().allowNetworkScans;
        if (AsyncAction.GetInstance() != null)
        {
            // The argument is the inverse of the tick.
            AsyncAction.GetInstance().SetNetworkScansDisabled(!item_network_scans.Checked);
        }
    }

    private void OnDnsFilterClick(object sender, EventArgs e)
    {
        if (AsyncAction.GetInstance() == null)
        {
            return;
        }
        // Any state other than ENABLED counts as off, so a click from that state turns filtering
        // on.
        if (AsyncAction.GetInstance().GetDnsFilterState() == IxledorNOWServiceClient.NxDomainState.ENABLED)
        {
            AsyncAction.GetInstance().SetDnsFilterState(IxledorNOWServiceClient.NxDomainState.DISABLED);
        }
        else
        {
            AsyncAction.GetInstance().SetDnsFilterState(IxledorNOWServiceClient.NxDomainState.ENABLED);
        }
        RefreshDnsFilterState();
    }

    public void RefreshDnsFilterState()
    {
        if (AsyncAction.GetInstance() == null)
        {
            return;
        }
        if (AsyncAction.GetInstance().GetDnsFilterState() == IxledorNOWServiceClient.NxDomainState.ENABLED)
        {
            item_domains.Checked = true;
            return;
        }
        item_domains.Checked = false;
    }

    private void OnServiceEnabledClick(object sender, EventArgs e)
    {
        if (AsyncAction.GetInstance() == null)
        {
            return;
        }
        if (AsyncAction.GetInstance().IsServiceEnabled())
        {
            AsyncAction.GetInstance().SetServiceEnabled(false);
        }
        else
        {
            AsyncAction.GetInstance().SetServiceEnabled(true);
        }
        RefreshServiceEnabledState();
    }

    private void OnServiceAutoClick(object sender, EventArgs e)
    {
        if (AsyncAction.GetInstance() == null)
        {
            return;
        }
        if (AsyncAction.GetInstance().IsServiceAutoStart())
        {
            AsyncAction.GetInstance().SetServiceAutoStart(false);
        }
        else
        {
            AsyncAction.GetInstance().SetServiceAutoStart(true);
        }
        RefreshServiceAutoState();
    }

    private void OnAccessIconsClick(object sender, EventArgs e)
    {
        UiOptionsStore.GetOptions().alwaysShowAccessIcons = !UiOptionsStore.GetOptions().alwaysShowAccessIcons;
        AccessIconSettings.SetAlwaysShow(UiOptionsStore.GetOptions().alwaysShowAccessIcons);
        UiOptionsStore.SaveOptions();
        RefreshAccessIconsState();
    }

    private void RefreshAccessIconsState()
    {
        if (UiOptionsStore.GetOptions().alwaysShowAccessIcons)
        {
            item_access_icons.Checked = true;
            return;
        }
        item_access_icons.Checked = false;
    }

    private void OnIdle1MinClick(object sender, EventArgs e)
    {
        this.SetIdleTimeout(1);
    }

    private void OnIdle3MinClick(object sender, EventArgs e)
    {
        this.SetIdleTimeout(3);
    }

    private void OnIdle5MinClick(object sender, EventArgs e)
    {
        this.SetIdleTimeout(5);
    }

    private void OnIdleNeverClick(object sender, EventArgs e)
    {
        // -1 is the stored value for "never"; the switch in RefreshIdleTimeoutState matches it
        // explicitly.
        this.SetIdleTimeout(-1);
    }

    private void SetIdleTimeout(int minutes)
    {
        UiOptionsStore.GetOptions().idleTimeoutMinutes = minutes;
        IdleMonitor.SetTimeout(minutes);
        UiOptionsStore.SaveOptions();
        RefreshIdleTimeoutState();
    }

    private void RefreshIdleTimeoutState()
    {
        switch (UiOptionsStore.GetOptions().idleTimeoutMinutes)
        {
            case 1:
                item_idle_1_min.Checked = true;
                item_idle_3_min.Checked = false;
                item_idle_5_min.Checked = false;
                item_idle_never.Checked = false;
                return;
            case 3:
                item_idle_1_min.Checked = false;
                item_idle_3_min.Checked = true;
                item_idle_5_min.Checked = false;
                item_idle_never.Checked = false;
                return;
            case 5:
                item_idle_1_min.Checked = false;
                item_idle_3_min.Checked = false;
                item_idle_5_min.Checked = true;
                item_idle_never.Checked = false;
                return;
            case -1:
                item_idle_1_min.Checked = false;
                item_idle_3_min.Checked = false;
                item_idle_5_min.Checked = false;
                item_idle_never.Checked = true;
                return;
            default:
                // A stored value that no menu item offers is replaced by the default from a fresh
                // IxledorUIOptions and saved. SetIdleTimeout then calls back into this method,
                // which ticks the matching item.
                this.SetIdleTimeout(new IxledorUIOptions().idleTimeoutMinutes);
                return;
        }
    }

    private void OnPauseClick(object sender, EventArgs e)
    {
        if (AsyncAction.GetInstance() == null)
        {
            return;
        }
        if (AsyncAction.GetInstance().IsPaused())
        {
            AsyncAction.GetInstance().SetPaused(false);
        }
        else
        {
            AsyncAction.GetInstance().SetPaused(true);
        }
        RefreshPausedState();
    }

    public void RefreshServiceEnabledState()
    {
        if (AsyncAction.GetInstance() == null)
        {
            return;
        }
        if (AsyncAction.GetInstance().IsServiceEnabled())
        {
            item_service_enabled.Checked = true;
            // Auto start can only be changed while the service is enabled; its tick is kept as it
            // is either way.
            item_service_auto.Enabled = true;
            return;
        }
        item_service_enabled.Checked = false;
        item_service_auto.Enabled = false;
    }

    public void RefreshServiceAutoState()
    {
        if (AsyncAction.GetInstance() == null)
        {
            return;
        }
        if (AsyncAction.GetInstance().IsServiceAutoStart())
        {
            item_service_auto.Checked = true;
            return;
        }
        item_service_auto.Checked = false;
    }

    private void OnShowPopupsClick(object sender, EventArgs e)
    {
        UiOptionsStore.GetOptions().showPopups = !UiOptionsStore.GetOptions().showPopups;
        RefreshShowPopupsState();
        UiOptionsStore.SaveOptions();
    }

    private void OnStoreClick(object sender, EventArgs e)
    {
        try
        {
            StorePurchaseController store = new StorePurchaseController();
            store.ShowStore();
            store.ShowWindow();
        }
        catch (Exception ex)
        {
            Ixledor.Errors error = new Ixledor.Errors();
            error.errorText = StringTable.GetString(411631182);
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_STORE_LAUNCH;
            ErrorDialogs.ShowErrorDialog(error, StringTable.GetString(411631202), log, ex);
        }
    }

    private void RefreshShowPopupsState()
    {
        if (UiOptionsStore.GetOptions().showPopups)
        {
            item_show_popups.Checked = true;
            return;
        }
        item_show_popups.Checked = false;
    }

    public void RefreshPausedState()
    {
        if (AsyncAction.GetInstance() == null)
        {
            return;
        }
        // A ticked item means not paused.
        item_active.Checked = !AsyncAction.GetInstance().IsPaused();
    }

    public void OnRestartServiceClick(object sender, EventArgs e)
    {
        try
        {
            // The work runs on its own thread so the UI thread is not held. This catch covers only
            // starting the thread; failures inside the work are caught in RestartServiceWorker.
            Thread thread = new Thread(new ThreadStart(RestartServiceWorker));
            thread.Start();
        }
        catch (Exception ex)
        {
            Ixledor.Errors error = new Ixledor.Errors();
            error.errorText = StringTable.GetString(411607110);
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_CLONE_LAUNCH;
            ErrorDialogs.ShowErrorDialog(error, StringTable.GetString(411607141), log, ex);
        }
    }

    public void OnCheckUpdatesClick(object sender, EventArgs e)
    {
        try
        {
            UpdateChecker.StartCheck(true);
        }
        catch (Exception ex)
        {
            Ixledor.Errors error = new Ixledor.Errors();
            error.errorText = StringTable.GetString(411607071);
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_UPDATE_CHECK;
            ErrorDialogs.ShowErrorDialog(error, StringTable.GetString(411607073), log, ex);
        }
    }

    public void OnLaunchWithArgsClick(object sender, EventArgs e)
    {
        string installDir = Ixledor.Library.Directories.Install;
        string path = installDir + StringTable.GetString(411619730);
        ProcessStartInfo info = new ProcessStartInfo();
        info.FileName = path;
        info.Arguments = StringTable.GetString(411608029);
        Process.Start(info);
    }

    public void OnLaunchWithOptionsClick(object sender, EventArgs e)
    {
        string installDir = Ixledor.Library.Directories.Install;
        string path = installDir + StringTable.GetString(411619730);
        ProcessStartInfo info = new ProcessStartInfo();
        info.FileName = path;
        info.Arguments = StringTable.GetString(411608000);
        Process.Start(info);
    }

    private void OnOpenWebPageClick(object sender, EventArgs e)
    {
        try
        {
            AppLauncher.ShowSlides(StringTable.GetString(411608055), true);
        }
        catch (Exception)
        {
        }
    }

    public void OnOpenSystemToolClick(object sender, EventArgs e)
    {
        try
        {
            // Only thread start failures land here; OpenSystemToolWorker reports its own errors.
            Thread thread = new Thread(new ThreadStart(OpenSystemToolWorker));
            thread.Start();
        }
        catch (Exception ex)
        {
            Ixledor.Errors error = new Ixledor.Errors();
            error.errorText = StringTable.GetString(411608036);
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_HELP_REMOTEASSISTANCE;
            ErrorDialogs.ShowErrorDialog(error, StringTable.GetString(411607951), log, ex);
        }
    }

    public void OnOpenSystemToolAltClick(object sender, EventArgs e)
    {
        try
        {
            // Only thread start failures land here; OpenSystemToolAltWorker reports its own
            // errors.
            Thread thread = new Thread(new ThreadStart(OpenSystemToolAltWorker));
            thread.Start();
        }
        catch (Exception ex)
        {
            Ixledor.Errors error = new Ixledor.Errors();
            error.errorText = StringTable.GetString(411607975);
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_HELP_CONFIGURATION;
            ErrorDialogs.ShowErrorDialog(error, StringTable.GetString(411607951), log, ex);
        }
    }

    public void OnOpenUrlClick(object sender, EventArgs e)
    {
        try
        {
            // Only thread start failures land here; OpenUrlWorker reports its own errors.
            Thread thread = new Thread(new ThreadStart(OpenUrlWorker));
            thread.Start();
        }
        catch (Exception ex)
        {
            Ixledor.Errors error = new Ixledor.Errors();
            error.errorText = StringTable.GetString(411607881);
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_HELP_NETWORKADAPTERS;
            ErrorDialogs.ShowErrorDialog(error, StringTable.GetString(411607951), log, ex);
        }
    }

    public void SendNotification(string first, string second)
    {
        LicenseDialog.ShowWithCredentials(first, second);
    }

    public void OnSupportClick(object sender, EventArgs e)
    {
        LicenseDialog.ShowDialog();
    }

    public void OnShowAboutClick(object sender, EventArgs e)
    {
        AboutDialog about = new AboutDialog();
        about.SetLicenseInfo(LicenseManager.GetInstance().GetEditionName(), LicenseManager.GetInstance().GetCustomerName());
        about.Show();
    }

    public void OnShowOptionsClick(object sender, EventArgs e)
    {
        SettingsDialog options = new SettingsDialog();
        options.ShowDialog();
        // ShowDialog does not dispose the form when it closes, so it is disposed here.
        options.Dispose();
    }

    public void OnShowDeviceListClick(object sender, EventArgs e)
    {
        FirewallRules.UpdateRules();
    }

    public void OnHelpClick(object sender, EventArgs e)
    {
        LaunchAppIfNotRunning();
    }

    public void LaunchAppIfNotRunning()
    {
        Process[] processes = Process.GetProcessesByName(StringTable.GetString(411619836));
        // The program is started only when no process with that name is running; otherwise the
        // user sees a message.
        if (processes.Length == 0)
        {
            string installDir = Ixledor.Library.Directories.Install;
            string path = installDir + StringTable.GetString(411619730);
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = path;
            Process.Start(info);
            return;
        }
        MessageBox.Show(StringTable.GetString(411619775));
    }

    public void OnReportProblemClick(object sender, EventArgs e)
    {
        string modifier = AppInfo.GetTheme().URLModifier;
        UrlBuilderState state = new UrlBuilderState();
        // The modifier part is appended only when a modifier is set, so an empty one adds nothing
        // to the URL.
        state.Url = StringTable.GetString(411625821)
            + Ixledor.BuildProps.Props.webSub
            + StringTable.GetString(411625795)
            + Ixledor.BuildProps.Props.baseUrl
            + StringTable.GetString(411607831)
            + (string.IsNullOrEmpty(modifier) ? string.Empty : StringTable.GetString(411625750) + modifier);
        try
        {
            // The URL is opened on a separate thread; the catch covers only starting that thread.
            Thread thread = new Thread(new ThreadStart(state.OpenUrl));
            thread.Start();
        }
        catch (Exception ex)
        {
            Ixledor.Errors error = new Ixledor.Errors();
            error.errorText = StringTable.GetString(411622768) + state.Url;
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_HELP_LAUNCH;
            ErrorDialogs.ShowErrorDialog(error, StringTable.GetString(411610141), log, ex);
        }
    }

    internal void SetDropDownEnabled(bool enabled)
    {
        // The drive item is null only before construction has finished.
        if (item_drives != null)
        {
            item_drives.Enabled = enabled;
        }
    }

    private static void RestartServiceWorker()
    {
        try
        {
            AsyncAction.GetInstance().RestartService();
        }
        catch (Exception ex)
        {
            Ixledor.Errors error = new Ixledor.Errors();
            error.errorText = StringTable.GetString(411607110);
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_CLONE_LAUNCH;
            ErrorDialogs.ShowErrorDialog(error, StringTable.GetString(411607141), log, ex);
        }
    }

    private static void OpenSystemToolWorker()
    {
        try
        {
            Process.Start(Environment.SystemDirectory + StringTable.GetString(411607809));
        }
        catch (Exception ex)
        {
            Ixledor.Errors error = new Ixledor.Errors();
            error.errorText = StringTable.GetString(411608036);
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_HELP_REMOTEASSISTANCE;
            ErrorDialogs.ShowErrorDialog(error, StringTable.GetString(411607951), log, ex);
        }
    }

    private static void OpenSystemToolAltWorker()
    {
        try
        {
            Process.Start(Environment.SystemDirectory + StringTable.GetString(411607857));
        }
        catch (Exception ex)
        {
            Ixledor.Errors error = new Ixledor.Errors();
            error.errorText = StringTable.GetString(411607975);
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_HELP_CONFIGURATION;
            ErrorDialogs.ShowErrorDialog(error, StringTable.GetString(411607951), log, ex);
        }
    }

    private static void OpenUrlWorker()
    {
        try
        {
            Process.Start(StringTable.GetString(411607853), StringTable.GetString(411607774));
        }
        catch (Exception ex)
        {
            Ixledor.Errors error = new Ixledor.Errors();
            error.errorText = StringTable.GetString(411607881);
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_HELP_NETWORKADAPTERS;
            ErrorDialogs.ShowErrorDialog(error, StringTable.GetString(411607951), log, ex);
        }
    }

    private sealed partial class UrlBuilderState
    {
        /// <summary>
        /// The URL is filled in before the thread starts and read by OpenUrl on that thread.
        /// </summary>
        public string Url;

        public UrlBuilderState()
        {
        }
    }
}
