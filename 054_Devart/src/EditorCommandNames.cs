/// <summary>
/// Names editor commands as strings that repeat each identifier letter for letter. These are
/// internal consts, so every use in the assembly compiles to the literal. The names compare as
/// whole strings only: Insert, InsertSnippet and ItemInserted share letters but are distinct
/// values.
/// </summary>
internal static class EditorCommandNames {
	public const string MemberList = "MemberList";
	public const string CompleteWord = "CompleteWord";
	public const string ParameterInfo = "ParameterInfo";
	public const string QuickInfo = "QuickInfo";
	/// <summary>
	/// CharTyping and CharTyped are separate names; the same -ing/-ed pairing recurs in
	/// ItemInserting and ItemInserted further down.
	/// </summary>
	public const string CharTyping = "CharTyping";
	public const string CharTyped = "CharTyped";
	public const string TextChanged = "TextChanged";
	public const string CaretPositionChanged = "CaretPositionChanged";
	public const string SelectionChanged = "SelectionChanged";
	public const string DatabaseChanged = "DatabaseChanged";
	public const string DeleteSymbols = "DeleteSymbols";
	public const string Cut = "Cut";
	/// <summary>
	/// Plain "Paste", which never equals the dotted "Edit.Paste" held in UiResourceNames.EditPaste.
	/// </summary>
	public const string Paste = "Paste";
	public const string Undo = "Undo";
	public const string Redo = "Redo";
	public const string ScrollHost = "ScrollHost";
	public const string UserAction = "UserAction";
	public const string Escape = "Escape";
	public const string Enter = "Enter";
	public const string Space = "Space";
	public const string Tab = "Tab";
	public const string Insert = "Insert";
	public const string UpArrow = "UpArrow";
	public const string DownArrow = "DownArrow";
	public const string LeftArrow = "LeftArrow";
	public const string RightArrow = "RightArrow";
	public const string PageUp = "PageUp";
	public const string PageDown = "PageDown";
	public const string LostFocus = "LostFocus";
	public const string PositionChanging = "PositionChanging";
	public const string EnterMenu = "EnterMenu";
	public const string ExitMenu = "ExitMenu";
	public const string MouseButtonDown = "MouseButtonDown";
	public const string MouseMove = "MouseMove";
	public const string MouseWheel = "MouseWheel";
	public const string MouseLeave = "MouseLeave";
	/// <summary>
	/// TransparentOn and TransparentOff are two separate names, as are EnterMenu and ExitMenu
	/// above.
	/// </summary>
	public const string TransparentOn = "TransparentOn";
	public const string TransparentOff = "TransparentOff";
	public const string ContextUpdated = "ContextUpdated";
	public const string ItemInserting = "ItemInserting";
	public const string ItemInserted = "ItemInserted";
	public const string InsertSnippet = "InsertSnippet";
	public const string ShowSnippetsList = "ShowSnippetsList";
	public const string GoToDefinition = "GoToDefinition";
	public const string GoToDeclaration = "GoToDeclaration";
	public const string RefreshSuggestions = "RefreshSuggestions";
}
