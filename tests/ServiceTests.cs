using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ixledor.ServiceComms.IxledorNOWServiceClient;
using Xunit;

namespace Ixledor.Tests
{
    /// <summary>
    /// The tray program against the hotspot service stand-in: the dashboard polls the state file
    /// and hands it to the tray icon and menu; the menu and the hand-over drive the dashboard.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        private readonly MainForm form;
        private readonly AsyncAction dashboard;

        public ServiceTests()
        {
            TestSandbox.Enter();
            WriteState("SHARING_ACTIVE", "WIFI_HOTSPOT", 2);
            UiOptionsStore.SaveOptions();
            form = new MainForm(false);
            // As Main does: the hand-over reaches the running MainForm through GetInstance.
            typeof(MainForm).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, form);
            dashboard = MainForm.dashboard;
            dashboard.Poll();
        }

        public void Dispose()
        {
            IdleMonitor.Stop();
            form.Dispose();
            dashboard.Dispose();
        }

        private static void WriteState(string status, string mode, int clients, string host = "MyHotspot", string upstream = "eth0", string service = "<running>true</running>")
        {
            string list = string.Concat(Enumerable.Range(0, clients).Select(i =>
                "<IxledorNOWClientData><MacString>02:00:00:00:00:0" + i + "</MacString><state>Complete</state>"
                + "<accessRights><Internet>false</Internet><Local>false</Local></accessRights></IxledorNOWClientData>"));
            Directory.CreateDirectory(Path.GetDirectoryName(IxledorWCFClient.StateFile));
            File.WriteAllText(IxledorWCFClient.StateFile, "<ServiceState>" + service + "<status>" + status + "</status>"
                + "<settings><currentAPMode><mode>" + mode + "</mode><enc>WPA</enc></currentAPMode></settings>"
                + "<hostName>" + host + "</hostName><ip>127.0.0.1</ip><upstreamInterface><Name>" + upstream + "</Name></upstreamInterface>"
                + "<clients>" + list + "</clients></ServiceState>");
        }

        private static ServiceState ReadState()
        {
            using (StreamReader reader = new StreamReader(IxledorWCFClient.StateFile))
                return (ServiceState)new System.Xml.Serialization.XmlSerializer(typeof(ServiceState)).Deserialize(reader);
        }

        private object Field(string name)
        {
            return typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static ToolStripMenuItem MenuItem(int item, int subItem)
        {
            return (ToolStripMenuItem)((ToolStripMenuItem)TrayContextMenu.Instance().Items[item]).DropDownItems[subItem];
        }

        /// <summary>
        /// A change in the state file reaches the tray icon, the dashboard and the menu's ticks on
        /// the next poll.
        /// </summary>
        [Fact]
        public void TrayAndDashboardFollowTheServiceState()
        {
            NotifyIcon trayIcon = (NotifyIcon)Field("trayIcon");
            System.Drawing.Icon activeIcon = trayIcon.Icon;
            Assert.Equal(SharingStatus.SHARING_ACTIVE, dashboard.GetSharingStatus());
            Assert.Equal(2, dashboard.GetClientCount());
            Assert.True(MenuItem(2, 1).Checked);

            WriteState("SHARING_PAUSED", "WIFI_HOTSPOT", 2);
            dashboard.Poll();

            Assert.NotSame(activeIcon, trayIcon.Icon);
            Assert.True(dashboard.IsPaused());
            Assert.False(MenuItem(2, 1).Checked);

            File.Delete(IxledorWCFClient.StateFile);
            dashboard.Poll();
            Assert.Equal(SharingStatus.ERROR, dashboard.GetSharingStatus());
            Assert.Null(dashboard.GetHotspotInfo());
        }

        /// <summary>
        /// Each status branch of UpdateStatus: the drives submenu is enabled only while sharing in a
        /// router mode, and the dashboard gets the status text. Without a tray icon the branches
        /// run past the tooltip, which the StringTable stand-in cannot set.
        /// </summary>
        [Fact]
        public void StatusBranchesEnableTheDrivesOnlyWhenRouting()
        {
            typeof(MainForm).GetField("trayIcon", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, null);
            ToolStripMenuItem drives = MenuItem(4, 1);
            var cases = new[] {
                Tuple.Create("SHARING_ACTIVE", "CLICK", false), Tuple.Create("SHARING_ACTIVE", "WIRED_HOTSPOT", true),
                Tuple.Create("SHARING_PAUSED", "WIFI_HOTSPOT", false), Tuple.Create("SHARING_ACTIVE", "WIFI_HOTSPOT", true),
                Tuple.Create("SETUP_CHALLENGE", "WIFI_HOTSPOT", false), Tuple.Create("ERROR", "WIFI_HOTSPOT", false),
                Tuple.Create("DRIVER_ERROR", "WIFI_HOTSPOT", false), Tuple.Create("HOTSPOT_DRIVER_ERROR", "WIFI_HOTSPOT", false) };
            foreach (var c in cases)
            {
                drives.Enabled = !c.Item3;
                WriteState(c.Item1, c.Item2, 1);
                dashboard.Poll();
                Assert.True(c.Item3 == drives.Enabled, c.Item1 + " " + c.Item2);
            }
            Label message = (Label)typeof(AsyncAction).GetField("messageLabel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dashboard);
            WriteState("SHARING_ACTIVE", "WIFI_HOTSPOT", 1);
            dashboard.Poll();
            Assert.Contains("MyHotspot", message.Text);
        }

        /// <summary>
        /// The tooltip text keeps to its budget: a long hotspot name is cut to 12 characters and the
        /// upstream interface gets what is left, so a longer name leaves less for the interface.
        /// </summary>
        [Fact]
        public void StatusTextCutsNamesToTheBudget()
        {
            MethodInfo build = typeof(MainForm).GetMethod("BuildStatusText", BindingFlags.NonPublic | BindingFlags.Instance);
            string marker = StringTable.GetString(411625442);
            string upstream = new string('u', 200);
            Func<string, string> text = host =>
            {
                WriteState("SHARING_ACTIVE", "WIFI_HOTSPOT", 2, host, upstream);
                dashboard.Poll();
                return (string)build.Invoke(form, new object[] { true });
            };

            string shortName = text("abc");
            string fullName = text("abcdefghijklmno");
            string cutName = text("abcdefghijklmnopqrstu");

            Assert.Contains("abcdefghijkl" + marker + StringTable.GetString(411621056), cutName);
            Assert.DoesNotContain("abcdefghijklm", cutName);
            Assert.Equal(shortName.Length, fullName.Length);
            Assert.Equal(shortName.Length, cutName.Length);
            int shortUpstream = shortName.Split('\n').Single(l => l.Contains("uuu")).Length;
            int fullUpstream = fullName.Split('\n').Single(l => l.Contains("uuu")).Length;
            Assert.Equal(12, shortUpstream - fullUpstream);
            Assert.Contains("u" + marker, shortName);

            WriteState("SHARING_ACTIVE", "WIFI_HOTSPOT", 2, "abc", "wlan0");
            dashboard.Poll();
            Assert.Contains("wlan0\n", (string)build.Invoke(form, new object[] { true }));
        }

        /// <summary>
        /// The service menu's items change the service's state and their ticks.
        /// </summary>
        [Fact]
        public void ServiceMenuTogglesChangeTheService()
        {
            ToolStripMenuItem active = MenuItem(2, 1), dns = MenuItem(3, 3), enabled = MenuItem(3, 5), auto = MenuItem(3, 6);
            Assert.True(enabled.Checked && auto.Checked && auto.Enabled && !dns.Checked);

            active.PerformClick();
            Assert.Equal(SharingStatus.SHARING_PAUSED, ReadState().status);
            Assert.False(active.Checked);
            active.PerformClick();
            Assert.Equal(SharingStatus.SHARING_ACTIVE, ReadState().status);
            Assert.True(active.Checked);

            dns.PerformClick();
            Assert.Equal(NxDomainState.ENABLED, ReadState().dnsFilter);
            Assert.True(dns.Checked);

            auto.PerformClick();
            Assert.False(ReadState().autoStart);
            Assert.False(auto.Checked);

            enabled.PerformClick();
            Assert.False(ReadState().enabled);
            Assert.False(ReadState().running);
            Assert.False(enabled.Checked);
            Assert.False(auto.Enabled);
            Assert.Equal(SharingStatus.ERROR, dashboard.GetSharingStatus());

            enabled.PerformClick();
            Assert.True(ReadState().running);
            Assert.True(enabled.Checked && auto.Enabled);

            DateTime started = ReadState().sharingSince;
            Thread.Sleep(20);
            TrayContextMenu.Instance().OnRestartServiceClick(null, EventArgs.Empty);
            for (int i = 0; i < 50 && ReadState().sharingSince == started; i++)
                Thread.Sleep(100);
            Assert.NotEqual(started, ReadState().sharingSince);
        }

        /// <summary>
        /// Starting the program's service starts a stopped one; a disabled one stays stopped.
        /// </summary>
        [Fact]
        public void ServiceStarterStartsAStoppedService()
        {
            WriteState("SHARING_ACTIVE", "WIFI_HOTSPOT", 0, service: "<enabled>false</enabled>");
            ServiceStarter.EnsureStarted();
            Assert.False(ReadState().running);

            WriteState("SHARING_ACTIVE", "WIFI_HOTSPOT", 0, service: "");
            ServiceStarter.EnsureStarted();
            Assert.True(ReadState().running);
            dashboard.Poll();
            Assert.Equal(SharingStatus.SHARING_ACTIVE, dashboard.GetSharingStatus());
        }

        /// <summary>
        /// A second start's arguments: none, "access" and "device" show the dashboard, others do
        /// nothing.
        /// </summary>
        [Fact]
        public void HandOverArgumentsReachTheDashboard()
        {
            // Application.Run gives the main form its handle; BeginInvoke needs one.
            Assert.NotEqual(IntPtr.Zero, form.Handle);
            var remote = new Ixledor.ui.MyRemotableObject();
            foreach (string[] args in new[] { new string[0], new[] { "access" }, new[] { "device" } })
            {
                dashboard.HideWindow();
                remote.Show(args);
                Application.DoEvents();
                Assert.True(dashboard.Visible, string.Join(" ", args));
            }
            dashboard.HideWindow();
            remote.Show(new[] { "other" });
            Application.DoEvents();
            Assert.False(dashboard.Visible);
        }

        /// <summary>
        /// Sharing with no client for the chosen minutes is paused; a connected client or "never"
        /// keeps it running.
        /// </summary>
        [Fact]
        public void IdleSharingIsPaused()
        {
            DateTime now = DateTime.Now;
            WriteState("SHARING_ACTIVE", "WIFI_HOTSPOT", 1);
            IdleMonitor.SetTimeout(1);
            IdleMonitor.Check(now);
            IdleMonitor.Check(now.AddMinutes(2));
            Assert.Equal(SharingStatus.SHARING_ACTIVE, ReadState().status);

            WriteState("SHARING_ACTIVE", "WIFI_HOTSPOT", 0);
            IdleMonitor.SetTimeout(-1);
            IdleMonitor.Check(now);
            IdleMonitor.Check(now.AddMinutes(2));
            Assert.Equal(SharingStatus.SHARING_ACTIVE, ReadState().status);

            IdleMonitor.SetTimeout(1);
            IdleMonitor.Check(now);
            IdleMonitor.Check(now.AddSeconds(50));
            Assert.Equal(SharingStatus.SHARING_ACTIVE, ReadState().status);
            IdleMonitor.Check(now.AddSeconds(61));
            Assert.Equal(SharingStatus.SHARING_PAUSED, ReadState().status);
        }

        /// <summary>
        /// A licence change back to edition 1 gives every client full access through the service.
        /// </summary>
        [Fact]
        public void LicenceResetGivesClientsFullAccess()
        {
            UiOptionsStore.GetOptions().license = string.Empty;
            LicenseManager.GetInstance().Reset();
            for (int i = 0; i < 50 && ReadState().defaultAccessRights == null; i++)
                Thread.Sleep(100);
            ServiceState state = ReadState();
            Assert.True(state.defaultAccessRights.Internet && state.defaultAccessRights.Local);
            Assert.All(state.clients, c => Assert.True(c.accessRights.Internet && c.accessRights.Local));
        }
    }
}
