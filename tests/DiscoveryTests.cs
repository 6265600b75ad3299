using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Ixledor.ServiceComms.IxledorNOWServiceClient;
using Ixledor.UiElements;
using Scannify;
using Scannify.Realtime;
using Xunit;

namespace Ixledor.Tests
{
    public class DiscoveryTests
    {
        public DiscoveryTests()
        {
            TestSandbox.Enter();
        }

        /// <summary>
        /// Runs the test thread's messages, on which the panels were made, until the condition
        /// holds (true) or 30 s have passed (false).
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return true;
        }

        private static IxledorNOWClientData[] Shown(ListPanel panel)
        {
            return panel.Controls.Cast<Control>().Select(c => (IxledorNOWClientData)c.Tag).ToArray();
        }

        private static IxledorNOWClientData Client(string mac, string ip, ClientState state)
        {
            return new IxledorNOWClientData { MacString = mac, IP = ip, state = state };
        }

        private static void WriteService(string file, params IxledorNOWClientData[] clients)
        {
            ServiceState state = new ServiceState { running = true, status = SharingStatus.SHARING_ACTIVE, clients = clients };
            using (StreamWriter writer = new StreamWriter(file))
                new XmlSerializer(typeof(ServiceState)).Serialize(writer, state);
        }

        /// <summary>
        /// Complete clients show as connected, clients loaded from the configuration as saved, and
        /// pending ones not at all; a saved client that connects moves with its row, and a client
        /// that is gone or pending again loses its row.
        /// </summary>
        [Fact]
        public void ClientListFollowsTheHotspotClientsStates()
        {
            string file = Path.Combine(TestSandbox.Root, "discovery-service.xml");
            Directory.CreateDirectory(TestSandbox.Root);
            Environment.SetEnvironmentVariable("IXLEDOR_SERVICE_STATE", file);
            try
            {
                WriteService(file, Client("02:00:00:00:08:03", "127.0.0.4", ClientState.Pending),
                    Client("02:00:00:00:08:01", "127.0.0.2", ClientState.Complete),
                    Client("02:00:00:00:08:02", "127.0.0.3", ClientState.LoadedFromConfiguration));
                NetworkScanManager manager = new NetworkScanManager();
                ListPanel connected = DevicePanelContainer.getConnectedPanel();
                ListPanel saved = DevicePanelContainer.getSavedPanel();
                IntPtr handle = connected.Handle;
                handle = saved.Handle;
                new NetworkDeviceMonitor(manager);

                Assert.True(WaitFor(() => Shown(connected).Any(c => c.MacString == "02:00:00:00:08:01") && Shown(saved).Any(c => c.MacString == "02:00:00:00:08:02")));
                Assert.DoesNotContain(Shown(connected).Concat(Shown(saved)), c => c.MacString != "02:00:00:00:08:01" && c.MacString != "02:00:00:00:08:02");
                Control savedRow = saved.Controls.Cast<Control>().First(c => ((IxledorNOWClientData)c.Tag).MacString == "02:00:00:00:08:02");

                WriteService(file, Client("02:00:00:00:08:01", "127.0.0.2", ClientState.Pending),
                    Client("02:00:00:00:08:02", "127.0.0.3", ClientState.Complete));

                Assert.True(WaitFor(() => Shown(connected).All(c => c.MacString == "02:00:00:00:08:02") && Shown(saved).Length == 0 && connected.Controls.Contains(savedRow)));
                Assert.Equal("127.0.0.3", ((IxledorNOWClientData)savedRow.Tag).IP);
            }
            finally
            {
                Environment.SetEnvironmentVariable("IXLEDOR_SERVICE_STATE", null);
            }
        }

        /// <summary>
        /// Two addresses of one segment give one segment to sweep, not none: both of its hosts are
        /// listed.
        /// </summary>
        [Fact]
        public void DiscoverySweepsTheSegmentOfTwoOfItsAddressesOnce()
        {
            string setting = BuildProps.Props.scanSegments;
            BuildProps.Props.scanSegments = "127.0.0.6/255.255.255.254,127.0.0.7/255.255.255.254";
            DeviceDiscoveryController discovery = null;
            try
            {
                NetworkScanManager manager = new NetworkScanManager();
                ListPanel list = manager.GetListPanel();
                IntPtr handle = list.Handle;
                discovery = new DeviceDiscoveryController(manager);
                discovery.OnStarting();

                Assert.True(WaitFor(() => Shown(list).Length == 2));
                Assert.Equal(new[] { "127.0.0.6", "127.0.0.7" }, Shown(list).Select(c => c.IP).OrderBy(ip => ip));
            }
            finally
            {
                if (discovery != null)
                    discovery.OnStopping();
                BuildProps.Props.scanSegments = setting;
            }
        }

        /// <summary>
        /// A live host is found with its open services only while the filter lets it through; once
        /// the filter refuses it, its services and the host are removed.
        /// </summary>
        [Fact]
        public void ScannerFindsAndRemovesHostsThroughTheFilter()
        {
            TcpListener listener = new TcpListener(IPAddress.Parse("127.0.0.8"), 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            BaseServiceData probed = new BaseServiceData(null, "http", port, CategoryServiceData.Web);
            lock (RealtimeScanner.ProbedServices)
                RealtimeScanner.ProbedServices.Add(probed);
            try
            {
                bool allowed = true;
                List<string> events = new List<string>();
                RealtimeScanner scanner = new RealtimeScanner();
                scanner.AutoServiceScan = true;
                scanner.MachineFilter = (ip, mac) => ip == "127.0.0.8" && allowed;
                scanner.MachineFound += (ip, mac) => events.Add("found " + ip);
                scanner.MachineRemoved += (ip, mac) => events.Add("removed " + ip);
                scanner.ServiceFound += (ip, service, rescan) => events.Add("service " + ip + " " + service.getIdentifier());
                scanner.ServiceRemoved += (ip, service, rescan) => events.Add("service gone " + ip + " " + service.getIdentifier());
                scanner.setSegments(new List<NetworkSegmentAddress> { new NetworkSegmentAddress("127.0.0.8", "255.255.255.254") });

                scanner.rescanAll();
                allowed = false;
                scanner.rescanAll();

                Assert.Equal(new[] { "found 127.0.0.8", "service 127.0.0.8 http:" + port, "service gone 127.0.0.8 http:" + port, "removed 127.0.0.8" }, events);
            }
            finally
            {
                lock (RealtimeScanner.ProbedServices)
                    RealtimeScanner.ProbedServices.Remove(probed);
                listener.Stop();
            }
        }
    }
}
