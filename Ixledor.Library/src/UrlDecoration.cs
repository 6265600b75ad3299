/*
 * Builds a URL query string describing the running build, the Windows release, whole days since
 * installation and an optional referral source, with install date and source read from the
 * registry.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using Ixledor.Library;
using log4net;

namespace Ixledor
{
    public class UrlDecoration
    {
        public static string GetUrlVariables()
        {
            // Checks run in order and the first match wins; the name stays "unknown" when none
            // match.
            string osStr = "unknown";
            if (OS.IsXP())
                osStr = "xp";
            else if (OS.IsVista())
                osStr = "vista";
            else if (OS.IsWin7())
                osStr = "win7";
            else if (OS.IsWin8())
                osStr = "win8";

            // Starts at zero so that a missing or unparsable InstallDate, whose exception is
            // swallowed, still yields d=0.
            TimeSpan installAge = new TimeSpan(0);
            try
            {
                string installDate = Registry.ReadString(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Ixledor", "InstallDate");
                // Parses the en-US short date pattern, i.e. month/day/year order.
                installAge = DateTime.Now - DateTime.ParseExact(installDate, "d",
                    CultureInfo.CreateSpecificCulture("en-US"));
            }
            catch (Exception)
            {
            }

            string source = Registry.ReadString(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Ixledor", "Source");

            // Days drops partial days, and the ref pair is added only when Source is non-empty.
            return string.Format("v={0}&maj={1}&min={2}&bug={3}&rev={4}&osPlatform={5}&osServicePack={6}&osVersion={7}&d={8}{9}",
                BuildProps.Props.FullVersionStr, BuildProps.Props.thisMajorRev, BuildProps.Props.thisMinorRev, BuildProps.Props.thisBugFixRev, BuildProps.Props.thisSVNRev, osStr, OS.ServicePackVersion(), OS.Version(), installAge.Days,
                string.IsNullOrEmpty(source) ? "" : "&ref=" + source);

        }
    }
}
