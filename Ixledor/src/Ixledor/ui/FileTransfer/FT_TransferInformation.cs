using System;
using System.IO;

namespace Ixledor.ui.FileTransfer
{
    /// <summary>
    /// One offered file transfer. FileName is the full local path: on the sender the offered file,
    /// on the recipient the received copy.
    /// </summary>
    public class FT_TransferInformation
    {
        public Guid TransferId;
        public string FileName;
        public string FileShortName;
        public ulong FileSize;
        public string SenderIP;
        public string RecipientIP;
        public string HostName;
        public FT_Status Status;

        private FileStream lockStream;

        /// <summary>
        /// Keeps the offered file open for reading, so it cannot be changed or deleted while it is
        /// offered; others may still read it.
        /// </summary>
        public void ObtainLockStream()
        {
            lock (this)
            {
                if (lockStream == null)
                    lockStream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
        }

        public void ReleaseLockStream()
        {
            lock (this)
            {
                if (lockStream != null)
                    lockStream.Close();
                lockStream = null;
            }
        }
    }
}
