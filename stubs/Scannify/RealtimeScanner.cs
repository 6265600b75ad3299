// Stand-in for the Scannify network scanning library (not served by any registry).
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Scannify
{
    public class BaseServiceData
    {
        public virtual string getIdentifier() { throw new NotImplementedException(); }
    }

    public class NetworkSegmentAddress
    {
        public uint ip;
        public uint mask;

        public NetworkSegmentAddress(string ip, string mask) { throw new NotImplementedException(); }
    }

    public enum CategoryServiceData
    {
        [Description("Unknown")] Unknown
    }
}

namespace Scannify.Scanner
{
    public delegate void MachineFoundHandler(string ip, string mac);
    public delegate void ServiceFoundHandler(string ip, BaseServiceData service, bool rescanOperation);
}

namespace Scannify.Realtime
{
    public class RealtimeScanner
    {
        public delegate bool MachineFilterHandler(string ip, string mac);

        public event Scanner.MachineFoundHandler MachineFound;
        public event Scanner.MachineFoundHandler MachineChanged;
        public event Scanner.MachineFoundHandler MachineRemoved;
        public event Scanner.ServiceFoundHandler ServiceFound;
        public event Scanner.ServiceFoundHandler ServiceChanged;
        public event Scanner.ServiceFoundHandler ServiceRemoved;

        public MachineFilterHandler MachineFilter;
        public bool AutoServiceScan;
        public int NetworkScanIntervalSeconds;
        public int ServiceScanIntervalSeconds;
        public int MdnsServiceScanIntervalSeconds;

        public static List<NetworkSegmentAddress> GetAllNetworkSegments() { throw new NotImplementedException(); }
        public void setSegments(List<NetworkSegmentAddress> segments) { throw new NotImplementedException(); }
        public void Start() { throw new NotImplementedException(); }
        public void Stop() { }
        public void rescan(string ip) { throw new NotImplementedException(); }
        public void rescanAll() { throw new NotImplementedException(); }
        public void hintAtIp(string ip) { throw new NotImplementedException(); }
        public void addIp(string ip) { throw new NotImplementedException(); }
        public void removeIp(string ip) { throw new NotImplementedException(); }
        public void PauseNetworkScanning(bool pause) { throw new NotImplementedException(); }
        public void PauseServiceScanning(bool pause) { throw new NotImplementedException(); }
    }
}
