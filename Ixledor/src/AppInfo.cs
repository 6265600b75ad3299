using Ixledor.Branding;
using Ixledor.Branding.DefaultTheme;
using static Ixledor.BuildProps;

/// <summary>
/// The branding of the running program: the theme for the licensed edition and the beta flag. The
/// theme is kept until the edition changes, since every new Theme loads all its images again.
/// </summary>
internal static class AppInfo
{
    private static readonly object sync = new object();
    private static Theme theme;
    private static int themeEdition;

    public static Theme GetTheme()
    {
        int edition = LicenseManager.GetInstance().GetEdition();
        lock (sync)
        {
            if (theme == null || themeEdition != edition)
            {
                theme = ThemeFactory.GetNewTheme(Props.beta ? StringTable.GetString(411610409) : string.Empty,
                    edition == 1 ? string.Empty : LicenseManager.GetInstance().GetEditionName());
                themeEdition = edition;
            }
            return theme;
        }
    }
}
