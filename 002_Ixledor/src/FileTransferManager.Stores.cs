using System;
using System.Collections.Generic;
using Ixledor.ui.FileTransfer;

internal sealed partial class FileTransferManager
{
    private partial class TransferStoreBase
    {
        public List<FT_TransferInformation> GetTransfers(string remoteIP) { throw new NotImplementedException(); }
        public List<FT_TransferInformation> GetAllTransfers() { throw new NotImplementedException(); }
        public bool AddTransfer(FT_TransferInformation transfer) { throw new NotImplementedException(); }
        public FT_TransferInformation RemoveTransfer(Guid transferId) { throw new NotImplementedException(); }
        public void RemoveTransfer(FT_TransferInformation transfer) { throw new NotImplementedException(); }
        public IEnumerable<string> GetRemoteIPs() { return new string[0]; }
    }

    private sealed partial class TransferRequestContext
    {
        public void ShowTransferRequest() { throw new NotImplementedException(); }
    }

    private sealed partial class TransferArchiveContext
    {
        public void CloseTransferDialog() { throw new NotImplementedException(); }
    }
}
