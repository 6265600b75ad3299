using System;
using System.Windows.Forms;

internal sealed class OptionsDialog : Form
{
    public OptionsDialog() { throw new NotImplementedException(); }
}
