using System;
using System.Diagnostics;

namespace Ixledor.Library
{
    public static class Commands
    {
        /// <summary>
        /// Runs a command line through the system shell and returns its exit code, or -1 when it
        /// could not be run.
        /// </summary>
        public static int ExecuteCommand(string command)
        {
            bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            ProcessStartInfo info = new ProcessStartInfo(windows ? "cmd.exe" : "/bin/sh", (windows ? "/c " : "-c ") + "\"" + command.Replace("\"", "\\\"") + "\"");
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            try
            {
                using (Process process = Process.Start(info))
                {
                    process.StandardOutput.ReadToEnd();
                    process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
