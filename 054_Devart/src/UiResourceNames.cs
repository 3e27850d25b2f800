/// <summary>
/// Holds menu, page and editor names spelled exactly as given, with spaces and case kept. For
/// example "SQL Files Editor Context" sits beside "Sql Editor Context Menu".
/// </summary>
internal static class UiResourceNames {
	public const string Menubar = "Menubar";
	public const string Tools = "Tools";
	public const string SqlFilesEditorContext = "SQL Files Editor Context";
	public const string SqlEditorContextMenu = "Sql Editor Context Menu";
	public const string EditPaste = "Edit.Paste";
	public const string FontsAndColors = "FontsAndColors";
	/// <summary>
	/// TextEditorPage and TextEditorSection both hold "TextEditor", the same text as
	/// FeatureNames.TextEditor.
	/// </summary>
	public const string TextEditorPage = "TextEditor";
	public const string FontFamily = "FontFamily";
	public const string FontSize = "FontSize";
	public const string FontsAndColorsItems = "FontsAndColorsItems";
	public const string Keyword = "Keyword";
	public const string Identifier = "Identifier";
	public const string SqlSystemFunction = "SQL System Function";
	public const string SqlOperator = "SQL Operator";
	public const string SelectedText = "Selected Text";
	public const string PlainText = "Plain Text";
	/// <summary>
	/// In a regular C# literal each "\\" is one backslash, so both editor paths start with a single
	/// backslash.
	/// </summary>
	public const string SqlEditorPath = "\\Text Editor\\SQL";
	public const string TSql90EditorPath = "\\Text Editor\\T-SQL90";
	public const string AutoListMembers = "AutoListMembers";
	public const string AutoListParams = "AutoListParams";
	public const string Sql = "SQL";
	public const string SqlServerTools = "SQL Server Tools";
	public const string TextEditorSection = "TextEditor";
	public const string TabSize = "Tab Size";
	public const string InsertTabs = "Insert Tabs";
	public const string IndentSize = "Indent Size";
}
