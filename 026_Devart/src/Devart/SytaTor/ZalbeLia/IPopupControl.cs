using System;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Gives the folder path where snippets are stored, tagged with the id of its provider.
    /// </summary>
    public interface ISnippetLocationProvider
    {
        string Path { get; set; }

        Guid ProviderId { get; }
    }

    /// <summary>
    /// Gets the text of the object at the current position asynchronously, together with its
    /// database and connection.
    /// </summary>
    public interface ISqlObjectTextProvider
    {
        Guid ProviderId { get; }
        string DatabaseName { get; }
        System.Threading.Tasks.Task<string> ObjectTextByPos();
        Devart.SytaTor.IDataConnectionSupport ConnectionSupport { get; }
    }

    internal static class ItemProperties
    {
        /// <summary>
        /// Property key for the check box state of tree items.
        /// </summary>
        public const string CheckProperty = "TreeCheckBoxProperty";
    }

    /// <summary>
	/// enum for smart tags
    /// </summary>
    internal static class SmartTagType
    {
        /// <summary>
        /// Values are plain ints rather than an enum, so 0 must stay the value for no smart tag.
        /// </summary>
        public const int None = 0;

        public const int ExpandAsterisk = 1;

        public const int ExpandInsertStatement = 2;

        public const int ExpandUpdateStatement = 3;

        public const int ExpandRoutineBody = 4;

        public const int ExpandExecStatement = 5;
    }

    /// <summary>
    /// Names of editor events. The string values are the keys, so do not change them.
    /// </summary>
    internal static class ZalbeLiaEvents
    {
        public const string MemberList = "MemberList";

        public const string CompleteWord = "CompleteWord";

        public const string ParameterInfo = "ParameterInfo";

        public const string QuickInfo = "QuickInfo";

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


        /// <summary>
        /// fired on escape
        /// </summary>
        public const string Escape = "Escape";
        /// <summary>
        /// fired on return
        /// </summary>
        public const string Enter = "Enter";
        /// <summary>
        /// fired on space
        /// </summary>
        public const string Space = "Space";
        /// <summary>
        /// fired on tab
        /// </summary>
        public const string Tab = "Tab";
        /// <summary>
        /// fired on insert
        /// </summary>
        public const string Insert = "Insert";
        /// <summary>
        /// fired on up arrow
        /// </summary>
        public const string UpArrow = "UpArrow";
        /// <summary>
        /// fired on down arrow
        /// </summary>
        public const string DownArrow = "DownArrow";
        /// <summary>
        /// fired on left arrow
        /// </summary>
        public const string LeftArrow = "LeftArrow";
        /// <summary>
        /// fired on right
        /// </summary>
        public const string RightArrow = "RightArrow";
        /// <summary>
        /// fired on page up
        /// </summary>
        public const string PageUp = "PageUp";
        /// <summary>
        /// fired on page down
        /// </summary>
        public const string PageDown = "PageDown";
        /// <summary>
        /// fired on lost focus
        /// </summary>
        public const string LostFocus = "LostFocus";
        /// <summary>
        /// fired on target window position/size changing
        /// </summary>
        public const string PositionChanging = "PositionChanging";
        /// <summary>
        /// occurs when host context menu entered
        /// </summary>
        public const string EnterMenu = "EnterMenu";
        /// <summary>
        /// occurs when host context menu is exited
        /// </summary>
        public const string ExitMenu = "ExitMenu";
        /// <summary>
        /// occurs when left mouse button was clicked
        /// </summary>
        public const string MouseButtonDown = "MouseButtonDown";
        /// <summary>
        /// occurs when mouse moves
        /// </summary>
        public const string MouseMove = "MouseMove";
        /// <summary>
        /// occurs when mous wheel works
        /// </summary>
        public const string MouseWheel = "MouseWheel";
        /// <summary>
        /// occurs when mouse leave window
        /// </summary>
        public const string MouseLeave = "MouseLeave";
        /// <summary>
        /// occurs when hint transparency was enabled
        /// </summary>
        public const string TransparentOn = "TransparentOn";
        /// <summary>
        /// occurs when hint transparency was disabled
        /// </summary>
        public const string TransparentOff = "TransparentOff";
        /// <summary>
        /// occurs when current context has changed
        /// </summary>
        public const string ContextUpdated = "ContextUpdated";
        /// <summary>
        /// occurs when new item will be inserted
        /// </summary>
        public const string ItemInserting = "ItemInserting";
        /// <summary>
        /// occurs when new item was inserted
        /// </summary>
        public const string ItemInserted = "ItemInserted";

        public const string InsertSnippet = "InsertSnippet";

        public const string ShowSnippetsList = "ShowSnippetsList";

        /// <summary>
        /// Event that starts the rename refactoring.
        /// </summary>
        public const string RefactorRename = "RefactorRename";

        public const string GoToDefinition = "GoToDefinition";

        public const string GoToDeclaration = "GoToDeclaration";

        public const string RefreshSuggestions = "RefreshSuggestions";
    }
}
