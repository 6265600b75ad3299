/*
 * Reads the Windows taskbar's placement through the shell's SHAppBarMessage call. One query
 * returns the edge and screen rectangle, from which the thickness and the monitor are derived. A
 * second query returns the auto-hide flags. Each query uses a fresh AppBarData whose Size field
 * holds the marshalled struct size.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public static partial class Taskbar
{
    private const int ABM_GETSTATE = 4;
    private const int ABM_GETTASKBARPOS = 5;

    private const int ABE_LEFT = 0;
    private const int ABE_TOP = 1;
    private const int ABE_RIGHT = 2;
    private const int ABE_BOTTOM = 3;

    private const uint ABS_OFF = 0;
    private const uint ABS_AUTOHIDE = 1;
    private const uint ABS_ALWAYSONTOP = 2;

    [DllImport("SHELL32", CallingConvention = CallingConvention.StdCall)]
    public static extern ushort
       SHAppBarMessage(int dwMessage, ref AppBarData pData);

    public struct ScreenRect
    {
        public int Left, Top, Right, Bottom;
    }

    public struct AppBarData
    {
        public int Size;
        public IntPtr Handle;
        public int CallbackMessage;
        public int Edge;
        public ScreenRect Bounds;
        public IntPtr Param;
    }

    /// <summary>
    /// Returns the taskbar edge, size, auto-hide state and screen
    /// </summary>
    public static void GetTaskbarInfo(out TaskbarEdge edge, out int size, out bool isAutoHide, out System.Windows.Forms.Screen TaskBarScreen)
    {
        AppBarData abd = new AppBarData();
        abd.Size = Marshal.SizeOf(abd);
        // These defaults stand when the reported edge matches none of the four cases.
        size = 0;
        edge = TaskbarEdge.Bottom;
        isAutoHide = false;

        SHAppBarMessage(ABM_GETTASKBARPOS, ref abd);

        // calculate taskbar position
        switch (abd.Edge)
        {
            // A side bar's thickness is its width, and a top or bottom bar's is its height; for
            // example, Top 1040 and Bottom 1080 give 40.
            case ABE_LEFT:
                edge = TaskbarEdge.Left;
                size = abd.Bounds.Right - abd.Bounds.Left;
                break;
            case ABE_RIGHT:
                edge = TaskbarEdge.Right;
                size = abd.Bounds.Right - abd.Bounds.Left;
                break;
            case ABE_TOP:
                edge = TaskbarEdge.Top;
                size = abd.Bounds.Bottom - abd.Bounds.Top;
                break;
            case ABE_BOTTOM:
                edge = TaskbarEdge.Bottom;
                size = abd.Bounds.Bottom - abd.Bounds.Top;
                break;
        }

        // Determine the monitor containing the TaskBar
        System.Drawing.Point screenPoint = new System.Drawing.Point(abd.Bounds.Left + (abd.Bounds.Right - abd.Bounds.Left) / 2, abd.Bounds.Top + (abd.Bounds.Bottom - abd.Bounds.Top) / 2);
        // The point is the rectangle's centre, so it lies inside the bar rather than on a shared
        // border; for example, Left 0 and Right 1920 give x 960.
        TaskBarScreen = Screen.FromPoint(screenPoint);

        // get taskbar auto hide or always on top state
        abd = new AppBarData();
        abd.Size = Marshal.SizeOf(abd);
        // The state arrives as flag bits, and auto-hide counts whether or not always-on-top is
        // also set.
        uint state = SHAppBarMessage(ABM_GETSTATE, ref abd);
        // Any state value not listed leaves isAutoHide false.
        switch (state)
        {
            case ABS_ALWAYSONTOP:
                isAutoHide = false; break;
            case ABS_AUTOHIDE:
                isAutoHide = true; break;
            case ABS_AUTOHIDE | ABS_ALWAYSONTOP:
                isAutoHide = true; break;
            case ABS_OFF:
                isAutoHide = false; break;
        }

        return;
    }
}
