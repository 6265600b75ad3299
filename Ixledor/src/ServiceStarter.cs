using System;
using log4net;
using Ixledor.ServiceComms.IxledorNOWServiceClient;

/// <summary>
/// Starts the hotspot service when it is not running.
/// </summary>
internal static class ServiceStarter
{
    private static readonly ILog log = LogManager.GetLogger(typeof(ServiceStarter));

    public static void EnsureStarted()
    {
        IxledorWCFClient client = new IxledorWCFClient();
        try
        {
            if (!client.IsServiceRunning())
            {
                client.StartService();
            }
        }
        catch (Exception e)
        {
            log.Error(e.Message, e);
        }
        finally
        {
            client.Close();
        }
    }
}
