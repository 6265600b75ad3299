using System;

namespace Ixledor.ui.FileTransfer
{
    /// <summary>
    /// One offered file transfer.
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

        public void ObtainLockStream() { throw new NotImplementedException(); }
        public void ReleaseLockStream() { throw new NotImplementedException(); }
    }
}
