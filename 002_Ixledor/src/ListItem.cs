using System;
using System.Windows.Forms;

/// <summary>
/// The row of one discovered machine in the network list.
/// </summary>
internal sealed class ListItem : UserControl
{
    public ListItem GetPanel() { return this; }
    public void VersionUpdate() { throw new NotImplementedException(); }
    public bool isWorking() { throw new NotImplementedException(); }
}
