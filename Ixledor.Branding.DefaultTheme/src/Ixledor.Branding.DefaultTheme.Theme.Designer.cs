/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class StringResources {
    private static global::System.Resources.ResourceManager resourceMan;
    private static global::System.Globalization.CultureInfo resourceCulture;

    internal StringResources() {
    }
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                resourceMan = new global::System.Resources.ResourceManager("StringResources", typeof(StringResources).Assembly);
            }
            return resourceMan;
        }
    }

    internal static global::System.Drawing.Bitmap About() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("About", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap AccessInternetDisabled() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("AccessInternetDisabled", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap AccessInternetEnabled() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("AccessInternetEnabled", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap AccessLocalDisabled() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("AccessLocalDisabled", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap AccessLocalEnabled() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("AccessLocalEnabled", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap BetaLogoBox() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("BetaLogoBox", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap BoxDefault() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("BoxDefault", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap BoxDown() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("BoxDown", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap BoxOver() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("BoxOver", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap Circle() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Circle", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ClientDefault() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ClientDefault", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ClientDisabled() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ClientDisabled", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ClientDown() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ClientDown", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ClientOver() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ClientOver", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ClientProgress() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ClientProgress", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap IntroSlidesPro() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("IntroSlidesPro", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap IntroSlidesUsage1() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("IntroSlidesUsage1", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap IntroSlidesUsage2() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("IntroSlidesUsage2", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ListCollapse() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ListCollapse", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ListCollapseOver() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ListCollapseOver", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ListExpand() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ListExpand", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ListExpandOver() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ListExpandOver", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap LogoBox() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("LogoBox", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap LogoDefault() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("LogoDefault", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap LogoDown() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("LogoDown", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap LogoOver() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("LogoOver", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap MinimizeDefault() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("MinimizeDefault", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap MinimizeDown() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("MinimizeDown", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap MinimizeOver() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("MinimizeOver", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap NewsRss() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("NewsRss", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap NewsSkin() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("NewsSkin", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ProBetaLogoBox() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ProBetaLogoBox", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ProLogoBox() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ProLogoBox", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ProblemReport() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ProblemReport", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap RefreshDefault() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("RefreshDefault", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap RefreshDown() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("RefreshDown", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap RefreshOver() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("RefreshOver", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap RefreshProgress() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("RefreshProgress", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap RowProgress() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("RowProgress", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ServiceDisabledDouble() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ServiceDisabledDouble", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ServiceDisabledSingle() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ServiceDisabledSingle", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ServiceEnabledDouble() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ServiceEnabledDouble", resourceCulture)));
    }

    internal static global::System.Drawing.Bitmap ServiceEnabledSingle() {
        return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ServiceEnabledSingle", resourceCulture)));
    }
}
