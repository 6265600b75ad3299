using System;

namespace Vendors
{
    /// <summary>
    /// Maker names and icons by MAC address prefix.
    /// </summary>
    internal sealed class Vendors
    {
        public static Vendors getSingleton() { throw new NotImplementedException(); }
        public string GetVendorName(string mac) { throw new NotImplementedException(); }
        public string GetRawIconName(string mac) { throw new NotImplementedException(); }
    }
}
