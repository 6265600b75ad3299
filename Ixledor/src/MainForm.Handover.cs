using System;

internal sealed partial class MainForm
{
    /// <summary>
    /// A second start with the argument "access" shows the access view: the dashboard with the
    /// hotspot's clients.
    /// </summary>
    public void ShowFromCCV() { dashboard.ShowWindow(); }

    /// <summary>
    /// A second start with the argument "device" shows the device list, which the dashboard hosts.
    /// </summary>
    public void ShowDevicesFromCCV() { dashboard.ShowWindow(); }

    private sealed partial class ThreadStarter
    {
        public void Run()
        {
            owner.ApplyLicenseChange(delay);
        }
    }
}
