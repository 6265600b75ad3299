using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Ixledor.ui.FileTransfer;
using log4net;
using Scannify;

/// <summary>
/// Owns the rows of one device's access icons (FileDropRow), one per service found on it: a click
/// opens the service, files dropped on a row are offered to the device. The rows show (the panel
/// has their height) while the device's row is expanded, or always when the access icons option
/// is set.
/// </summary>
internal sealed class AccessIconSettings : Panel
{
    private static readonly ILog log = LogManager.GetLogger(typeof(AccessIconSettings));
    private static bool alwaysShow;
    private static event EventHandler AlwaysShowChanged;

    private readonly string remoteIP;
    private readonly Dictionary<string, FileDropRow> rows = new Dictionary<string, FileDropRow>();
    private bool expanded;

    public AccessIconSettings(string remoteIP)
    {
        this.remoteIP = remoteIP;
        Dock = DockStyle.Top;
        AlwaysShowChanged += OnAlwaysShowChanged;
        UpdateVisibility();
    }

    public static void SetAlwaysShow(bool show)
    {
        alwaysShow = show;
        EventHandler handler = AlwaysShowChanged;
        if (handler != null)
            handler(null, EventArgs.Empty);
    }

    public void SetExpanded(bool expand)
    {
        expanded = expand;
        UpdateVisibility();
    }

    /// <summary>
    /// Gives each service a row and drops the rows of services that are gone.
    /// </summary>
    public void SetServices(List<BaseServiceData> services)
    {
        HashSet<string> ids = new HashSet<string>();
        foreach (BaseServiceData service in services)
        {
            string id = service.getIdentifier();
            ids.Add(id);
            if (rows.ContainsKey(id))
                continue;
            FileDropRow row = new FileDropRow(id, service.getAddress(), this, service.getAddress(), service.category);
            row.SetActive(true);
            rows[id] = row;
            Controls.Add(row);
        }
        foreach (string id in new List<string>(rows.Keys))
        {
            if (!ids.Contains(id))
            {
                Controls.Remove(rows[id]);
                rows[id].Dispose();
                rows.Remove(id);
            }
        }
        UpdateVisibility();
    }

    /// <summary>
    /// Opens the service's address on a worker thread; the row then shows it as opened.
    /// </summary>
    public void Unblock(FileDropRow row, string address)
    {
        ThreadPool.QueueUserWorkItem(delegate
        {
            try
            {
                Process.Start(address);
                row.RequestState(true, true);
            }
            catch (Exception e)
            {
                log.Error(address, e);
            }
        });
    }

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

    private void UpdateVisibility()
    {
        int height = 0;
        foreach (FileDropRow row in rows.Values)
            height += row.Height;
        Height = alwaysShow || expanded ? height : 0;
    }

    private void OnAlwaysShowChanged(object sender, EventArgs e)
    {
        UpdateVisibility();
    }

    protected override void Dispose(bool disposing)
    {
        AlwaysShowChanged -= OnAlwaysShowChanged;
        base.Dispose(disposing);
    }
}
