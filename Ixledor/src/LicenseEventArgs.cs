using System;

public class LicenseEventArgs : EventArgs
{
}
