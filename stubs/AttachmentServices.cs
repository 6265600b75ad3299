// Stand-in for the Windows Attachment Manager (the AttachmentServices coclass), which hands a saved
// file to the registered antivirus. Here the antivirus is ClamAV's clamscan, with the signature
// database named by the environment variable SCAN_DATABASE (a .ndb/.hdb file or a folder).
// A detection is surfaced as an antivirus does it on Windows: the file is moved into quarantine
// (SCAN_QUARANTINE, default <temp>/scan-quarantine) and Save returns a failure code.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ZalveLix.Framework.Windows.LowLevel.ShObjIdl
{
    [COMInvoke(ApartmentState.STA)]
    public class AttachmentServices : IAttachmentExecute
    {
        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int INET_E_SECURITY_PROBLEM = unchecked((int)0x800C000E);

        private string localPath;

        public void SetClientGuid(ref Guid guid) { }

        public void SetLocalPath(string localPath) { this.localPath = localPath; }

        public void SetSource(string source) { }

        public int Save()
        {
            string database = Environment.GetEnvironmentVariable("SCAN_DATABASE");
            string quarantine = Environment.GetEnvironmentVariable("SCAN_QUARANTINE");
            if (string.IsNullOrEmpty(quarantine))
                quarantine = Path.Combine(Path.GetTempPath(), "scan-quarantine");
            Directory.CreateDirectory(quarantine);

            var info = new ProcessStartInfo("clamscan")
            {
                Arguments = "--no-summary --move=\"" + quarantine + "\""
                    + (string.IsNullOrEmpty(database) ? "" : " --database=\"" + database + "\"")
                    + " -- \"" + localPath + "\"",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process clamscan = Process.Start(info))
            {
                string output = clamscan.StandardOutput.ReadToEnd();
                string errors = clamscan.StandardError.ReadToEnd();
                clamscan.WaitForExit();
                Console.Write(output);
                Console.Error.Write(errors);
                if (clamscan.ExitCode == 0)
                    return S_OK;
                return clamscan.ExitCode == 1 ? INET_E_SECURITY_PROBLEM : E_FAIL;
            }
        }

        public void ClearClientState() { localPath = null; }
    }
}
