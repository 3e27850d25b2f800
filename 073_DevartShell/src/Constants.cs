/*
 * Shared constants for the shell: text editor element names, clipboard format names, hierarchy and
 * wizard property keys, registry key and value names, module and menu ids, file extensions,
 * resource names and command-line options. Most are compile-time string constants. The Guid ids
 * and the invalid-character array are static readonly fields, because a Guid or an array cannot be
 * a C# constant. Several values differ from their member names, so code that matches stored or
 * external names must use the value.
 */
using System;

namespace Devart.Shell {
  internal static partial class Constants {

    public const int TextLineMaxLength = 300000;

    /// <summary>
    /// Element names for text editor styling. Values do not always equal the member name's suffix:
    /// TextElement_BreakpointError is "BreakpointInvalid", TextElement_BuiltinDataType is
    /// "DataType", and TextElement_SelectMarker contains a space.
    /// </summary>
    public const string TextElement_BraceMatching = "BraceMatching";
    public const string TextElement_Breakpoint = "Breakpoint";
    public const string TextElement_BreakpointDisabled = "BreakpointDisabled";
    public const string TextElement_BreakpointError = "BreakpointInvalid";
    public const string TextElement_BuiltinDataType = "DataType";
    public const string TextElement_BuiltinFunction = "Function";
    public const string TextElement_CallReturn = "CallReturn";
    public const string TextElement_Comment = "Comment";
    public const string TextElement_CurrentStatement = "CurrentStatement";
    public const string TextElement_Delimiter = "Delimiter";
    public const string TextElement_Identifier = "Identifier";
    public const string TextElement_Keyword = "Keyword";
    public const string TextElement_Number = "Number";
    public const string TextElement_ProgramBlockLabel = "ProgramLabel";
    public const string TextElement_Region = "Region";
    public const string TextElement_SelectedLine = "SelectedLine";
    public const string TextElement_HighlightReferences = "HighlightReferences";
    public const string TextElement_SelectMarker = "Select Marker";
    public const string TextElement_String = "String";
    public const string TextElement_Variable = "UserVariable";
    public const string TextElement_Operator = "Operator";
    public const string TextElement_Whitespace = "Whitespace";
    public const string TextElement_PlainText = "Text";
    public const string TextElement_LineNumbers = "LineNumbers";
    public const string TextElement_DependentSnippetMarker = "DependentSnippetMarker";
    public const string TextElement_SnippetField = "SnippetField";

    /// <summary>
    /// Element names for XML highlighting are all lowercase, unlike the mixed-case names above;
    /// "openclosetag" backs the delimiter member and "whitespace" backs the whitespaces member.
    /// </summary>
    public const string TextElement_XmlIdents = "idents";
    public const string TextElement_XmlNumbers = "numbers";
    public const string TextElement_XmlReswords = "reswords";
    public const string TextElement_XmlComments = "comments";
    public const string TextElement_XmlStrings = "strings";
    public const string TextElement_XmlSpecialReswords = "specialreswords";
    public const string TextElement_XmlHtmlParams = "htmlparams";
    public const string TextElement_XmlWhitespaces = "whitespace";
    public const string TextElement_XmlSymbols = "symbols";
    public const string TextElement_XmlDelimiter = "openclosetag";
    public const string TextElement_XmlTagnames = "tagnames";

    public const int TopicNotFoundId = 117;

    public const int FileShortNameMaxLength = 40;

    /// <summary>
    /// The separator is the control character U+0001, which is distinct from the slash characters
    /// listed in InvalidCharacters.
    /// </summary>
    public const char PathSeparator = '\u0001';
    public const string SqlInlineComment = "--";

    /// <summary>
    /// Custom clipboard format names, each with a CF_ prefix; data placed on the clipboard under
    /// one of these is read back only by code that asks for the same name.
    /// </summary>
    public const string CodeTemplateFormat = "CF_CODE_TEMPLATE";
    public const string DataObjectsFormat = "CF_DATA_OBJECTS";
    public const string DataObjectIdFormat = "CF_DATA_OBJECT_ID";
    public const string DataObjectIdsFormat = "CF_DATA_OBJECT_IDS";
    public const string FileSystemObjectFormat = "CF_FILESYSTEM_OBJECT";
    public const string ExtendedQueryFormat = "CF_EXTENDED_QUERY";

    /// <summary>
    /// Property keys for permitting rename, delete, refresh and properties on hierarchy items.
    /// </summary>
    public const string HierarchyPropertyAllowRename = "AllowRename";
    public const string HierarchyPropertyAllowDelete = "AllowDelete";
    public const string HierarchyPropertyAllowRefresh = "AllowRefresh";
    public const string HierarchyPropertyAllowProperties = "AllowProperties";

    /// <summary>
    /// Wizard property keys. The finish-page pair have values that say "Show" where the member
    /// names say "Close", and RepeatVisible's value is "RepeatTextVisible".
    /// </summary>
    public const string WizardPropertyProgressType = "ProgressType";
    public const string WizardPropertyOpenResultText = "OpenResultText";
    public const string WizardPropertyVisibleOpenResult = "VisibleOpenResult";
    public const string WizardPropertyVisibleCloseFinishPage = "WizardPropertyVisibleShowFinishPage";
    public const string WizardPropertyCheckedCloseFinishPage = "WizardPropertyCheckedShowFinishPage";
    public const string WizardPropertyEnabledOpenResult = "EnabledOpenResult";
    public const string WizardPropertyOpenResultDescription = "OpenResultDescription";
    public const string WizardPropertyOpenResult = "OpenResult";
    public const string WizardPropertyShowLogFileVisible = "ShowLogFileVisible";
    public const string WizardPropertyRepeatText = "RepeatText";
    public const string WizardPropertyRepeatVisible = "RepeatTextVisible";

    /// <summary>
    /// Menu and module ids, parsed from fixed Guid strings once, when the class is first used.
    /// </summary>
    public readonly static Guid CodeEditorMenuId = new Guid("{304B2744-D8B8-45a7-AAD6-D77D64DC8934}");
    public readonly static Guid SyntaxEditorMenuId = new Guid("{5BB66C15-B1AC-472b-A260-E9A338FC5AE6}");
    public readonly static Guid ModuleIdTextEditor = new Guid("{A400785A-ABFC-4E69-AC95-047527AEF76A}");
    public readonly static Guid ModuleIdShell = new Guid("011FC400-086D-48E2-A9C1-C015EA7FD660");

    public readonly static Guid DefaultDocumentFactoryId = new Guid("87A1D022-9A78-4341-A418-5832CAFB12AD");
    /// <summary>
    /// The nine printable characters Windows does not allow in file names.
    /// </summary>
    public readonly static char[] InvalidCharacters = new char[] {'\\', '|', '/', ':', '*', '?', '"', '<', '>'};
    /// <summary>
    /// String forms of DefaultDocumentFactoryId and ModuleIdShell, with identical digits. As const
    /// strings they can appear where a compile-time constant is needed, such as an attribute
    /// argument, and they must be changed together with the Guid fields.
    /// </summary>
    public const string DefaultDocumentFactory = "87A1D022-9A78-4341-A418-5832CAFB12AD";
    public const string ModuleIdShellString = "011FC400-086D-48E2-A9C1-C015EA7FD660";

    public const int DynamicBarPosition = 560;
    public const string BarManager = "BarManager";
    public const string SysColorChange = "WM_SYSCOLORCHANGE";

    public const string ApplicationConfigFile = "ApplicationConfigFile";
    public const string HideNavigationBarOptions = "HideNavigationBarOptions";

    /// <summary>
    /// Registry subkey names end in a backslash so a further name can be appended directly;
    /// RegKeyUserSettings has none, so appending to it needs its own separator.
    /// </summary>
    public const string RegKeyDialogs = "Dialogs\\";
    public const string RegKeyFolders = "Folders\\";
    public const string RegKeyMRULists = "MRU Lists\\";
    public const string RegKeyOptions = "Options\\";
    public const string RegKeyWindows = "Windows\\";
    public const string RegKeyToolWindows = "Tool Windows\\";
    public const string RegKeyUserSettings = "UserSettings";
    public const string RegKeyWizards = "Wizards\\";

    /// <summary>
    /// Registry value names; "Recent Files" and "Folder Browser" contain spaces, as do some of the
    /// subkey names above.
    /// </summary>
    public const string RegValueErrorList = "Error List";
    public const string RegValueOptions = "Options";
    public const string RegValueMainForm = "MainForm";
    public const string RegValueSmallIcons = "SmallIcons";
    public const string RegValueLastSelectedGroup = "SelectedGroup";
    public const string RegValueLastItem = "SelectedItem";
    public const string RegValueLastItemGroup = "SelectedItemGroup";
    public const string RegValueDocumentsFolder = "Documents";
    public const string RegValueGroupObjects = "GroupObjects";
    public const string RegValueName = "Name";
    public const string RegValueRecentFiles = "Recent Files";
    public const string RegValueFolderBrowser = "Folder Browser";

    public const string TextFileExtension = ".txt";
    public const string XmlFileExtension = ".xml";

    public const string ItemGroupGeneral = "General";

    public const string Shortcuts = "Shortcuts";
    public const string ToolbarCustomization = "ToolbarCustomization";
    public const string ProjectCustomization = "ProjectCustomization";

    public const string FindReplace = "FindAndReplace";

    public const string WindowLayouts = "WindowLayouts";

    public const string WizardForms = "Wizards";

    public const string PaneGeneral = "General";
    public const string PaneDebug = "Debug";

    public const string ViewText = "Text";
    public const string ViewCode = "Code";
    public const string ViewDesign = "Design";

    public const string OptionPathTextEditorGeneral = "TextEditor\\General";

    /// <summary>
    /// Embedded resource names, where the "Images." prefix stands for the folder part of the
    /// manifest resource name.
    /// </summary>
    public const string ResourceIconError = "Images.error32.png";
    public const string ResourceIconWarning = "Images.warning32.png";
    public const string ResourceIconSuccess = "Images.success32.png";

    public const string DebuggerPath = "DebuggerPath";
    public const string SelectedPath = "SelectedPath";

    public const string IsInitializing = "IsInitializing";

    /// <summary>
    /// The value begins with a space so it can be appended straight to another name.
    /// </summary>
    public const string EditionX86 = " 32-bit";

    /// <summary>
    /// The long and short spellings of the quiet-mode command-line switch.
    /// </summary>
    public const string CmdLineOptionQuietMode = "quiet";
    public const string CmdLineOptionQuietModeShort = "q";

    public const string DocumentTooltipSuffix = "DocumentTooltipSuffix";
  }
}
