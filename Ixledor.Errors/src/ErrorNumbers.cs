/*
 * Defines a serializable error record and the numeric codes that fill it. An Errors instance
 * carries a uint errorCode and an errorText, both exposed to DataContractSerializer through
 * DataMember. ErrorNumbers builds each value as a group base plus a small offset: the bits above
 * the low 12 select the area (service, UI, troubleshooting or help) and its subgroup, and the low
 * 12 bits number the specific condition. Every base is distinct and every offset is below 0x1000,
 * so no two members share a value. Because the enum's underlying type is uint, casting a member to
 * uint gives exactly the value stored in errorCode, and casting that value back gives the same
 * member.
 */
using System.Runtime.Serialization;

namespace Ixledor
{
    /// <summary>
    /// Opting in with DataContract means only members marked DataMember are serialized, so these
    /// two public fields make up the whole contract.
    /// </summary>
    [DataContract()]
    public class Errors
    {
        /// <summary>
        /// Stores an ErrorNumbers value as its raw uint, so a number that matches no enum member
        /// still serializes unchanged.
        /// </summary>
        [DataMember]
        public uint errorCode;
        /// <summary>
        /// Text sent alongside the code; nothing here ties it to a particular code or requires it
        /// to be non-null.
        /// </summary>
        [DataMember]
        public string errorText;
    }

    // Error Codes
    public enum ErrorNumbers : uint
    {
        //====================================================
        // SERVICE
        //====================================================
        // DUALSERVER
        SERVICE_DUALSERVER_GENERIC = 0xCF000000,
        /// <summary>
        /// Each specific code is its group's base plus an offset, and the GENERIC member is that
        /// group's offset-zero value. For example, 0xCF000000 + 0x2 on the next line gives
        /// 0xCF000002.
        /// </summary>
        SERVICE_DUALSERVER_STARTING = (SERVICE_DUALSERVER_GENERIC + 0x1),
        SERVICE_DUALSERVER_STOPPING = (SERVICE_DUALSERVER_GENERIC + 0x2),

        // HOSTEDNETWORK
        SERVICE_HOSTEDNETWORK_GENERIC = 0xCF001000,
        /// <summary>
        /// Subgroup bases within an area step by 0x1000, so a group has room for offsets 0x1 to
        /// 0xFFF. An offset of 0x1000 or more would produce a value in the next group's range.
        /// </summary>
        SERVICE_HOSTEDNETWORK_WLANAUTO = (SERVICE_HOSTEDNETWORK_GENERIC + 0x1),
        SERVICE_HOSTEDNETWORK_POWERSTATE = (SERVICE_HOSTEDNETWORK_GENERIC + 0x2),
        SERVICE_HOSTEDNETWORK_SETSETTINGS = (SERVICE_HOSTEDNETWORK_GENERIC + 0x3),
        SERVICE_HOSTEDNETWORK_SETSECURITY = (SERVICE_HOSTEDNETWORK_GENERIC + 0x4),
        SERVICE_HOSTEDNETWORK_RESTART = (SERVICE_HOSTEDNETWORK_GENERIC + 0x5),
        SERVICE_HOSTEDNETWORK_START = (SERVICE_HOSTEDNETWORK_GENERIC + 0x6),
        SERVICE_HOSTEDNETWORK_STOP = (SERVICE_HOSTEDNETWORK_GENERIC + 0x7),
        SERVICE_HOSTEDNETWORK_HANG = (SERVICE_HOSTEDNETWORK_GENERIC + 0x8),
        SERVICE_HOSTEDNETWORK_KB2496820 = (SERVICE_HOSTEDNETWORK_GENERIC + 0x9),
        /// <summary>
        /// Worked example: 0xCF001000 + 0xA gives 0xCF00100A for this member.
        /// </summary>
        SERVICE_HOSTEDNETWORK_FAIL = (SERVICE_HOSTEDNETWORK_GENERIC + 0xA),
        SERVICE_HOSTEDNETWORK_INIT = (SERVICE_HOSTEDNETWORK_GENERIC + 0xB),
        SERVICE_HOSTEDNETWORK_VWIFIUP = (SERVICE_HOSTEDNETWORK_GENERIC + 0xC),
        SERVICE_HOSTEDNETWORK_WIFIUP = (SERVICE_HOSTEDNETWORK_GENERIC + 0xD),
        SERVICE_HOSTEDNETWORK_UNAVAILABLE = (SERVICE_HOSTEDNETWORK_GENERIC + 0xE),

        // CONFIG
        SERVICE_CONFIG_GENERIC = 0xCF002000,
        SERVICE_CONFIG_INVALID_SSID = (SERVICE_CONFIG_GENERIC + 0x1),
        SERVICE_CONFIG_INVALID_PASS = (SERVICE_CONFIG_GENERIC + 0x2),
        SERVICE_CONFIG_NO_AP_INTERFACE = (SERVICE_CONFIG_GENERIC + 0x3),
        SERVICE_CONFIG_INTERFACE_NOT_FOUND = (SERVICE_CONFIG_GENERIC + 0x4),

        // ADHOC
        SERVICE_ADHOC_GENERIC = 0xCF003000,
        SERVICE_ADHOC_START = (SERVICE_ADHOC_GENERIC + 0x1),
        SERVICE_ADHOC_STOP = (SERVICE_ADHOC_GENERIC + 0x2),

        // FIREWALL
        SERVICE_FIREWALL_GENERIC = 0xCF004000,
        SERVICE_FIREWALL_ICS_START = (SERVICE_FIREWALL_GENERIC + 0x1),
        SERVICE_FIREWALL_ICS_STOP = (SERVICE_FIREWALL_GENERIC + 0x2),
        SERVICE_FIREWALL_CUSTOM_START = (SERVICE_FIREWALL_GENERIC + 0x3),
        SERVICE_FIREWALL_CUSTOM_STOP = (SERVICE_FIREWALL_GENERIC + 0x4),

        // IP
        SERVICE_IP_GENERIC = 0xCF005000,
        SERVICE_IP_SET = (SERVICE_IP_GENERIC + 0x1),
        SERVICE_IP_UNSET = (SERVICE_IP_GENERIC + 0x2),
        SERVICE_IP_NO_AVAILABLE_IP = (SERVICE_IP_GENERIC + 0x3),
        SERVICE_IP_ADAPTER_NOT_FOUND = (SERVICE_IP_GENERIC + 0x4),

        // WINPK
        SERVICE_WINPK_GENERIC = 0xCF006000,
        SERVICE_WINPK_DRIVER_NOT_INSTALLED = (SERVICE_WINPK_GENERIC + 0x1),
        SERVICE_WINPK_START = (SERVICE_WINPK_GENERIC + 0x2),
        SERVICE_WINPK_STOP = (SERVICE_WINPK_GENERIC + 0x3),

        // HOTSPOT
        SERVICE_HOTSPOT_GENERIC = 0xCF007000,
        SERVICE_HOTSPOT_START = (SERVICE_HOTSPOT_GENERIC + 0x1),
        SERVICE_HOTSPOT_STOP = (SERVICE_HOTSPOT_GENERIC + 0x2),
        SERVICE_HOTSPOT_RESTART = (SERVICE_HOTSPOT_GENERIC + 0x3),

        // INTERFACE
        SERVICE_INTERFACE_WIFI_GENERIC = 0xCF008000,
        /// <summary>
        /// Wi-Fi interface codes use base 0xCF008000, while the second INTERFACE heading further
        /// down uses 0xCF00B000, so the two headings do not share values.
        /// </summary>
        SERVICE_INTERFACE_WIFI_SWDISABLED = (SERVICE_INTERFACE_WIFI_GENERIC + 0x1),
        SERVICE_INTERFACE_WIFI_HWDISABLED = (SERVICE_INTERFACE_WIFI_GENERIC + 0x2),

        // SYSTEM
        SERVICE_SYSTEM_GENERIC = 0xCF009000,
        SERVICE_SYSTEM_WZC_OVERRIDDEN = (SERVICE_SYSTEM_GENERIC + 0x1),

        // PLUGIN
        SERVICE_PLUGIN_GENERIC = 0xCF00A000,
        SERVICE_PLUGIN_STARTUP_PRE = (SERVICE_PLUGIN_GENERIC + 0x1),
        SERVICE_PLUGIN_STARTUP_POST = (SERVICE_PLUGIN_GENERIC + 0x2),
        SERVICE_PLUGIN_SHUTDOWN_PRE = (SERVICE_PLUGIN_GENERIC + 0x3),
        SERVICE_PLUGIN_SHUTDOWN_POST = (SERVICE_PLUGIN_GENERIC + 0x4),

        // INTERFACE
        SERVICE_INTERFACE_ETH_GENERIC = 0xCF00B000,
        /// <summary>
        /// This base follows PLUGIN at 0xCF00A000, keeping the service bases contiguous from
        /// 0xCF000000; the next free step in this area is 0xCF00C000.
        /// </summary>
        SERVICE_INTERFACE_ETH_NETWORK_IS_DHCP = (SERVICE_INTERFACE_ETH_GENERIC + 0x1),

        //====================================================
        // GUI
        //====================================================
        // CONFIG
        UI_CONFIG_GENERIC = 0xCF100000,
        /// <summary>
        /// GUI codes start a new area at 0xCF100000, 0x100000 above the service area. Its subgroups
        /// again step by 0x1000, running from 0xCF100000 to 0xCF10E000.
        /// </summary>
        UI_CONFIG_PASS = (UI_CONFIG_GENERIC + 0x1),
        UI_CONFIG_AP = (UI_CONFIG_GENERIC + 0x2),
        UI_CONFIG_INET = (UI_CONFIG_GENERIC + 0x3),
        UI_CONFIG_MODE = (UI_CONFIG_GENERIC + 0x4),
        UI_CONFIG_SSID = (UI_CONFIG_GENERIC + 0x5),


        // REPORT
        UI_REPORT_GENERIC = 0xCF101000,
        UI_REPORT_NAME = (UI_REPORT_GENERIC + 0x1),
        UI_REPORT_EMAIL = (UI_REPORT_GENERIC + 0x2),
        UI_REPORT_DESCRIPTION = (UI_REPORT_GENERIC + 0x3),
        UI_REPORT_LAUNCH = (UI_REPORT_GENERIC + 0x4),

        // SERVICE
        UI_SERVICE_GENERIC = 0xCF102000,
        UI_SERVICE_NO_START = (UI_SERVICE_GENERIC + 0x1),
        UI_SERVICE_COMMUNICATION = (UI_SERVICE_GENERIC + 0x2),
        UI_SERVICE_NOT_RUNNING = (UI_SERVICE_GENERIC + 0x3),
        UI_SERVICE_NETWORK_HUNG = (UI_SERVICE_GENERIC + 0x4),
        UI_SERVICE_HELP_LAUNCH = (UI_SERVICE_GENERIC + 0x5),

        // CLONE
        UI_CLONE_GENERIC = 0xCF103000,
        UI_CLONE_NO_WIFI = (UI_CLONE_GENERIC + 0x1),
        UI_CLONE_NO_AP_SUPPORT = (UI_CLONE_GENERIC + 0x2),
        UI_CLONE_LAUNCH = (UI_CLONE_GENERIC + 0x3),

        // LICENSE
        UI_LICENSE_GENERIC = 0xCF104000,

        // PEER
        UI_PEER_GENERIC = 0xCF105000,
        /// <summary>
        /// LICENSE above has only its offset-zero value, and PEER starts again at offset 0x1. For
        /// example, UI_PEER_BLOCK is 0xCF105000 + 0x2 = 0xCF105002.
        /// </summary>
        UI_PEER_REMOVE = (UI_PEER_GENERIC + 0x1),
        UI_PEER_BLOCK = (UI_PEER_GENERIC + 0x2),

        // STORE
        UI_STORE_GENERIC = 0xCF106000,
        UI_STORE_LAUNCH = (UI_STORE_GENERIC + 0x1),

        // SCANNIFY
        UI_SCANNIFY_GENERIC = 0xCF107000,
        UI_SCANNIFY_SCAN = (UI_SCANNIFY_GENERIC + 0x1),

        // NEWS
        UI_NEWS_GENERIC = 0xCF108000,
        UI_NEWS_LAUNCH = (UI_NEWS_GENERIC + 0x1),

        // GENERAL
        UI_GENERAL_GENERIC = 0xCF109000,
        UI_GENERAL_INITIALIZE = (UI_GENERAL_GENERIC + 0x1),
        UI_GENERAL_PULL = (UI_GENERAL_GENERIC + 0x2),
        UI_GENERAL_REFRESH = (UI_GENERAL_GENERIC + 0x3),

        // HELP
        UI_HELP_GENERIC = 0xCF10A000,
        UI_HELP_LAUNCH = (UI_HELP_GENERIC + 0x1),
        UI_HELP_REMOTEASSISTANCE = (UI_HELP_GENERIC + 0x2),
        UI_HELP_NETWORKADAPTERS = (UI_HELP_GENERIC + 0x3),
        UI_HELP_CONFIGURATION = (UI_HELP_GENERIC + 0x4),

        // UPDATE
        UI_UPDATE_GENERIC = 0xCF10B000,
        UI_UPDATE_CHECK = (UI_UPDATE_GENERIC + 0x1),
        UI_UPDATE_DOWNLOAD = (UI_UPDATE_GENERIC + 0x2),

        // LOG
        UI_LOG_GENERIC = 0xCF10C000,
        UI_LOG_LAUNCH = (UI_LOG_GENERIC + 0x1),
        UI_LOG_CREATE = (UI_LOG_GENERIC + 0x2),

        // WPS
        UI_WPS_GENERIC = 0xCF10D000,
        UI_WPS_WCN_CREATE = (UI_WPS_GENERIC + 0x1),

        // WINPK
        UI_WINPK_GENERIC = 0xCF10E000,
        /// <summary>
        /// This base, 0xCF10E000, is distinct from the service-area WINPK base 0xCF006000, so the
        /// area bits tell the two WINPK groups apart.
        /// </summary>
        UI_WINPK_ZERO_ADAPTERS = (UI_WINPK_GENERIC + 0x1),
        UI_WINPK_NOT_LOADED = (UI_WINPK_GENERIC + 0x2),

        //====================================================
        // TSHOOT
        //====================================================
        // SOFTWARE
        TSHOOT_SOFTWARE_GENERIC = 0xCF200000,
        /// <summary>
        /// Troubleshooting codes start at 0xCF200000. Many names here end in _ERROR or _WARN, but
        /// the value is just base plus offset, with no bit set aside for severity.
        /// </summary>
        TSHOOT_SOFTWARE_CONFLICT_WARN = (TSHOOT_SOFTWARE_GENERIC + 0x1),

        // CONFIG
        TSHOOT_CONFIG_GENERIC = 0xCF201000,
        TSHOOT_CONFIG_NATRUN_ERROR = (TSHOOT_CONFIG_GENERIC + 1),
        TSHOOT_CONFIG_CSERV_ERROR = (TSHOOT_CONFIG_GENERIC + 2),
        TSHOOT_CONFIG_NATCONF_ERROR = (TSHOOT_CONFIG_GENERIC + 3),
        TSHOOT_CONFIG_NATDOWNCONF_ERROR = (TSHOOT_CONFIG_GENERIC + 4),
        TSHOOT_CONFIG_UPNP_SERV_CONFIG_WARN = (TSHOOT_CONFIG_GENERIC + 5),
        TSHOOT_CONFIG_SERV_CONFIG_WARN = (TSHOOT_CONFIG_GENERIC + 6),
        /// <summary>
        /// Offsets switch from decimal to hex here with no effect, because 1 through 9 have the
        /// same value in both notations. TSHOOT_CONFIG_UPNP_SERV_RUN_WARN is 0xCF201007, right
        /// after 0xCF201006 above.
        /// </summary>
        TSHOOT_CONFIG_UPNP_SERV_RUN_WARN = (TSHOOT_CONFIG_GENERIC + 0x7),
        TSHOOT_CONFIG_UPNP_FORW_CONFIG_WARN = (TSHOOT_CONFIG_GENERIC + 0x8),
        TSHOOT_CONFIG_UPNP_FORW_UP_WARN = (TSHOOT_CONFIG_GENERIC + 0x9),

        // SETTINGS
        TSHOOT_SETTINGS_GENERIC = 0xCF202000,
        TSHOOT_SETTINGS_WZC_ERROR = (TSHOOT_SETTINGS_GENERIC + 1),
        TSHOOT_SETTINGS_PULL_ERROR = (TSHOOT_SETTINGS_GENERIC + 2),
        TSHOOT_SETTINGS_NOINETDEV_WARN = (TSHOOT_SETTINGS_GENERIC + 3),
        TSHOOT_SETTINGS_INETDEV_WARN = (TSHOOT_SETTINGS_GENERIC + 4),
        TSHOOT_SETTINGS_NOINET_WARN = (TSHOOT_SETTINGS_GENERIC + 5),
        TSHOOT_SETTINGS_APDEV_WARN = (TSHOOT_SETTINGS_GENERIC + 6),
        TSHOOT_SETTINGS_APDEV_ERROR = (TSHOOT_SETTINGS_GENERIC + 7),
        TSHOOT_SETTINGS_PW_ERROR = (TSHOOT_SETTINGS_GENERIC + 8),
        TSHOOT_SETTINGS_HOTSPOT_WARN = (TSHOOT_SETTINGS_GENERIC + 9),

        // INSTALL
        TSHOOT_INSTALL_GENERIC = 0xCF203000,
        TSHOOT_INSTALL_INSTALL_ERROR = (TSHOOT_INSTALL_GENERIC + 1),
        TSHOOT_INSTALL_SERVICE_ERROR = (TSHOOT_INSTALL_GENERIC + 2),
        TSHOOT_INSTALL_SERVPROP_WARN = (TSHOOT_INSTALL_GENERIC + 3),
        TSHOOT_INSTALL_DAEMON_ERROR = (TSHOOT_INSTALL_GENERIC + 4),
        TSHOOT_INSTALL_DAEMON_WARN = (TSHOOT_INSTALL_GENERIC + 5),
        TSHOOT_INSTALL_WCF_ERROR = (TSHOOT_INSTALL_GENERIC + 6),
        TSHOOT_INSTALL_WCF_WARN = (TSHOOT_INSTALL_GENERIC + 7),
        TSHOOT_INSTALL_DRIVER_ERROR = (TSHOOT_INSTALL_GENERIC + 8),
        TSHOOT_INSTALL_DRIVERLOAD_ERROR = (TSHOOT_INSTALL_GENERIC + 9),

        // OS SERVICE PACK
        TSHOOT_OS_GENERIC = 0xCF204000,
        TSHOOT_OS_SP_WIN7 = (TSHOOT_OS_GENERIC + 1),
        TSHOOT_OS_SP_VISTA = (TSHOOT_OS_GENERIC + 2),
        TSHOOT_OS_SP_XP = (TSHOOT_OS_GENERIC + 3),

        // VERSION
        TSHOOT_VERSION_GENERIC = 0xCF205000,
        TSHOOT_VERSION_OUTOFDATE = (TSHOOT_VERSION_GENERIC + 1),

        //====================================================
        // HELP
        //====================================================
        // GENERIC
        HELP_GENERIC = 0xCF300000,
        /// <summary>
        /// Help codes start at 0xCF300000, so this member is 0xCF300001.
        /// </summary>
        HELP_LAUNCH_URL = (HELP_GENERIC + 0x1),

        // LOG
        HELP_LOG_GENERIC = 0xCF301000,
        HELP_LOG_CREATE = (HELP_LOG_GENERIC + 0x1),

        // REPORT
        HELP_REPORT_GENERIC = 0xCF302000,
        /// <summary>
        /// These reuse the offsets 0x1 to 0x3 of the UI report group, but on base 0xCF302000
        /// instead of 0xCF101000. HELP_REPORT_NAME is 0xCF302001, while UI_REPORT_NAME is
        /// 0xCF101001.
        /// </summary>
        HELP_REPORT_NAME = (HELP_REPORT_GENERIC + 0x1),
        HELP_REPORT_EMAIL = (HELP_REPORT_GENERIC + 0x2),
        HELP_REPORT_DESCRIPTION = (HELP_REPORT_GENERIC + 0x3),

        // TSHOOT
        HELP_TSHOOT_GENERIC = 0xCF303000,
    }
}
