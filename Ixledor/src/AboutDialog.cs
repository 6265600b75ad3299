using System;
using System.Drawing;
using System.Windows.Forms;
using static Ixledor.BuildProps;

/// <summary>
/// The program's name, version and the licence's edition and customer, with the theme's About
/// picture.
/// </summary>
internal sealed class AboutDialog : Form
{
    private Label editionLabel;
    private Label customerLabel;

    public AboutDialog()
    {
        PictureBox picture = new PictureBox();
        Label nameLabel = new Label();
        Label versionLabel = new Label();
        editionLabel = new Label();
        customerLabel = new Label();
        Button okButton = new Button();
        SuspendLayout();
        picture.Image = AppInfo.GetTheme().About;
        picture.Location = new Point(12, 12);
        picture.Size = new Size(64, 64);
        picture.SizeMode = PictureBoxSizeMode.Zoom;
        nameLabel.Text = AppInfo.GetTheme().NameLong;
        nameLabel.Location = new Point(88, 12);
        versionLabel.Text = Props.FullVersionStr;
        versionLabel.Location = new Point(88, 34);
        editionLabel.Location = new Point(88, 56);
        customerLabel.Location = new Point(88, 78);
        foreach (Label label in new Label[] { nameLabel, versionLabel, editionLabel, customerLabel })
        {
            label.Size = new Size(240, 20);
        }
        okButton.Location = new Point(253, 106);
        okButton.Size = new Size(75, 23);
        okButton.Text = "OK";
        okButton.Click += new EventHandler(delegate { Close(); });
        AcceptButton = okButton;
        CancelButton = okButton;
        ClientSize = new Size(340, 141);
        Controls.AddRange(new Control[] { picture, nameLabel, versionLabel, editionLabel, customerLabel, okButton });
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "AboutDialog";
        StartPosition = FormStartPosition.CenterScreen;
        Text = AppInfo.GetTheme().NameLong;
        ResumeLayout(false);
    }

    public void SetLicenseInfo(string editionName, string customerName)
    {
        editionLabel.Text = editionName;
        customerLabel.Text = customerName;
    }
}
