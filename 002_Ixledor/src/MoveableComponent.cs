using System.Collections.Generic;
using Ixledor.ServiceComms.IxledorNOWServiceClient;

/// <summary>
/// The base of the discovery components that NetworkScanManager runs.
/// </summary>
internal abstract class MoveableComponent
{
    protected string label;
    protected NetworkScanManager scanManager;
    protected Dictionary<string, QWCComponent> m_DisplayedClients = new Dictionary<string, QWCComponent>();

    protected MoveableComponent(string label, NetworkScanManager manager)
    {
        this.label = label;
        this.scanManager = manager;
    }

    public virtual void OnStarting() { }
    public virtual void OnStopping() { }
    public virtual void OnPaused() { }
    public virtual void OnClientsChanged() { }
    public virtual void OnClientRemoved(IxledorNOWClientData clientItem) { }
    public virtual void OnClientRescan(IxledorNOWClientData clientItem) { }
    public virtual void OnRescanAll() { }
    public virtual void OnRescanIp(string ip) { }
}
