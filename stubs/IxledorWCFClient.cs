// Stand-in for the hotspot service's WCF client (the Windows service is not available here).
using System;
using Ixledor.Plugin.Settings;

namespace Ixledor.ServiceComms.IxledorNOWServiceClient
{
    public class IxledorWCFClient
    {
        public SharingStatus GetStatus() { throw new NotImplementedException(); }
        public IxledorInfo GetInfo() { throw new NotImplementedException(); }
        public IxledorNOWClientData[] GetClients() { throw new NotImplementedException(); }
        public void SetPluginSetting(string pluginName, PluginSetting setting) { throw new NotImplementedException(); }
        public void SetDefaultClientAccessRightsRecursive(ClientAccessRights rights) { throw new NotImplementedException(); }
        public void Close() { }
        public void Abort() { }
    }
}
