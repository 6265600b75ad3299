using System.Collections.Generic;
using Scannify;
using Scannify.Realtime;
using Ixledor.ServiceComms.IxledorNOWServiceClient;

/// <summary>
/// The base of the discovery components that NetworkScanManager runs.
/// </summary>
internal abstract class MoveableComponent
{
    protected string label;
    protected NetworkScanManager scanManager;
    protected RealtimeScanner scanner;
    protected Dictionary<string, QWCComponent> m_DisplayedClients = new Dictionary<string, QWCComponent>();

    protected MoveableComponent(string label, NetworkScanManager manager)
    {
        this.label = label;
        this.scanManager = manager;
    }

    /// <summary>
    /// The services the component's scanner has found on a device.
    /// </summary>
    public List<BaseServiceData> GetServices(string ip)
    {
        return scanner.getServices(ip);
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
