using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Ixledor.Library;
using Ixledor.ui.FileTransfer;

internal sealed partial class FileTransferManager
{
    /// <summary>
    /// Transfers by remote IP and id: the sent store files each offer under its recipient, the
    /// received store under its sender. Every method locks the store and returns copies, so callers
    /// may change the store while they walk a result.
    /// </summary>
    private partial class TransferStoreBase
    {
        private string GetRemoteIP(FT_TransferInformation transfer)
        {
            return this is SentTransferStore ? transfer.RecipientIP : transfer.SenderIP;
        }

        public List<FT_TransferInformation> GetTransfers(string remoteIP)
        {
            lock (_files)
            {
                Dictionary<Guid, FT_TransferInformation> transfers;
                if (remoteIP == null || !_files.TryGetValue(remoteIP, out transfers))
                    return new List<FT_TransferInformation>();
                return new List<FT_TransferInformation>(transfers.Values);
            }
        }

        public List<FT_TransferInformation> GetAllTransfers()
        {
            lock (_files)
            {
                List<FT_TransferInformation> all = new List<FT_TransferInformation>();
                foreach (Dictionary<Guid, FT_TransferInformation> transfers in _files.Values)
                    all.AddRange(transfers.Values);
                return all;
            }
        }

        /// <summary>
        /// False when a transfer with the same id is already stored; the stored one is kept.
        /// </summary>
        public bool AddTransfer(FT_TransferInformation transfer)
        {
            lock (_files)
            {
                foreach (Dictionary<Guid, FT_TransferInformation> stored in _files.Values)
                    if (stored.ContainsKey(transfer.TransferId))
                        return false;
                string remoteIP = GetRemoteIP(transfer) ?? string.Empty;
                Dictionary<Guid, FT_TransferInformation> transfers;
                if (!_files.TryGetValue(remoteIP, out transfers))
                {
                    transfers = new Dictionary<Guid, FT_TransferInformation>();
                    _files[remoteIP] = transfers;
                }
                transfers[transfer.TransferId] = transfer;
                return true;
            }
        }

        /// <summary>
        /// Returns the removed transfer, or null when the id was not stored.
        /// </summary>
        public FT_TransferInformation RemoveTransfer(Guid transferId)
        {
            lock (_files)
            {
                foreach (KeyValuePair<string, Dictionary<Guid, FT_TransferInformation>> remote in _files)
                {
                    FT_TransferInformation transfer;
                    if (remote.Value.TryGetValue(transferId, out transfer))
                    {
                        remote.Value.Remove(transferId);
                        // A remote with nothing left is dropped, so the monitor stops asking it.
                        if (remote.Value.Count == 0)
                            _files.Remove(remote.Key);
                        return transfer;
                    }
                }
                return null;
            }
        }

        public void RemoveTransfer(FT_TransferInformation transfer)
        {
            RemoveTransfer(transfer.TransferId);
        }

        public IEnumerable<string> GetRemoteIPs()
        {
            lock (_files)
            {
                return new List<string>(_files.Keys);
            }
        }
    }

    private sealed partial class TransferRequestContext
    {
        /// <summary>
        /// Runs on the UI thread for each new offer: the file is fetched on a worker thread, and
        /// once it has arrived the dialog for the completed transfer is shown.
        /// </summary>
        public void ReceiveTransfer()
        {
            Thread receiver = new Thread(new ThreadStart(ReceiveContent));
            receiver.Name = "Receive file";
            receiver.IsBackground = true;
            receiver.Start();
        }

        private void ReceiveContent()
        {
            if (DownloadTransfer(transfer))
                MainForm.GetInstance().BeginInvoke(new TransferCallback(ShowTransferDialog));
        }

        private void ShowTransferDialog()
        {
            FileTransferDialog dialog = new FileTransferDialog(transfer);
            lock (_transferDialogs)
            {
                _transferDialogs[transfer.TransferId] = dialog;
            }
            dialog.Show();
        }
    }

    private sealed partial class TransferArchiveContext
    {
        /// <summary>
        /// Runs on the UI thread after a received transfer is archived: its open dialog, if any,
        /// is closed.
        /// </summary>
        public void CloseTransferDialog()
        {
            FileTransferDialog dialog;
            lock (_transferDialogs)
            {
                _transferDialogs.TryGetValue(transfer.TransferId, out dialog);
            }
            if (dialog != null && !dialog.IsDisposed)
                dialog.Close();
            // A received copy the user did not place is dropped with the transfer.
            if (transfer.FileName != null && transfer.FileName.StartsWith(Directories.Cache) && File.Exists(transfer.FileName))
                File.Delete(transfer.FileName);
        }
    }
}
