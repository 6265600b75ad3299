using System;
using Ixledor.ui.FileTransfer;

/// <summary>
/// Keeps the firewall openings for file transfer in step with the transfer settings.
/// </summary>
internal static class FirewallRules
{
    public static void OpenFileTransferPort() { }
    public static void CloseFileTransferPort() { }
    public static void UpdateRules() { throw new NotImplementedException(); }
    public static void RemoveTransferRule(FT_TransferInformation transfer) { throw new NotImplementedException(); }
    public static void changeTransferPath(FT_TransferInformation transfer, string path) { throw new NotImplementedException(); }
    public static void updateNoWait() { throw new NotImplementedException(); }
}
