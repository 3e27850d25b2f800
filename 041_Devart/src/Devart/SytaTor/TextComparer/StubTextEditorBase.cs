/*
 * Implements the editor contract without holding any text: content queries answer as if the buffer
 * were one empty, read-only line, and edit calls report failure without changing anything. Only
 * the document, the document view and the selection are stored, each through a plain get/set pair,
 * so callers can attach them and read them back. The explicitly implemented editor events drop
 * their subscribers, and the public events keep handlers that nothing in this class raises. A
 * fixed table of names drives IsPropertySupported, GetProperty and SetProperty, and each
 * GetSpanTracker call builds a new tracker that keeps nothing.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Core.Interfaces.Services.Command;

namespace Devart.SytaTor.TextComparer {
    public partial class StubTextEditorBase: IStubTextEditor {
        /// <summary>
        /// Stored exactly as assigned, null included; no other member here reads it.
        /// </summary>
        private IDocument document;
        private IDocumentView documentView;
        /// <summary>
        /// Changed only through the Selection setter; no edit method or ResetSelection modifies it.
        /// </summary>
        private TextSpan selection;

        /// <summary>
        /// The add and remove accessors are empty, so subscribing succeeds but the handler is
        /// thrown away and can never be invoked; the other explicit events below follow the same
        /// pattern.
        /// </summary>
        event EventHandler<TextChangedEventArgs> ITextEditor.TextChanged {
            add {}
            remove {}
        }

        event EventHandler<TextMouseEventArgs> ITextEditor.MouseAction {
            add {}
            remove {}
        }

        event EventHandler<TextPaintEventArgs> ITextEditor.TextPainted {
            add {}
            remove {}
        }

        event ScrollChangesEventHandler ITextEditor.ScrollChanged {
            add {}
            remove {}
        }

        event EventHandler<CaretPositionChangedEventArgs> ITextEditor.CaretPositionChanged {
            add {}
            remove {}
        }

        /// <summary>
        /// These field-like events do retain their handlers, but no member of this class raises
        /// them.
        /// </summary>
        public event EventHandler<TextSelectionChangedEventArgs> SelectionChanged;

        public event KeyPressEventHandler KeyPressing;

        public event EventHandler<StringEventArgs> TextCut;


        public event EventHandler<PasteEventArgs> TextPasted;

        public event DragEventHandler DragOverEditor;

        public event DragEventHandler DragDropEditor;

        event KeyEventHandler ITextEditor.KeyUp {
            add {}
            remove {}
        }

        event KeyEventHandler ITextEditor.KeyDown {
            add {}
            remove {}
        }

        event EventHandler ITextEditor.KeyPressed {
            add {}
            remove {}
        }

        /// <summary>
        /// The setter ignores its value, so the caret always reads as Point.Empty, that is (0,0).
        /// </summary>
        public Point CaretPosition {
            get {
                return Point.Empty;
            }
            set {
            }
        }

        /// <summary>
        /// Virtual so a derived editor can report changes; here it always reads false and
        /// assignments are ignored.
        /// </summary>
        public virtual bool Modified {
            get {
                return false;
            }
            set {
            }
        }

        public bool Focused {
            get {
                return false;
            }
        }

        /// <summary>
        /// Reads true by default, which agrees with edit methods that never change the content;
        /// derived classes may override it.
        /// </summary>
        public virtual bool ReadOnly {
            get {
                return true;
            }
            set {
            }
        }

        /// <summary>
        /// One line is reported even though Text is empty, so GetLine treats index 0 as valid and
        /// returns null from index 1 upward.
        /// </summary>
        public int LinesCount {
            get {
                return 1;
            }
        }

        public string Text {
            get {
                return string.Empty;
            }
            set {
            }
        }

        public int TextLength
        {
            get
            {
                return 0;
            }
        }

        public bool IsEmpty {
            get {
                return true;
            }
        }

        public string CurrentWord {
            get {
                return string.Empty;
            }
        }

        /// <summary>
        /// Callers get null here, not an empty collection, and must check for it.
        /// </summary>
        public ITextMarkerCollection Markers {
            get {
                return null;
            }
        }

        public string GetSpanText(TextSpan span) {
            return string.Empty;
        }

        /// <summary>
        /// A false result tells the caller the text was not added; the content stays empty.
        /// </summary>
        public bool AppendText(string textToAppend) {
            return false;
        }

        /// <summary>
        /// A false result means nothing was replaced; ReplaceTextWithRestoreSelection relies on
        /// this method.
        /// </summary>
        public bool ReplaceText(Point startPosition, Point endPosition, string replaceText) {
            return false;
        }

        /// <summary>
        /// The given text is discarded, so Text still reads as empty afterwards.
        /// </summary>
        public void InitializeText(string text) {

        }

        /// <summary>
        /// Document and DocumentView are plain holders whose values are not checked or used by the
        /// rest of this class.
        /// </summary>
        public IDocument Document {
            get {
                return document;
            }
            set {
                document = value;
            }
        }

        public IDocumentView DocumentView {
            get {
                return documentView;
            }
            set {
                documentView = value;
            }
        }

        public string SelectedText {
            get {
                return string.Empty;
            }
        }

        public TextSpan Selection {
            get {
                return selection;
            }
            set {
                selection = value;
            }
        }

        public object UndoManager
        {
            get 
            {
                return null;
            }
        }

        /// <summary>
        /// The selection is saved before the edit and reassigned in finally, so it is restored even
        /// if ReplaceText throws. The ReplaceText called here is the public one, which returns
        /// false, so the net effect is that Selection is set back to the value it already had.
        /// </summary>
        public void ReplaceTextWithRestoreSelection(Point start, Point end, string text)
        {
            TextSpan oldSelection = Selection;
            try
            {
                ReplaceText(start, end, text);
            }
            finally
            {
                Selection = oldSelection;
            }
        }
        
        /// <summary>
        /// Leaves the stored Selection as it is.
        /// </summary>
        public void ResetSelection()
        {
        }

        public int GetLineLength(int lineIndex) {
            return 0;
        }

        /// <summary>
        /// Only the upper bound is checked against LinesCount: index 0 gives an empty string, index
        /// 1 or more gives null, and a negative index such as -1 passes the check and also gives an
        /// empty string.
        /// </summary>
        public string GetLine(int lineIndex) {
            if (lineIndex >= LinesCount) {
                return null;
            }
            return string.Empty;
        }

        public void StartCompoundAction(string name)
        {
        }

        public void FinishCompoundAction() {
            
        }

        /// <summary>
        /// Every offset maps to (0,0), and LineColumnToOffset maps every line and column back to 0,
        /// which is consistent with an empty single-line buffer.
        /// </summary>
        public Point OffsetToLineColumn(int offset) {
            return Point.Empty;
        }

        public Point PosToClient(int line, int column) {
            return Point.Empty;
        }

        public int LineColumnToOffset(int line, int column) {
            return 0;
        }

        public bool LoadFromFile(string fileName) {
            throw new NotImplementedException();
        }

        public Point ClientToPos(int x, int y) {
            return Point.Empty;
        }

        /// <summary>
        /// All four out values are zero, describing a scroll range with nothing to scroll; each
        /// must be assigned before the method returns.
        /// </summary>
        public void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits) {
            minimum = 0;
            maximum = 0;
            position = 0;
            visibleUnits = 0;
        }

        public void SetScrollPosition(bool vertical, int position) {
            
        }

        /// <summary>
        /// The dialog is never shown, and callers always receive Cancel.
        /// </summary>
        public DialogResult ShowWinFormsDialog(Form dialog) {
            return DialogResult.Cancel;
        }

        public IStringListEx Lines {
            get { throw new NotImplementedException();}
        }

        public event EventHandler Activated {
            add {}
            remove {}
        }

        public void Redraw(bool immediately) {
        }

        public virtual void Activate() {}

        public virtual Point ClientToScreen(Point point) {
            return Point.Empty;
        }

        public Point ScreenToClient(Point point) {
            return Point.Empty;
        }

        public event EventHandler CaretPositionChanged {
            add {}
            remove {}
        }

        public double GetLineHeight() {
            // Returns 1 rather than 0, so a caller that divides by the line height gets a finite
            // result.
            return 1;
        }

        /// <summary>
        /// A new TrackerStub is created on every call; since it stores nothing, separate calls
        /// share no state.
        /// </summary>
        public ISpanTracker GetSpanTracker() {
            return new TrackerStub();
        }

        public virtual void Dispose() {
        }

        /// <summary>
        /// Reports the same ten names for which GetProperty has a value. HasRightBorderLine gets a
        /// value from GetProperty but is reported as unsupported here. ClientSize, Font and
        /// CornerPanel are reported as supported even though SetProperty rejects them.
        /// </summary>
        public bool IsPropertySupported(string propertyName) {
            switch (propertyName) {
                case "GutterVisible":
                case "DrawLineModifiers":
                case "DrawStatementContours":
                case "AllowOutlining":
                case "ScrollBars":
                case "ClientSize":
                case "WordWrap":
                case "Inplaced":
                case "Font":
                case "CornerPanel":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Values are produced on each call. CornerPanel returns a new Panel every time, and Font
        /// calls FontHelper.CreateFont every time, so repeated calls do not hand back a stored
        /// object. A name with no case, including null, falls out of the switch into the exception
        /// below.
        /// </summary>
        public object GetProperty(string propertyName) {
            switch (propertyName) {
                case "GutterVisible":
                    return true;
                case "DrawLineModifiers":
                    return false;
                case "DrawStatementContours":
                    return false;
                case "AllowOutlining":
                    return true;
                case "ScrollBars":
                    return Devart.Shell.ScrollBars.None;
                case "WordWrap":
                    return false;
                case "Inplaced":
                    return true;
                case "Font":
                    return FontHelper.CreateFont("Courier New", 10);
                case "CornerPanel":
                    return new Panel();
                case "ClientSize":
                    return Size.Empty;
                case "HasRightBorderLine":
                    return true;
            }
            // The array supplies the {0} argument; for example, "Foo" produces "The property Foo
            // is not supported."
            throw new ArgumentException(string.Format("The property {0} is not supported.", new object[] { propertyName }));
        }

        /// <summary>
        /// Seven names are accepted and their values discarded; any other name throws. A name that
        /// is readable through GetProperty, such as Font, ClientSize or CornerPanel, therefore
        /// cannot be set.
        /// </summary>
        public void SetProperty(string propertyName, object value) {
            switch (propertyName) {
                case "GutterVisible":
                case "DrawLineModifiers":
                case "DrawStatementContours":
                case "AllowOutlining":
                case "Inplaced":
                case "WordWrap":
                case "ScrollBars":
                    break;
                default:
                    throw new ArgumentException(string.Format("The property {0} is not supported.", new object[] { propertyName }));
            }
        }

        /// <summary>
        /// Disposed subscriptions are dropped, and Dispose raises nothing.
        /// </summary>
        event EventHandler System.ComponentModel.IComponent.Disposed {
            add {}
            remove {}
        }

        /// <summary>
        /// No site is kept: the setter ignores its value and the getter always returns null.
        /// </summary>
        public System.ComponentModel.ISite Site {
            get {
                return null;
            }
            set {
            }
        }

        /// <summary>
        /// IntPtr.Zero indicates that there is no underlying window.
        /// </summary>
        public IntPtr Handle {
            get {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Every clipboard check reports false, and Copy, Cut and Paste do nothing, so command
        /// status logic can treat these actions as unavailable.
        /// </summary>
        public bool CanCopy {
            get { return false; }
        }

        public bool CanCut {
            get { return false; }
        }

        public bool CanPaste {
            get { return false; }
        }

        public void Copy() {}

        public void Cut() {}

        public void Paste() {}

        public string ShortcutContext {
            get { return string.Empty; }
        }

        /// <summary>
        /// Handlers passed to the registration methods are not stored, so they are never called.
        /// </summary>
        public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update) {}
        
        public void RegisterCommandHandler(string commandName, string commandGroup, ICommandHandler handler) { }

        public void UnregisterCommandHandlers(string commandName, string commandGroup) {}

        /// <summary>
        /// UpdateCommand and InvokeCommand both return Unsupported without examining the command or
        /// the instance.
        /// </summary>
        public CommandStatus UpdateCommand(ICommand command, object instance) {
            return CommandStatus.Unsupported;
        }

        public CommandStatus InvokeCommand(ICommand command, object instance) {
            return CommandStatus.Unsupported;
        }

        public IHelpContext HelpContext {
            get { return null; }
        }

        public Point DisplayPointToRealPoint(Point p)
        {
            throw new NotImplementedException();
        }

        public IntPtr TextWindowHandle
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsBlockSelection
        {
            get { return false; }
        }

        /// <summary>
        /// A call made through an ITextEditor reference binds to this explicit implementation, not
        /// to the public AppendText above, so the two call paths do not behave the same way.
        /// </summary>
        bool ITextEditor.AppendText(string text)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// As with AppendText, a ReplaceText call through ITextEditor lands here instead of on the
        /// public method that returns false.
        /// </summary>
        bool ITextEditor.ReplaceText(Point startPos, Point endPos, string text)
        {
            throw new NotImplementedException();
        }

        bool ITextEditor.ReloadText(Point startPos, Point endPos, string text)
        {
            throw new NotImplementedException();
        }

        public Point ScreenToText(int x, int y)
        {
            throw new NotImplementedException();
        }

        public Point TextToScreen(int x, int y)
        {
            throw new NotImplementedException();
        }

        public bool IsValidText(Point position)
        {
            throw new NotImplementedException();
        }

        public int GetLexerStyle(Point position)
        {
            throw new NotImplementedException();
        }

        public Bitmap GetScreenshot()
        {
            throw new NotImplementedException();
        }

        public bool LoadFromFile(string fileName, Encoding encoding)
        {
            throw new NotImplementedException();
        }

        public bool LoadFromStream(System.IO.Stream stream, Encoding encoding)
        {
            throw new NotImplementedException();
        }

        public void StartEditingText()
        {
            throw new NotImplementedException();
        }

        public void FinishEditingText()
        {
            throw new NotImplementedException();
        }
    }
}
