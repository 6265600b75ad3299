/*
 * Looks up the shell icon for a file extension. The extension's key under HKEY_CLASSES_ROOT names
 * a file type key, whose shell\open default value may redirect to another key, and that key's
 * DefaultIcon value gives a "path,index" pair. The icon is pulled out with ExtractIconEx and
 * cloned into a managed Icon, and the native handles are destroyed in finally. Any failure along
 * the way is swallowed, and the method then returns null.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using Microsoft.Win32;

namespace Ixledor.UiElements
{
    public static class IconFinder
    {
        [DllImport("Shell32", CharSet = CharSet.Auto)]
        static extern int ExtractIconEx([MarshalAs(UnmanagedType.LPTStr)] string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, int nIcons);

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        extern static bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// A missing leading dot is added, so "txt" and ".txt" both look up ".txt". An empty or
        /// null extension throws inside the try, and the method returns null.
        /// </summary>
        public static Icon IconFromExtension(string extension, SystemIconSize size)
        {
            Icon icon = null;
            IntPtr[] largeIcon = new IntPtr[1];
            IntPtr[] smallIcon = new IntPtr[1];
            string iconPath = null;
            RegistryKey regIconKey = null;
            try
            {
                if (extension[0] != '.')
                {
                    extension = '.' + extension;
                }

                RegistryKey rkroot = Registry.ClassesRoot;
                RegistryKey rkFileKey = rkroot.OpenSubKey(extension);

                if (rkFileKey != null)
                {
                    rkFileKey.GetValueNames();
                    regIconKey = rkroot.OpenSubKey(rkFileKey.GetValue(string.Empty).ToString());

                    RegistryKey shellOpenRegKey = null;
                    // Any key in the shell\open chain may be missing. In that case the exception
                    // is dropped and regIconKey keeps the file type key.
                    try
                    {
                        shellOpenRegKey = rkroot.OpenSubKey(regIconKey.OpenSubKey("shell").OpenSubKey("open").GetValue(string.Empty).ToString());
                    }
                    catch (Exception)
                    { }
                    if (shellOpenRegKey != null)
                    {
                        regIconKey = shellOpenRegKey;
                    }
                }

                // Image extensions with no usable DefaultIcon, or with one equal to "%1", fall
                // back to the jpegfile key. Other extensions keep regIconKey as it is; if it is
                // null, the next line throws and the method returns null.
                if (regIconKey == null || regIconKey.OpenSubKey("DefaultIcon") == null || regIconKey.OpenSubKey("DefaultIcon").GetValue(string.Empty) == null || regIconKey.OpenSubKey("DefaultIcon").GetValue(string.Empty).ToString() == "%1")
                {
                    if (extension == ".jpg" || extension == ".png" || extension == ".gif" ||
                        extension == ".bmp" || extension == ".jpeg" || extension == ".ico")
                        regIconKey = rkroot.OpenSubKey("jpegfile");
                }

                iconPath = regIconKey.OpenSubKey("DefaultIcon").GetValue(string.Empty).ToString().Replace("\"", string.Empty);
                string[] iconPathParts = iconPath.Split(',');

                if (iconPathParts == null || iconPathParts.Length == 0)
                    return null;

                // A value without a comma, such as "app.exe", is treated as index 0.
                if (iconPathParts.Length == 1)
                {
                    iconPathParts = new String[] { iconPathParts[0], "0" };
                }

                // A non-numeric index makes Convert.ToInt16 throw, which also ends in null.
                int iconIndex = Convert.ToInt16(iconPathParts[1]);
                ExtractIconEx(iconPathParts[0], iconIndex, largeIcon, smallIcon, 1);
                // Icon.FromHandle wraps the extracted handle. The clone is what gets returned,
                // because finally destroys both extracted handles before the method ends.
                icon = (Icon)((size == SystemIconSize.Large ? Icon.FromHandle(largeIcon[0]) : Icon.FromHandle(smallIcon[0])).Clone());
            }
            catch (Exception)
            { }
            finally
            {
                foreach (IntPtr ptr in largeIcon)
                {
                    if (ptr != IntPtr.Zero)
                    {
                        DestroyIcon(ptr);
                    }
                }
                foreach (IntPtr ptr in smallIcon)
                {
                    if (ptr != IntPtr.Zero)
                    {
                        DestroyIcon(ptr);
                    }
                }
            }

            return icon;
        }

        public enum SystemIconSize : int
        {
            Large, Small
        }

    }
}
