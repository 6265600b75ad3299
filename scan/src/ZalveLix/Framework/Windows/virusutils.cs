/*
 * Checks a file or a byte array with the Windows attachment services and reports a detection by
 * throwing VirusFoundException. The path overload runs on the apartment named by
 * AttachmentServices' COMInvokeAttribute and locks the file down to the current user. It then asks
 * IAttachmentExecute to save the file and treats a thrown error, a vanished file or a denied read
 * as a detection. The byte-array overload writes the bytes to a locked-down temporary file, runs
 * the path overload on it and deletes it afterwards.
 */
using System;

using System.Threading;

using System.IO;

using System.Runtime.InteropServices.ComTypes;
using System.Security.Principal;
using System.Security.AccessControl;

using ZalveLix.Framework.Windows.LowLevel.ShObjIdl;

namespace ZalveLix.Framework.Windows
{
    public class VirusFoundException : ApplicationException
    {
        public VirusFoundException(string what, Exception inner)
            : base(what, inner)
        {

        }

    }
    public static class VirusUtils
    {
        public static void Check(string filename)
        {
            Check(filename, null);
        }
        /// <summary>
        /// The what argument only names the item in the exception message, and a null value falls
        /// back to the file path. A relative path throws ArgumentException before any COM work
        /// starts.
        /// </summary>
        public static void Check(string filename, string what)
        {
            if (!Path.IsPathRooted(filename))
            {
                throw new ArgumentException("filename");
            }

            // COMInvoke throws ArgumentException unless AttachmentServices carries a
            // COMInvokeAttribute; the whole scan, including its finally block, runs on that
            // apartment's thread.
            COMUtils.COMInvoke(typeof(AttachmentServices),
                delegate
                {
                    FileStream fs = null;
                    FileSecurity original = null;
                    Mono.Unix.FileAccessPermissions originalMode = 0;
                    var attachmentExecute = (IAttachmentExecute)new AttachmentServices();
                    try
                    {
                        try
                        {
                        // Two separate reads are needed because fsecurity is edited in place, and
                        // original must keep the rights as they were before the edit.
                        var fsecurity = File.GetAccessControl(filename);
                        original = File.GetAccessControl(filename);
                        // Drops inherited rules and grants only the current user full control, so
                        // the scan and later checks run against a file no other account reaches
                        // through inherited rights. A clean file gets its own rights back below.
                        fsecurity.SetAccessRuleProtection(true, false);
                        fsecurity.AddAccessRule(
                            new FileSystemAccessRule(
                                WindowsIdentity.GetCurrent().User,
                                FileSystemRights.FullControl,
                                AccessControlType.Allow));
                        File.SetAccessControl(filename, fsecurity);
                        }
                        catch (PlatformNotSupportedException)
                        {
                            originalMode = new Mono.Unix.UnixFileInfo(filename).FileAccessPermissions;
                            RestrictToOwner(filename);
                        }
                        // The client GUID is taken from the VirusUtils type, so every call uses
                        // the same client identity, and ClearClientState drops the state stored
                        // under it.
                        var guid = typeof(VirusUtils).GUID;
                        attachmentExecute.SetClientGuid(ref guid);
                        attachmentExecute.SetSource(filename);
                        attachmentExecute.SetLocalPath(filename);
                        try
                        {
                            // Save is where the attachment policy and any registered scanner act.
                            // Any exception it throws, of whatever type, is reported as a
                            // detection with that exception as the inner one.
                            Console.WriteLine("result:" + attachmentExecute.Save());
                        }
                        catch (Exception ex)
                        {
                            throw new VirusFoundException(what ?? filename, ex);
                        }
                        // A scanner may remove an infected file during Save, so a missing file
                        // also counts as a detection.
                        if (!File.Exists(filename))
                        {
                            throw new VirusFoundException(what ?? filename, null);
                        }
                        try
                        {
                            // Reading one byte shows whether the file can still be opened. Only
                            // UnauthorizedAccessException counts as a detection, and other I/O
                            // errors propagate as ordinary failures.
                            fs = File.OpenRead(filename);
                            fs.ReadByte();
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            throw new VirusFoundException(what ?? filename, ex);
                        }
                        // Rights are restored only on this clean path. Each detection throws
                        // before this point, which leaves the file restricted to the current user.
                        if (original != null)
                            File.SetAccessControl(filename, original);
                        else
                            new Mono.Unix.UnixFileInfo(filename).FileAccessPermissions = originalMode;
                    }
                    finally
                    {
                        // This runs both on success and after a throw, so the client state is
                        // cleared and the read stream closed even after a detection.
                        attachmentExecute.ClearClientState();
                        if (fs != null)
                            fs.Dispose();
                    }
                });
        }

        /// <summary>
        /// Where there are no NTFS ACLs (Mono on Unix), the file's mode is set to owner read and
        /// write only, which fails as GetAccessControl does for a missing file.
        /// </summary>
        private static void RestrictToOwner(string filename)
        {
            new Mono.Unix.UnixFileInfo(filename).FileAccessPermissions =
                Mono.Unix.FileAccessPermissions.UserRead | Mono.Unix.FileAccessPermissions.UserWrite;
        }

        /// <summary>
        /// A null array is an argument error, while an empty one returns at once without creating a
        /// temporary file or scanning.
        /// </summary>
        public static void Check(byte[] contents, string what)
        {
            if (contents == null)
            {
                throw new ArgumentNullException("contents");
            }
            if (contents.Length == 0)
            {
                return;
            }

            // GetTempFileName creates an empty file with a unique name, and that file is locked
            // down before any bytes are written to it.
            String tempFile = Path.GetTempFileName();
            FileStream fs = null;
            try
            {
                try
                {
                var fsecurity = File.GetAccessControl(tempFile);
                fsecurity.SetAccessRuleProtection(true, false);
                fsecurity.AddAccessRule(
                    new FileSystemAccessRule(
                        WindowsIdentity.GetCurrent().User,
                        FileSystemRights.FullControl,
                        AccessControlType.Allow));
                File.SetAccessControl(tempFile, fsecurity);
                }
                catch (PlatformNotSupportedException)
                {
                    RestrictToOwner(tempFile);
                }
                fs = File.OpenWrite(tempFile);
                // A denied write is reported as a detection. fs is closed before the path overload
                // works on the same file.
                try
                {
                    fs.Write(contents, 0, contents.Length);
                    fs.Close();
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new VirusFoundException(what, ex);
                }
                if (!File.Exists(tempFile))
                {
                    throw new VirusFoundException(what, null);
                }
                // The path overload locks, scans and restores the temporary file itself, and its
                // restore puts back the restricted rights that were set above.
                Check(tempFile, what);
                if (!File.Exists(tempFile))
                {
                    throw new VirusFoundException(what, null);
                }
                try
                {
                    fs = File.OpenRead(tempFile);
                    fs.ReadByte();
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new VirusFoundException(what, ex);
                }
            }
            finally
            {
                // Cleanup errors are swallowed, so a failed dispose or delete never replaces an
                // exception that is already leaving the try block.
                try
                {
                    if (fs != null)
                        fs.Dispose();
                    if (File.Exists(tempFile))
                        File.Delete(tempFile);
                }
                catch
                { }
            }
        }

    }
}
