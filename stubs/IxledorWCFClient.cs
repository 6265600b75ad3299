// Stand-in for the hotspot service's WCF client. The hotspot service is a Windows service that is
// not rebuilt here: this client keeps the service's state (running, enabled, auto start, sharing
// status, hotspot settings and info, DNS filter, connected clients, default access rights, plugin
// settings) in one XML file, so every client instance in every process sees the same service.
// The environment variable IXLEDOR_SERVICE_STATE names the file (default: service.xml in the
// settings folder); a person may write it by hand (see README). As with the real service, the
// endpoint calls fail with EndpointNotFoundException while the service is not running, and a
// disabled service cannot be started.
using System;
using System.IO;
using System.ServiceModel;
using System.Xml.Serialization;
using Ixledor.Plugin.Settings;

namespace Ixledor.ServiceComms.IxledorNOWServiceClient
{
    public class IxledorWCFClient
    {
        private static readonly object locker = new object();

        public static string StateFile
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("IXLEDOR_SERVICE_STATE");
                return string.IsNullOrEmpty(file) ? Ixledor.Library.Directories.Settings + "service.xml" : file;
            }
        }

        public SharingStatus GetStatus() { return Running().status; }

        public HotspotSettings GetSettings() { return Running().settings; }

        public IxledorInfo GetInfo()
        {
            ServiceState state = Running();
            IxledorInfo info = new IxledorInfo();
            info.hostName = state.hostName;
            info.ip = state.ip;
            info.upstreamInterface = state.upstreamInterface;
            if (state.status == SharingStatus.SHARING_ACTIVE)
                info.upTime = (DateTime.Now - state.sharingSince).Ticks;
            return info;
        }

        public IxledorNOWClientData[] GetClients() { return Running().clients; }

        public NxDomainState GetNxDomainState() { return Running().dnsFilter; }

        public void SetNxDomainState(NxDomainState value) { Change(true, s => s.dnsFilter = value); }

        /// <summary>Pauses active sharing or resumes paused sharing; other states stay.</summary>
        public void SetPaused(bool paused)
        {
            Change(true, s =>
            {
                if (paused && s.status == SharingStatus.SHARING_ACTIVE)
                    s.status = SharingStatus.SHARING_PAUSED;
                else if (!paused && s.status == SharingStatus.SHARING_PAUSED)
                    s.status = SharingStatus.SHARING_ACTIVE;
            });
        }

        public void SetPluginSetting(string pluginName, PluginSetting setting)
        {
            Change(true, s =>
            {
                s.pluginSettings = Array.FindAll(s.pluginSettings, p => p.plugin != pluginName || p.title != setting.Title);
                Array.Resize(ref s.pluginSettings, s.pluginSettings.Length + 1);
                s.pluginSettings[s.pluginSettings.Length - 1] = new StoredPluginSetting { plugin = pluginName, title = setting.Title, value = Convert.ToString(setting.Value) };
            });
        }

        /// <summary>The plugin's stored settings; each Value is the stored text.</summary>
        public PluginSetting[] GetPluginSettings(string pluginName)
        {
            StoredPluginSetting[] stored = Array.FindAll(Running().pluginSettings, p => p.plugin == pluginName);
            return Array.ConvertAll(stored, p => new PluginSetting { Title = p.title, Value = p.value });
        }

        /// <summary>Sets the rights new clients get and gives them to every known client.</summary>
        public void SetDefaultClientAccessRightsRecursive(ClientAccessRights rights)
        {
            Change(true, s =>
            {
                s.defaultAccessRights = rights;
                foreach (IxledorNOWClientData client in s.clients)
                    client.accessRights = new ClientAccessRights { Internet = rights.Internet, Local = rights.Local };
            });
        }

        // Service control: these reach the service manager, so they work while the service is stopped.
        public bool IsServiceRunning() { return Load().running; }

        public bool IsServiceEnabled() { return Load().enabled; }

        public bool IsServiceAutoStart() { return Load().autoStart; }

        public void StartService() { Change(false, Start); }

        /// <summary>Enabling starts the service; disabling stops it.</summary>
        public void SetServiceEnabled(bool enabled)
        {
            Change(false, s =>
            {
                s.enabled = enabled;
                if (enabled)
                    Start(s);
                else
                    s.running = false;
            });
        }

        public void SetServiceAutoStart(bool autoStart) { Change(false, s => s.autoStart = autoStart); }

        public void RestartService()
        {
            Change(false, s =>
            {
                s.running = false;
                Start(s);
            });
        }

        public void Close() { }

        public void Abort() { }

        private static void Start(ServiceState state)
        {
            if (!state.enabled)
                throw new InvalidOperationException("The hotspot service is disabled and cannot be started.");
            if (!state.running)
                state.sharingSince = DateTime.Now;
            state.running = true;
        }

        private static ServiceState Running()
        {
            ServiceState state = Load();
            if (!state.running)
                throw new EndpointNotFoundException("The hotspot service is not running.");
            return state;
        }

        private static void Change(bool needsRunning, Action<ServiceState> change)
        {
            lock (locker)
            {
                ServiceState state = needsRunning ? Running() : Load();
                change(state);
                string file = StateFile;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
                string temp = file + "." + System.Diagnostics.Process.GetCurrentProcess().Id + ".tmp";
                using (StreamWriter writer = new StreamWriter(temp))
                    new XmlSerializer(typeof(ServiceState)).Serialize(writer, state);
                // Renamed over the old file, so a reader in another process never sees half of it.
                if (File.Exists(file))
                    File.Replace(temp, file, null);
                else
                    File.Move(temp, file);
            }
        }

        private static ServiceState Load()
        {
            lock (locker)
            {
                if (!File.Exists(StateFile))
                    return new ServiceState();
                ServiceState state;
                // Shared for writing, so a hand edit of the file never fails while the dashboard polls it.
                using (FileStream stream = new FileStream(StateFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (StreamReader reader = new StreamReader(stream))
                    state = (ServiceState)new XmlSerializer(typeof(ServiceState)).Deserialize(reader);
                // A hand-written file without a start time has been sharing since it was written.
                if (state.sharingSince == DateTime.MinValue)
                    state.sharingSince = File.GetLastWriteTime(StateFile);
                return state;
            }
        }
    }

    /// <summary>
    /// The stand-in service's state file. A missing file is an installed, enabled service that is
    /// stopped and not set up yet.
    /// </summary>
    public class ServiceState
    {
        public bool running;
        public bool enabled = true;
        public bool autoStart = true;
        public SharingStatus status = SharingStatus.SETUP_CHALLENGE;
        public HotspotSettings settings = new HotspotSettings { currentAPMode = new SharingMode() };
        public string hostName = string.Empty;
        public string ip = string.Empty;
        public InterfaceData upstreamInterface;
        public DateTime sharingSince;
        public NxDomainState dnsFilter;
        public IxledorNOWClientData[] clients = new IxledorNOWClientData[0];
        public ClientAccessRights defaultAccessRights;
        public StoredPluginSetting[] pluginSettings = new StoredPluginSetting[0];
    }

    public class StoredPluginSetting
    {
        [XmlAttribute] public string plugin;
        [XmlAttribute] public string title;
        [XmlAttribute] public string value;
    }
}
