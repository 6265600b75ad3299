using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Ixledor.ui.FileTransfer;

/// <summary>
/// Keeps the firewall openings for file transfer in step with the transfer settings, and the
/// received transfers whose file the user has placed. The Windows firewall itself is a host
/// facility with no counterpart here: opening, closing and per-transfer rules are a plain stand-in
/// that does nothing.
/// </summary>
internal static class FirewallRules
{
    /// <summary>
    /// Received transfers saved where the user chose, not yet closed with their sender.
    /// </summary>
    private static readonly List<FT_TransferInformation> placedTransfers = new List<FT_TransferInformation>();

    public static void OpenFileTransferPort() { }
    public static void CloseFileTransferPort() { }
    public static void RemoveTransferRule(FT_TransferInformation transfer) { }

    /// <summary>
    /// Closes each placed transfer with its sender, which also archives it.
    /// </summary>
    public static void UpdateRules()
    {
        List<FT_TransferInformation> placed;
        lock (placedTransfers)
        {
            placed = new List<FT_TransferInformation>(placedTransfers);
            placedTransfers.Clear();
        }
        foreach (FT_TransferInformation transfer in placed)
            FileTransferManager.NotifySenderOfTransfer(transfer);
    }

    /// <summary>
    /// Moves the received file to path, replacing a file there (the user has confirmed that), and
    /// marks the transfer for the next update.
    /// </summary>
    public static void changeTransferPath(FT_TransferInformation transfer, string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        if (File.Exists(path))
            File.Delete(path);
        File.Move(transfer.FileName, path);
        transfer.FileName = path;
        lock (placedTransfers)
        {
            placedTransfers.Add(transfer);
        }
    }

    /// <summary>
    /// Runs UpdateRules on a worker thread, so the UI does not wait for the senders.
    /// </summary>
    public static void updateNoWait()
    {
        Thread update = new Thread(new ThreadStart(UpdateRules));
        update.Name = "Update transfers";
        update.IsBackground = true;
        update.Start();
    }
}
