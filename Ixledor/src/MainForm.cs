/*
 * Runs a per-user, single-instance system-tray application. Main takes a named mutex. A second
 * process passes its command-line arguments to the first over an IPC remoting channel and quits.
 * The first process publishes a remotable singleton, builds the hidden MainForm, watches a control
 * directory for a file whose creation ends the app, and runs the message loop. The constructor
 * re-activates any stored license, builds the tray icon and dashboard, and may open a browser page
 * or license dialog. Status updates reach UpdateStatus on the UI thread, which sets the tray icon,
 * tooltip and balloons. Exit and Restart both go through Shutdown, which releases the channel,
 * saves options and frees the mutex.
 */
using log4net;
using System.IO;
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;
using System.Threading;
using Ixledor.ui;
using static Ixledor.BuildProps;
using Ixledor.ServiceComms.IxledorNOWServiceClient;
using Library = Ixledor.Library;

internal sealed partial class MainForm : Form
{
    private static readonly ILog log = LogManager.GetLogger(typeof(MainForm));

    private System.Windows.Forms.NotifyIcon trayIcon;
    /// <summary>
    /// Loaded once from an embedded manifest resource when the form is created. UpdateStatus loads
    /// the same resource name again for every error-like status.
    /// </summary>
    private System.Drawing.Icon defaultIcon = new System.Drawing.Icon(typeof(MainForm).Assembly.GetManifestResourceStream(StringTable.GetString(411570292)));
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Static and assigned in the constructor, so it stays null until MainForm has been built.
    /// UpdateStatus, ShowWelcomeTipIfNeeded, BuildStatusText and OnTrayIconClick all read it.
    /// </summary>
    public static AsyncAction dashboard = null;
    /// <summary>
    /// Status from the previous UpdateStatus call. A status balloon is shown only when the new
    /// status differs from this one.
    /// </summary>
    private SharingStatus lastStatus;
    /// <summary>
    /// One-shot flag for the "clients connected" balloon. It is cleared after that balloon is
    /// considered, and any non-active status arms it again.
    /// </summary>
    private bool showClientBalloon = true;
    /// <summary>
    /// One-shot flag for the warnings balloon. It is cleared once a warning balloon is considered,
    /// and armed again only when the unacknowledged warning count falls back to zero.
    /// </summary>
    private bool showWarningBalloon = true;
    /// <summary>
    /// Starts true in the constructor. Any status or client balloon clears it, so the welcome tip
    /// appears only if nothing else was shown first.
    /// </summary>
    private bool showWelcomeTip;
    private ContextMenuStrip trayMenu;
    /// <summary>
    /// Written on every tray-icon click, whichever button was used. They are public so other code
    /// can position UI near the click.
    /// </summary>
    public int lastClickX;
    public int lastClickY;
    /// <summary>
    /// Counts UpdateStatus calls and stops counting at 13. The tray icon is recreated exactly once,
    /// on the 12th call, unless the user clicked the icon or balloon before then.
    /// </summary>
    private int statusUpdateCount = 0;
    private bool trayClicked = false;
    /// <summary>
    /// Once set, every later tooltip and balloon gets an extra text appended through tipText.
    /// </summary>
    private bool trayIconRecreated = false;
    /// <summary>
    /// Named per-machine mutex, held only by the primary instance. It is released in Shutdown and
    /// again after Application.Run returns.
    /// </summary>
    private static Mutex instanceMutex = null;
    /// <summary>
    /// Set in Main just before Application.Run. The control-file handler relies on it to marshal
    /// Exit, and GetInstance returns null until it is set.
    /// </summary>
    private static MainForm instance = null;
    private static MyRemotableObject remoteObject = null;
    /// <summary>
    /// Registered in Main and unregistered in Shutdown. Unregistering stops later instances from
    /// handing their arguments to this process.
    /// </summary>
    private static IpcChannel serverChannel = null;
    public LicenseManager licensing;

    /// <summary>
    /// Last segment of the Windows identity. It prefixes the pipe names so instances run by
    /// different users use separate channels.
    /// </summary>
    private static string userName;
    public static MainForm GetInstance() { return instance; }

    /// <summary>
    /// A first launch is also assumed when no options have been saved yet; see the OR-assignment
    /// below.
    /// </summary>
    public MainForm(bool bFirstLaunch)
    {
        showWelcomeTip = true;

        bool bNoSavedOptions = !UiOptionsStore.HasSavedOptions();
        // Default result, used when no stored license exists. kd is read later for the URL's
        // status field and for the expiry checks.
        LicenseManager.ValidationResult kd = new LicenseManager.ValidationResult();
        //check the license to see if it is valid on startup
        bFirstLaunch |= bNoSavedOptions;
        this.licensing = LicenseManager.GetInstance();

        if (!UiOptionsStore.GetOptions().license.Equals(string.Empty))
        {
            // Re-activates the saved key with the saved email. The result decides both the
            // registry email sync and which license UI appears further down.
            kd = this.licensing.Activate(UiOptionsStore.GetOptions().license, UiOptionsStore.GetOptions().email);
            if (kd.IsValid && kd.Status == LicenseStatus.VALID)
            {
                //make sure our email address is still in the registry

                try
                {
                    // The email is rewritten only when it is non-null and differs from the stored
                    // HKCU value. Registry failures are logged at debug level and do not stop
                    // start-up.
                    if (UiOptionsStore.GetOptions().email != null && !UiOptionsStore.GetOptions().email.Equals(Library.Registry.ReadString(Microsoft.Win32.Registry.CurrentUser, StringTable.GetString(411601463), StringTable.GetString(411570205))))
                    {
                        Library.Registry.WriteString(Microsoft.Win32.Registry.CurrentUser, StringTable.GetString(411601463), StringTable.GetString(411570205), UiOptionsStore.GetOptions().email);
                    }
                }
                catch (Exception e)
                {
                    log.Debug(StringTable.GetString(411570190) + e.ToString());
                }

            }

        }

        // Each status-change notification from the license manager goes to OnLicenseStatusChanged,
        // which handles it on a new thread.
        licensing.AddStatusListener(new LicenseManager.StatusChangedHandler(this.OnLicenseStatusChanged));

        AccessIconSettings.SetAlwaysShow(UiOptionsStore.GetOptions().alwaysShowAccessIcons);
        // The file transfer service is started only when the saved options allow it. Otherwise it
        // is left untouched.
        if (UiOptionsStore.GetOptions().allowFileTransfer)
            FileTransferService.GetInstance().Start();

        log.Debug(StringTable.GetString(411571156));



        //build the context menu
        InitializeComponent();
        log.Debug(StringTable.GetString(411571195));

        //create the launchpad form
        dashboard = new AsyncAction(this, bFirstLaunch, this.licensing);
        log.Debug(StringTable.GetString(411571125));

        //hide the form until the tray icon is clicked
        this.Hide();

        log.Debug(StringTable.GetString(411571117));

        //set the icon in the system tray
        SetupTrayIcon(bFirstLaunch);

        log.Debug(StringTable.GetString(411571056));

        UpdateChecker.StartCheck(false);


        if (bFirstLaunch)
        {
            dashboard.ShowFirstLaunch();

            // Edition 1 may show the start-up slides, depending on a theme flag, and ignores any
            // failure doing so. Other editions make sure the service is running and report when no
            // license key exists.
            if (this.licensing.GetEdition() == 1)
            {
                if (AppInfo.GetTheme().LicenseDialogStartup)
                    try
                    {
                        AppLauncher.ShowSlides(StringTable.GetString(411570946), true, true);
                    }
                    catch (Exception) { }
            }
            else
            {
                ServiceStarter.EnsureStarted();

                //we need to show the dashboad if there is no license
                if (string.IsNullOrEmpty(LicenseManager.GetInstance().GetLicenseKey()))
                {
                    Reporter.Report(StringTable.GetString(411575048));
                }

            }
        }

        //check to see if we have valid account info
        if (!UiOptionsStore.GetOptions().license.Equals(string.Empty))
        {
            //make sure we have some interface
            bool bInterface = !(string.IsNullOrEmpty(Library.Network.Adapter.Information.GetBestIntefaceGuidForRoute(StringTable.GetString(411581336))));

            string registrationUrl = StringTable.GetString(411625821) + Props.webSub + StringTable.GetString(411625795) + Props.baseUrl + StringTable.GetString(411571005);

            string modURL = AppInfo.GetTheme().URLModifier;
            // Stays zero when the install date cannot be read or parsed, so the URL then reports 0
            // days.
            TimeSpan tsSinceInstall = new TimeSpan(0);

            try
            {
                string installDate = Library.Registry.ReadString(Microsoft.Win32.Registry.LocalMachine, StringTable.GetString(411601463), StringTable.GetString(411601449));
                // DateTime.Parse uses the current culture to read the registry string.
                tsSinceInstall = DateTime.Now - DateTime.Parse(installDate);

            }
            catch (Exception) { }

            string vestaModLicenseLoc = Library.Registry.ReadString(Microsoft.Win32.Registry.LocalMachine, StringTable.GetString(411601463), StringTable.GetString(411602395));

            // Appends the edition, license status and days since install. The modifier and
            // vestaModLicenseLoc parts are added only when they are non-empty; when both are empty
            // the URL carries just the edition, status and days.
            string url = registrationUrl + StringTable.GetString(411602382) + licensing.GetEdition() + StringTable.GetString(411602416) + kd.Status.ToString()
                            + (string.IsNullOrEmpty(modURL) ? string.Empty : StringTable.GetString(411602405) + modURL)
                            + StringTable.GetString(411602411) + tsSinceInstall.Days
                            + (string.IsNullOrEmpty(vestaModLicenseLoc) ? string.Empty : StringTable.GetString(411602333) + vestaModLicenseLoc);

            //if the license is not valid, we should let the user know
            if (!kd.IsValid)
            {
                // An invalid license opens the web page only for GRACE_PERIOD or EXPIRED and only
                // when bInterface is true. Any other invalid status, or no interface, falls back
                // to LicenseDialog.
                if (bInterface && (kd.Status == LicenseStatus.GRACE_PERIOD || kd.Status == LicenseStatus.EXPIRED))
                {
                    Ixledor.UiElements.web.BrowserWindow wkForm = new Ixledor.UiElements.web.BrowserWindow();
                    wkForm.goTo(url);
                    wkForm.Show();
                }
                else
                {
                    LicenseDialog.ShowDialog();
                }
            }
            //if it is about to expire we should inform the user
            else if (kd.Status == LicenseStatus.SOON_TO_EXPIRE)
            {
                if (bInterface)
                {
                    Ixledor.UiElements.web.BrowserWindow wkForm = new Ixledor.UiElements.web.BrowserWindow();
                    wkForm.goTo(url);
                    wkForm.Show();
                }
                else
                {
                    LicenseDialog.ShowDialog();
                }
            }
        }


        // The license key is reported only for editions other than 1 and only when a key is
        // present.
        if (licensing.GetEdition() != 1 && !string.IsNullOrEmpty(LicenseManager.GetInstance().GetLicenseKey()))
        {
            Reporter.ReportLicense(LicenseManager.GetInstance().GetLicenseKey());
        }

        Reporter.ReportEvent(StringTable.GetString(411570991));

        // The idle timeout comes from the saved options in minutes and is applied before the
        // monitor starts.
        IdleMonitor.SetTimeout(UiOptionsStore.GetOptions().idleTimeoutMinutes);
        IdleMonitor.Start();
    }

    /// <summary>
    /// The components container owns the NotifyIcon. Disposing it removes the icon from the
    /// notification area, and this disposes whichever container is current after RecreateTrayIcon.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the tray icon inside components with the shared TrayContextMenu. The form itself
    /// becomes an 8x7, fully transparent, disabled tool window with no taskbar entry, so only the
    /// tray icon is visible.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
        this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
        this.trayMenu = TrayContextMenu.Instance();
        this.SuspendLayout();
        // 
        // notifyicon1
        // 
        this.trayIcon.ContextMenuStrip = this.trayMenu;
        this.trayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject(StringTable.GetString(411570899))));
        this.trayIcon.Text = AppInfo.GetTheme().NameShort + StringTable.GetString(411570891);
        this.trayIcon.Visible = true;

        this.trayMenu.Name = StringTable.GetString(411570833);
        this.trayMenu.Size = new System.Drawing.Size(61, 4);
        // 
        // ui
        // 

        this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.ClientSize = new System.Drawing.Size(8, 7);
        this.ControlBox = false;
        this.Enabled = false;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.GetString(411570825);
        this.Opacity = 0;
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        this.Load += new System.EventHandler(this.MainForm_Load);
        this.ResumeLayout(false);
    }




    /// <summary>
    /// WinForms and the clipboard/COM features it uses need the main thread in a single-threaded
    /// apartment.
    /// </summary>
    [STAThread]
    public static void Main(string[] sArgs)
    {
        // log4net reads its settings from the application configuration before anything is logged.
        log4net.Config.XmlConfigurator.Configure();
        Thread.CurrentThread.Name = StringTable.GetString(411570879);
        // A return value of 2 shows a message naming the product and stops; any other value
        // continues start-up.
        int status = Library.Commands.ExecuteCommand(StringTable.GetString(411570848));

        if (status == 2)
        {
            MessageBox.Show(StringTable.GetString(411570805) + AppInfo.GetTheme().NameShort + StringTable.GetString(411625795));
            // No message loop is running yet, so the return below is what ends Main.
            Application.Exit();
            return;
        }

        bool bFirstLaunch = false;
        bool bRunning = false;

        log.Info(StringTable.GetString(411570726) + Props.FullVersionStr + StringTable.GetString(411592941) + System.DateTime.Now.ToLongDateString());

        //determine who we are
        string sWho = WindowsIdentity.GetCurrent().Name;
        string[] sTokens = sWho.Split(new char[] { '\\' });

        userName = sTokens[sTokens.Length - 1];

        // The out flag is Mutex's createdNew. Despite its name, bRunning is true when this process
        // is the first instance and now owns the mutex.
        instanceMutex = new Mutex(true, StringTable.GetString(411571653), out bRunning);

        if (!bRunning)
        {
            log.Debug(StringTable.GetString(411571696));

            bool bHandedOver = false;

            try
            {
                //connect applet to first instance
                string sPipeName = userName + StringTable.GetString(411571598);

                // Client-side channel under a separate per-user name. It is registered with
                // security enabled so the proxy below can call the server.
                IpcChannel ipcClientChannel = new IpcChannel(sPipeName);

                ChannelServices.RegisterChannel(ipcClientChannel, true);
                Type requiredType = typeof(MyRemotableObject);

                string serverName = userName + StringTable.GetString(411571645);

                // The URL has to name the same server channel and object URI that the primary
                // instance registers further down in Main.
                string host = StringTable.GetString(411592759) + serverName + StringTable.GetString(411571617);
                log.Debug(StringTable.GetString(411571539) + host);

                // Activator.GetObject only builds a proxy. The Show call is the first point that
                // contacts the server, and it throws if nothing is listening.
                MyRemotableObject myHandle =
                    (MyRemotableObject)
                    Activator.GetObject(requiredType,
                                        host);

                myHandle.Show(sArgs);
                // Set only after Show returns, so any failure leaves this process free to try to
                // take over as primary.
                bHandedOver = true;
            }
            catch (Exception)
            {
                log.Debug(StringTable.GetString(411571523));
            }

            if (bHandedOver)
            {
                return;
            }

            //try to wait for the Mutex to be free, if the first instance holding the mutex goes away,
            //we will become the top level instance       
            bRunning = instanceMutex.WaitOne(6000, false);

            // The mutex is still held, so one more handoff is tried through the client channel
            // registered above. The process returns either way.
            if (!bRunning)
            {
                log.Debug(StringTable.GetString(411571696));
                try
                {
                    //connect applet to first instance
                    Type requiredType = typeof(MyRemotableObject);

                    string serverName = userName + StringTable.GetString(411571645);

                    string host = StringTable.GetString(411592759) + serverName + StringTable.GetString(411571617);
                    log.Debug(StringTable.GetString(411571539) + host);

                    MyRemotableObject myHandle =
                        (MyRemotableObject)
                        Activator.GetObject(requiredType,
                                            host);

                    myHandle.Show(sArgs);
                }
                catch (Exception e)
                {
                    log.Error(StringTable.GetString(411571460), e);
                }

                return;
            }

        }

        // Must run before any form is created for visual styles to apply to it.
        Application.EnableVisualStyles();

        log.Debug(StringTable.GetString(411571421));

        try
        {
            // The remoting setup below is wrapped in a try. If it fails, the error is logged and
            // the app still runs, but later instances cannot hand off to it.
            remoteObject = new MyRemotableObject();
            //remoting setup work
            string serverName = userName + StringTable.GetString(411571645);

            //create the server Pipe
            serverChannel = new IpcChannel(serverName);
            // The server channel name is userName plus the same suffix that secondary instances
            // build into their host URL.
            ChannelServices.RegisterChannel(serverChannel, true);
            Type requiredType = Type.GetType(StringTable.GetString(411571429));
            // Singleton mode makes every remote call from later instances go to one server object.
            RemotingConfiguration.RegisterWellKnownServiceType(requiredType, StringTable.GetString(411626257), WellKnownObjectMode.Singleton);
        }
        catch (Exception e)
        {
            log.Error(StringTable.GetString(411570879), e);
        }

        // Only the first argument is checked, against a fixed marker string, to force first-launch
        // behaviour.
        if (sArgs.Length > 0 && sArgs[0].Equals(StringTable.GetString(411571331)))
        {
            bFirstLaunch = true;
        }

        // Error dialogs are set up before the constructor runs, because the constructor may
        // already show license UI.
        ErrorDialogs.Initialize();

        // The whole constructor runs here, including any license dialog or browser window, before
        // the message loop starts.
        instance = new MainForm(bFirstLaunch);


        //remove starter control file if it is there
        try
        {
            // A file left over from an earlier run is removed, so that creating it again later
            // raises the watcher's Created event.
            System.IO.File.Delete(Library.Directories.Control + StringTable.GetString(411571383));
        }
        catch (Exception) { }

        try
        {
            // FileSystemWatcher rejects a Path that does not exist, so the directory is created
            // first.
            if (!System.IO.Directory.Exists(Library.Directories.Control))
            {
                System.IO.Directory.CreateDirectory(Library.Directories.Control);
            }

            System.IO.FileSystemWatcher watcher = new System.IO.FileSystemWatcher();

            watcher.Path = Library.Directories.Control;

            watcher.Filter = StringTable.GetString(411571364);

            // Created fires on a worker thread. That is why OnControlFileCreated marshals Exit to
            // the form.
            watcher.Created += new FileSystemEventHandler(OnControlFileCreated);

            watcher.EnableRaisingEvents = true;
        }
        catch (Exception) { }

        // Blocks until Exit or Restart ends the message loop.
        Application.Run(instance);


        try
        {
            // Shutdown may already have released the mutex. A second release then throws, and that
            // exception is ignored.
            instanceMutex.ReleaseMutex();
        }
        catch (Exception) { }

        log.Info(StringTable.GetString(411571370) + Props.FullVersionStr + StringTable.GetString(411592941) + System.DateTime.Now.ToLongDateString());
    }

    private void OnLicenseStatusChanged(int delay)
    {
        // Each notification gets its own thread, which carries the delay and this form.
        ThreadStarter starter = new ThreadStarter();
        starter.delay = delay;
        starter.owner = this;
        Thread thread = new Thread(new ThreadStart(starter.Run));
        thread.Name = StringTable.GetString(411571276);
        thread.Start();
    }

    /// <summary>
    /// Copies the current key and customer name from the license manager into the saved options
    /// (the customer name goes into the email field), updates the registry according to edition,
    /// saves, and restarts when the key changed.
    /// </summary>
    private void ApplyLicenseChange(int delay)
    {
        bool bLicenseChange = false;

        string license = UiOptionsStore.GetOptions().license;
        string newLicense = licensing.GetLicenseKey();
        string newEmail = licensing.GetCustomerName();

        UiOptionsStore.GetOptions().license = newLicense;
        UiOptionsStore.GetOptions().email = newEmail;

        // Edition 1 deletes two HKCU values and resets the default client access rights to allow
        // both Internet and Local through the service client.
        if (licensing.GetEdition() == 1)
        {
            //delete liscense from HKCU as well if it exists
            try
            {
                Console.WriteLine(StringTable.GetString(411571320));

                Library.Registry.DeleteKey(Microsoft.Win32.Registry.CurrentUser, StringTable.GetString(411571209), StringTable.GetString(411571235));
                Library.Registry.DeleteKey(Microsoft.Win32.Registry.CurrentUser, StringTable.GetString(411571209), StringTable.GetString(411572191));
            }
            catch (Exception e) { log.Debug(StringTable.GetString(411572214) + e.ToString()); }

            IxledorWCFClient client = null;
            try
            {
                client = new IxledorWCFClient();
                ClientAccessRights rights = new ClientAccessRights();
                rights.Internet = true;
                rights.Local = true;
                client.SetDefaultClientAccessRightsRecursive(rights);
            }
            catch (Exception)
            {
                // If creating the client or the call fails, Close is tried first. Abort is used if
                // Close throws, because a faulted WCF channel cannot be closed normally.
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
                    {
                        client.Abort();
                        client = null;
                    }
                }
            }
        }
        else
        {
            try
            {
                // Other editions write a fixed value plus the new email under the product key.
                // Each write logs and continues on failure.
                Library.Registry.WriteString(Microsoft.Win32.Registry.CurrentUser, StringTable.GetString(411601463), StringTable.GetString(411571235), StringTable.GetString(411609230));
            }
            catch (Exception e) { log.Debug(StringTable.GetString(411570190) + e.ToString()); }

            try
            {
                Library.Registry.WriteString(Microsoft.Win32.Registry.CurrentUser, StringTable.GetString(411601463), StringTable.GetString(411570205), newEmail);
            }
            catch (Exception e) { log.Debug(StringTable.GetString(411570190) + e.ToString()); }


        }




        // Options are saved before the comparison below, so the new key persists even when no
        // restart follows.
        UiOptionsStore.SaveOptions();

        // A restart follows only when there was an old key and it differs from the new one. For
        // example, "A" to "B" restarts, a null old key never does, and a non-null old key with a
        // null new key does.
        if (license != null)
        {
            if (!license.Equals(newLicense))
            {
                bLicenseChange = true;
            }
        }
        else
        {
            bLicenseChange = false;
        }

        if (bLicenseChange)
        {
            // Days since install are measured here from the install directory's creation time, not
            // from the registry date used in the constructor.
            System.DateTime oCreation = System.IO.File.GetCreationTime(Library.Directories.Install);
            Reporter.ReportDaysSinceInstall((System.DateTime.Now - oCreation).Days);
            // Application.Restart relaunches with the original command line. The true argument is
            // only logged by Restart.
            Restart(true);
        }

    }


    /// <summary>
    /// This function will close the launchpad display and release the application resources
    /// </summary>
    private void Shutdown(bool bSaveConfig)
    {

        // Unregistering first means later instances fail to hand off and fall back to waiting on
        // the mutex.
        if (serverChannel != null)
        {
            try { ChannelServices.UnregisterChannel(serverChannel); }
            catch (Exception) { }
        }


        // The tray icon is hidden explicitly so it does not linger in the notification area after
        // the process ends.
        if (trayIcon != null)
        {
            trayIcon.Visible = false;
        }

        AsyncAction.IsRunning = false;

        // Dashboard configuration is saved only when requested, but UI options are always saved.
        if (bSaveConfig)
        {
            AsyncAction.GetInstance().SaveConfig();
        }

        UiOptionsStore.SaveOptions();
        IdleMonitor.Stop();

        // The mutex is released last, so an instance waiting on it takes over only after all state
        // has been saved.
        try
        {
            instanceMutex.ReleaseMutex();
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Calls Shutdown and then Application.Exit, which closes the forms and lets Application.Run in
    /// Main return.
    /// </summary>
    public void Exit(bool bSaveConfig)
    {
        log.Debug(StringTable.GetString(411572124) + bSaveConfig.ToString());

        this.Shutdown(bSaveConfig);

        log.Debug(StringTable.GetString(411572147));

        Application.Exit();
    }

    /// <summary>
    /// This function will close the launchpad display and restart the application
    /// </summary>
    public void Restart(bool bFirstLaunch)
    {
        // License changes arrive on a worker thread. BeginInvoke queues this same method on the UI
        // thread and returns at once.
        if (this.InvokeRequired)
        {
            BoolCallback method = new BoolCallback(Restart);
            this.BeginInvoke(method, new object[] { bFirstLaunch });
        }
        else
        {
            log.Debug(StringTable.GetString(411572062) + bFirstLaunch.ToString());

            // Passes false, so dashboard configuration is not saved before the relaunch; UI
            // options still are.
            this.Shutdown(false);

            log.Debug(StringTable.GetString(411572094));

            Application.Restart();
        }
    }


    /// <summary>
    /// This method handle the ballon tip click event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ea"></param>        
    public void OnBalloonClicked(object sender, EventArgs ea)
    {
        trayClicked = true;
        TrayContextMenu.Instance().OnWindowToggleClick(sender, ea);
    }


    /// <summary>
    /// Keeps the current icon image, or falls back to the designer resource when there is none. The
    /// old NotifyIcon is disposed and a new one is built in a fresh container with the same menu
    /// and handlers.
    /// </summary>
    private void RecreateTrayIcon()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));


        System.Drawing.Icon icon = trayIcon.Icon;

        if (icon == null)
        {
            icon = ((System.Drawing.Icon)(resources.GetObject(StringTable.GetString(411570899))));
        }

        trayIcon.Visible = false;
        // Disposing removes the old icon from the notification area before the replacement becomes
        // visible.
        trayIcon.Dispose();
        trayIcon = null;


        this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);

        trayIcon.ContextMenuStrip = this.trayMenu;

        trayIcon.Icon = icon;
        // The new NotifyIcon has no handlers yet, so each one is attached again here. Its tooltip
        // is set later through forceTooltip.
        AttachClickHandler();

        trayIcon.Visible = true;
        trayIcon.BalloonTipClicked += new EventHandler(this.OnBalloonClicked);

    }

    /// <summary>
    /// Sets the tray icon 
    /// </summary>
    private void SetupTrayIcon(bool bfirstlaunch)
    {
        if (trayIcon == null)
        {
            log.Debug(StringTable.GetString(411571992));
        }

        // Replaces the icon that InitializeComponent set with the preloaded defaultIcon and adds
        // the product name to the tooltip.
        trayIcon.Icon = defaultIcon;
        trayIcon.Text = AppInfo.GetTheme().NameShort + StringTable.GetString(411572026);
        trayIcon.Visible = true;
        trayIcon.BalloonTipClicked += new EventHandler(TrayContextMenu.Instance().OnWindowToggleClick);
        AttachClickHandler();

    }
    /// <summary>
    /// Uses +=, so each call adds another handler. Only newly created NotifyIcons should get it.
    /// </summary>
    private void AttachClickHandler()
    {
        trayIcon.MouseClick += new MouseEventHandler(this.OnTrayIconClick);
    }

    /// <summary>
    /// Updates the tray icon status
    /// </summary>
    /// <param name="ss"></param>
    public void OnStatusChanged(SharingStatus ss, HotspotSettings hp, bool unprotected, int clientCount, int unAckWarningCount)
    {
        try
        {
            if (this.InvokeRequired)
            {
                StatusChangedCallback callback = new StatusChangedCallback(UpdateStatus);
                this.BeginInvoke(callback, new object[] { ss, hp, unprotected, clientCount, unAckWarningCount });
            }
            else
            {
                UpdateStatus(ss, hp, unprotected, clientCount, unAckWarningCount);
            }
        }
        catch (Exception e)
        {
            log.Error(StringTable.GetString(411571934), e);
        }
    }

    public void UpdateStatus(SharingStatus ss, HotspotSettings hp, bool unprotected, int clientCount, int unAckWarningCount)
    {
        string tipTitle = string.Empty;
        string tipText = string.Empty;

        // Trace: calls 1 to 12 raise the count to 12, and the 12th call recreates the icon if
        // trayClicked is false. The 13th call raises it to 13, after which the block never runs
        // again.
        if (statusUpdateCount <= 12)
        {
            statusUpdateCount++;
            if (statusUpdateCount == 12 && !trayClicked)
            {
                trayIconRecreated = true;
                RecreateTrayIcon();
            }
        }

        if (trayIconRecreated)
            tipText = StringTable.GetString(411571952);

        bool bIsRouter = false;

        // Router mode means the current access point mode is a Wi-Fi or wired hotspot. Only then
        // is the tray menu's drop-down enabled while sharing is active.
        if (hp != null && hp.currentAPMode != null)
        {
            if (hp.currentAPMode.mode == SharingType.WIFI_HOTSPOT || hp.currentAPMode.mode == SharingType.WIRED_HOTSPOT)
                bIsRouter = true;
        }

        switch (ss)
        {
            // The five non-active statuses share one pattern: the error icon resource, a
            // product-name tooltip with a status-specific text, the client balloon armed again,
            // and the drop-down disabled. Statuses not listed leave the icon and tooltip
            // unchanged.
            case SharingStatus.HOTSPOT_DRIVER_ERROR:
                tipTitle = StringTable.GetString(411571963);
                if (trayIcon != null)
                {
                    trayIcon.Icon = new System.Drawing.Icon(typeof(MainForm).Assembly.GetManifestResourceStream(StringTable.GetString(411570292)));
                    forceTooltip(trayIcon, AppInfo.GetTheme().NameShort + StringTable.GetString(411571852) + tipText);
                }
                this.showClientBalloon = true;
                TrayContextMenu.Instance().SetDropDownEnabled(false);
                break;
            case SharingStatus.DRIVER_ERROR:
                tipTitle = StringTable.GetString(411571827);
                if (trayIcon != null)
                {
                    trayIcon.Icon = new System.Drawing.Icon(typeof(MainForm).Assembly.GetManifestResourceStream(StringTable.GetString(411570292)));
                    forceTooltip(trayIcon, AppInfo.GetTheme().NameShort + StringTable.GetString(411571817) + tipText);
                }
                this.showClientBalloon = true;
                TrayContextMenu.Instance().SetDropDownEnabled(false);
                break;
            case SharingStatus.ERROR:
                tipTitle = StringTable.GetString(411571772);
                if (trayIcon != null)
                {
                    trayIcon.Icon = new System.Drawing.Icon(typeof(MainForm).Assembly.GetManifestResourceStream(StringTable.GetString(411570292)));
                    forceTooltip(trayIcon, AppInfo.GetTheme().NameShort + StringTable.GetString(411691477) + tipText);
                }
                this.showClientBalloon = true;
                TrayContextMenu.Instance().SetDropDownEnabled(false);
                break;
            case SharingStatus.SHARING_PAUSED:
                tipTitle = StringTable.GetString(411691471);
                if (trayIcon != null)
                {
                    trayIcon.Icon = new System.Drawing.Icon(typeof(MainForm).Assembly.GetManifestResourceStream(StringTable.GetString(411570292)));
                    forceTooltip(trayIcon, AppInfo.GetTheme().NameShort + StringTable.GetString(411691492) + tipText);
                }
                this.showClientBalloon = true;
                TrayContextMenu.Instance().SetDropDownEnabled(false);
                break;
            case SharingStatus.SETUP_CHALLENGE:
                tipTitle = StringTable.GetString(411691422);
                if (trayIcon != null)
                {
                    trayIcon.Icon = new System.Drawing.Icon(typeof(MainForm).Assembly.GetManifestResourceStream(StringTable.GetString(411570292)));
                    forceTooltip(trayIcon, AppInfo.GetTheme().NameShort + StringTable.GetString(411691441) + tipText);
                }
                this.showClientBalloon = true;
                TrayContextMenu.Instance().SetDropDownEnabled(false);
                break;
            case SharingStatus.SHARING_ACTIVE:
                tipTitle = StringTable.GetString(411691349);
                // The tooltip uses the multi-line status text, including clients and uptime.
                string tipStr = BuildTooltipText() + tipText;
                if (trayIcon != null)
                {
                    // Picks one of four icons by protection state and whether clients exist. A
                    // negative clientCount matches none of the branches and keeps the previous
                    // icon.
                    if (unprotected && clientCount > 0)
                    {
                        trayIcon.Icon = new System.Drawing.Icon(typeof(MainForm).Assembly.GetManifestResourceStream(StringTable.GetString(411691331)));
                    }
                    else if (unprotected && clientCount == 0)
                    {
                        trayIcon.Icon = new System.Drawing.Icon(typeof(MainForm).Assembly.GetManifestResourceStream(StringTable.GetString(411691288)));
                    }
                    else if (!unprotected && clientCount > 0)
                    {
                        trayIcon.Icon = new System.Drawing.Icon(typeof(MainForm).Assembly.GetManifestResourceStream(StringTable.GetString(411691218)));
                    }
                    else if (!unprotected && clientCount == 0)
                    {
                        trayIcon.Icon = new System.Drawing.Icon(typeof(MainForm).Assembly.GetManifestResourceStream(StringTable.GetString(411691156)));
                    }

                    forceTooltip(trayIcon, tipStr);
                }

                if (dashboard != null)
                {
                    dashboard.SetStatusText(tipStr);
                }

                TrayContextMenu.Instance().SetDropDownEnabled(bIsRouter);

                break;
        }

        // For non-active statuses the dashboard mirrors the tooltip text that forceTooltip just
        // stored in the icon.
        if (dashboard != null && ss != SharingStatus.SHARING_ACTIVE)
            dashboard.SetStatusText(trayIcon.Text);


        if (trayIcon != null && UiOptionsStore.GetOptions().showPopups)
        {
            if (ss == SharingStatus.SHARING_ACTIVE && clientCount > 0)
            {
                // The flag is cleared even when the dashboard is visible. A client balloon skipped
                // because the dashboard was open is therefore not shown later. For three clients
                // the title is "3" followed by the plural suffix.
                if (showClientBalloon)
                {
                    if (!dashboard.Visible)
                    {
                        if (clientCount == 1)
                        {
                            trayIcon.ShowBalloonTip(1000, StringTable.GetString(411691179), BuildStatusText(false) + tipText, ToolTipIcon.Info);
                        }
                        else
                        {
                            trayIcon.ShowBalloonTip(1000, clientCount + StringTable.GetString(411691125), BuildStatusText(false) + tipText, ToolTipIcon.Info);
                        }
                    }
                    showClientBalloon = false;
                    showWelcomeTip = false;
                }
            }
            else if (ss != lastStatus && !dashboard.Visible)
            {
                if (ss == SharingStatus.SHARING_ACTIVE)
                {
                    trayIcon.ShowBalloonTip(1000, tipTitle, BuildStatusText(false) + tipText, ToolTipIcon.Info);
                }
                else
                {
                    trayIcon.ShowBalloonTip(1000, tipTitle, StringTable.GetString(411691025) + AppInfo.GetTheme().NameShort, ToolTipIcon.Info);
                }
                showWelcomeTip = false;
            }
            // Shown once per rise of the warning count from zero. The count must fall back to 0
            // before another warning balloon can appear.
            if (showWarningBalloon && unAckWarningCount > 0)
            {
                if (!dashboard.Visible)
                {
                    if (unAckWarningCount == 1)
                    {
                        trayIcon.ShowBalloonTip(1000, AppInfo.GetTheme().NameShort + StringTable.GetString(411691020), StringTable.GetString(411691045), ToolTipIcon.Info);
                    }
                    else
                    {
                        trayIcon.ShowBalloonTip(1000, unAckWarningCount + StringTable.GetString(411625803) + AppInfo.GetTheme().NameShort + StringTable.GetString(411691020), StringTable.GetString(411691045), ToolTipIcon.Info);
                    }
                }
                showWarningBalloon = false;
            }
            else if (unAckWarningCount == 0)
            {
                showWarningBalloon = true;
            }

        }
        // Updated even when popups are off, so turning popups on later does not replay an old
        // status change.
        lastStatus = ss;
    }
    /// <summary>
    /// The welcome tip is shown only while no other balloon has cleared the flag, the dashboard is
    /// hidden and the icon has no balloon title. The flag is cleared even when ShowBalloon
    /// suppresses the popup.
    /// </summary>
    public void ShowWelcomeTipIfNeeded()
    {
        if (dashboard == null || trayIcon == null)
        {
            return;
        }

        if (showWelcomeTip && !dashboard.Visible)
        {

            string balloonTitle = trayIcon.BalloonTipTitle;

            if (balloonTitle == null || balloonTitle.Equals(string.Empty))
            {
                this.ShowBalloon(1000, AppInfo.GetTheme().NameShort + StringTable.GetString(411691975), StringTable.GetString(411692003), ToolTipIcon.Info);
                showWelcomeTip = false;
            }
        }
    }



    private string BuildTooltipText()
    {
        return BuildStatusText(true);
    }

    // Builds a string which is the popup shown from the main tooltip.
    // The build process is it tries to get everything shown at one time, but then 
    // tries to fit as much information as it can into the 127 bytes allowed.
    // The hotspot name and the upstream interface name get truncated when they are too long.
    private string BuildStatusText(bool usemulti)
    {
        // Without hotspot info only the product name and a fixed suffix are returned.
        if (dashboard.GetHotspotInfo() == null)
        {
            return AppInfo.GetTheme().NameShort + StringTable.GetString(411691964);
        }

        int strLength = 127;

        string header = AppInfo.GetTheme().NameShort + StringTable.GetString(411691949);
        string name = StringTable.GetString(411621056);
        string source = StringTable.GetString(411691869);

        string clients = string.Empty;
        string upTimeTxt = StringTable.GetString(411691853);

        // Fixed labels are taken out of the 127-character budget first. The +1 terms reserve a
        // separator, and clients is still empty here, so it subtracts 0.
        strLength = strLength - header.Length - (name.Length + 1) - (source.Length + 1) - (clients.Length) - upTimeTxt.Length;
        string upTime;
        // upTime is read as ticks.
        TimeSpan ts = new TimeSpan(dashboard.GetHotspotInfo().upTime);

        // Reports only when the uptime falls between 20 and 20.3 minutes, an 18-second window, for
        // unactivated installs that are not edition 1.
        if (ts.TotalMinutes > 20 && ts.TotalMinutes < 20.3 && LicenseManager.GetInstance().GetEdition() != 1 && !LicenseStore.Activated)
        {
            Reporter.Report(StringTable.GetString(411575048));
        }


        // With whole days the hours are folded into a total. For example, 1 day 3 h gives 27
        // hours, and 100 or more hours switch to a different format string.
        if (ts.Days > 0)
        {
            int totalHours = ts.Days * 24 + ts.Hours;
            if (totalHours < 100)
            {
                upTime = string.Format(StringTable.GetString(411624894), totalHours, ts.Minutes, ts.Seconds);
            }
            else
            {
                upTime = string.Format(StringTable.GetString(411691890), totalHours, ts.Minutes, ts.Seconds);
            }
        }
        else if (ts.Hours < 10)
        {
            if (ts.Hours == 0)
            {
                if (ts.Minutes < 10)
                {
                    if (ts.Minutes == 0)
                    {
                        if (ts.Seconds < 10)
                        {
                            upTime = string.Format(StringTable.GetString(411691792), ts.Seconds);
                        }
                        else
                        {
                            upTime = string.Format(StringTable.GetString(411691782), ts.Seconds);
                        }
                    }
                    else
                    {
                        upTime = string.Format(StringTable.GetString(411691828), ts.Minutes, ts.Seconds);
                    }
                }
                else
                {
                    upTime = string.Format(StringTable.GetString(411691810), ts.Minutes, ts.Seconds);
                }
            }
            else
            {
                upTime = string.Format(StringTable.GetString(411691736), ts.Hours, ts.Minutes, ts.Seconds);
            }
        }
        else
        {
            // Hours 10 to 23 with no days reuse the format of the under-100-hours case.
            upTime = string.Format(StringTable.GetString(411624894), ts.Hours, ts.Minutes, ts.Seconds);
        }
        strLength = strLength - upTime.Length;
        upTimeTxt = upTimeTxt + upTime;

        int stations = dashboard.GetClientCount();
        // Zero and two or more clients use the plural suffix; only exactly one uses the singular.
        if (stations != 1)
        {
            clients = stations + StringTable.GetString(411691774);
        }
        else
        {
            clients = stations + StringTable.GetString(411691664);
        }
        strLength = strLength - clients.Length;

        string cutName;
        // Host names over 15 characters are cut to 12 plus a suffix. A 20-character name keeps its
        // first 12 characters.
        if (dashboard.GetHotspotInfo().hostName.Length > 15)
        {
            cutName = dashboard.GetHotspotInfo().hostName.Substring(0, 12) + StringTable.GetString(411625442);
        }
        else
        {
            cutName = dashboard.GetHotspotInfo().hostName;
        }
        strLength = strLength - cutName.Length;
        name = cutName + name;

        // Only the IP's length is deducted; the suffix appended after it is not counted in the
        // budget.
        strLength = strLength - dashboard.GetHotspotInfo().ip.Length;
        name = name + dashboard.GetHotspotInfo().ip + StringTable.GetString(411617244);

        if (dashboard.GetHotspotInfo().upstreamInterface != null && dashboard.GetHotspotInfo().upstreamInterface.Name != null)
        {
            string sourceDescription;
            // The upstream interface name gets whatever budget is left. For example, with 40 left
            // a 50-character name becomes its first 37 characters plus the suffix.
            if (dashboard.GetHotspotInfo().upstreamInterface.Name.Length > strLength)
            {
                sourceDescription = dashboard.GetHotspotInfo().upstreamInterface.Name.Substring(0, strLength - 3) + StringTable.GetString(411625442);
            }
            else
            {
                sourceDescription = dashboard.GetHotspotInfo().upstreamInterface.Name;
            }
            source = source + sourceDescription + '\n';
        }

        // The single-line form leaves out clients and uptime, even though the budget above
        // reserved room for them.
        if (usemulti)
        {
            return header + source + name + clients + upTimeTxt;
        }
        return header + source + name;
    }


    private void forceTooltip(NotifyIcon icon, string tooltip)
    {
        // We must force tool tips greater than 64 characters which isn't properly
        // handled by the NotifyIcon class by using reflection to set the protected
        // value
        if (tooltip.Length >= 128)
        {
            // The text is capped below 128 characters: 124 characters plus the suffix.
            tooltip = tooltip.Substring(0, 124) + StringTable.GetString(411625442);
        }

        Type iconType = typeof(NotifyIcon);

        BindingFlags nonPublicInstance = BindingFlags.Instance | BindingFlags.NonPublic;
        FieldInfo toolTipText = iconType.GetField(StringTable.GetString(411615320), nonPublicInstance);

        // SET the value
        toolTipText.SetValue(icon, tooltip);

        // repopulate the tooltip text on the targeted instance.
        FieldInfo added = iconType.GetField(StringTable.GetString(411691659), nonPublicInstance);
        // Read the value.
        bool tipAdded = (bool)added.GetValue(icon);
        // Call a nonpublic instance method signature
        if (tipAdded)
        {
            // The nonpublic method is invoked with true only when the flag read above is set.
            // Otherwise only the stored field value changes.
            iconType.GetMethod(StringTable.GetString(411691711), nonPublicInstance).Invoke(icon, new object[] { true });
        }
    }

    private void OnTrayIconClick(object sender, EventArgs ea)
    {
        trayClicked = true;

        // MouseClick delivers MouseEventArgs, so the cast matches how the handler is attached.
        MouseEventArgs ev = (MouseEventArgs)ea;

        this.lastClickX = ev.X;
        this.lastClickY = ev.Y;
        // Only the left button toggles the dashboard; the right button is left to the attached
        // ContextMenuStrip.
        if (ev.Button == MouseButtons.Left)
        {
            dashboard.ToggleVisibility();
        }
    }

    public static void OnControlFileCreated(object sender, FileSystemEventArgs ea)
    {
        log.Debug(StringTable.GetString(411691694));

        try
        {
            // Up to three delete attempts with 500 ms between them. Exit is requested whether or
            // not the file was removed.
            int iTry = 0;
            while (true)
            {
                try
                {
                    System.IO.File.Delete(Library.Directories.Control + StringTable.GetString(411571383));
                    break;
                }
                catch (Exception)
                {
                    iTry++;
                    if (iTry > 2) { break; }
                    Thread.Sleep(500);
                }
            }

            // Exit is marshalled to the UI thread: under Mono, Application.Exit from the watcher
            // thread does not end the message loop.
            instance.BeginInvoke(new BoolCallback(instance.Exit), new object[] { false });
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Only top-level ToolStripMenuItems are changed; nested submenu items keep their direction.
    /// </summary>
    public void SetMenuDropDownDirection(ToolStripDropDownDirection direction)
    {
        foreach (ToolStripItem item in trayMenu.Items)
        {
            if (item is ToolStripMenuItem)
            {
                ((ToolStripMenuItem)item).DropDownDirection = direction;
            }
        }
    }

    internal ContextMenuStrip GetTrayMenu()
    {
        return trayMenu;
    }

    /// <summary>
    /// Every balloon sent through here obeys the popups option, unlike the direct ShowBalloonTip
    /// calls in UpdateStatus, which check it themselves.
    /// </summary>
    internal void ShowBalloon(int timeout, string title, string text, ToolTipIcon icon)
    {
        if (UiOptionsStore.GetOptions().showPopups)
            trayIcon.ShowBalloonTip(timeout, title, text, icon);
    }

    private void MainForm_Load(object sender, EventArgs e)
    {
    }

    private sealed partial class ThreadStarter
    {
        /// <summary>
        /// Copied onto the new thread that OnLicenseStatusChanged starts.
        /// </summary>
        public MainForm owner;
        public int delay;

        public ThreadStarter()
        {
        }

    }

    private delegate void DelayedCallback(int delay);

    /// <summary>
    /// Used with BeginInvoke to run Restart and Exit on the UI thread.
    /// </summary>
    private delegate void BoolCallback(bool value);

    /// <summary>
    /// Matches UpdateStatus so OnStatusChanged can queue it through BeginInvoke.
    /// </summary>
    public delegate void StatusChangedCallback(SharingStatus ss, HotspotSettings hp, bool unprotected, int clientCount, int unAckWarningCount);
}
