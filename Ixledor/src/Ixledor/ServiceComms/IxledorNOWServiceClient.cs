using System;
using System.Runtime.Serialization;

// The data contracts of the hotspot service reference: what the service and this program pass
// each other. The service client itself (IxledorWCFClient) is in stubs/.
namespace Ixledor.ServiceComms.IxledorNOWServiceClient
{
    [DataContract]
    public enum SharingStatus
    {
        [EnumMember] SHARING_ACTIVE,
        [EnumMember] SHARING_PAUSED,
        [EnumMember] SETUP_CHALLENGE,
        [EnumMember] ERROR,
        [EnumMember] DRIVER_ERROR,
        [EnumMember] HOTSPOT_DRIVER_ERROR
    }

    [DataContract]
    public enum NxDomainState
    {
        [EnumMember] DISABLED,
        [EnumMember] ENABLED
    }

    [DataContract]
    public enum SharingType
    {
        [EnumMember] WIFI_HOTSPOT,
        [EnumMember] WIRED_HOTSPOT,
        [EnumMember] CLICK
    }

    [DataContract]
    public enum EncryptionMethod
    {
        [EnumMember] NONE,
        [EnumMember] WEP,
        [EnumMember] WPA
    }

    [DataContract]
    public enum ClientState
    {
        [EnumMember] Pending,
        [EnumMember] Complete,
        [EnumMember] LoadedFromConfiguration,
        [EnumMember] Cancelled
    }

    [DataContract]
    public class SharingMode
    {
        [DataMember] public SharingType mode;
        [DataMember] public EncryptionMethod enc;
    }

    [DataContract]
    public class HotspotSettings
    {
        [DataMember] public SharingMode currentAPMode;
        [DataMember] public string ssid;
        [DataMember] public string passphrase;
    }

    [DataContract]
    public class InterfaceData
    {
        [DataMember] public string Name;
        [DataMember] public string Guid;
        /// <summary>Link speed in kbps.</summary>
        [DataMember] public int Speed;
    }

    [DataContract]
    public class IxledorInfo
    {
        [DataMember] public string hostName;
        [DataMember] public string ip;
        /// <summary>Time since sharing started, in ticks.</summary>
        [DataMember] public long upTime;
        [DataMember] public InterfaceData upstreamInterface;
    }

    [DataContract]
    public class ClientAccessRights
    {
        [DataMember] public bool Internet;
        [DataMember] public bool Local;
    }

    [DataContract]
    public class IxledorNOWClientData
    {
        [DataMember] public string MacString;
        [DataMember] public string IP;
        [DataMember] public string hostname;
        [DataMember] public string icon;
        [DataMember] public string vendor;
        [DataMember] public DateTime dateconnected;
        [DataMember] public DateTime datefirstseen;
        [DataMember] public long secondsConnected;
        [DataMember] public int totalConnections;
        [DataMember] public int receivedSignalStrength;
        [DataMember] public ClientAccessRights accessRights;
        [DataMember] public ClientState state;
    }
}
