using System;
using System.Collections.Generic;
using System.IO;

namespace Vendors
{
    /// <summary>
    /// Maker names and icons by MAC address prefix, from the embedded list vendors.txt.
    /// </summary>
    internal sealed class Vendors
    {
        private static Vendors instance;
        private readonly Dictionary<string, string[]> makers = new Dictionary<string, string[]>();

        private Vendors()
        {
            using (StreamReader reader = new StreamReader(typeof(Vendors).Assembly.GetManifestResourceStream("vendors.txt")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] columns = line.Split('\t');
                    if (!line.StartsWith("#") && columns.Length > 1)
                        makers[columns[0]] = columns;
                }
            }
        }

        public static Vendors getSingleton()
        {
            lock (typeof(Vendors))
            {
                if (instance == null)
                    instance = new Vendors();
                return instance;
            }
        }

        public string GetVendorName(string mac) { return Column(mac, 1); }

        public string GetRawIconName(string mac) { return Column(mac, 2); }

        private string Column(string mac, int column)
        {
            string prefix = (mac ?? string.Empty).Replace(":", "").Replace("-", "").ToUpperInvariant();
            string[] maker;
            if (prefix.Length < 6 || !makers.TryGetValue(prefix.Substring(0, 6), out maker) || maker.Length <= column)
                return null;
            return maker[column];
        }
    }
}
