using System;

namespace Ixledor.Library
{
    /// <summary>
    /// Facts about the running operating system. Each IsX() is true only on that Windows release.
    /// </summary>
    public static class OS
    {
        private static bool IsWindows(int major, int minor)
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version.Major == major && os.Version.Minor == minor;
        }

        public static bool IsXP() { return IsWindows(5, 1) || IsWindows(5, 2); }
        public static bool IsVista() { return IsWindows(6, 0); }
        public static bool IsWin7() { return IsWindows(6, 1); }
        public static bool IsWin8() { return IsWindows(6, 2); }

        public static bool IsAtLeastVista()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version.Major >= 6;
        }

        public static bool Is64BitOperatingSystem { get { return Environment.Is64BitOperatingSystem; } }

        public static string ServicePackVersion() { return Environment.OSVersion.ServicePack; }

        public static Version Version() { return Environment.OSVersion.Version; }
    }
}
