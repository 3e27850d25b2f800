/*
 * Declares formatting feature-name strings and registers two of them, Formatting and
 * FormattingPageStandalone, in a feature container for the mini tool; the other names are only
 * declared here.
 */
using Devart.Shell;

namespace Devart.SytaTor.Features
{
    public static class LanguageService
    {
        public const string Formatting = "Formatting";
        public const string AdvancedFormatting = "AdvancedFormatting";
        public const string FormattingPageStandalone = "FormattingPageStandalone";
        public const string FormattingPageAddin = "FormattingPageAddin";
        public const string FormatterStub = "FormatterStub";
        /// <summary>
        /// The stored value, "FormatterCmd", is shorter than the constant's name.
        /// </summary>
        public const string FormatterCommandLine = "FormatterCmd";
        public const string ActiveFormatProfile = "ActiveFormatProfile";
        public static void RegisterMiniToolFeatures(IFeaturesContainer features)
        {
            features.AddFeature(Formatting);
            features.AddFeature(FormattingPageStandalone);
        }
    }
}
