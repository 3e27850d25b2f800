/*
 * Provides string constants naming the editor's events, from text editing, caret and selection
 * changes through navigation keys, mouse input and menu entry to completion, snippets, refactoring
 * and navigation commands. Each value is the same text as its field's name, so a field and its
 * string can be matched by eye.
 */
namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Static class that defines the names of editor events.
  /// </summary>
  internal static class ZalbeLiaEvents
  {
    /// <summary>
    /// Completion and information requests come first; their values equal their names.
    /// </summary>
    public const string MemberList = "MemberList";

    public const string CompleteWord = "CompleteWord";

    public const string ParameterInfo = "ParameterInfo";

    public const string QuickInfo = "QuickInfo";

    public const string CharTyping = "CharTyping";

    public const string CharTyped = "CharTyped";

    /// <summary>
    /// Editing events: text, caret, selection and database changes, deletion, clipboard and undo or
    /// redo.
    /// </summary>
    public const string TextChanged = "TextChanged";

    public const string CaretPositionChanged = "CaretPositionChanged";

    public const string SelectionChanged = "SelectionChanged";

    public const string DatabaseChanged = "DatabaseChanged";

    public const string DeleteSymbols = "DeleteSymbols";

    public const string Cut = "Cut";

    public const string Paste = "Paste";

    public const string Undo = "Undo";

    public const string Redo = "Redo";

    /// <summary>
    /// Scrolling and general user-action notifications.
    /// </summary>
    public const string ScrollHost = "ScrollHost";

    public const string UserAction = "UserAction";

    /// <summary>
    /// One constant per handled key, from Escape through PageDown; keys without a constant here
    /// have no named event.
    /// </summary>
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

    /// <summary>
    /// Focus loss and position-change events.
    /// </summary>
    public const string LostFocus = "LostFocus";

    public const string PositionChanging = "PositionChanging";

    public const string EnterMenu = "EnterMenu";

    public const string ExitMenu = "ExitMenu";

    /// <summary>
    /// Mouse events cover button down, move, wheel and leave.
    /// </summary>
    public const string MouseButtonDown = "MouseButtonDown";

    public const string MouseMove = "MouseMove";
    
    public const string MouseWheel = "MouseWheel";

    public const string MouseLeave = "MouseLeave";

    /// <summary>
    /// TransparentOn and TransparentOff form a pair of opposite states.
    /// </summary>
    public const string TransparentOn = "TransparentOn";

    public const string TransparentOff = "TransparentOff";

    public const string ContextUpdated = "ContextUpdated";

    /// <summary>
    /// ItemInserting and ItemInserted are separate names, one for the moment before insertion and
    /// one for after.
    /// </summary>
    public const string ItemInserting = "ItemInserting";

    public const string ItemInserted = "ItemInserted";

    /// <summary>
    /// Snippet, refactoring and go-to commands close the list, with RefreshSuggestions last.
    /// </summary>
    public const string InsertSnippet = "InsertSnippet";

    public const string ShowSnippetsList = "ShowSnippetsList";

    public const string RefactorRename = "RefactorRename";

    public const string GoToDefinition = "GoToDefinition";

    public const string GoToDeclaration = "GoToDeclaration";

    public const string RefreshSuggestions = "RefreshSuggestions";
  }
}
