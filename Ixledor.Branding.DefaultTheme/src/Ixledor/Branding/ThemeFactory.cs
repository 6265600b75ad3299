using Ixledor.Branding.DefaultTheme;

namespace Ixledor.Branding
{
    public static class ThemeFactory
    {
        /// <summary>
        /// The theme for a beta marker (empty for a release build) and an edition text: empty for
        /// the unlicensed Lite edition, the trial text for the Evaluation edition, any other text
        /// for the Pro edition.
        /// </summary>
        public static Theme GetNewTheme(string betaPart, string editionPart)
        {
            bool beta = !string.IsNullOrEmpty(betaPart);
            if (string.IsNullOrEmpty(editionPart))
                return beta ? new LiteBetaTheme() : (Theme)new LiteTheme();
            if (editionPart == TrialEdition)
                return beta ? new EvaluationBetaTheme() : (Theme)new EvaluationTheme();
            return beta ? new ProBetaTheme() : (Theme)new ProTheme();
        }

        /// <summary>The edition text of the 24-hour trial.</summary>
        public const string TrialEdition = "24-Hour Free Trial ";
    }
}
