using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using log4net;

/// <summary>
/// Tells that a newer version is out: the server's message, the installed and the new version,
/// and a button that opens the download address.
/// </summary>
internal sealed class VersionInfoForm : Form
{
    private static readonly ILog log = LogManager.GetLogger(typeof(VersionInfoForm));

    private readonly string downloadUrl;

    public VersionInfoForm(string message, Version current, Version latest, string downloadUrl)
    {
        this.downloadUrl = downloadUrl;

        Label messageLabel = new Label();
        messageLabel.Dock = DockStyle.Fill;
        messageLabel.Padding = new Padding(10);
        messageLabel.Text = message + Environment.NewLine + Environment.NewLine
            + "Installed version: " + current + Environment.NewLine
            + "New version: " + latest;

        Button downloadButton = new Button();
        downloadButton.AutoSize = true;
        downloadButton.Text = "Download";
        downloadButton.Click += new EventHandler(this.OnDownloadClicked);

        Button laterButton = new Button();
        laterButton.AutoSize = true;
        laterButton.Text = "Later";
        laterButton.DialogResult = DialogResult.Cancel;

        FlowLayoutPanel buttons = new FlowLayoutPanel();
        buttons.Dock = DockStyle.Bottom;
        buttons.AutoSize = true;
        buttons.FlowDirection = FlowDirection.RightToLeft;
        buttons.Controls.Add(laterButton);
        buttons.Controls.Add(downloadButton);

        this.Controls.Add(messageLabel);
        this.Controls.Add(buttons);
        this.AcceptButton = downloadButton;
        this.CancelButton = laterButton;
        this.ClientSize = new Size(420, 200);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = AppInfo.GetTheme().NameLong + " Update";
    }

    private void OnDownloadClicked(object sender, EventArgs e)
    {
        try
        {
            Process.Start(downloadUrl);
            Close();
        }
        catch (Exception ex)
        {
            Ixledor.Errors error = new Ixledor.Errors();
            error.errorText = "The download page could not be opened: " + downloadUrl;
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_UPDATE_DOWNLOAD;
            ErrorDialogs.ShowErrorDialog(error, this.Text, log, ex);
        }
    }
}
