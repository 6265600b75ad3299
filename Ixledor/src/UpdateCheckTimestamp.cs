/*
 * Remembers when the last update check happened, both in memory and in a text file in the cache
 * directory. The time is loaded once, when the class is first used, and callers can ask whether a
 * full day has passed since.
 */
using Ixledor;
using log4net;
using System;
using System.Threading;

internal sealed class UpdateCheckTimestamp
{
    private static System.DateTime lastCheck;

    public UpdateCheckTimestamp()
    {
    }

    static UpdateCheckTimestamp()
    {
        LoadLastCheck();
    }

    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(UpdateCheckTimestamp));

    /// <summary>
    /// Needs at least 24 full hours: 23h59m gives Days 0 and false. With no saved time, lastCheck
    /// is DateTime.MinValue and the result is true. A lastCheck in the future gives negative days
    /// and false.
    /// </summary>
    public static bool HasDayPassed()
    {
        if ((System.DateTime.Now - lastCheck).Days > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The file holds text written by DateTime.ToString in SaveLastCheck and read here with
    /// DateTime.Parse, so both sides use the current culture's format. Unparseable text falls
    /// through to MinValue.
    /// </summary>
    public static void LoadLastCheck()
    {
        string lastCheckFile = Ixledor.Library.Directories.Cache + "lastCheck.txt";
        if (System.IO.File.Exists(lastCheckFile))
        {
            string storedTime = System.IO.File.ReadAllText(lastCheckFile);
            try
            {
                UpdateCheckTimestamp.lastCheck = DateTime.Parse(storedTime);
                return;
            }
            catch (Exception)
            {
            }
        }

        UpdateCheckTimestamp.lastCheck = System.DateTime.MinValue;
    }

    public static void SaveLastCheck()
    {
        try
        {
            string lastCheckFile = Ixledor.Library.Directories.Cache + "lastCheck.txt";
            System.DateTime time = System.DateTime.Now;

            if (!System.IO.Directory.Exists(Ixledor.Library.Directories.Cache))
                System.IO.Directory.CreateDirectory(Ixledor.Library.Directories.Cache);

            // lastCheck changes only after the write succeeds. Read access for the Everyone SID is
            // added afterwards, so a failure there is logged while the new time stays both in
            // memory and on disk.
            System.IO.File.WriteAllText(lastCheckFile, time.ToString());
            UpdateCheckTimestamp.lastCheck = time;

            System.Security.AccessControl.FileSecurity fileSecurity = System.IO.File.GetAccessControl(lastCheckFile);

            fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null), System.Security.AccessControl.FileSystemRights.Read, System.Security.AccessControl.AccessControlType.Allow));

            System.IO.File.SetAccessControl(lastCheckFile, fileSecurity);
        }
        catch (System.Exception ex)
        {
            log.Error("Error saving last check", ex);
        }
    }
}
