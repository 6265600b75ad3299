using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks for a licence key and e-mail and activates them through LicenseManager. The check's
/// message is shown after each try; the dialog closes once a key is accepted or on Cancel.
/// </summary>
internal sealed class LicenseDialog : Form
{
    private TextBox keyBox;
    private TextBox emailBox;
    private Button okButton;
    private Button cancelButton;

    private LicenseDialog(string email, string license)
    {
        InitializeComponent();
        Text = AppInfo.GetTheme().NameLong;
        emailBox.Text = email ?? string.Empty;
        keyBox.Text = license ?? string.Empty;
    }

    public static new void ShowDialog()
    {
        ShowWithCredentials(string.Empty, string.Empty);
    }

    public static void ShowWithCredentials(string email, string license)
    {
        using (LicenseDialog dialog = new LicenseDialog(email, license))
        {
            ((Form)dialog).ShowDialog();
        }
    }

    private void Ok_Click(object sender, EventArgs e)
    {
        LicenseManager.ValidationResult result = LicenseManager.GetInstance().Activate(keyBox.Text, emailBox.Text);
        MessageBox.Show(this, result.Message, Text, MessageBoxButtons.OK, result.IsValid ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        if (result.IsValid)
        {
            Close();
        }
    }

    private void InitializeComponent()
    {
        Label keyLabel = new Label();
        Label emailLabel = new Label();
        keyBox = new TextBox();
        emailBox = new TextBox();
        okButton = new Button();
        cancelButton = new Button();
        SuspendLayout();
        keyLabel.Location = new Point(9, 15);
        keyLabel.Size = new Size(80, 20);
        keyLabel.Text = "License key:";
        keyBox.Location = new Point(95, 12);
        keyBox.Size = new Size(280, 20);
        keyBox.TabIndex = 0;
        emailLabel.Location = new Point(9, 41);
        emailLabel.Size = new Size(80, 20);
        emailLabel.Text = "E-mail:";
        emailBox.Location = new Point(95, 38);
        emailBox.Size = new Size(280, 20);
        emailBox.TabIndex = 1;
        okButton.Location = new Point(219, 70);
        okButton.Size = new Size(75, 23);
        okButton.TabIndex = 2;
        okButton.Text = "OK";
        okButton.Click += new EventHandler(Ok_Click);
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(300, 70);
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 3;
        cancelButton.Text = "Cancel";
        AcceptButton = okButton;
        CancelButton = cancelButton;
        ClientSize = new Size(385, 103);
        Controls.AddRange(new Control[] { keyLabel, keyBox, emailLabel, emailBox, okButton, cancelButton });
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "LicenseDialog";
        StartPosition = FormStartPosition.CenterScreen;
        ResumeLayout(false);
        PerformLayout();
    }
}
