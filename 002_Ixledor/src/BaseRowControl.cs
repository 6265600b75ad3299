using System.Windows.Forms;

/// <summary>
/// The base of the rows in a device's list.
/// </summary>
public class BaseRowControl : UserControl
{
    private bool open;

    protected virtual void OnActiveChangeRequested(bool active) { }

    protected bool IsOpen() { return open; }
}
