/*
 * Option names for the text editor, printing, product updates and registration, the interface,
 * logging, document restore and SMTP mail. Each value is the key an option is read or written
 * under. Changing a value therefore makes lookups under the new key miss anything kept under the
 * old one.
 */
namespace Devart.Shell {
  internal static partial class Options {
    /// <summary>
    /// Text editor display and indentation options; TextElements has the value "FontColorsOptions",
    /// which is unrelated to its member name.
    /// </summary>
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
    public const string TextElements = "FontColorsOptions";
    public const string BracketMatching = "BracketMatching";

    /// <summary>
    /// Print options; PrintLineNumbers has the value "PrintLinenumbers" with a lowercase n, so a
    /// case-sensitive match must use this exact casing.
    /// </summary>
    public const string PrintTextHeader = "PrintTextHeader";
    public const string PrintLineNumbers = "PrintLinenumbers";
    public const string PrintWhitespace = "PrintWhitespace";

    /// <summary>
    /// Startup, update and product account options, including login and password entries and the
    /// folder and path used for updates.
    /// </summary>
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
    public const string UseVs12Images = "UseVs12Images";

    /// <summary>
    /// Logging options: the trace level and whether the application log file is deleted.
    /// </summary>
    public const string TraceLevel = "TraceLevel";
    public const string DeleteAppLogFile = "DeleteAppLogFile";

    public const string HandleThirdPartyExceptions = "HandleThirdPartyExceptions";

    /// <summary>
    /// Options for reopening documents at startup, the auto-save interval, reactivating the last
    /// active window and which file types can be restored.
    /// </summary>
    public const string RestoreOpenDocuments = "RestoreOpenDocuments";
    public const string AutoSaveInterval = "AutoSaveInterval";
    public const string ActivateLastActiveWindow = "ActivateLastActiveWindow";
    public const string RestorableFileTypes = "RestorableFileTypes";

    /// <summary>
    /// SMTP settings for sending mail: sender address, server, port, timeout, authentication name
    /// and password, and whether SSL is used.
    /// </summary>
    public const string FromAddress = "FromAddress";
    public const string SmtpServer = "SmtpServer";
    public const string SmtpPort = "SmtpPort";
    public const string SmtpTimeout = "SmtpTimeout";
    public const string SmtpRequireAuthentication = "SmtpRequireAuthentication";
    public const string SmtpAuthenticationName = "SmtpAuthenticationName";
    public const string SmtpAuthenticationPassword = "SmtpAuthenticationPassword";
    public const string SmtpEnableSsl = "SmtpEnableSsl";
  }
}
