using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Ixledor.Library;
using Ixledor.ui.FileTransfer;
using log4net;

/// <summary>
/// Dialog shown for one completed incoming transfer; any other status closes it as soon as it
/// loads.
/// </summary>
internal sealed class FileTransferDialog : Form
{
    private FT_TransferInformation m_TransferInformation;

    private IContainer components;
    private Panel panelMain;
    private TableLayoutPanel tableLayoutMain;
    private FlowLayoutPanel flowButtons;
    private Button btnBrowse;
    private Button btnSaveAs;
    private Label lblFrom;
    private Button btnOpen;

    public FileTransferDialog(FT_TransferInformation transfer)
    {
        InitializeComponent();

        m_TransferInformation = transfer;
    }

    #region Logging

    protected static readonly ILog log = LogManager.GetLogger(typeof(FileTransferDialog));

    #endregion Logging

    public FT_TransferInformation GetTransferInfo()
    {
        return m_TransferInformation;
    }

    private void FT_FormReceiveComplete_Load(object sender, EventArgs e)
    {
        updateFormExtras();
    }

    /// <summary>
    /// Prefers the cached host name, then the stored setting for the sender IP, else the raw IP;
    /// only a found setting is cached back into the transfer.
    /// </summary>
    private string getHostName()
    {
        if (!string.IsNullOrEmpty(m_TransferInformation.HostName))
            return m_TransferInformation.HostName;

        string hostname = FileTransferManager.GetSetting(m_TransferInformation.SenderIP);

        if (string.IsNullOrEmpty(hostname))
            return m_TransferInformation.SenderIP;

        m_TransferInformation.HostName = hostname;

        return hostname;
    }

    private string currentFileName = string.Empty;

    /// <summary>
    /// Only the whole name is remembered, so an unchanged name skips the split; the extension is
    /// taken but not yet used for anything.
    /// </summary>
    private void updateIcon(string newname)
    {
        try
        {
            if (newname != currentFileName)
            {
                string[] parts = newname.Split(new[] { '.' });

                if (parts != null && parts.Length > 0)
                {
                    string suffix = parts[parts.Length - 1];
                }

                currentFileName = newname;
            }
        }
        catch (Exception e)
        {
            log.Error("updateIcon=>couldn't update icon with [" + newname, e);
        }
    }

    private void updateFormExtras()
    {
        try
        {
            // A dialog for a transfer that is not Complete has nothing to offer, so it closes
            // itself.
            if (m_TransferInformation.Status == FT_Status.COMPLETE)
            {
                log.Debug("Form says: showing complete");

                string from = getHostName();

                this.Text = AppInfo.GetTheme().NameShort + " File Transfer Complete from " + from;
                lblFrom.Text = from + " sent you " + m_TransferInformation.FileShortName + " (" + FileFunctions.getFormattedFileSize(m_TransferInformation.FileSize) + ")";

                updateIcon(m_TransferInformation.FileName);
            }
            else
            {
                Close();
            }
        }
        catch (Exception e)
        {
            log.Error("Exception when updating state of file receive form", e);
        }
    }

    private void btnSaveAs_Click(object sender, EventArgs e)
    {
        log.Debug("SaveAs button clicked!");

        // Notifying the sender runs on a background thread so the dialog can close at once without
        // waiting on the call.
        Thread notifyThread = new Thread(FileTransferNotifyAction);
        notifyThread.Name = "Save file";
        notifyThread.IsBackground = true;

        notifyThread.Start();

        Close();
    }

    private void FileTransferDefaultAction(object sender, EventArgs e)
    {
        try
        {
            log.Debug("Closing form as a prelude to SaveAs parameterless function");

            string shortname = m_TransferInformation.FileShortName;

            log.Debug("Default action for " + shortname);

            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.FileName = shortname;

            // Runs on the UI thread; the save dialog is modal, so this dialog stays open until the
            // user picks a path or cancels.
            DialogResult res = saveDialog.ShowDialog();

            if (res == DialogResult.OK || res == DialogResult.Yes)
            {
                FirewallRules.changeTransferPath(m_TransferInformation, saveDialog.FileName);

                // The firewall update is marshalled onto the main form's thread.
                MainForm.GetInstance().Invoke(new UiCallback(() => FirewallRules.updateNoWait()));

                Close();
                // directory path is contained in saveDialog.FileName
            }
        }
        catch (Exception ex)
        {
            log.Error("Error when closing FT_FormReceiveComplete", ex);
        }
    }

    private void btnOpen_Click(object sender, EventArgs e)
    {
        try
        {
            log.Debug("Open file button clicked");

            // The file name is stripped of any directory part and placed on the desktop.
            string desktop = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string path = Path.Combine(desktop, Path.GetFileName(m_TransferInformation.FileShortName));

            // Rejects names that still resolve outside the desktop, sending the user to the save
            // dialog instead of writing there.
            if (!isDirectlyInFolder(path, desktop))
            {
                FileTransferDefaultAction(sender, e);

                return;
            }

            if (File.Exists(path))
            {
                // Answering No falls back to the save dialog; Yes keeps the desktop path even
                // though a file already exists there.
                var result = MessageBox.Show("A file with the name " + path + " already exists. Open another file?", "Open File Dialog", MessageBoxButtons.YesNo);

                if (result == DialogResult.No)
                {
                    FileTransferDefaultAction(sender, e);

                    return;
                }
            }

            FirewallRules.changeTransferPath(m_TransferInformation, path);

            MainForm.GetInstance().Invoke(new UiCallback(() => FirewallRules.updateNoWait()));

            Close();
        }
        catch (Exception ex)
        {
            log.Error("Error when closing FT_FormReceiveComplete", ex);
        }
    }

    /// <summary>
    /// True only when the resolved parent equals the folder itself, compared case-insensitively
    /// with trailing separators removed; subfolders do not count.
    /// </summary>
    private static bool isDirectlyInFolder(string path, string folder)
    {
        string parent = Path.GetDirectoryName(Path.GetFullPath(path));
        string baseFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

        return parent != null && string.Equals(parent.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), baseFolder, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Every close, whatever the button, drops the transfer from the cache on a background thread.
    /// </summary>
    private void FT_FormReceiveComplete_FormClosed(object sender, FormClosedEventArgs e)
    {
        Thread removeThread = new Thread(FileTransferRemoveAction);
        removeThread.Name = "FT Button Action";
        removeThread.IsBackground = true;

        removeThread.Start();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(FileTransferDialog));
        panelMain = new Panel();
        tableLayoutMain = new TableLayoutPanel();
        flowButtons = new FlowLayoutPanel();
        btnOpen = new Button();
        btnBrowse = new Button();
        btnSaveAs = new Button();
        lblFrom = new Label();
        panelMain.SuspendLayout();
        tableLayoutMain.SuspendLayout();
        flowButtons.SuspendLayout();
        this.SuspendLayout();
        //
        // panelMain
        //
        panelMain.Controls.Add(tableLayoutMain);
        panelMain.Dock = DockStyle.Fill;
        panelMain.Location = new Point(0, 0);
        panelMain.Name = StringTable.GetString(411627093);
        panelMain.Size = new Size(298, 176);
        panelMain.TabIndex = 0;
        //
        // tableLayoutMain
        //
        tableLayoutMain.ColumnCount = 1;
        tableLayoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutMain.Controls.Add(flowButtons, 0, 2);
        tableLayoutMain.Controls.Add(lblFrom, 0, 0);
        tableLayoutMain.Dock = DockStyle.Fill;
        tableLayoutMain.Location = new Point(0, 0);
        tableLayoutMain.Name = StringTable.GetString(411628820);
        tableLayoutMain.RowCount = 3;
        tableLayoutMain.RowStyles.Add(new RowStyle());
        tableLayoutMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutMain.RowStyles.Add(new RowStyle());
        tableLayoutMain.Size = new Size(298, 176);
        tableLayoutMain.TabIndex = 6;
        //
        // flowButtons
        //
        flowButtons.AutoSize = true;
        flowButtons.Controls.Add(btnOpen);
        flowButtons.Controls.Add(btnBrowse);
        flowButtons.Controls.Add(btnSaveAs);
        flowButtons.Dock = DockStyle.Bottom;
        flowButtons.FlowDirection = FlowDirection.RightToLeft;
        flowButtons.Location = new Point(0, 147);
        flowButtons.Margin = new Padding(0);
        flowButtons.Name = StringTable.GetString(411631379);
        flowButtons.Size = new Size(298, 29);
        flowButtons.TabIndex = 0;
        //
        // btnOpen
        //
        btnOpen.Font = new Font(StringTable.GetString(411627081), 12F, FontStyle.Regular, GraphicsUnit.Pixel);
        btnOpen.Location = new Point(170, 3);
        btnOpen.Name = StringTable.GetString(411628800);
        btnOpen.Size = new Size(125, 23);
        btnOpen.TabIndex = 2;
        btnOpen.Text = StringTable.GetString(411628862);
        btnOpen.UseVisualStyleBackColor = true;
        btnOpen.Click += new EventHandler(btnOpen_Click);
        //
        // btnBrowse
        //
        btnBrowse.Font = new Font(StringTable.GetString(411627081), 12F, FontStyle.Regular, GraphicsUnit.Pixel);
        btnBrowse.Location = new Point(89, 3);
        btnBrowse.Name = StringTable.GetString(411628756);
        btnBrowse.Size = new Size(75, 23);
        btnBrowse.TabIndex = 0;
        btnBrowse.Text = StringTable.GetString(411628741);
        btnBrowse.UseVisualStyleBackColor = true;
        btnBrowse.Click += new EventHandler(FileTransferDefaultAction);
        //
        // btnSaveAs
        //
        btnSaveAs.Font = new Font(StringTable.GetString(411627081), 12F, FontStyle.Regular, GraphicsUnit.Pixel);
        btnSaveAs.Location = new Point(8, 3);
        btnSaveAs.Name = StringTable.GetString(411628747);
        btnSaveAs.Size = new Size(75, 23);
        btnSaveAs.TabIndex = 1;
        btnSaveAs.Text = StringTable.GetString(411628773);
        btnSaveAs.UseVisualStyleBackColor = true;
        btnSaveAs.Click += new EventHandler(btnSaveAs_Click);
        //
        // lblFrom
        //
        lblFrom.AutoSize = true;
        lblFrom.Dock = DockStyle.Top;
        lblFrom.Font = new Font(StringTable.GetString(411627081), 12F, FontStyle.Regular, GraphicsUnit.Pixel);
        lblFrom.Location = new Point(3, 0);
        lblFrom.Name = StringTable.GetString(411628779);
        lblFrom.Size = new Size(292, 15);
        lblFrom.TabIndex = 1;
        //
        // FileTransferDialog
        //
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(298, 176);
        this.ControlBox = false;
        this.Controls.Add(panelMain);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.Icon = (Icon)resources.GetObject(StringTable.GetString(411626448));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.MinimumSize = new Size(300, 22);
        this.Name = StringTable.GetString(411628679);
        this.SizeGripStyle = SizeGripStyle.Show;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = StringTable.GetString(411628734);
        this.TopMost = true;
        this.Load += new EventHandler(FT_FormReceiveComplete_Load);
        this.FormClosed += new FormClosedEventHandler(FT_FormReceiveComplete_FormClosed);
        panelMain.ResumeLayout(false);
        tableLayoutMain.ResumeLayout(false);
        tableLayoutMain.PerformLayout();
        flowButtons.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    private void FileTransferNotifyAction()
    {
        try
        {
            FileTransferManager.NotifySenderOfTransfer(m_TransferInformation);
        }
        catch (Exception ex)
        {
            log.Error("Error when closing FT_FormReceiveComplete", ex);
        }
    }

    private void FileTransferRemoveAction()
    {
        try
        {
            FileTransferManager.RemoveFromCache(m_TransferInformation);
        }
        catch (Exception ex)
        {
            log.Error("Error when closing FT_FormReceiveComplete", ex);
        }
    }

    private delegate void UiCallback();
}
