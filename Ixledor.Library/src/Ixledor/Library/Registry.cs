using Microsoft.Win32;

namespace Ixledor.Library
{
    /// <summary>
    /// String values in the registry (Mono keeps it in files under ~/.mono/registry).
    /// </summary>
    public static class Registry
    {
        /// <summary>
        /// Returns null when the key or the value does not exist.
        /// </summary>
        public static string ReadString(RegistryKey root, string keyPath, string valueName)
        {
            using (RegistryKey key = root.OpenSubKey(keyPath))
            {
                object value = key == null ? null : key.GetValue(valueName);
                return value == null ? null : value.ToString();
            }
        }

        public static void WriteString(RegistryKey root, string keyPath, string valueName, string value)
        {
            using (RegistryKey key = root.CreateSubKey(keyPath))
            {
                key.SetValue(valueName, value);
            }
        }

        /// <summary>
        /// Deletes the value valueName under keyPath; a missing key or value is not an error.
        /// </summary>
        public static void DeleteKey(RegistryKey root, string keyPath, string valueName)
        {
            using (RegistryKey key = root.OpenSubKey(keyPath, true))
            {
                if (key != null)
                    key.DeleteValue(valueName, false);
            }
        }
    }
}
