/*
 * Defines event names as public string constants in one static class, so code that raises or
 * handles an event can share a constant instead of repeating the literal. Each constant's value is
 * spelled exactly like its identifier, and no two constants share a value.
 */
namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Name of <see cref="ZalbeLiaEvents"/> events fired by ZalbeLia control.
  /// </summary>
  public static class ZalbeLiaEvents
  {
    #region UI events
    /// <summary>
    /// These are const fields, so their strings are copied into any assembly that uses them when it
    /// is compiled. Changing a value therefore needs those callers rebuilt before they see the new
    /// text.
    /// </summary>
    public const string MemberList = "MemberList";
    public const string CompleteWord = "CompleteWord";
    public const string ParameterInfo = "ParameterInfo";
    public const string QuickInfo = "QuickInfo";

    /// <summary>
    /// Keep each new value equal to its identifier and distinct from every other value, as the rest
    /// of the list does.
    /// </summary>
    public const string CharTyping = "CharTyping";
    public const string CharTyped = "CharTyped";
    public const string TextChanged = "TextChanged";
    public const string CaretPositionChanged = "CaretPositionChanged";
    public const string SelectionChanged = "SelectionChanged";
    public const string DatabaseChanged = "DatabaseChanged";

    public const string DeleteSymbols = "DeleteSymbols";
    public const string Cut = "Cut";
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


    public const string TransparentOn = "TransparentOn";
    public const string TransparentOff = "TransparentOff";

    public const string ContextUpdated = "ContextUpdated";

    public const string ItemInserting = "ItemInserting";
    public const string ItemInserted = "ItemInserted";
    public const string InsertSnippet = "InsertSnippet";

    public const string ShowSnippetsList = "ShowSnippetsList";

    public const string GoToDefinition = "GoToDefinition";
    public const string GoToDeclaration = "GoToDeclaration";

    /// <summary>
    /// Because the class and its fields are public, any name added here can be used by code outside
    /// this namespace.
    /// </summary>
    public const string RefreshSuggestions = "RefreshSuggestions";
    #endregion
  }
}
