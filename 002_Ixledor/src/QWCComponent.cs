using System;
using System.Windows.Forms;
using Ixledor.ServiceComms.IxledorNOWServiceClient;

/// <summary>
/// The row of one hotspot client in the client lists.
/// </summary>
internal sealed class QWCComponent : UserControl
{
    public QWCComponent(IxledorNOWClientData client, NetworkDeviceMonitor owner)
    {
        Tag = client;
    }

    public QWCComponent getPhysicalComponent() { return this; }
    public void initialize() { throw new NotImplementedException(); }
    public void updateClientData(IxledorNOWClientData client) { throw new NotImplementedException(); }
    public void refreshDisplay() { throw new NotImplementedException(); }
    public void refreshServices() { throw new NotImplementedException(); }
    public void updateServices() { throw new NotImplementedException(); }
    public bool isBusy() { throw new NotImplementedException(); }
}
