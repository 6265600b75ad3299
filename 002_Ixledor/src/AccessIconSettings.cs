using System;

/// <summary>
/// Owns the rows of one device's access icons (FileDropRow).
/// </summary>
internal sealed class AccessIconSettings
{
    private static bool alwaysShow;

    public static void SetAlwaysShow(bool show) { alwaysShow = show; }

    public void Unblock(FileDropRow row, string mergeName) { throw new NotImplementedException(); }
    public void DropFiles(string[] files) { throw new NotImplementedException(); }
}
