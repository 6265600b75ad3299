/*
 * Asks an update server for the latest released version and returns what it reports. The request
 * URL carries this build's version from BuildProps, the detected Windows platform, and the
 * optional release, expiry date and brand values. All public overloads feed into the
 * three-argument GetCurrentVersion. GetCurrentVersionFrom reads the reply as "Key|Value" lines and
 * fills a VersionInfo. Any failure is logged, and the caller gets null.
 */
using System;
using System.IO;
using System.Net;
using System.Globalization;
using Ixledor.Library;
using log4net;

namespace Ixledor {
    public class VersionCheck {
        /// <summary>
        /// Fields stay at the defaults set in GetCurrentVersionFrom when the server omits the
        /// matching key.
        /// </summary>
        public class VersionInfo {
            public Version version;
            public string message;
            public string url;
            public DateTime releaseDate;
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(VersionCheck));

        public static VersionInfo GetCurrentVersion(DateTime? expDate, int? release, string urlMod) {
            Version v = BuildProps.Props.Version;

            String url = "http://" + BuildProps.Props.updatesSub + "." + BuildProps.Props.baseUrl + "/" + BuildProps.Props.updatesFile;

            url += String.Format("?maj={0}&min={1}&bug={2}&rev={3}", v.Major, v.Minor, v.Build, v.Revision);

            // Only the first matching check adds osPlatform. If none match, the parameter is
            // omitted, but service pack and OS version are still appended.
            if (OS.IsXP())
                url += "&osPlatform=xp";
            else if (OS.IsVista())
                url += "&osPlatform=vista";
            else if (OS.IsWin7())
                url += "&osPlatform=win7";
            else if (OS.IsWin8()) 
                url += "&osPlatform=win8";

            url += "&osServicePack=" + OS.ServicePackVersion();
            url += "&osVersion=" + OS.Version();

            url += (release != null) ? "&rel=" + release.Value : "";
            // The expiry date is sent as eight digits: year, month, day.
            url += (expDate != null) ? "&ed=" + expDate.Value.ToString("yyyyMMdd") : "";
            url += (String.IsNullOrEmpty(urlMod)) ? "" : "&brand=" + urlMod;

            return GetCurrentVersionFrom(url);        
        }
        
        /// <summary>
        /// Convenience overloads that pass null for the arguments they don't take.
        /// </summary>
        public static VersionInfo GetCurrentVersion(int release) { return GetCurrentVersion(null, release, null); }
        public static VersionInfo GetCurrentVersion(string urlMod) { return GetCurrentVersion(null, null, urlMod); }

        public static VersionInfo GetCurrentVersion() { return GetCurrentVersion(null, null, null); }

        private static VersionInfo GetCurrentVersionFrom(String url) {
            try {
                log.Debug(String.Format("Connecting to {0}", url));

                string line;

                var uri = new Uri(url);
                WebRequest request = WebRequest.Create(uri);
                // The timeout is 15 seconds, in milliseconds.
                request.Timeout = 15000;

                int major = 0;
                int minor = 0;
                int build = 0;
                int revision = 0;
                string message = "";
                string downloadurl = "";
                // MaxValue stands in when the reply has no ReleaseDate line.
                DateTime releaseDate = DateTime.MaxValue;

                using (Stream stream = request.GetResponse().GetResponseStream())
                using (StreamReader reader = new StreamReader(stream)) {
                    while ((!reader.EndOfStream) && ((line = reader.ReadLine()) != null)) {
                        char[] delimiter = "|".ToCharArray();
                        // A limit of 2 keeps any further '|' inside the value. Unknown keys are
                        // skipped, and a repeated key keeps its last value. A known key with no
                        // '|' has no second piece, which throws and makes the whole call return
                        // null.
                        string[] pieces = line.Split(delimiter, 2);
                        switch (pieces[0]) {
                            case "Message":
                                message = pieces[1].Trim();
                                break;
                            case "VersionMajor":
                                // Non-numeric text throws a FormatException, which is caught
                                // below, so the caller gets null.
                                major = Convert.ToInt32(pieces[1].Trim());
                                break;
                            case "VersionMinor":
                                minor = Convert.ToInt32(pieces[1].Trim());
                                break;
                            case "VersionBuild":
                                build = Convert.ToInt32(pieces[1].Trim());
                                break;
                            case "VersionRevision":
                                revision = Convert.ToInt32(pieces[1].Trim());
                                break;
                            case "DownloadURL":
                                downloadurl = pieces[1].Trim();
                                break;
                            case "ReleaseDate":
                                // Parsing uses the invariant culture so the result doesn't depend
                                // on the machine's locale.
                                releaseDate = DateTime.ParseExact(pieces[1].Trim(), "yyyyMMdd", CultureInfo.InvariantCulture);
                                break;
                        }

                    }
                }
                request.GetResponse().Close();
                VersionInfo vi = new VersionInfo();
                vi.version = new Version(major, minor, build, revision);
                vi.message = message;
                vi.url = downloadurl;
                vi.releaseDate = releaseDate;
                return vi;
            } catch (Exception e) {
                // Network, parse and range errors all end here. Callers must handle a null return.
                log.Error("could not grab current online version", e);
            }
            return null;
        }
    }
}
