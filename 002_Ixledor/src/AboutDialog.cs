using System;
using System.Windows.Forms;

internal sealed class AboutDialog : Form
{
    public void SetLicenseInfo(string editionName, string customerName) { throw new NotImplementedException(); }
}
