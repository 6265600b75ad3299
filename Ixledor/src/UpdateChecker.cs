/*
 * Checks for a newer version and refreshes a cached extensions list on its own background thread.
 * RunCheck fetches version info for the stored license date, edition and theme URL modifier and
 * compares it with the running version. It then shows an expired-license bug report dialog, a
 * new-version form, or, for manual checks only, an up-to-date message. Afterwards it downloads
 * AllExtensions.txt into the cache and makes it readable by everyone. Manual checks report
 * failures in dialogs; automatic checks only log them.
 */
using Ixledor;
using log4net;
using System;
using System.Threading;

internal sealed partial class UpdateChecker
{
    private static bool manualCheck;

    /// <summary>
    /// The check runs on a new named thread, so the constructor returns at once; the manual flag
    /// reaches the lambda directly.
    /// </summary>
    public UpdateChecker(bool manual)
    {
        UpdateChecker.manualCheck = manual;
        Thread thread = new Thread(() => UpdateChecker.RunCheck(manual));
        thread.Name = "Ixledor Version Checking";
        thread.Start();
    }

    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(UpdateChecker));

    /// <summary>
    /// The object is created only to start the thread.
    /// </summary>
    public static void StartCheck(bool manual)
    {
        new UpdateChecker(manual);
    }

    private sealed partial class UpdateCheckResult
    {
        /// <summary>
        /// Info is the server's answer; CurrentVersion is the version of the running build.
        /// </summary>
        public Ixledor.VersionCheck.VersionInfo Info;
        public System.Version CurrentVersion;
    }

    private static void RunCheck(bool manual)
    {
        // A theme that hides update checks also skips the extensions download below.
        if (!AppInfo.GetTheme().ShowUpdateCheck)
        {
            return;
        }

        try
        {
            UpdateCheckResult result = new UpdateCheckResult();
            result.Info = Ixledor.VersionCheck.GetCurrentVersion(LicenseManager.GetInstance().GetStoredDate(), LicenseManager.GetInstance().GetEdition(), AppInfo.GetTheme().URLModifier);
            // Missing version info ends the method before the extensions download; only a manual
            // check reports it.
            if (result.Info == null)
            {
                if (manual)
                {
                    Ixledor.Errors error = new Ixledor.Errors();
                    error.errorText = "Failed to press download version check information. Check for internet connection.";
                    error.errorCode = (uint)Ixledor.ErrorNumbers.UI_UPDATE_CHECK;

                    ErrorDialogs.ShowErrorDialog(error, "", log);
                }
                return;
            }

            result.CurrentVersion = Ixledor.BuildProps.Props.Version;

            log.Debug(string.Format("currentVersion: {0}, info.version: {1}, result: {2}", result.CurrentVersion.ToString(), result.Info.version.ToString(), result.Info.version.CompareTo(result.CurrentVersion).ToString()));
            System.Console.WriteLine("currentVersion: "
                + result.CurrentVersion.ToString()
                + " info.version: "
                + result.Info.version.ToString()
                + " result: "
                + result.Info.version.CompareTo(result.CurrentVersion));
            // Version.CompareTo compares component by component. A server version of 2.1 against a
            // current 2.0 gives a positive result and offers an update; equal or older versions
            // fall to the else branch.
            if (result.Info.version.CompareTo(result.CurrentVersion) > 0)
            {
                LicenseStatus value = LicenseManager.GetInstance().GetStatus();
                // With an expired license, a bug report dialog is shown instead of the version
                // form, with result.OnReportSent set as its onSubmitted handler.
                if (value.Equals(LicenseStatus.EXPIRED))
                {
                    ReportBugs bugs = new ReportBugs(StringTable.GetString(411692155),
                                                    StringTable.GetString(411692049),
                                                    "license has expired");
                    bugs.setFootNote("After you submit the bug report, please upgrade.");
                    bugs.onSubmitted = new ReportBugs.SubmittedHandler(result.OnReportSent);
                    bugs.ShowDialog();
                }
                else
                {
                    string ageNotice = string.Empty;
                    // The restart notice is appended only when the stored license date is earlier
                    // than the new version's release date.
                    if (LicenseManager.GetInstance().GetStoredDate().CompareTo(result.Info.releaseDate) < 0)
                    {
                        ageNotice = "\n\nPlease restart Ixledor to see new updates dialog box.";
                    }

                    VersionInfoForm form = new VersionInfoForm(result.Info.message + ageNotice, result.CurrentVersion, result.Info.version, result.Info.url);
                    // ShowDialog blocks this worker thread until the form closes, so the
                    // extensions download waits for the user.
                    form.ShowDialog();
                }
            }
            else
            {
                if (manual)
                {
                    System.Windows.Forms.MessageBox.Show(StringTable.GetString(411692791) + AppInfo.GetTheme().NameLong, AppInfo.GetTheme().NameLong + " Update Check", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
        }
        catch (System.Exception ex)
        {
            // Exceptions from any step above land here, and the extensions download below still
            // runs afterwards.
            if (manual)
            {
                Ixledor.Errors error = new Ixledor.Errors();
                error.errorText = StringTable.GetString(411692726);
                error.errorCode = (uint)Ixledor.ErrorNumbers.UI_UPDATE_CHECK;
                ErrorDialogs.ShowErrorDialog(error, "", log, ex);
            }
            else
                log.Error("Unknown error when doing initial version check.", ex);
        }

        try
        {
            // The address is built from the build properties' dataSub and baseUrl and uses plain
            // http.
            System.Uri uri = new System.Uri("http://" + Ixledor.BuildProps.Props.dataSub + "." + Ixledor.BuildProps.Props.baseUrl + "/collect/AllExtensions.txt");
            System.Net.WebRequest httpRequest = System.Net.WebRequest.Create(uri);
            using (System.IO.Stream responseStream = httpRequest.GetResponse().GetResponseStream())
            {
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(responseStream))
                {
                    string extensionsText = streamReader.ReadToEnd();

                    string cachedAllextens = Ixledor.Library.Directories.Cache + "cached_allextens.txt";
                    if (!System.IO.Directory.Exists(Ixledor.Library.Directories.Cache))
                        System.IO.Directory.CreateDirectory(Ixledor.Library.Directories.Cache);

                    // A failed request or read never reaches this write, and every error in this
                    // block is only logged.
                    System.IO.File.WriteAllText(cachedAllextens, extensionsText);

                    System.Security.AccessControl.FileSecurity fileSecurity = System.IO.File.GetAccessControl(cachedAllextens);

                    // Grants read access to the Everyone SID, as SaveLastCheck does for its file.
                    fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null), System.Security.AccessControl.FileSystemRights.Read, System.Security.AccessControl.AccessControlType.Allow));

                    System.IO.File.SetAccessControl(cachedAllextens, fileSecurity);
                }
            }
        }
        catch (System.Exception ex)
        {
            log.Error("BUG_REPORT: Unknown error when trying to download the Extensions file", ex);
        }
    }
}
