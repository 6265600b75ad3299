using System;
using System.Windows.Forms;

/// <summary>
/// Asks for a licence key and e-mail and activates them through LicenseManager.
/// </summary>
internal sealed class LicenseDialog : Form
{
    public static new void ShowDialog() { throw new NotImplementedException(); }
    public static void ShowWithCredentials(string email, string license) { throw new NotImplementedException(); }
}
