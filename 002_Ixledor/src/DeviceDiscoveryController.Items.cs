using System;
using System.Collections.Generic;

internal delegate void UpdateHandler();

internal partial class DeviceDiscoveryController
{
    protected readonly Dictionary<string, ListItem> listDictionary = new Dictionary<string, ListItem>();

    private sealed partial class MachineFoundContext
    {
        public void RefreshItem() { throw new NotImplementedException(); }
    }

    private sealed partial class MachineChangedContext
    {
        public void RefreshItem() { throw new NotImplementedException(); }
    }

    private sealed partial class ServiceFoundContext
    {
        public void RefreshItem() { throw new NotImplementedException(); }
    }

    private sealed partial class MachineRemovedContext
    {
        public void AddItem() { throw new NotImplementedException(); }
    }

    private sealed partial class MachineRemovedArgs
    {
        public void RemoveItem() { throw new NotImplementedException(); }
    }
}
