using System.Globalization;

namespace Ixledor.Library
{
    public static class FileFunctions
    {
        private static readonly string[] units = { "bytes", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// A size in bytes as a short text, such as "512 bytes" or "1.5 MB".
        /// </summary>
        public static string getFormattedFileSize(ulong bytes)
        {
            double size = bytes;
            int unit = 0;
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return (unit == 0 ? bytes.ToString(CultureInfo.CurrentCulture) : size.ToString("0.#", CultureInfo.CurrentCulture)) + " " + units[unit];
        }
    }
}
