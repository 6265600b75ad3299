using System;
using System.IO;

namespace Ixledor.Library
{
    /// <summary>
    /// The program's folders for the current user. Each ends with a directory separator, so a file
    /// name can be appended directly.
    /// </summary>
    public static class Directories
    {
        private static string Folder(Environment.SpecialFolder root, params string[] parts)
        {
            string path = Path.Combine(Environment.GetFolderPath(root), "Ixledor");
            foreach (string part in parts)
                path = Path.Combine(path, part);
            return path + Path.DirectorySeparatorChar;
        }

        /// <summary>Per-user settings (options, feature limits).</summary>
        public static string Settings { get { return Folder(Environment.SpecialFolder.ApplicationData); } }

        /// <summary>Downloaded and generated data that can be rebuilt.</summary>
        public static string Cache { get { return Folder(Environment.SpecialFolder.LocalApplicationData, "Cache"); } }

        /// <summary>Where control files for the running program are dropped.</summary>
        public static string Control { get { return Folder(Environment.SpecialFolder.LocalApplicationData, "Control"); } }

        /// <summary>The folder the program runs from.</summary>
        public static string Install { get { return AppDomain.CurrentDomain.BaseDirectory; } }
    }
}
