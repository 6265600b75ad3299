using System;

internal static class TabRedirect
{
    public static void redirect(string path, string detail) { throw new NotImplementedException(); }
}
