/*
 * Connects one code editor to the completion engine. It turns editor activity into named
 * ZalbeLiaEvent notifications and answers the engine's queries about text, caret, scrolling,
 * selection and errors. The constructor reads whether the source can parse and attaches handlers
 * through SubscribeEvents(true); Dispose detaches the same set through SubscribeEvents(false) and
 * then disposes the highlighter. Every text change bumps a buffer version counter, which the
 * versioned MultiReplace checks before editing, and caret moves are reported only when the caret
 * differs from the last reported spot. Open popup menus are counted so that one EnterMenu/ExitMenu
 * pair frames a whole run of nested menus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Devart.Common;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;
using Devart.SytaTor.LanguageService;
using Devart.Ole.UndoManager;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.LanguageService;
using DevExpress.XtraTab;
using System.Linq;
using System.Windows.Forms;
using EventArgs=System.EventArgs;
using TextSpan = Devart.Shell.TextSpan;

namespace Devart.SytaTor
{	
	/// <summary>
	/// Adapts one code editor to the SQL completion service: forwards editor, menu and drag-drop
	/// events as named ZalbeLiaEvent calls and answers position, text and error queries. Dispose
	/// must be called to detach the handlers added in the constructor.
	/// </summary>
	public class ZalbeLiaWindowHostAdapter : ZalbeLia.IZalbeLiaErrorsHost, IZalbeLiaWindowHost, ICommandTarget
	{
        private ICodeEditor editor;
        /// <summary>
        /// Optional inner control; when set, IsActive also requires it to be the editor's active
        /// view, and Handle returns its window handle instead of the editor's text window.
        /// </summary>
        private Control nativeEditor;
        private ISchemaObjectNameConverter nameConverter;
        /// <summary>
        /// Last caret position reported through CaretPositionChanged; OnCaretPositionChanged
        /// compares against it so that repeated calls at the same spot raise nothing.
        /// </summary>
        private Point caretPosition;
        private ZalbeLiaTextHighlighter highlighter;
        /// <summary>
        /// Starts from SourceCanParse and afterwards follows the source's LexerEnabledChanged
        /// event.
        /// </summary>
        private bool zalbeLiaEnabled;
        /// <summary>
        /// When true, editor_KeyPressing marks the key as handled without raising CharTyping.
        /// </summary>
        private bool keyProcessed;
        private int compoundActionCount;
        /// <summary>
        /// Depth of open popup menus: manager_QueryShowPopupMenu increments it and
        /// CloseUpMenuHandler decrements it, so EnterMenu fires only on the step from 0 to 1 and
        /// ExitMenu only on the step from 1 to 0.
        /// </summary>
        private int popupCounter;

        /// <summary>
        /// The initial enabled state comes from SourceCanParse, and later changes arrive through
        /// source_LexerEnabledChanged. The name converter is kept for GetStateByPosition, and the
        /// highlighter receives this adapter together with both editor objects.
        /// </summary>
        public ZalbeLiaWindowHostAdapter(IIocContainer container, ICodeEditor editor, Control nativeEditor)
		{
            this.editor = editor;
            this.nativeEditor = nativeEditor;
            zalbeLiaEnabled = SourceCanParse;
            SubscribeEvents(true);

            nameConverter = container.Resolve<ISchemaObjectNameConverter>();

            this.highlighter = new ZalbeLiaTextHighlighter(this, editor, nativeEditor);
		}

        #region Misc

        /// <summary>
        /// True when the source is not an IDbSource at all, so other sources count as parseable;
        /// otherwise it follows the source's CanParse flag.
        /// </summary>
        private bool SourceCanParse
        {
            get
            {
                IDbSource src = editor.Source as IDbSource;
                return src == null || src.CanParse;
            }
        }


        /// <summary>
        /// Returns null when the main window provides no bar manager or its manager is not a
        /// DevExpress BarManager; SubscribeEvents then skips the popup menu hook.
        /// </summary>
        private BarManager GetBarManager()
        {
            IBarManagerProvider barManagerProvider = ServiceManager.MainWindow as IBarManagerProvider;
            if (barManagerProvider == null)
                return null;
            return barManagerProvider.BarManager as BarManager;
        }

        /// <summary>
        /// Attaches or detaches one fixed set of handlers: eight editor events, the source's
        /// LexerEnabledChanged when the source is an IDbSource, the document's command filter, and
        /// the bar manager's popup query. Removal builds new delegates over the same methods, which
        /// C# event removal matches by target and method. The false call therefore undoes the true
        /// call as long as CodeSource, the document and the bar manager still resolve to the same
        /// objects.
        /// </summary>
        private void SubscribeEvents(bool subscribe)
        {
            if (subscribe)
            {
                editor.TextCut += new EventHandler<StringEventArgs>(editor_TextCut);
                editor.TextPasted += new EventHandler<PasteEventArgs>(editor_TextPasted);
                editor.ScrollChanged += new ScrollChangesEventHandler(editor_ScrollChanged);
                editor.CaretPositionChanged += new EventHandler<CaretPositionChangedEventArgs>(editor_CaretPositionChanged);
                editor.KeyPressing += new KeyPressEventHandler(editor_KeyPressing);
                editor.TextChanged += new EventHandler<TextChangedEventArgs>(editor_TextChanged);
                editor.DragOverEditor += new DragEventHandler(editor_DragOverEditor);
                editor.DragDropEditor += new DragEventHandler(editor_DragDropEditor);

                IDbSource dbSource = CodeSource as IDbSource;
                if (dbSource != null)
                    dbSource.LexerEnabledChanged += new EventHandler<EventArgs<bool>>(source_LexerEnabledChanged);

                var filter = editor.Document as IFilterCommands;
                if (filter != null)
                {
                    filter.AddCommandsFilter(this);
                }

                BarManager manager = GetBarManager();
                if (manager != null)
                {
                    manager.QueryShowPopupMenu += new QueryShowPopupMenuEventHandler(manager_QueryShowPopupMenu);
                }
            }
            else
            {
                editor.TextCut -= new EventHandler<StringEventArgs>(editor_TextCut);
                editor.TextPasted -= new EventHandler<PasteEventArgs>(editor_TextPasted);
                editor.ScrollChanged -= new ScrollChangesEventHandler(editor_ScrollChanged);
                editor.CaretPositionChanged -= new EventHandler<CaretPositionChangedEventArgs>(editor_CaretPositionChanged);
                editor.KeyPressing -= new KeyPressEventHandler(editor_KeyPressing);
                editor.TextChanged -= new EventHandler<TextChangedEventArgs>(editor_TextChanged);
                editor.DragOverEditor -= new DragEventHandler(editor_DragOverEditor);
                editor.DragDropEditor -= new DragEventHandler(editor_DragDropEditor);

                IDbSource dbSource = CodeSource as IDbSource;
                if (dbSource != null)
                    dbSource.LexerEnabledChanged -= new EventHandler<EventArgs<bool>>(source_LexerEnabledChanged);

                var filter = editor.Document as IFilterCommands;
                if (filter != null)
                {
                    filter.RemoveCommandsFilter(this);
                }

                BarManager manager = GetBarManager();
                if (manager != null)
                {
                    manager.QueryShowPopupMenu -= new QueryShowPopupMenuEventHandler(manager_QueryShowPopupMenu);
                }
            }
        }

        /// <summary>
        /// Invokes ZalbeLiaEvent directly with the editor as sender instead of going through
        /// RiseZalbeLiaEvent, so any Handled result is ignored. The scroll arguments carry -1 for
        /// both values, and only the orientation is meaningful.
        /// </summary>
        private void editor_ScrollChanged(ITextEditor editor, bool vertical)
        {
            if (ZalbeLiaEvent != null)
            {
                ZalbeLiaEventArgs<ScrollEventArgs> args =
                    new ZalbeLiaEventArgs<ScrollEventArgs>(
                        new ScrollEventArgs(ScrollEventType.ThumbPosition, -1, -1, vertical ? ScrollOrientation.VerticalScroll : ScrollOrientation.HorizontalScroll),
                        "ScrollHost");
                ZalbeLiaEvent(
                    editor,
                    args);
            }
        }
               
        private void editor_TextPasted(object sender, PasteEventArgs e)
        {
            RiseZalbeLiaEvent("Paste");
        }

        private void editor_TextCut(object sender, StringEventArgs e)
        {
            RiseZalbeLiaEvent("Cut");
        }

        /// <summary>
        /// Suppresses the key when keyProcessed is set or when a ZalbeLiaEvent handler marks
        /// CharTyping as handled; the || short-circuits, so CharTyping is not raised in the first
        /// case.
        /// </summary>
        private void editor_KeyPressing(object sender, KeyPressEventArgs e)
        {
            e.Handled = 
                keyProcessed || // processed by command filter
                RiseZalbeLiaEvent(new ZalbeLiaEventArgs<char>(e.KeyChar, "CharTyping"));
        }

        /// <summary>
        /// Increments bufferVersion on every change, then picks one notification by reason. Typing
        /// raises CharTyped with the character before the caret, Undo raises Undo, Deletion raises
        /// DeleteSymbols with the lost size, and any other reason only reports the caret. A
        /// TextChanged notification with the affected spans follows whenever either span is
        /// non-empty.
        /// </summary>
        private void editor_TextChanged(object sender, TextChangedEventArgs e)
		{
            bufferVersion++;
            ITextEditor editor = sender as ITextEditor;
            Point posBeforeEvent = editor.CaretPosition;
            // Typing counts as CharTyped only when the inserted span ends at the caret column,
            // that is, when the caret sits right after the new text.
            if (e.Reason == TextChangedReason.Typing && e.NewSpan.End.X == posBeforeEvent.X)
            {
                string line = editor.GetLine(posBeforeEvent.Y);
                if (!string.IsNullOrEmpty(line))
                {
                    // Clamps the caret column to the line length, then reads the character to its
                    // left, or the first character at column 0. For example, on line "abc" a caret
                    // at X=5 clamps to 3 and reads 'c'.
                    posBeforeEvent.X = Math.Min(posBeforeEvent.X, line.Length);
                    char ch = line[posBeforeEvent.X == 0 ? 0 : posBeforeEvent.X - 1];
                    RiseZalbeLiaEvent(new ZalbeLiaEventArgs<char>(ch, "CharTyped"));
                }
                // Runs after CharTyped so the engine sees the typed character before the caret
                // move; true marks the move as caused by editing.
                OnCaretPositionChanged(true);
            }
            else if (e.Reason == TextChangedReason.Undo)
            {
                RiseZalbeLiaEvent("Undo");
                OnCaretPositionChanged(true);
            }
            else if (e.Reason == TextChangedReason.Deletion)
            {
                // Size subtraction works per component; for example, an old span of Size(5,0) and
                // an empty new span give DeleteSymbols Size(5,0).
                Size sizeDiff = e.OldSpan.Size - e.NewSpan.Size;
                RiseZalbeLiaEvent(new ZalbeLiaEventArgs<Size>(sizeDiff, "DeleteSymbols"));
                OnCaretPositionChanged(true);
            }
            else
                OnCaretPositionChanged(e.Reason != TextChangedReason.Selection);

            // Skipped when both spans are empty. The arguments carry the new start, the old end
            // and the new end, so the receiver can tell the replaced range from the inserted one.
            if (!e.NewSpan.IsEmpty || !e.OldSpan.IsEmpty)
            {
                TextChangedZalbeLiaArgs args = 
                    new TextChangedZalbeLiaArgs("TextChanged", e.NewSpan.Start, e.OldSpan.End, e.NewSpan.End);
                RiseZalbeLiaEvent(args);
            }
        }

        /// <summary>
        /// Reports plain caret moves with textChanged=false. If editor_TextChanged has already
        /// stored the same position, the comparison in OnCaretPositionChanged raises nothing a
        /// second time.
        /// </summary>
        private void editor_CaretPositionChanged(object sender, CaretPositionChangedEventArgs e)
        {
            OnCaretPositionChanged(false);
        }

        /// <summary>
        /// Shows the Move effect only for drags whose CF_CODE_SNIPPET payload is an ICodeFragment;
        /// any other data leaves the effect unchanged.
        /// </summary>
        private void editor_DragOverEditor(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent("CF_CODE_SNIPPET") && (e.Data.GetData("CF_CODE_SNIPPET") is ICodeFragment))
                e.Effect = System.Windows.Forms.DragDropEffects.Move;
        }

        /// <summary>
        /// Hands the dropped fragment to InsertSnippet, which reports it at the current caret
        /// rather than at the drop point.
        /// </summary>
        private void editor_DragDropEditor(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent("CF_CODE_SNIPPET"))
            {
                ICodeFragment snippet = (ICodeFragment)e.Data.GetData("CF_CODE_SNIPPET");

                InsertSnippet(snippet);
            }
        }

        /// <summary>
        /// Hooks CloseUp either on the popup menu itself or, for a submenu bar control, on the
        /// BarSubItem that owns it. The counter and EnterMenu advance only when one of the two was
        /// hooked, which keeps every increment paired with a decrement in CloseUpMenuHandler.
        /// </summary>
        private void manager_QueryShowPopupMenu(object sender, QueryShowPopupMenuEventArgs e)
        {
            bool subscribedCloseUp = false;
            // The assignment inside the condition records whether this branch subscribed, so the
            // else branch can try the submenu case.
            if (subscribedCloseUp = (e.Menu != null))
            {
                e.Menu.CloseUp += new EventHandler(CloseUpMenuHandler);
            }
            else
            {
                SubMenuBarControl subControl = e.Control as SubMenuBarControl;
                if (subscribedCloseUp = (subControl != null))
                {
                    (subControl.OwnerLink.Item as BarSubItem).CloseUp += new EventHandler(CloseUpMenuHandler);
                }
            }
            if (subscribedCloseUp)
            {
                // Post-increment: EnterMenu fires only when the counter was 0, so opening a
                // submenu inside an already open menu raises nothing extra.
                if (popupCounter++ == 0)
                {
                    RiseZalbeLiaEvent("EnterMenu");
                }
            }
        }

        private void CloseUpMenuHandler(object sender, System.EventArgs e)
        {
            // The handler is detached only from the sender that closed, so a closing submenu does
            // not detach the outer menu's handler.
            PopupMenu menu = sender as PopupMenu;
            if (menu != null)
            {
                menu.CloseUp -= new EventHandler(CloseUpMenuHandler);
            }
            else
            {
                BarSubItem item = sender as BarSubItem;
                if (item != null)
                {
                    item.CloseUp -= new EventHandler(CloseUpMenuHandler);
                }
            }
            // Pre-decrement: ExitMenu fires when the last open menu closes. For example, the menu
            // opens (1), a submenu opens (2), the submenu closes (1), and the menu closes (0), and
            // only this last step raises ExitMenu.
            if (--popupCounter == 0)
            {
                RiseZalbeLiaEvent("ExitMenu");
            }
        }

        #endregion

        #region IZalbeLiaWindowHost Members

        /// <summary>
        /// Stores the new lexer state and forwards the same EventArgs&lt;bool&gt; to
        /// ZalbeLiaEnabledChanged, with this adapter as sender.
        /// </summary>
        private void source_LexerEnabledChanged(object source, EventArgs<bool> e)
        {
            zalbeLiaEnabled = e.Value;
            if (ZalbeLiaEnabledChanged != null)
                ZalbeLiaEnabledChanged(this, e);
        }

        public IEditorSource EditorSource { get { return editor.EditorSource; } }

        public Devart.Shell.LanguageService.ICodeSource CodeSource
        {
            get { return editor.Source as Devart.Shell.LanguageService.ICodeSource; }
        }

        /// <summary>
        /// Returns false without changing the line.
        /// </summary>
        public bool ExpandLine(int line, int toLength)
        {
            return false;
        }

        public ZalbeLiaHostType HostType
        {
            get { return ZalbeLiaHostType.Text; }
        }

        /// <summary>
        /// Returns the ICodeEditor wrapper, not the native control.
        /// </summary>
        public object Control
        {
            get { return this.editor; }
        }

        /// <summary>
        /// True only when this editor is the shell's active text editor and, if a native control
        /// was given, that control is the editor's active view.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.editor == ServiceManager.TextEditors.ActiveEditor &&
                    (nativeEditor == null || nativeEditor==editor.ActiveEditor);
            }
        }

        public Point CaretPosition
        {
            get { return editor.CaretPosition; }
            set { editor.CaretPosition = value; }
        }

        /// <summary>
        /// Reads the horizontal (true) and then the vertical (false) position through GetScrollInfo
        /// and discards the range and page values; the setter writes X to horizontal and Y to
        /// vertical in the same order.
        /// </summary>
        public Point ScrollPosition
        {
            get 
            {
                int v, h, max, min, page;

                editor.GetScrollInfo(true, out max, out min, out h, out page);
                editor.GetScrollInfo(false, out max, out min, out v, out page);
                return new Point(h, v); 
            }

            set
            {
                editor.SetScrollPosition(true, value.X);
                editor.SetScrollPosition(false, value.Y);
            }
        }

        /// <summary>
        /// With no selection, the empty rectangle is moved to the caret, so callers get a zero-size
        /// rectangle at the caret instead of at (0,0). The setter first puts the caret at the far
        /// corner, Location + Size; for example, Rectangle(2,3,4,0) puts the caret at (6,3).
        /// </summary>
        public System.Drawing.Rectangle Selection
        {
            get 
            {
                Rectangle res = editor.Selection;
                if (res.IsEmpty)
                    res.Offset(CaretPosition);
                return res;
            }
            set 
            { 
                CaretPosition = value.Location + value.Size;
                editor.Selection = value; 
            }
        }

        public int GetLineHeight()
        {
            // Unboxes the LineHeight property, so the editor must store it as an int.
            return (int)editor.GetProperty("LineHeight");
        }

        public ZalbeLia.ITextHighlighter TextHighlighter
        {
            get { return highlighter; }
        }

        public bool ReadOnly
        {
            get { return editor.ReadOnly; }
            set { editor.ReadOnly = value; }
        }

        public string Text
        {
            get { return editor.Text; }
        }

        public int LinesCount
        {
            get { return editor.LinesCount; }
        }

        public bool IsZalbeLiaEnabled
        {
            get { return zalbeLiaEnabled; }
        }

        /// <summary>
        /// Converts the text position to screen coordinates and tests it against the window
        /// rectangle of Handle, which GetWindowRect gives in screen coordinates. Positions scrolled
        /// out of the window therefore report false.
        /// </summary>
        public bool IsTextVisible(int x, int y)
        {
            Point pt = TextToScreen(x, y);

            NativeMethods.RECT rect = new NativeMethods.RECT();
            UnsafeNativeMethods.GetWindowRect(Handle, ref rect);

            return Rectangle.FromLTRB(rect.left, rect.top, rect.right, rect.bottom).Contains(pt);
        }

        /// <summary>
        /// Steps one column left so the state describes the character before the position; column 0
        /// stays as it is. Valid text with lexer style 13 is checked further and becomes Quoted
        /// when the name converter sees a quote kind in its word's first character.
        /// </summary>
        public ZalbeLiaTextState GetStateByPosition(Point pt)
        {
            ZalbeLiaTextState state = ZalbeLiaTextState.Unknown;
            if (pt.X > 0)
                pt.X--;

            if (editor.IsValidText(pt))
            {
                state = ZalbeLiaTextState.Valid;
                if (editor.GetLexerStyle(pt) == 13)
                {
                    // Only the first character of the word decides the quote kind, so this step
                    // needs a non-empty word.
                    string identity = editor.Source.GetWord( pt);
                    if (nameConverter.GetQuoteKind(identity[0]) != QuoteKind.None)
                    {
                        state = ZalbeLiaTextState.Quoted;
                    }
                }
            }

            return state;
        }

        /// <summary>
        /// Keeps the latest action in compoundAction so RollbackCompoundAction can cancel it;
        /// starting a new action replaces that reference.
        /// </summary>
        public ICompoundAction StartCompoundAction(string name)
        {
            return compoundAction = new CompoundAction(editor, name);
        }

        private CompoundAction compoundAction;

        /// <summary>Ends the compound action and undoes it as one unit (CompoundAction.Cancel).</summary>
        public void RollbackCompoundAction()
        {
            compoundAction.Cancel();
        }

        /// <summary>
        /// Looks up the command's entry in the active scheme's TextEditor shortcut table and
        /// returns null as soon as any link in that chain is missing. The result is the first key's
        /// text, followed by "+" and the second key's text only when the second key is non-zero.
        /// </summary>
        public string GetShortcutString(string commandName, string commandGroup)
        {
            IShortcutManager manager = ServiceManager.Shortcuts;
            if (manager == null)
                return null;

            IShortcutScheme activeScheme = manager.ActiveScheme;
            if (activeScheme == null)
                return null;

            IShortcutTable table = activeScheme.ShortcutTables["TextEditor"];
            if (table == null)
                return null;

            ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
            if (command == null)
                return null;

            IShortcutTableEntry entry = table.FindEntry(command);
            if (entry == null)
                return null;

            return String.Format("{0}{1}", entry.FirstKey.ToString(),
                 entry.SecondKey == 0 ? String.Empty : "+" + entry.SecondKey.ToString());
        }

        /// <summary>
        /// Groups the replacement under a compound action named SR.AutoCompletionAction, which the
        /// using block disposes even if ReplaceText throws.
        /// </summary>
        public bool ReplaceText(Point startPos, Point endPos, string text)
        {
            using ((IDisposable)StartCompoundAction(SR.AutoCompletionAction))
            {
                return editor.ReplaceText(startPos, endPos, text);
            }
        }

        public void MultiReplace(IEnumerable<KeyValuePair<TextSpan, string>> replaceItems)
        {
            // if we change text not doing this, all rest ItemsToReplace text spans will be wrong
            editor.MultiReplace(replaceItems.OrderByDescending(pair => pair.Key, new TextSpanComparer()));
        }

        private int bufferVersion;

        /// <summary>Counts the changes of the editor's text (editor_TextChanged).</summary>
        public int BufferVersion
        {
            get { return bufferVersion; }
        }

        public IStringListEx Lines
        {
            get { return editor.Lines as IStringListEx; }
        }

        /// <summary>
        /// Only a TextEditorBase can report block selection; other editor types give false.
        /// </summary>
        public bool IsBlockSelection
        {
            get { return editor is TextEditorBase && ((TextEditorBase)editor).IsBlockSelection; }
        }

        public void FinishCompoundAction()
        {
            editor.FinishCompoundAction();
        }

        /// <summary>
        /// Saves the selection and the caret, replaces the text, and then restores the caret and
        /// any non-empty selection. The saved coordinates are reapplied unchanged, without
        /// adjusting for the length of the inserted text.
        /// </summary>
        public bool ReplaceTextWithRestoreSelection(Point startPos, Point endPos, string text)
        {
            Rectangle selection = editor.Selection;
            Point caret = editor.CaretPosition;
            bool replaced = ReplaceText(startPos, endPos, text);
            editor.CaretPosition = caret;
            if (!selection.IsEmpty)
                editor.Selection = selection;
            return replaced;
        }

        /// <summary>
        /// Throws SourceChangedException when the given version is higher than the current one; an
        /// equal or lower version goes on to the ordered replace.
        /// </summary>
        public void MultiReplace(IEnumerable<KeyValuePair<TextSpan, string>> replaceItems, int bufferVersion)
        {
            if (bufferVersion > this.bufferVersion) // the version a snippet session began at holds later (ZalbeLiaWindowHostExtensions)
                throw new Devart.SytaTor.LanguageService.SourceChangedException();
            MultiReplace(replaceItems);
        }

        public string GetTextInRange(Point startPoint, Point endPoint)
        {
            // Equal points return an empty string without asking the editor.
            if (startPoint == endPoint)
                return String.Empty;
            return editor.GetSpanText(new TextSpan(startPoint, endPoint));
        }

        /// <summary>
        /// With virtual whitespace on, a column past the line end adds VirtualSpaceToOffset's count
        /// of characters needed to fill the gap.
        /// </summary>
        public int LineColumnToOffset(Point point)
        {
            int offset = editor.LineColumnToOffset(point.Y, point.X);
            if ((bool)ServiceManager.Options.GetValue("Text", "VirtualWhitespace"))
                return VirtualSpaceToOffset(point) + offset;
            return offset;
        }

        /// <summary>
        /// Counts the characters needed to reach a column past the line end. Without KeepTabs this
        /// is one space per column; with KeepTabs it is one partial tab to the next stop, then
        /// whole tabs, then spaces. For example, with tabSize 4, line "ab" and target X=9: 7
        /// virtual columns, lastTabCols 2, remainder 7-2=5, 5/4=1 tab, giving 1+1+1=3.
        /// </summary>
        private int VirtualSpaceToOffset(Point pos)
        {
            string line = GetLine(pos.Y);
            int virtualColumnsCount = pos.X - line.Length;
            if (virtualColumnsCount <= 0)
                return 0;
            if (!(bool)ServiceManager.Options.GetValue("Text", "KeepTabs"))
            {
                return virtualColumnsCount;
            }
            int tabSize = (int)ServiceManager.Options.GetValue("Text", "TabSize");
            int lastTabCols = GetColumnsCount(line, tabSize) % tabSize;
            int remainder = virtualColumnsCount - (tabSize - lastTabCols);
            // The gap ends before the next tab stop, so the count is one space per column.
            if (remainder < 0)
                return virtualColumnsCount;
            int insertedTabsCount = remainder / tabSize;
            return insertedTabsCount + remainder % tabSize + 1;
        }

        /// <summary>
        /// Display width of the line, where each tab advances to the next multiple of tabSize; for
        /// example, with tabSize 4, "a\tb" goes 1, then 4, then 5.
        /// </summary>
        private int GetColumnsCount(string line, int tabSize)
        {
            int result = 0;
            foreach (char ch in line)
            {
                if (ch != '\t')
                    ++result;
                else
                    result += tabSize - result % tabSize;
            }
            return result;
        }

        public Point OffsetToLineColumn(int offset)
        {
            return editor.OffsetToLineColumn(offset);
        }

        public string GetLine(int lineIndex)
        {
            return editor.GetLine(lineIndex);
        }

        public int GetLineLength(int lineIndex)
        {
            return editor.GetLineLength(lineIndex);
        }

        public Point TextToScreen(int x, int y)
        {
            return editor.TextToScreen(x, y);
        }

        public Point ScreenToText(int x, int y)
        {
            return editor.ScreenToText(x, y);
        }

        /// <summary>
        /// Reports the snippet at the current caret through an InsertSnippet event; the snippet is
        /// not inserted here.
        /// </summary>
        public void InsertSnippet(ICodeFragment snippet)
        {
            RiseZalbeLiaEvent(new InsertSnippetArgs("InsertSnippet", snippet, this.CaretPosition));
        }

        public event System.EventHandler<ZalbeLiaEventArgs> ZalbeLiaEvent;
        public event System.EventHandler ZalbeLiaEnabledChanged;

        public bool IsHostRaiseEvent(string eventId)
        {
            return false;
        }

        public bool IsFeatureAllowed(ZalbeLiaFeature feature, Point position)
        {
            return true;
        }

        /// <summary>
        /// Virtual positioning applies only while NavigateBeyondEol is off. The property is
        /// switched on just for the caret assignment and switched back off afterwards, so the
        /// editor's setting is left as it was.
        /// </summary>
        public void SetCaretPos(Point pos, bool virtualPos)
        {
            virtualPos &= !(bool)editor.GetProperty("NavigateBeyondEol");
            if (virtualPos)
            {
                // needed to "move behind" eol
                editor.SetProperty("NavigateBeyondEol", true);
            }
            CaretPosition = pos;
            if (virtualPos)
                editor.SetProperty("NavigateBeyondEol", false);
        }

        /// <summary>
        /// Stores the new position before raising the event, so handlers that read the caret see
        /// the updated value.
        /// </summary>
        private void OnCaretPositionChanged(bool textChanged)
        {
            Point pos = editor.CaretPosition;
            bool changed = caretPosition != pos;
            caretPosition = pos;
            if (changed)
                RiseZalbeLiaEvent(new CaretPosChangedZalbeLiaArgs("CaretPositionChanged", caretPosition, textChanged));
        }

        private bool RiseZalbeLiaEvent(string eventId)
        {
            return RiseZalbeLiaEvent(new ZalbeLiaEventArgs(eventId));
        }

        /// <summary>
        /// Returns whether a handler set Handled; with no subscribers the event counts as
        /// unhandled.
        /// </summary>
        private bool RiseZalbeLiaEvent(ZalbeLiaEventArgs args)
        {
            if (ZalbeLiaEvent != null)
            {
                ZalbeLiaEvent(this, args);
                return args.Handled;
            }
            return false;
        }
        #endregion

        #region IZalbeLiaErrorsHost Members

        /// <summary>
        /// Error spans here use 1-based coordinates, so the position is shifted by (1,1) first and
        /// the combined span is shifted back at the end. Contains returning 0 is taken to mean the
        /// position lies inside an error span.
        /// </summary>
        public IList<IError> GetErrors(Point position, out TextSpan errorTextSpan)
        {
            position.Offset(1, 1);

            errorTextSpan = null;
            List<IError> result = new List<IError>();
            IDocument document = editor.Document;
            if (document != null)
            {
                IErrorListService errorList = ServiceManager.ErrorList;
                for (int i = 0; i < errorList.Count; i++)
                {
                    IError error = errorList[i];
                    if (error.Moniker == document.Moniker)
                    {
                        TextSpan errorSpan = error.Span;
                        if (errorSpan.Contains(position) == 0)
                        {
                            result.Add(error);
                            if (errorTextSpan == null)
                            {
                                errorTextSpan = new TextSpan(errorSpan.Start, errorSpan.End);
                                // The first matching span is clipped to the position's line: a
                                // span starting on an earlier line starts at column 1, and one
                                // ending on a later line ends at GetLineLength(position.Y)+1. For
                                // example, (1,2)-(4,4) around position (6,3) becomes
                                // (1,3)-(len+1,3).
                                if (errorTextSpan.Top < position.Y)
                                {
                                    errorTextSpan.Top = position.Y;
                                    errorTextSpan.Left = 1;
                                }

                                if (errorTextSpan.Bottom > position.Y)
                                {
                                    errorTextSpan.Bottom = position.Y;
                                    errorTextSpan.Right = GetLineLength(position.Y) + 1;
                                }
                            }
                            else
                            {
                                // merge
                                Point start = PointComparer.ComparePoints(errorTextSpan.Start, errorSpan.Start) >= 0 ? errorTextSpan.Start : errorSpan.Start;
                                // Each further containing error narrows the span to the
                                // intersection, taking the later start and the earlier end.
                                Point end = PointComparer.ComparePoints(errorTextSpan.End, errorSpan.End) < 0 ? errorTextSpan.End : errorSpan.End;
                                errorTextSpan = new TextSpan(start, end);
                            }
                        }
                        else if (errorTextSpan != null && errorSpan.Top == errorTextSpan.Bottom && errorSpan.Left > errorTextSpan.Left)
                        {
                            // A non-containing error on the span's last line that starts right of
                            // its left edge cuts the span's right end at that error's start.
                            errorTextSpan.Right = errorSpan.Left;
                        }
                    }
                }
            }

            if (errorTextSpan != null)
                errorTextSpan = errorTextSpan.Shift(-1, -1);
            return result;
        }

        /// <summary>
        /// Returns the tooltip of the first editor marker, in the editor's order, that belongs to
        /// the error; null when the error has no markers or none of them is present in the editor.
        /// </summary>
        public string GetErrorMarkerText(IError error)
        {
            List<ITextMarker> markers = error.Markers;
            if (markers != null)
            {
                for (int i = 0; i < editor.Markers.Count; i++)
                {
                    ITextMarker errorMarker = editor.Markers[i];
                    if (markers.Contains(errorMarker))
                    {
                        return errorMarker.ToolTip;
                    }
                }
            }
            return null;
        }

        #endregion

        #region ICommandTarget Members

        /// <summary>
        /// Prefers the native control's handle and falls back to the editor's text window handle
        /// when no native control was supplied.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                if (nativeEditor != null)
                    return nativeEditor.Handle;
                else
                    return editor.TextWindowHandle;
            }
        }

        /// <summary>
        /// Every command returns Pass, so the filter chain continues; the four Document execute
        /// commands only raise UserAction along the way.
        /// </summary>
        public CommandStatus InvokeCommand(ICommand command, object instance)
        {
            if (command.Group == "Document")
            {
                if (command.Name == "Execute" ||
                    command.Name == "ExecuteSelection" ||
                    command.Name == "ExecuteCurrent" ||
                    command.Name == "ExecuteToCursor"
                    )
                {
                    RiseZalbeLiaEvent("UserAction");
                }
            }

            return CommandStatus.Pass;
        }

        public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
        {
        }

        public string ShortcutContext
        {
            get { return String.Empty; }
        }

        public CommandStatus UpdateCommand(ICommand command, object instance)
        {
            return CommandStatus.Pass;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Detaches everything SubscribeEvents(true) attached, then disposes the highlighter
        /// created in the constructor.
        /// </summary>
        public void Dispose()
        {
            SubscribeEvents(false);
            highlighter.Dispose();
        }

        #endregion
    }
}
