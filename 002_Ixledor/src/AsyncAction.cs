using System;
using System.IO;
using System.Windows.Forms;
using Ixledor.ServiceComms.IxledorNOWServiceClient;

/// <summary>
/// The dashboard window: the hotspot's state and the controls of the hotspot service.
/// </summary>
internal sealed class AsyncAction : Form
{
    public static bool IsRunning;
    private static AsyncAction instance;

    private readonly MainForm owner;
    private readonly LicenseManager licensing;

    public AsyncAction(MainForm owner, bool firstLaunch, LicenseManager licensing)
    {
        instance = this;
        this.owner = owner;
        this.licensing = licensing;
        NetworkScanManager.Start(this);
        IsRunning = true;
    }

    public static AsyncAction GetInstance() { return instance; }

    public void SaveConfig() { }
    public void ShowFirstLaunch() { }
    public void SetStatusText(string text) { }
    public IxledorInfo GetHotspotInfo() { return null; }
    public int GetClientCount() { return 0; }

    public void ToggleVisibility()
    {
        if (Visible)
            HideWindow();
        else
            ShowWindow();
    }

    public void ShowWindow() { Show(); Activate(); }
    public void HideWindow() { Hide(); }

    public void showFromCcv() { ShowWindow(); }
    public void ShowInvalidThisComputerDialogFromCCV() { throw new NotImplementedException(); }
    public void ShowMaxUsersDialogFromCCV() { throw new NotImplementedException(); }

    public SharingStatus GetSharingStatus() { return SharingStatus.ERROR; }
    public bool IsPaused() { return false; }
    public void SetPaused(bool paused) { throw new NotImplementedException(); }
    public NxDomainState GetDnsFilterState() { return NxDomainState.DISABLED; }
    public void SetDnsFilterState(NxDomainState state) { throw new NotImplementedException(); }
    public bool IsServiceEnabled() { return false; }
    public void SetServiceEnabled(bool enabled) { throw new NotImplementedException(); }
    public bool IsServiceAutoStart() { return false; }
    public void SetServiceAutoStart(bool autoStart) { throw new NotImplementedException(); }
    public void SetNetworkScansDisabled(bool disabled) { }
    public void RestartService() { throw new NotImplementedException(); }

    public static void FillDrivesMenu(ToolStripMenuItem drivesMenu) { }
    public static void ShareDrive(DriveInfo drive, IxledorInfo hotspot) { throw new NotImplementedException(); }
}
