namespace Devart.Shell
{
  /// <summary>The tab colour options page's help keyword (answers its own name).</summary>
  internal static partial class Constants
  {
    internal const string HideTabsColorMatchesForNonPremiumEditionsHtmlHelpTerm = "HideTabsColorMatchesForNonPremiumEditionsHtmlHelpTerm";
  }
}
