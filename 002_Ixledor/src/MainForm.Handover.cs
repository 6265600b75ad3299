using System;

internal sealed partial class MainForm
{
    /// <summary>
    /// A second start with the argument "access" shows the access view.
    /// </summary>
    public void ShowFromCCV() { throw new NotImplementedException(); }

    /// <summary>
    /// A second start with the argument "device" shows the device list.
    /// </summary>
    public void ShowDevicesFromCCV() { throw new NotImplementedException(); }

    private sealed partial class ThreadStarter
    {
        public void Run()
        {
            owner.ApplyLicenseChange(delay);
        }
    }
}
