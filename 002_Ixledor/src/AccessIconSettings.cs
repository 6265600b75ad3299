using System;
using System.IO;
using Ixledor.ui.FileTransfer;

/// <summary>
/// Owns the rows of one device's access icons (FileDropRow).
/// </summary>
internal sealed class AccessIconSettings
{
    private static bool alwaysShow;
    private readonly string remoteIP;

    public AccessIconSettings(string remoteIP) { this.remoteIP = remoteIP; }

    public static void SetAlwaysShow(bool show) { alwaysShow = show; }

    public void Unblock(FileDropRow row, string mergeName) { throw new NotImplementedException(); }

    /// <summary>
    /// Offers each dropped file (folders are skipped) to the device.
    /// </summary>
    public void DropFiles(string[] files)
    {
        foreach (string file in files)
        {
            if (!File.Exists(file))
                continue;
            FT_TransferInformation transfer = new FT_TransferInformation();
            transfer.TransferId = Guid.NewGuid();
            transfer.FileName = file;
            transfer.FileShortName = Path.GetFileName(file);
            transfer.FileSize = (ulong)new FileInfo(file).Length;
            transfer.RecipientIP = remoteIP;
            FileTransferManager.StartTransfer(transfer);
        }
    }
}
