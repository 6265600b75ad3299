using System;
using System.Threading;
using log4net;
using Ixledor.ServiceComms.IxledorNOWServiceClient;

/// <summary>
/// Watches for the hotspot being idle for the chosen number of minutes (-1: never): while sharing
/// is active and no client is connected for that long, sharing is paused.
/// </summary>
internal static class IdleMonitor
{
    private static readonly ILog log = LogManager.GetLogger(typeof(IdleMonitor));

    private static int timeoutMinutes = 3;
    private static Timer timer;
    private static DateTime idleSince = DateTime.MaxValue;

    public static void SetTimeout(int minutes)
    {
        timeoutMinutes = minutes;
        idleSince = DateTime.MaxValue;
    }

    public static void Start()
    {
        Stop();
        timer = new Timer(delegate { Check(DateTime.Now); }, null, 15000, 15000);
    }

    public static void Stop()
    {
        if (timer != null)
        {
            timer.Dispose();
            timer = null;
        }
    }

    internal static void Check(DateTime now)
    {
        IxledorWCFClient client = new IxledorWCFClient();
        try
        {
            if (timeoutMinutes < 0 || client.GetStatus() != SharingStatus.SHARING_ACTIVE
                || Array.Exists(client.GetClients(), c => c.state == ClientState.Complete))
            {
                idleSince = DateTime.MaxValue;
            }
            else if (idleSince == DateTime.MaxValue)
            {
                idleSince = now;
            }
            else if (now - idleSince >= TimeSpan.FromMinutes(timeoutMinutes))
            {
                client.SetPaused(true);
                idleSince = DateTime.MaxValue;
            }
        }
        catch (Exception e)
        {
            log.Debug(e.Message);
        }
        finally
        {
            client.Close();
        }
    }
}
