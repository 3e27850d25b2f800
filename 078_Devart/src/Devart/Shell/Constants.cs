/*
 * Gathers shared identifiers for the shell: registry key and value names, Guids for modules,
 * services and menus, names of editor display items, data format names, hierarchy property ids and
 * a few size limits. Nothing here has behavior; other code reads the values, for instance
 * OptionService builds its registry paths from RegKeyOptions. The const entries are copied into
 * each caller when it is compiled, while the static readonly ones are read at run time.
 */
using System;
using System.IO;

namespace Devart.Shell
{
	internal static class Constants
	{
		/// <summary>
		/// Kept as a string so it can be used where a compile-time constant is required.
		/// DefaultDocumentFactoryId is parsed from it, so the two always agree.
		/// </summary>
		public const string DefaultDocumentFactory =
			"87A1D022-9A78-4341-A418-5832CAFB12AD";
		public static readonly Guid DefaultDocumentFactoryId =
			new Guid(DefaultDocumentFactory);
		public const int DynamicBarPosition = 560;

		public const string BarManager = "BarManager";
		public const string SysColorChange = "WM_SYSCOLORCHANGE";
		public const string AutotestsOnMainMenu = "AutotestsOnMainMenu";
		public const string ShowAutotestsForm = "AutotestsShowForm";

		// settings names
		public const string RegKeyDialogs = @"Dialogs\";
		/// <summary>
		/// Key names end with a backslash so they can be joined directly. OptionService opens
		/// RegistryRoot + RegKeyOptions + group id, which gives root, then "Options\", then the id.
		/// </summary>
		public const string RegKeyFolders = @"Folders\";
		public const string RegKeyMRULists = @"MRU Lists\";
		public const string RegKeyOptions = @"Options\";
		public const string RegKeyWindows = @"Windows\";
		public const string RegKeyToolWindows = @"Tool Windows\";
		/// <summary>
		/// Unlike the neighbouring keys, this one has no trailing backslash, so appending a subkey
		/// name requires adding the separator.
		/// </summary>
		public const string RegKeyUserSettings = @"UserSettings";
		public const string RegKeyWizards = @"Wizards\";

		/// <summary>
		/// Value names inside keys. Several differ from their constant names; for example,
		/// RegValueLastSelectedGroup is "SelectedGroup", and RegValueErrorList contains a space.
		/// </summary>
		public const string RegValueErrorList = @"Error List";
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

		public const string TextFileExtension = ".txt";
		public const string XmlFileExtension = ".xml";

		/// <summary>
		/// The nine characters Windows does not accept in file names. The control characters, also
		/// forbidden there, are not listed. A name contains none of them when string.IndexOfAny
		/// with this array returns -1.
		/// </summary>
		public static readonly char[] InvalidCharacters = new char[]{'\\', '|', '/', ':', '*', '?', '"', '<', '>'};

		// Item groups names
		public const string ItemGroupGeneral = "General";

		public const string Shortcuts = "Shortcuts";
		public const string ToolbarCustomization = "ToolbarCustomization";
		public const string ProjectCustomization = "ProjectCustomization";
		public const string FindReplace = "FindAndReplace";
		public const string WindowLayouts = "WindowLayouts";
		public const string WizardForms = "Wizards";

		// toolwindow pane names
		public const string PaneGeneral = "General";
		/// <summary>
		/// PaneGeneral and ItemGroupGeneral both hold "General", and ViewText matches
		/// CommandBars.ToolbarText, so the string alone does not tell these uses apart.
		/// </summary>
		public const string ViewText = "Text";
		public const string ViewCode = "Code";
		public const string ViewDesign = "Design";

		public const string OptionPathTextEditorGeneral = @"TextEditor\General";

		// For messageboxes
		public const string ResourceIconError = "Images.error32.png";
		/// <summary>
		/// Resource names are folder and file joined by dots, the form used for embedded resource
		/// names. They must change if the image files move to another folder.
		/// </summary>
		public const string ResourceIconWarning = "Images.warning32.png";
		public const string ResourceIconSuccess = "Images.success32.png";

		public const string DebuggerPath = "DebuggerPath";

		/// <summary>
		/// Declared static readonly rather than const, so these strings cannot appear in switch
		/// case labels or attribute arguments.
		/// </summary>
		internal static readonly string ServiceProvider = "ServiceProvider";

		internal static readonly string LastDebugDocumentMoniker = "LastDebugDocumentMoniker";
		internal static readonly String SelectedProjectItemsCount = "SelectedProjectItemsCount";

		internal static readonly Guid GuidWindowHandle = new Guid("2A69E870-D835-4d97-9C0E-E45C0F09C863");
		internal static readonly Guid GuidControl = new Guid("601E39AB-065B-4b6a-8F72-F268BE02BB2A");
		internal static readonly Guid GuidSource = new Guid("C0414359-4197-4f96-B7A4-3BF14B733267");
		internal static readonly Guid GuidColorizer = new Guid("4D5C3021-D45E-4b66-B754-F8BD71B2E1C6");
		internal static readonly Guid GuidCompletionProvider = new Guid("1D139553-F40E-4feb-B19D-74778CFCEEAD");
		internal static readonly Guid GuidLangProperties = new Guid("CB35EC5A-9FB2-4cb6-BB0B-A21451569A37");
		internal static readonly Guid GuidXmlLangService = new Guid("f6819a78-a205-47b5-be1c-675b3c7f0b8e");
		internal static readonly Guid GuidCmdUIProject = new Guid("115C9714-2545-4144-9D1A-ED01FE7ECCB0");
		internal static readonly uint CmdIdGetItemIdFromNode = 0x100;

		public static readonly Guid ModuleIdShell = new Guid("011FC400-086D-48E2-A9C1-C015EA7FD660");
		public const int TextLineMaxLength = 300000;

		public static readonly Guid ModuleIdTextEditor = new Guid("{A400785A-ABFC-4E69-AC95-047527AEF76A}");
		/// <summary>
		/// Names of editor display items. Several values differ from the identifiers:
		/// TextElement_BreakpointError is "BreakpointInvalid", TextElement_BuiltinDataType is
		/// "DataType", and two values contain spaces. Any lookup must use these exact strings.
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
		public const string TextElement_Identifier = "Identifier";
		public const string TextElement_Keyword = "Keyword";
		public const string TextElement_Number = "Number";
		public const string TextElement_ProgramBlockLabel = "ProgramLabel";
		public const string TextElement_Region = "Region";
		public const string TextElement_SelectedLine = "SelectedLine";
		public const string TextElement_SelectMarker = "Select Marker";
		public const string TextElement_String = "String";
		public const string TextElement_Operator = "Operator";
		public const string TextElement_Whitespace = "Whitespace";
		public const string TextElement_PlainText = "Plain Text";

		/// <summary>
		/// The XML item names are lower case and plural, a separate naming scheme from the editor
		/// items above.
		/// </summary>
		public const string TextElement_XmlIdents = "idents";
		public const string TextElement_XmlNumbers = "numbers";
		public const string TextElement_XmlReswords = "reswords";
		public const string TextElement_XmlComments = "comments";
		public const string TextElement_XmlStrings = "strings";
		public const string TextElement_XmlSpecialReswords = "specialreswords";
		public const string TextElement_XmlTagnames = "tagnames";

		/// <summary>
		/// Setting names. CreateProjectDirectory and ObjectViewSearches contain spaces, and
		/// LastProjectDirectory holds "LastProjectLocation".
		/// </summary>
		public const string CreateProjectDirectory = "Create Project Directory";
		public const string DefaultProjectLocation = "DefaultProjectLocation";
		public const string LastProjectDirectory = "LastProjectLocation";
		public const string ObjectViewSearches = "Object View Search";
		public const string ProjectsDirectory = "Projects";
		public const string ProjectLocations = "Project Locations";
		public const string RecentProjects = "Recent Projects";

		public const string PaneDebug = "Debug";

		public static readonly Guid CodeEditorMenuId = new Guid("{304B2744-D8B8-45a7-AAD6-D77D64DC8934}");
		public static readonly Guid SyntaxEditorMenuId = new Guid("{5BB66C15-B1AC-472b-A260-E9A338FC5AE6}");

		// Help

		/// <summary>
		/// HTML Help 1 identifier of the 'Topic not found' page. 
		/// It was added to all online help systems
		/// </summary>
		public const int TopicNotFoundId = 117;

		// Maximum length of short file name used in breadcrumb combo
		public const int FileShortNameMaxLength = 40;

		/// <summary>
		/// Character 1 is a control character and cannot occur in a Windows file name, so it can
		/// join path parts without clashing with real path text.
		/// </summary>
		public const char PathSeparator = '\x01';

		/// <summary>
		/// Names of custom data formats. Each string must be identical wherever data in that format
		/// is stored and read.
		/// </summary>
		public const string CodeTemplateFormat = "CF_CODE_TEMPLATE";
		public const string DataObjectsFormat = "CF_DATA_OBJECTS";
		public const string DataObjectIdFormat = "CF_DATA_OBJECT_ID";
		public const string DataObjectIdsFormat = "CF_DATA_OBJECT_IDS";
		public const string FileSystemObjectFormat = "CF_FILESYSTEM_OBJECT";

		public static readonly Guid ModuleIdProjects = new Guid("3A8B0E94-DF3A-4B19-9ED6-4C543155EFDB");

		public const string HierarchyPropertyAllowRename = "AllowRename";
		public const string HierarchyPropertyAllowDelete = "AllowDelete";
		public const string HierarchyPropertyAllowRefresh = "AllowRefresh";
		public const string HierarchyPropertyAllowProperties = "AllowProperties";
		/// <summary>
		/// Angle brackets are in InvalidCharacters, so this marker cannot match a real file name.
		/// </summary>
		internal const string NextDefaultName = "<name>";

		internal const int HPropEditorId         = -4010;
		internal const int HPropHierarchy        = -4011;
		internal const int HPropNode             = -4012;
		internal const int HPropDocument         = -4015;

		internal const string UIContextEditor    = "VsCoreEditor";
		internal const string UIContextDocument  = "VsDocument";

		internal const int IDM_POPUP  = 1;
	}
}
