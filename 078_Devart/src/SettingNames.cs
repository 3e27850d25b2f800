/// <summary>
/// String constants used as setting keys; each value is spelled exactly like its field name, so a
/// key can be read from the source as written. They cover shell startup and update checks, product
/// login and downloads, SMTP mail, logging and tracing, document restoring and autosave, text
/// editor display and indentation, printing, and debugger save choices. All but
/// DateToShowVsGalleryLink sit inside the ProfileName region. Because they are const, each value is
/// fixed at compile time and can serve as a switch case label or an attribute argument.
/// </summary>
internal static class SettingNames
{
    #region ProfileName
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
    public const string EnableMainFormSkin = "EnableMainFormSkin";
    public const string TraceLevel = "TraceLevel";
    public const string SmtpRequireAuthentication = "SmtpRequireAuthentication";
    public const string SmtpAuthenticationName = "SmtpAuthenticationName";
    public const string SmtpAuthenticationPassword = "SmtpAuthenticationPassword";
    public const string DeleteAppLogFile = "DeleteAppLogFile";
    public const string HandleThirdPartyExceptions = "HandleThirdPartyExceptions";
    public const string RestoreOpenDocuments = "RestoreOpenDocuments";
    public const string AutoSaveInterval = "AutoSaveInterval";
    public const string ActivateLastActiveWindow = "ActivateLastActiveWindow";
    public const string RestorableFileTypes = "RestorableFileTypes";
    public const string FromAddress = "FromAddress";
    public const string SmtpServer = "SmtpServer";
    public const string SmtpPort = "SmtpPort";
    public const string SmtpTimeout = "SmtpTimeout";
    public const string SmtpEnableSsl = "SmtpEnableSsl";
    public const string ShowLineNumbers = "ShowLineNumbers";
    public const string ShowWhiteSpaces = "ShowWhiteSpaces";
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
    public const string FontColorsOptions = "FontColorsOptions";
    public const string BracketMatching = "BracketMatching";
    public const string PrintTextHeader = "PrintTextHeader";
    public const string PrintLinenumbers = "PrintLinenumbers";
    public const string PrintWhitespace = "PrintWhitespace";
    public const string DebugContinueWithoutSaving = "DebugContinueWithoutSaving";
    public const string DebugSaveAndRestart = "DebugSaveAndRestart";
    #endregion
    public const string DateToShowVsGalleryLink = "DateToShowVsGalleryLink";
}
