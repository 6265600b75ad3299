using System;

/// <summary>
/// Usage reporting to the reporting server.
/// </summary>
internal static class Reporter
{
    public static void Report(string eventId) { }
    public static void ReportLicense(string key) { }
    public static void ReportEvent(string eventId) { }
    public static void ReportDaysSinceInstall(int days) { }
    public static void SendReport() { }
    public static void ReportSlidesShown(string source) { }
    public static void ReportStoreClicked(string source) { }
    public static void ReportStorePurchased(string source) { }
    public static void ReportStoreCancelled(string source) { }
    public static void ReportEnterLicenseClicked(string source) { }
    public static void ReportSlidesSkipped(string source) { }
}
