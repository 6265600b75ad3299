/// <summary>
/// The screen edge the taskbar is docked to.
/// </summary>
public enum TaskbarEdge
{
    Left,
    Top,
    Right,
    Bottom
}
