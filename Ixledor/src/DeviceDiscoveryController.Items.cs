using System.Collections.Generic;
using Ixledor.ServiceComms.IxledorNOWServiceClient;

internal delegate void UpdateHandler();

/// <summary>
/// The halves that run on the UI thread. The scanner's thread waits in Invoke for them while it
/// holds the listDictionary lock, so they must not take it.
/// </summary>
internal partial class DeviceDiscoveryController
{
    protected readonly Dictionary<string, QWCComponent> listDictionary = new Dictionary<string, QWCComponent>();

    private sealed partial class ServiceRemovedContext
    {
        public void RefreshItem() { item.refreshServices(); }
    }

    private sealed partial class ServiceChangedContext
    {
        public void RefreshItem() { item.updateServices(); }
    }

    private sealed partial class ServiceFoundContext
    {
        public void RefreshItem() { item.refreshServices(); }
    }

    private sealed partial class MachineFoundContext
    {
        public void AddItem()
        {
            IxledorNOWClientData data = new IxledorNOWClientData();
            data.IP = ip;
            data.MacString = mac;
            data.hostname = hostname;
            item = new QWCComponent(data, owner);
            item.initialize();
            owner.scanManager.GetListPanel().Add(item);
            owner.listDictionary[ip] = item;
        }
    }

    private sealed partial class MachineRemovedArgs
    {
        public void RemoveItem()
        {
            owner.scanManager.GetListPanel().Remove(item);
            owner.listDictionary.Remove(ip);
            item.Dispose();
        }
    }
}
