/*
 * Defines a hierarchy of theme classes whose public fields hold the colors, bitmaps, display
 * strings and feature switches of a branded interface. Most fields are filled by their
 * initializers when an instance is built: bitmaps come from StringResources, strings come from
 * StringTable.GetString keyed by integers, and colors are fixed values. Derived themes change a
 * theme only by declaring fields with the same names. These hide the base fields rather than
 * replace them, so the value a caller sees depends on the static type it reads through. C# runs
 * derived field initializers before base ones, so building a ProBetaTheme also loads the BetaTheme
 * and Theme resources.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Resources;

internal static partial class StringTable
{
    private static BinaryReader reader;
    private static byte[] data;
    private static short shortKey;
    private static int intKey;
    private static byte[] keyBytes;
    private static int offset;
    /// <summary>
    /// Caches strings by integer key, with an initial capacity of 57; being static, it is shared by
    /// every caller of StringTable.
    /// </summary>
    private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(57);
}

namespace Ixledor.Branding.DefaultTheme
{
    /// <summary>
    /// NameLong and LogoBox hide Theme's fields of the same names, so a BetaTheme read through a
    /// Theme reference still yields Theme's NameLong and LogoBox, and both versions are loaded.
    /// </summary>
    public class BetaTheme : Theme
    {
        public string NameLong = StringTable.GetString(924024655);
        public Bitmap LogoBox = StringResources.BetaLogoBox();
    }

    /// <summary>
    /// Adds nothing, so it carries ProBetaTheme's values unchanged; EvaluationTheme, LiteBetaTheme
    /// and LiteTheme below likewise mirror their bases.
    /// </summary>
    public class EvaluationBetaTheme : ProBetaTheme
    {
    }

    public class EvaluationTheme : ProTheme
    {
    }

    public class LiteBetaTheme : BetaTheme
    {
    }

    public class LiteTheme : Theme
    {
    }

    /// <summary>
    /// Hides BetaTheme's NameLong and LogoBox in turn, so an instance holds three NameLong and
    /// three LogoBox fields, one per class level, each initialized.
    /// </summary>
    public class ProBetaTheme : BetaTheme
    {
        public string NameLong = StringTable.GetString(924024749);
        public Bitmap LogoBox = StringResources.ProBetaLogoBox();
    }

    /// <summary>
    /// Hides Theme's NameLong and LogoBox directly, skipping the beta level.
    /// </summary>
    public class ProTheme : Theme
    {
        public string NameLong = StringTable.GetString(924024680);
        public Bitmap LogoBox = StringResources.ProLogoBox();
    }

    public class Theme
    {
        /// <summary>
        /// Has no initializer, so it starts null; ShowIdleTimerSettings likewise starts false.
        /// </summary>
        public string URLModifier;
        public bool ShowIdleTimerSettings;

        public Color ColorBackLight = Color.White;
        public Color ColorBackMedium = Color.FromArgb(0x0, 0x0, 0x0);
        public Color ColorBackMediumDark = Color.FromArgb(0xf5, 0xf5, 0xf5);
        /// <summary>
        /// ColorSupportFontLinks below uses this same value, so link text matches the dark
        /// background color.
        /// </summary>
        public Color ColorBackDark = Color.FromArgb(0x6f, 0x9b, 0xad);

        public Color ColorFontLight = Color.White;
        public Color ColorFontMedium = Color.FromArgb(0x99, 0x99, 0x99);
        public Color ColorFontDark = Color.Black;

        public Color ColorTabActive = Color.FromArgb(0xff, 0xff, 0xff);
        public Color ColorTabInactive = Color.FromArgb(0xc3, 0xd5, 0xdd);

        public Color ColorTabFontActive = Color.FromArgb(0x0, 0x0, 0x0);
        public Color ColorTabFontInactive = Color.FromArgb(0x66, 0x66, 0x66);

        public Color ColorSettingBorder = Color.FromArgb(0x99, 0x99, 0x99);

        public Color ColorButton = SystemColors.Control;

        public Color ColorSupportFontDisabled = Color.FromArgb(0x66, 0x66, 0x66);
        public Color ColorSupportFontUnselected = Color.FromArgb(0xff, 0xff, 0xff);
        public Color ColorSupportFontSelected = Color.FromArgb(0xff, 0xff, 0xff);
        public Color ColorSupportFontLinks = Color.FromArgb(0x6f, 0x9b, 0xad);
        public Color ColorSupportFontSubtext = Color.FromArgb(0x99, 0x99, 0x99);

        public Color ColorNewsFont = Color.FromArgb(0x4d, 0x4d, 0x4d);
        public Color ColorNewsHeader = Color.FromArgb(0x42, 0x42, 0x42);

        /// <summary>
        /// NameLong and NameShort use the same key, so both hold the same string unless one is
        /// changed after construction.
        /// </summary>
        public string NameLong = StringTable.GetString(924024609);
        public string NameShort = StringTable.GetString(924024609);

        public Bitmap RowProgress = StringResources.RowProgress();
        public Bitmap Circle = StringResources.Circle();

        public Bitmap ServiceEnabledSingle = StringResources.ServiceEnabledSingle();
        public Bitmap ServiceEnabledDouble = StringResources.ServiceEnabledDouble();

        public Bitmap ServiceDisabledSingle = StringResources.ServiceDisabledSingle();
        public Bitmap ServiceDisabledDouble = StringResources.ServiceDisabledDouble();

        public Bitmap ClientDefault = StringResources.ClientDefault();
        public Bitmap ClientDown = StringResources.ClientDown();
        public Bitmap ClientOver = StringResources.ClientOver();
        public Bitmap ClientProgress = StringResources.ClientProgress();
        public Bitmap ClientDisabled = StringResources.ClientDisabled();

        /// <summary>
        /// Default full size logo
        /// </summary>
        public Bitmap LogoDefault = StringResources.LogoDefault();
        /// <summary>
        /// Down full size logo
        /// </summary>
        public Bitmap LogoDown = StringResources.LogoDown();
        /// <summary>
        /// Mouse over full size logo
        /// </summary>
        public Bitmap LogoOver = StringResources.LogoOver();

        public Bitmap About = StringResources.About();

        public Bitmap ListCollapseDefault = StringResources.ListCollapse();
        /// <summary>
        /// The pressed image reuses the ListCollapse resource, so Default and Down look alike;
        /// ListExpandDown below does the same with ListExpand.
        /// </summary>
        public Bitmap ListCollapseDown = StringResources.ListCollapse();
        public Bitmap ListCollapseOver = StringResources.ListCollapseOver();

        public Bitmap ListExpandDefault = StringResources.ListExpand();
        public Bitmap ListExpandDown = StringResources.ListExpand();
        public Bitmap ListExpandOver = StringResources.ListExpandOver();

        public Bitmap BoxDefault = StringResources.BoxDefault();
        public Bitmap BoxDown = StringResources.BoxDown();
        public Bitmap BoxOver = StringResources.BoxOver();

        public Bitmap MinimizeDefault = StringResources.MinimizeDefault();
        public Bitmap MinimizeDown = StringResources.MinimizeDown();
        public Bitmap MinimizeOver = StringResources.MinimizeOver();

        public Bitmap RefreshDefault = StringResources.RefreshDefault();
        public Bitmap RefreshDown = StringResources.RefreshDown();
        public Bitmap RefreshOver = StringResources.RefreshOver();
        public Bitmap RefreshProgress = StringResources.RefreshProgress();

        public Bitmap ProblemReport = StringResources.ProblemReport();
        public Bitmap LogoBox = StringResources.LogoBox();
        public Bitmap NewsSkin = StringResources.NewsSkin();
        public Bitmap NewsRss = StringResources.NewsRss();

        public Bitmap AccessInternetEnabled = StringResources.AccessInternetEnabled();
        public Bitmap AccessInternetDisabled = StringResources.AccessInternetDisabled();
        public Bitmap AccessLocalEnabled = StringResources.AccessLocalEnabled();
        public Bitmap AccessLocalDisabled = StringResources.AccessLocalDisabled();

        //Settings
        public bool LicenseDialogStartup = true;
        /// <summary>
        /// Each of these switches starts true, and as plain public fields they can be changed by
        /// any code holding the instance.
        /// </summary>
        public bool ShowBanners = true;
        public bool ShowErrorReporter = true;
        public bool ShowUpdateCheck = true;
        public bool ShowHelp = true;
        /// <summary>
        /// Like the other strings, these values are looked up once per instance, when it is
        /// constructed.
        /// </summary>
        public string SsidExtension = StringTable.GetString(924024632);
        public bool Prepend = true;
        public string DefaultSsid = StringTable.GetString(924024587);
        public string DefaultInternetSelection = StringTable.GetString(924024679);

        /// <summary>
        /// Holds two usage slides in a fixed order, while IntroSlides_Pro holds one; the bitmaps
        /// are fetched when the theme is built.
        /// </summary>
        public Bitmap[] IntroSlides_Usage = new Bitmap[] { StringResources.IntroSlidesUsage1(), StringResources.IntroSlidesUsage2() };
        public Bitmap[] IntroSlides_Pro = new Bitmap[] { StringResources.IntroSlidesPro() };
    }
}
