using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Ixledor.Library.Network.Adapter
{
    public static class Information
    {
        /// <summary>
        /// The id of the network interface the system would route destinationIp through, or null
        /// when there is none. Only a route lookup: nothing is sent.
        /// </summary>
        public static string GetBestIntefaceGuidForRoute(string destinationIp)
        {
            try
            {
                IPAddress destination = IPAddress.Parse(destinationIp);
                IPAddress local;
                using (Socket socket = new Socket(destination.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.Connect(destination, 9);
                    local = ((IPEndPoint)socket.LocalEndPoint).Address;
                }
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses)
                    {
                        if (address.Address.Equals(local))
                            return nic.Id;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
