/*
 * String keys of individual options, sorted by section comments that match the Shell, Text and
 * Debugger names in OptionGroups; OptionGroups also lists Project, which has no keys here. The
 * value is the key itself, so the value, not the constant name, must stay stable for lookups by
 * key to keep matching.
 */
namespace Devart.Shell {
  internal static class Options {
    // Shell
    public const string MruItemsCount = "MruItemsCount";
    public const string ShowSplash = "ShowSplash";
    public const string CheckUpdatesOnStartup = "CheckUpdatesOnStartup";
    public const string LastCheckUpdates = "LastCheckUpdates";
    public const string ProductUserLogin = "ProductUserLogin";
    public const string ProductUserPassword = "ProductUserPassword";
    public const string ProductSaveLoginInfo = "ProductSaveLoginInfo";
    public const string ProductSaveInstallation = "ProductSaveInstallation";
    public const string ProductJustDownload = "ProductJustDownload";
    public const string ProductUpdatePath = "ProductUpdatePath";
    public const string DownloadedProductVersion = "DownloadedProductVersion";
    public const string IsRegisteredProduct = "IsRegisteredProduct";
    public const string ProductUpdateFolder = "ProductUpdateFolder";
    public const string CanAutoUpdate = "CanAutoUpdate";
    public const string ShowStatusBar = "ShowStatusBar";
    public const string ActiveShortcutScheme = "ActiveShortcutScheme";
    public const string ShowEventTime = "ShowEventTime";
    public const string WindowMenuItemsCount = "WindowMenuItemsCount";
    public const string UseEncodingFileDialog = "UseEncodingFileDialog";
    public const string DefaultHelpType = "DefaultHelpType";
    public const string VisualStyle = "VisualStyle";
    public const string TraceLevel = "TraceLevel";

    // Text
    public const string ShowLineNumbers = "ShowLineNumbers";
    public const string ShowWhiteSpaces = "ShowWhiteSpaces";
    /// <summary>
    /// WordWrap here and ShowLineNumbers above use the same strings as the like-named Commands
    /// constants, but one set names options and the other names commands.
    /// </summary>
    public const string WordWrap = "WordWrap";
    public const string ShowIndicatorMargin = "ShowIndicatorMargin";
    public const string ShowVScroll = "ShowVScroll";
    public const string ShowHScroll = "ShowHScroll";
    public const string AllowNavigationBar = "AllowNavigationBar";
    public const string ShowNavigationBar = "ShowNavigationBar";
    public const string HideNavigationBarIfEmpty = "HideNavigationBarIfEmpty";
    public const string IndentStyle = "IndentStyle";
    public const string IndentSize = "IndentSize";
    public const string TabSize = "TabSize";
    public const string VirtualWhitespace = "VirtualWhitespace";
    public const string KeepTabs = "KeepTabs";
    /// <summary>
    /// The value FontColorsOptions differs entirely from the constant name TextElements.
    /// </summary>
    public const string TextElements = "FontColorsOptions";
    public const string BracketMatching = "BracketMatching";
    public const string AutoListMembers = "AutoListMembers";
    public const string ShowAfterFirstCharTyped = "ShowAfterFirstCharTyped";
    public const string ShowParameterInfo = "ShowParameterInfo";
    public const string ShowQuickInfo = "ShowQuickInfo";
    public const string BreakAfterCommit = "BreakAfterCommit";
    public const string CommittedBySpace = "CommittedBySpace";
    public const string PrintTextHeader = "PrintTextHeader";
    /// <summary>
    /// The value uses a lower-case n, PrintLinenumbers, unlike the constant name; any
    /// case-sensitive match on the key needs that exact spelling.
    /// </summary>
    public const string PrintLineNumbers = "PrintLinenumbers";
    public const string PrintWhitespace = "PrintWhitespace";

    // Debugger
    public const string DebugContinueWithoutSaving = "DebugContinueWithoutSaving";
    public const string DebugSaveAndRestart = "DebugSaveAndRestart";
  }
}
