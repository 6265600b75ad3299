// Stand-in for the Scannify network scanning library, which no registry serves. It does the work
// with plain TCP connects: a host is live when a connect to one of the probed service ports is
// answered (accepted or refused), its MAC comes from /proc/net/arp where the machine knows it, and
// its services are the probed ports that accept. It only ever probes the segments and addresses it
// is given (setSegments, addIp, hintAtIp). It does no mDNS browsing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace Scannify
{
    /// <summary>
    /// A service found on a host: a TCP port that accepts connections.
    /// </summary>
    public class BaseServiceData
    {
        public readonly string ip;
        public readonly string name;
        public readonly int port;
        public readonly CategoryServiceData category;

        public BaseServiceData(string ip, string name, int port, CategoryServiceData category)
        {
            this.ip = ip;
            this.name = name;
            this.port = port;
            this.category = category;
        }

        public virtual string getIdentifier() { return name + ":" + port; }

        /// <summary>The address that opens the service, such as http://ip:port/.</summary>
        public string getAddress() { return name + "://" + ip + ":" + port + "/"; }
    }

    /// <summary>
    /// An IPv4 address with its netmask. Two are equal when address and mask are; the hash is the
    /// network's, so two addresses of one network share it.
    /// </summary>
    public class NetworkSegmentAddress
    {
        public uint ip;
        public uint mask;

        public NetworkSegmentAddress(string ip, string mask)
        {
            this.ip = ToNumber(ip);
            this.mask = ToNumber(mask);
        }

        private static uint ToNumber(string address)
        {
            byte[] b = IPAddress.Parse(address).GetAddressBytes();
            if (b.Length != 4)
                throw new FormatException(address);
            return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
        }

        public override bool Equals(object obj)
        {
            NetworkSegmentAddress other = obj as NetworkSegmentAddress;
            return other != null && other.ip == ip && other.mask == mask;
        }

        public override int GetHashCode() { return (int)((ip & mask) ^ mask); }

        /// <summary>
        /// The addresses to probe: all of a /31 or /32, else all but the network and broadcast
        /// address. A segment wider than /24 is probed as the /24 around its address.
        /// </summary>
        internal IEnumerable<string> Hosts()
        {
            uint first = ip & mask, last = first | ~mask;
            if (mask < 0xFFFFFF00)
            {
                first = ip & 0xFFFFFF00;
                last = first | 0xFF;
            }
            if (last - first >= 2)
            {
                first++;
                last--;
            }
            for (uint a = first; a >= first && a <= last; a++)
                yield return (a >> 24) + "." + (a >> 16 & 255) + "." + (a >> 8 & 255) + "." + (a & 255);
        }
    }

    public enum CategoryServiceData
    {
        [Description("Web page")] Web,
        [Description("Shared files")] Files,
        [Description("Printer")] Printer,
        [Description("Remote access")] Remote
    }
}

namespace Scannify.Scanner
{
    public delegate void MachineFoundHandler(string ip, string mac);
    public delegate void ServiceFoundHandler(string ip, BaseServiceData service, bool rescanOperation);
}

namespace Scannify.Realtime
{
    /// <summary>
    /// Sweeps the given segments for hosts and probes the services of the hosts it found (with
    /// AutoServiceScan) and of the addresses added with addIp, on a thread of its own between
    /// Start and Stop. Events are raised on that thread, or on the caller's for rescan, rescanAll
    /// and hintAtIp, which probe at once.
    /// </summary>
    public class RealtimeScanner
    {
        public delegate bool MachineFilterHandler(string ip, string mac);

        /// <summary>The services probed on each host; the name is the scheme of its address.</summary>
        public static readonly List<BaseServiceData> ProbedServices = new List<BaseServiceData>
        {
            new BaseServiceData(null, "ftp", 21, CategoryServiceData.Files),
            new BaseServiceData(null, "ssh", 22, CategoryServiceData.Remote),
            new BaseServiceData(null, "http", 80, CategoryServiceData.Web),
            new BaseServiceData(null, "https", 443, CategoryServiceData.Web),
            new BaseServiceData(null, "smb", 445, CategoryServiceData.Files),
            new BaseServiceData(null, "ipp", 631, CategoryServiceData.Printer),
            new BaseServiceData(null, "rdp", 3389, CategoryServiceData.Remote),
            new BaseServiceData(null, "vnc", 5900, CategoryServiceData.Remote),
            new BaseServiceData(null, "http", 8080, CategoryServiceData.Web)
        };

        private const int ProbeTimeoutMs = 1000;
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(RealtimeScanner));

        public event Scanner.MachineFoundHandler MachineFound;
        public event Scanner.MachineFoundHandler MachineChanged;
        public event Scanner.MachineFoundHandler MachineRemoved;
        public event Scanner.ServiceFoundHandler ServiceFound;
        public event Scanner.ServiceFoundHandler ServiceChanged;
        public event Scanner.ServiceFoundHandler ServiceRemoved;

        public MachineFilterHandler MachineFilter;
        public bool AutoServiceScan;
        public int NetworkScanIntervalSeconds = 600;
        public int ServiceScanIntervalSeconds = 600;
        public int MdnsServiceScanIntervalSeconds = 300;

        private readonly object sync = new object();
        private readonly AutoResetEvent wake = new AutoResetEvent(false);
        private List<NetworkSegmentAddress> segments = new List<NetworkSegmentAddress>();
        private readonly HashSet<string> hinted = new HashSet<string>();
        private readonly HashSet<string> addedIps = new HashSet<string>();
        private readonly HashSet<string> newIps = new HashSet<string>();
        private readonly Dictionary<string, string> machines = new Dictionary<string, string>();
        private readonly Dictionary<string, Dictionary<string, BaseServiceData>> services = new Dictionary<string, Dictionary<string, BaseServiceData>>();
        private bool networkPaused, servicePaused, sweepNow;
        private int generation;
        private Thread thread;

        /// <summary>
        /// The machine's IPv4 segments, loopback left out. The build setting scanSegments
        /// ("address/mask" entries separated by commas) names the segments instead.
        /// </summary>
        public static List<NetworkSegmentAddress> GetAllNetworkSegments()
        {
            List<NetworkSegmentAddress> list = new List<NetworkSegmentAddress>();
            string setting = Ixledor.BuildProps.Props.scanSegments;
            if (!string.IsNullOrEmpty(setting))
            {
                foreach (string entry in setting.Split(','))
                {
                    string[] parts = entry.Trim().Split('/');
                    list.Add(new NetworkSegmentAddress(parts[0], parts[1]));
                }
                return list;
            }
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses)
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork && address.IPv4Mask != null)
                        list.Add(new NetworkSegmentAddress(address.Address.ToString(), address.IPv4Mask.ToString()));
            }
            return list;
        }

        public void setSegments(List<NetworkSegmentAddress> segments)
        {
            lock (sync)
            {
                this.segments = new List<NetworkSegmentAddress>(segments);
                sweepNow = true;
            }
            wake.Set();
        }

        public void Start()
        {
            lock (sync)
            {
                if (thread != null)
                    return;
                sweepNow = true;
                thread = new Thread(Run);
                thread.IsBackground = true;
                thread.Name = "Realtime scanner";
                thread.Start(++generation);
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                thread = null;
                generation++;
            }
            wake.Set();
        }

        public void rescan(string ip)
        {
            bool machine, added;
            lock (sync)
            {
                machine = machines.ContainsKey(ip);
                added = addedIps.Contains(ip);
            }
            if (machine)
                CheckMachine(ip, true);
            else if (added)
                ProbeServices(ip, true);
        }

        public void rescanAll()
        {
            Sweep(-1, true);
            foreach (string ip in Snapshot(addedIps))
                ProbeServices(ip, true);
        }

        public void hintAtIp(string ip)
        {
            lock (sync) { hinted.Add(ip); }
            CheckMachine(ip, false);
        }

        public void addIp(string ip)
        {
            lock (sync)
            {
                if (addedIps.Add(ip))
                    newIps.Add(ip);
            }
            wake.Set();
        }

        public void removeIp(string ip)
        {
            bool machine;
            lock (sync)
            {
                addedIps.Remove(ip);
                newIps.Remove(ip);
                machine = machines.ContainsKey(ip);
            }
            if (!machine)
                UpdateServices(ip, new List<BaseServiceData>(), false);
        }

        public void PauseNetworkScanning(bool pause) { networkPaused = pause; }

        public void PauseServiceScanning(bool pause) { servicePaused = pause; }

        /// <summary>The services found on a host so far.</summary>
        public List<BaseServiceData> getServices(string ip)
        {
            lock (sync)
            {
                Dictionary<string, BaseServiceData> known;
                return services.TryGetValue(ip, out known) ? known.Values.ToList() : new List<BaseServiceData>();
            }
        }

        private void Run(object state)
        {
            int me = (int)state;
            DateTime nextSweep = DateTime.Now, nextServices = DateTime.Now.AddSeconds(ServiceScanIntervalSeconds);
            while (true)
            {
                bool sweep, serviceScan;
                List<string> fresh;
                lock (sync)
                {
                    if (generation != me)
                        return;
                    sweep = sweepNow || DateTime.Now >= nextSweep;
                    sweepNow = false;
                    serviceScan = DateTime.Now >= nextServices;
                    fresh = newIps.ToList();
                    newIps.Clear();
                }
                if (sweep)
                {
                    if (!networkPaused)
                        Sweep(me, false);
                    nextSweep = DateTime.Now.AddSeconds(NetworkScanIntervalSeconds);
                }
                if (serviceScan)
                {
                    List<string> ips = Snapshot(addedIps);
                    if (AutoServiceScan)
                        ips = ips.Union(Snapshot(machines.Keys)).ToList();
                    foreach (string ip in ips)
                        ProbeServices(ip, false);
                    nextServices = DateTime.Now.AddSeconds(ServiceScanIntervalSeconds);
                }
                foreach (string ip in fresh)
                    ProbeServices(ip, false);
                DateTime next = nextSweep < nextServices ? nextSweep : nextServices;
                wake.WaitOne(TimeSpan.FromMilliseconds(Math.Max(0, (next - DateTime.Now).TotalMilliseconds)));
            }
        }

        private List<string> Snapshot(IEnumerable<string> items)
        {
            lock (sync) { return items.ToList(); }
        }

        /// <summary>
        /// Probes every host of the segments and the hinted ones; known machines outside them are
        /// removed. A run of the scanner's thread (me) ends early once the scanner is stopped.
        /// </summary>
        private void Sweep(int me, bool rescan)
        {
            List<string> hosts;
            lock (sync)
            {
                hosts = segments.SelectMany(s => s.Hosts()).Union(hinted).ToList();
            }
            foreach (string ip in hosts)
            {
                lock (sync)
                {
                    if (me >= 0 && generation != me)
                        return;
                }
                CheckMachine(ip, rescan);
            }
            foreach (string ip in Snapshot(machines.Keys).Except(hosts))
                Forget(ip);
        }

        /// <summary>
        /// A host is present when it answers and the filter lets it through; it is found, changed
        /// (new MAC or rescan) or removed accordingly.
        /// </summary>
        private void CheckMachine(string ip, bool rescan)
        {
            List<BaseServiceData> open;
            bool alive = Probe(ip, out open);
            string mac = alive ? ArpMac(ip) : string.Empty;
            MachineFilterHandler filter = MachineFilter;
            bool present = alive && (filter == null || filter(ip, mac));
            string oldMac;
            bool known;
            lock (sync)
            {
                known = machines.TryGetValue(ip, out oldMac);
                if (present)
                    machines[ip] = mac;
                else
                    hinted.Remove(ip);
            }
            if (!present)
            {
                if (known)
                    Forget(ip);
                return;
            }
            if (!known)
                Raise(MachineFound, ip, mac);
            else if (rescan || oldMac != mac)
                Raise(MachineChanged, ip, mac);
            if (AutoServiceScan && !servicePaused)
                UpdateServices(ip, open, rescan);
        }

        private void Forget(string ip)
        {
            string mac;
            bool added;
            lock (sync)
            {
                if (!machines.TryGetValue(ip, out mac))
                    return;
                machines.Remove(ip);
                added = addedIps.Contains(ip);
            }
            if (!added)
                UpdateServices(ip, new List<BaseServiceData>(), false);
            Raise(MachineRemoved, ip, mac);
        }

        private void ProbeServices(string ip, bool rescan)
        {
            List<BaseServiceData> open;
            Probe(ip, out open);
            if (!servicePaused)
                UpdateServices(ip, open, rescan);
        }

        /// <summary>
        /// Compares the open services with the known ones and raises removed, found and (on a
        /// rescan) changed for each.
        /// </summary>
        private void UpdateServices(string ip, List<BaseServiceData> open, bool rescan)
        {
            List<BaseServiceData> found = new List<BaseServiceData>(), changed = new List<BaseServiceData>(), removed = new List<BaseServiceData>();
            lock (sync)
            {
                Dictionary<string, BaseServiceData> known;
                if (!services.TryGetValue(ip, out known))
                    known = new Dictionary<string, BaseServiceData>();
                Dictionary<string, BaseServiceData> now = new Dictionary<string, BaseServiceData>();
                foreach (BaseServiceData type in open)
                {
                    BaseServiceData service = new BaseServiceData(ip, type.name, type.port, type.category);
                    now[service.getIdentifier()] = service;
                }
                foreach (KeyValuePair<string, BaseServiceData> entry in now)
                {
                    if (!known.ContainsKey(entry.Key))
                    {
                        known[entry.Key] = entry.Value;
                        found.Add(entry.Value);
                    }
                    else if (rescan)
                        changed.Add(known[entry.Key]);
                }
                foreach (string id in known.Keys.Except(now.Keys).ToList())
                {
                    removed.Add(known[id]);
                    known.Remove(id);
                }
                if (known.Count > 0)
                    services[ip] = known;
                else
                    services.Remove(ip);
            }
            foreach (BaseServiceData service in removed)
                Raise(ServiceRemoved, ip, service, rescan);
            foreach (BaseServiceData service in found)
                Raise(ServiceFound, ip, service, rescan);
            foreach (BaseServiceData service in changed)
                Raise(ServiceChanged, ip, service, rescan);
        }

        /// <summary>
        /// Connects to every probed port at once. The host is alive when any connect is accepted
        /// or refused; the accepted ones are its open services.
        /// </summary>
        private static bool Probe(string ip, out List<BaseServiceData> open)
        {
            open = new List<BaseServiceData>();
            List<BaseServiceData> types;
            lock (ProbedServices) { types = ProbedServices.ToList(); }
            IPAddress address = IPAddress.Parse(ip);
            bool alive = false;
            List<Socket> sockets = new List<Socket>();
            foreach (BaseServiceData type in types)
            {
                // Non-blocking connects that Poll waits for: seeing them end needs no pool thread.
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { Blocking = false };
                sockets.Add(socket);
                try
                {
                    socket.Connect(address, type.port);
                }
                catch (SocketException e)
                {
                    alive |= e.SocketErrorCode == SocketError.ConnectionRefused;
                }
            }
            DateTime deadline = DateTime.Now.AddMilliseconds(ProbeTimeoutMs);
            for (int i = 0; i < sockets.Count; i++)
            {
                int left = (int)Math.Max(0, (deadline - DateTime.Now).TotalMilliseconds);
                if (sockets[i].Poll(left * 1000, SelectMode.SelectWrite))
                {
                    if (sockets[i].Connected)
                    {
                        open.Add(types[i]);
                        alive = true;
                    }
                    else
                        alive |= (SocketError)(int)sockets[i].GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error) == SocketError.ConnectionRefused;
                }
                sockets[i].Close();
            }
            return alive;
        }

        /// <summary>The MAC the machine's ARP table holds for ip, or an empty string.</summary>
        private static string ArpMac(string ip)
        {
            try
            {
                foreach (string line in File.ReadAllLines("/proc/net/arp").Skip(1))
                {
                    string[] columns = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (columns.Length > 3 && columns[0] == ip && columns[3] != "00:00:00:00:00:00")
                        return columns[3];
                }
            }
            catch (IOException)
            {
            }
            return string.Empty;
        }

        private static void Raise(Scanner.MachineFoundHandler handler, string ip, string mac)
        {
            try
            {
                if (handler != null)
                    handler(ip, mac);
            }
            catch (Exception e)
            {
                log.Error("Machine event handler failed", e);
            }
        }

        private static void Raise(Scanner.ServiceFoundHandler handler, string ip, BaseServiceData service, bool rescan)
        {
            try
            {
                if (handler != null)
                    handler(ip, service, rescan);
            }
            catch (Exception e)
            {
                log.Error("Service event handler failed", e);
            }
        }
    }
}
