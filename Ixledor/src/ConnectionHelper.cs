using System;
using System.Reflection;
using System.ComponentModel;
using log4net;
using Ixledor.ServiceComms.IxledorNOWServiceClient;

/// <summary>
/// Helper class for checking connection conditions and converting different objects to strings
/// </summary>
internal sealed class ConnectionHelper {
    private static readonly ILog log = LogManager.GetLogger(typeof(ConnectionHelper));

    /// <summary>
    /// Get description for enumeration
    /// </summary>
    public static string GetDescription(Enum value) {
        // This assumes a single named member. A combined flags value or an undefined number makes
        // fi null and throws.
        FieldInfo fi = value.GetType().GetField(value.ToString());

        DescriptionAttribute[] attributes = (DescriptionAttribute[]) fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

        if (attributes != null && attributes.Length > 0)
            return attributes[0].Description;
        else
            return value.ToString();
    }

    /// <summary>
    /// Is current interface slow? (56k modem)
    /// </summary>
    public static bool IsLowSpeed(InterfaceData iface) {
        // The speed is in kbps, and zero or a negative value means unknown, which is not treated
        // as slow.
        return iface.Speed > 0 && iface.Speed <= 56/*kbps*/ ;
    }

    /// <summary>
    /// Is current selected interface slow? (56k modem)
    /// </summary>
    public static bool IsLowSpeedInterface(string selectedInterface, InterfaceData[] interfaces) {
        // "ShareNone" and "ShareNew" are placeholder selections rather than interface GUIDs, so
        // they are never slow.
        if (String.IsNullOrEmpty(selectedInterface)
            || selectedInterface.Equals("ShareNone")
            || selectedInterface.Equals("ShareNew")) {
            return false;
        }
        // A null interfaces array or a comparison error counts as not slow rather than
        // propagating.
        try {
            foreach (InterfaceData iface in interfaces) {
                // GUID strings are compared through the library helper rather than with plain
                // string equality.
                if (Ixledor.Library.Comparators.CompareGuidStrings(iface.Guid, selectedInterface)) {
                    return IsLowSpeed(iface);
                }
            }
        } catch (Exception) {
            return false;
        }
        return false;
    }

    /// <summary>
    /// Given sharing type - convert to string
    /// </summary>
    public static string GetSharingTypeText(SharingType type) {
        switch (type) {
            case SharingType.WIFI_HOTSPOT:
                return "WiFi";

            case SharingType.WIRED_HOTSPOT:
                return "Ethernet";

            case SharingType.CLICK:
                return "ClickShare";

            default:
                return "Unknown!";
        }
    }

    /// <summary>
    /// Given encryption method - convert to string
    /// </summary>
    public static string GetEncryptionText(EncryptionMethod encryption) {
        switch (encryption) {
            case EncryptionMethod.NONE:
                return "None";

            case EncryptionMethod.WEP:
                return "WEP";

            case EncryptionMethod.WPA:
                return "WPA";

            default:
                return "Unknown!";
        }
    }

    /// <summary>
    /// Get sharing type, call separator, and encryption if needed as a string.
    /// </summary>
    public static string FormatSharingMode(SharingMode sharingType, char separator) {
        switch (sharingType.mode) {
            case SharingType.WIRED_HOTSPOT:
            case SharingType.WIFI_HOTSPOT:
                // Gives output like "WiFi, WPA" when the separator is ','. A space always follows
                // the separator.
                return GetSharingTypeText(sharingType.mode) + separator + ' ' + GetEncryptionText(sharingType.enc);

            case SharingType.CLICK:
                // ClickShare has no encryption part in its text.
                return GetSharingTypeText(sharingType.mode);

            default:
                return "Unknown!";
        }
    }

}
