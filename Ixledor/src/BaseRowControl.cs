using System.Windows.Forms;

/// <summary>
/// The base of the rows in a device's list. Files can be dropped on a row.
/// </summary>
public class BaseRowControl : UserControl
{
    private bool open;

    public BaseRowControl()
    {
        AllowDrop = true;
    }

    /// <summary>
    /// Records whether the row's item has been opened and asks the row, from any thread, to show
    /// itself active or not.
    /// </summary>
    public void RequestState(bool active, bool open)
    {
        this.open = open;
        OnActiveChangeRequested(active);
    }

    protected virtual void OnActiveChangeRequested(bool active) { }

    protected bool IsOpen() { return open; }
}
