using System;
using System.Net;
using System.Threading;
using Ixledor;
using log4net;

/// <summary>
/// Usage reporting: each report is posted, with the program's version, to the reporting server
/// that BuildProps names (reportingSub, baseUrl, reportingConfigUpdate). Usage events are sent in
/// the background and a failure is only logged; a message typed by the user is sent at once and a
/// failure reaches the caller.
/// </summary>
internal static class Reporter
{
    private static readonly ILog log = LogManager.GetLogger(typeof(Reporter));

    public static void Report(string eventId) { SendLater("report", eventId); }
    public static void ReportLicense(string key) { SendLater("license", key); }
    public static void ReportEvent(string eventId) { SendLater("event", eventId); }
    public static void ReportDaysSinceInstall(int days) { SendLater("daysSinceInstall", days.ToString()); }

    /// <summary>
    /// The daily report that the program is in use (callers limit it to once a day).
    /// </summary>
    public static void SendReport() { SendLater("daily", LicenseManager.GetInstance().GetEdition().ToString()); }

    public static void ReportSlidesShown(string source) { SendLater("slidesShown", source); }
    public static void ReportStoreClicked(string source) { SendLater("storeClicked", source); }
    public static void ReportStorePurchased(string source) { SendLater("storePurchased", source); }
    public static void ReportStoreCancelled(string source) { SendLater("storeCancelled", source); }
    public static void ReportEnterLicenseClicked(string source) { SendLater("enterLicenseClicked", source); }
    public static void ReportSlidesSkipped(string source) { SendLater("slidesSkipped", source); }

    /// <summary>
    /// Sends a bug report or feedback (kind) with the sender's name and e-mail; throws when it
    /// cannot be sent.
    /// </summary>
    public static void SendMessage(string kind, string name, string email, string text)
    {
        Send(kind, text, "&name=" + Uri.EscapeDataString(name) + "&email=" + Uri.EscapeDataString(email));
    }

    private static void SendLater(string type, string value)
    {
        ThreadPool.QueueUserWorkItem(delegate
        {
            try
            {
                Send(type, value, string.Empty);
            }
            catch (Exception ex)
            {
                log.Error("Could not send the " + type + " report", ex);
            }
        });
    }

    private static void Send(string type, string value, string extra)
    {
        Version v = BuildProps.Props.Version;
        string url = "http://" + BuildProps.Props.reportingSub + "." + BuildProps.Props.baseUrl + "/" + BuildProps.Props.reportingConfigUpdate;
        string body = string.Format("maj={0}&min={1}&bug={2}&rev={3}&type={4}&value={5}", v.Major, v.Minor, v.Build, v.Revision,
            Uri.EscapeDataString(type), Uri.EscapeDataString(value ?? string.Empty)) + extra;
        using (WebClient client = new WebClient())
        {
            client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            client.UploadString(url, body);
        }
    }
}
