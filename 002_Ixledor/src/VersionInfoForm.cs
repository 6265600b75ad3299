using System;
using System.Windows.Forms;

internal sealed class VersionInfoForm : Form
{
    public VersionInfoForm(string message, Version current, Version latest, string downloadUrl) { throw new NotImplementedException(); }
}
