using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Devart.Shell.Compare;
using Devart.Shell.Common;
using Devart.Shell.Interfaces;
using Devart.Shell.UI;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// The class represents a stub-editor for text comparison.
	/// </summary>
	public class StubTextEditorBase : IStubTextEditor, ITextEditorEx, ITextEditor, IComponent, IDisposable, System.Windows.Forms.IWin32Window, IPropertyProvider, ICommandTarget, IHelpContextProvider
	{
		/// <summary>
		/// This is the only state that round-trips through Document. Nothing else in the class
		/// reads it.
		/// </summary>
		private IDocument _document;
		/// <summary>
		/// The stored rectangle is returned unchanged, even though SelectedText is always empty and
		/// ResetSelection does not clear it.
		/// </summary>
		private Rectangle _selection;

		#region Events

		/// <summary>
		/// Explicit events whose add and remove do nothing drop subscribers at once, so nothing
		/// needs to be unsubscribed and no handler is kept alive.
		/// </summary>
		event System.Windows.Forms.KeyEventHandler ITextEditor.KeyUp
		{
			add { }
			remove { }
		}

		event System.Windows.Forms.KeyEventHandler ITextEditor.KeyDown
		{
			add { }
			remove { }
		}

		event EventHandler ITextEditor.KeyPressed
		{
			add { }
			remove { }
		}
		#endregion

		#region ITextEditor members

		/// <summary>
		/// Gets the word under the caret position.
		/// </summary>
		public string CurrentWord
		{
			// The content is always empty, so the word under the caret is always empty too.
			get { return string.Empty; }
		}

		/// <summary>
		/// Gets or sets an object which should be used in the comparison.
		/// </summary>
		public IDocument Document
		{
			get { return _document; }
			set { _document = value; }
		}

		/// <summary>
		/// Gets the text selected in the editor.
		/// </summary>
		public string SelectedText
		{
			get { return string.Empty; }
		}
	
		/// <summary>
		/// Gets the rectangle which represents the start and the end of the selection.
		/// </summary>
		public Rectangle Selection
		{
			get { return _selection; }
			set { _selection = value; }
		}
	
		/// <summary>
		/// Gets an object representing a module which handles actions for the Undo/Redo commands.
		/// </summary>
		public object UndoManager
		{
			// No undo manager exists, so StartCompoundAction and FinishCompoundAction have nothing
			// to group and do nothing.
			get { return null; }
		}
	
		/// <summary>
		/// Clears selection.
		/// </summary>
		public void ResetSelection()
		{
		}

		/// <summary>
		/// Gets the length of the line with specified <c>lineIndex</c> index.
		/// </summary>
		public int GetLineLength(int lineIndex)
		{
			// The single line is empty, so every index reports a length of 0, whether or not it is
			// in range.
			return 0;
		}

		/// <summary>
		/// Gets a text line with specified <c>lineIndex</c> index.
		/// </summary>
		public string GetLine(int lineIndex)
		{
			// LinesCount is always 1, so index 0 and any negative index give an empty string,
			// while 1 and above give null. A caller looping while the result is non-null therefore
			// stops after one line.
			return lineIndex < LinesCount ? string.Empty : null;
		}

		/// <summary>
		/// Initiates a compound command that includes the changes of a lot of consecutive actions (typing for a long time, for example)
		/// A name of a compound command <c>name</c> is used in the Undo/Redo commands.
		/// </summary>
		public void StartCompoundAction(string name)
		{
		}

		/// <summary>
		/// Resets a state that is saved by the <see cref="StartCompoundAction"/>.
		/// </summary>
		public void FinishCompoundAction()
		{
		}

		/// <summary>
		/// Converts an offset from the document beginning to corresponding line and column coordinates.
		/// </summary>
		public Point OffsetToLineColumn(int offset)
		{
			return Point.Empty;
		}

		/// <summary>
		/// Converts line and column coordinates to corresponding offset from the document beginning.
		/// </summary>
		public int LineColumnToOffset(int line, int column)
		{
			return 0;
		}

		/// <summary>
		/// Fills the editor contents with contents from the file <c>fileName</c>.
		/// </summary>
		public bool LoadFromFile(string fileName, System.Text.Encoding encoding)
		{
			// Loading is not supported and throws instead of returning false.
			throw new NotImplementedException();
		}
		#endregion

		#region Events

		event EventHandler<TextChangedEventArgs> ITextEditor.TextChanged
		{
			add { }
			remove { }
		}

		/// <summary>
		/// Fires if an edit position is changed.
		/// </summary>
		public event EventHandler CaretPositionChanged
		{
			add { }
			remove { }
		}

		event EventHandler<TextMouseEventArgs> ITextEditor.MouseAction
		{
			add { }
			remove { }
		}

		event EventHandler<TextPaintEventArgs> ITextEditor.TextPainted
		{
			add { }
			remove { }
		}

		event ScrollChangesEventHandler ITextEditor.ScrollChanged
		{
			add { }
			remove { }
		}

		event EventHandler<CaretPositionChangedEventArgs> ITextEditorEx.CaretPositionChanged
		{
			add { }
			remove { }
		}

		/// <summary>
		/// Fires if the selection is changed.
		/// </summary>
		public event EventHandler<TextSelectionChangedEventArgs> SelectionChanged
		{
			// Handlers for SelectionChanged and the clipboard and drag events below are stored,
			// but this class never raises them.
			add { _selectionChanged += value; }
			remove { _selectionChanged -= value; }
		}

		/// <summary>
		/// Fires when the user presses a key.
		/// </summary>
		public event System.Windows.Forms.KeyPressEventHandler KeyPressing
		{
			add { _keyPressing += value; }
			remove { _keyPressing -= value; }
		}

		/// <summary>
		/// Occurs after the editor copies text to the clipboard.
		/// </summary>
		public event EventHandler<StringEventArgs> TextCopied
		{
			add { _textCopied += value; }
			remove { _textCopied -= value; }
		}

		/// <summary>
		/// Occurs after the editor cuts text to the clipboard.
		/// </summary>
		public event EventHandler<StringEventArgs> TextCut
		{
			add { _textCut += value; }
			remove { _textCut -= value; }
		}

		/// <summary>
		/// Occurs after the editor pastes text from the clipboard.
		/// </summary>
		public event EventHandler<PasteEventArgs> TextPasted
		{
			add { _textPasted += value; }
			remove { _textPasted -= value; }
		}

		/// <summary>
		/// Occurs when the user drags text over the editor.
		/// </summary>
		public event System.Windows.Forms.DragEventHandler DragOverEditor
		{
			add { _dragOverEditor += value; }
			remove { _dragOverEditor -= value; }
		}

		/// <summary>
		/// Occurs when the user drops text to the editor.
		/// </summary>
		public event System.Windows.Forms.DragEventHandler DragDropEditor
		{
			add { _dragDropEditor += value; }
			remove { _dragDropEditor -= value; }
		}


		/// <summary>
		/// These fields only hold subscriptions for the events above. No member of this class
		/// invokes them.
		/// </summary>
		private EventHandler<TextSelectionChangedEventArgs> _selectionChanged;
		private EventHandler<StringEventArgs> _textCopied;
		private EventHandler<StringEventArgs> _textCut;
		private System.Windows.Forms.KeyPressEventHandler _keyPressing;
		private EventHandler<PasteEventArgs> _textPasted;
		private System.Windows.Forms.DragEventHandler _dragOverEditor;
		private System.Windows.Forms.DragEventHandler _dragDropEditor;
		#endregion

		#region IStubTextEditor members

		/// <summary>
		/// Gets or sets an edit position.
		/// </summary>
		public Point CaretPosition	
		{
			get { return Point.Empty; }
			set {}
		}
	
		/// <summary>
		/// Gets or sets the value of the <see cref="Document.Modified">Modified</see> property of a <see cref="Document"/> object
		/// passed as the <see cref="Document"/>.
		/// </summary>
		public virtual bool Modified	
		{
			// Setters here and for ReadOnly discard the value, so Modified always reads false and
			// ReadOnly always reads true.
			get { return false; }
			set {}
		}
		
		/// <summary>
		/// Gets or sets the value of the <see cref="Document.ReadOnly">ReadOnly</see> property of a <see cref="Document"/> object
		/// passed as the <see cref="Document"/>.
		/// </summary>
		public virtual bool ReadOnly
		{
			// Because this is always true, callers that check ReadOnly before editing will skip
			// edits on this editor.
			get { return true; }
			set {}
		}
		
		/// <summary>
		/// Gets the amount of lines in the editor.
		/// </summary>
		public int LinesCount
		{
			// One empty line is reported rather than zero lines, which matches GetLine returning a
			// non-null value for index 0.
			get { return 1; }
		}
		
		/// <summary>
		/// Gets or sets the editor contents.
		/// </summary>
		public string Text
		{
			get { return string.Empty; }
			set {}
		}
		
		/// <summary>
		/// Gets the length of the text in the editor.
		/// </summary>
		public int TextLength
		{
			get { return 0; }
		}
		
		/// <summary>
		/// Gets a value indicating whether the editor contents is empty.
		/// </summary>
		public bool IsEmpty
		{
			get { return true; }
		}
		
		/// <summary>
		/// Gets the markers used for highlighting differences in the editor contents.
		/// </summary>
		public ITextMarkerCollection Markers
		{
			// Null means there are no markers, so callers must check for null before using the
			// collection.
			get { return null; }
		}
		
		/// <summary>
		/// Gets a text specified by a span <c>span</c>.
		/// </summary>
		public string GetSpanText(TextSpan span)
		{
			return string.Empty;
		}

		/// <summary>
		/// Appends specified text to the editor contents.
		/// </summary>
		public bool AppendText(string textToAppend)
		{
			// Returns false to report that nothing was appended. The explicit
			// ITextEditor.AppendText throws instead, so the outcome depends on whether the call
			// goes through the class or through the ITextEditor interface.
			return false;
		}

		/// <summary>
		/// Replaces a text between specified <c>startPosition</c> and <c>endPosition</c> and specified <c>replaceText</c>.
		/// </summary>
		public bool ReplaceText(Point startPosition, Point endPosition, string replaceText)
		{
			// Returns false to report that nothing was replaced. The explicit
			// ITextEditor.ReplaceText throws instead, so the outcome depends on whether the call
			// goes through the class or through the ITextEditor interface.
			return false;
		}

		/// <summary>
		/// Fills the editor with the specified <c>text</c>. It could be considered as complete document replacement.
		/// </summary>
		public void InitializeText(string text)
		{
		}

		/// <summary>
		/// Converts an offset from the document beginning to screen coordinates in the editor client area.
		/// </summary>
		public Point PosToClient(int line, int column)
		{
			return Point.Empty;
		}

		/// <summary>
		/// Converts screen coordinates in the editor client area to the corresponding offset in the document.
		/// </summary>
		public Point ClientToPos(int x, int y)
		{
			return Point.Empty;
		}

		/// <summary>
		/// Gets an information about the scrollbar position.
		/// </summary>
		public void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits)
		{
			// All four outputs are zero, which describes a scroll range with nothing visible and
			// no room to scroll.
			minimum = 0;
			maximum = 0;
			position = 0;
			visibleUnits = 0;
		}

	    /// <summary>
	    /// Sets the position the scrollbar. If scrollbars are not visible does nothing.
	    /// </summary>
	    public void SetScrollPosition(bool vertical, int position)
	    {
	    }

		/// <summary>
		/// Shows a dialog box.
		/// </summary>
		public System.Windows.Forms.DialogResult ShowWinFormsDialog(System.Windows.Forms.Form dialog)
		{
			// The dialog is never shown, and Cancel is returned so callers take their cancelled
			// path.
			return System.Windows.Forms.DialogResult.Cancel;
		}

		public IList<string> Lines
		{
			// Lines throws, while GetLine and LinesCount answer. Callers should read lines through
			// those two members instead.
			get { throw new NotImplementedException(); }
		}
		#endregion

		#region IWin32Window members

		/// <summary>
		/// Occurs when the editor window is activated.
		/// </summary>
		public event EventHandler Activated
		{
			add { }
			remove { }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Updates editor contents.
		/// </summary>
		public void Redraw(bool immediately)
		{
		
		}

		/// <summary>
		/// Activate the editor. This method is called when we should activate a Compare Editor window.
		/// </summary>
		public virtual void Activate()
		{
		
		}

		/// <summary>
		/// Converts the specified client coordinates of the editor area to screen coordinates.
		/// </summary>
		public virtual Point ClientToScreen(Point point)
		{
			return Point.Empty;
		}

		/// <summary>
		/// Converts the specified screen coordinates to client coordinates of the editor area.
		/// </summary>
		public Point ScreenToClient(Point point)
		{
			return Point.Empty;
		}

		/// <summary>
		/// Gets a height of a minimal line visible text chunk in the editor. If single line is displayed by 2 or more lines the return value
		/// should be fraction of line height.
		/// </summary>
		public double GetLineHeight()
		{
			// 1.0 is returned so that callers dividing by line height never divide by zero.
			return 1.0;
		}

		/// <summary>
		/// Returns an object for tracking spans.
		/// </summary>
		public ISpanTracker GetSpanTracker()
		{
			// A new tracker is returned on each call. It keeps nothing, so spans set on one call
			// cannot be read back on a later call.
			return new NullSpanTracker();
		}
		#endregion

		#region IDisposable member

		/// <summary>
		/// Releases all resources used by StubTextEditorBase.
		/// </summary>
		public virtual void Dispose()
		{

		}
		#endregion

		#region IPropertyProvider Members

		/// <summary>
		/// Checks if a property is supported.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		public bool IsPropertySupported(string propertyName)
		{
		    // Only these ten names report as supported. "HasRightBorderLine" is absent here, yet
		    // GetProperty still answers it, so a caller that checks support first will never read
		    // it.
		    switch (propertyName)
		    {
                case "Inplaced":
                case "AllowOutlining":
                case "WordWrap":
                case "DrawLineModifiers":
                case "DrawStatementContours":
                case "ClientSize":
                case "GutterVisible":
                case "CornerPanel":
                case "ScrollBars":
                case "Font":
                    return true;
		        default:
                    return false;
		    }
		}

		/// <summary>
		/// Gets a property value.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		public object GetProperty(string propertyName)
		{
		    // Every name that IsPropertySupported accepts returns a value here. Any other name,
		    // except "HasRightBorderLine", falls through to the ArgumentException below.
		    switch (propertyName)
		    {
                case "Inplaced":
                    return true;
                case "AllowOutlining":
                    return true;
                case "WordWrap":
                    return false;
                case "DrawLineModifiers":
                    return false;
                case "DrawStatementContours":
                    return false;
                case "ClientSize":
                    // Size.Empty is returned for "ClientSize", which is readable but not settable:
                    // SetProperty rejects it.
                    return Size.Empty;
                case "GutterVisible":
                    return true;
                case "CornerPanel":
                    // A new Panel is created on every call, and this class keeps no reference to
                    // it.
                    return new System.Windows.Forms.Panel();
                case "ScrollBars":
		            // ScrollBars.None agrees with GetScrollInfo reporting all zeros and
		            // SetScrollPosition doing nothing.
		            return ScrollBars.None;
                case "Font":
                    // A new 10-point Courier New font is returned on every call, and this class
                    // keeps no reference to it.
                    return FontHelper.CreateFont("Courier New", 10);
                case "HasRightBorderLine":
                    return true;
		        default:
                    break;
		    }
			throw new ArgumentException(string.Format("The property {0} is not supported.", propertyName));
		}

		/// <summary>
		/// Sets a property value.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <param name="value">The property value.</param>
		public void SetProperty(string propertyName, object value)
		{
            // Only these seven names are accepted and their values are discarded, so a later
            // GetProperty still returns the fixed value. "ClientSize", "CornerPanel", "Font" and
            // "HasRightBorderLine" can be read but not set, and throw here.
            switch (propertyName)
            {
                case "Inplaced":
                case "AllowOutlining":
                case "WordWrap":
                case "DrawLineModifiers":
                case "DrawStatementContours":
                case "GutterVisible":
                case "ScrollBars":
                    return;
                default:
                    break;
            }

			throw new ArgumentException(string.Format("The property {0} is not supported.", propertyName));
		}

		#endregion

#region IComponent Members

		event EventHandler System.ComponentModel.IComponent.Disposed
		{
			add { }
			remove { }
		}

		public ISite Site
		{
			get { return null; }
			set {  }
		}
#endregion

#region IWin32Window Members
		public IntPtr Handle
		{
			// There is no window, so IntPtr.Zero is returned as the handle.
			get { return IntPtr.Zero; }
		}
#endregion

#region ICommandTarget Members

		public bool CanCopy
		{
			get { return false; }
		}

		public bool CanCut
		{
			get { return false; }
		}

		public bool CanPaste
		{
			get { return false; }
		}

		public void Copy()
		{
		}

		public void Cut()
		{
		}

		public void Paste()
		{
		}

		/// <summary>
		/// This property provides possibility to set specific shortcut context. If this property returns empty string  string.Empty shortcut context will be detected automatically.
		/// </summary>
		public string ShortcutContext
		{
			// An empty string lets the shortcut context be detected automatically, as the summary
			// describes.
			get { return string.Empty; }
		}

		/// <summary>
		/// Registers handlers of commands.
		/// </summary>
		/// <param name="commandName">Command name to register handler for. If empty string is passed, handler will be invoked for all commands.</param>
		/// <param name="commandGroup">Module command group ID. Module command group ID. If empty string is passed, when handler will be invoked for commands of all comand groups.
		/// This parameters is used as filter for commands. For example, if you pass empty string as commandName parameter and non-empty string as commandGroup parameter, then
		/// handlers will be invoked only for commands which belong to passed command group.</param>
		/// <param name="invoke">Method whuch is called to perform command.</param>
		/// <param name="update">Method which is called to update command status.</param>
		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
		{
		}

		/// <summary>
		/// Updates status of command. If handler was passed to <see cref="RegisterCommandHandlers"/> method previously, it is called to obtain command status.
		/// </summary>
		/// <param name="command">Command to update status for.</param>
		/// <param name="instance">Command instance to update status for. If set to null, update is performed for all command instances.</param>
		/// <returns>Returns command status.</returns>
		public CommandStatus UpdateCommand(ICommand command, object instance)
		{
			// NotSupported is returned for every command, because RegisterCommandHandlers keeps no
			// handlers.
			return CommandStatus.NotSupported;
		}

		/// <summary>
		/// Invokes command handler. Commands CommandId.Copy, CommandId.Cut, CommandId.Paste command handled by Command Module itself, other commands are delegated to handlers
		/// registered with <see cref="RegisterCommandHandlers"/> method. 
		/// </summary>
		/// <param name="command">Command to invoke.</param>
		/// <param name="instance">Command instance to invoke.</param>
		/// <returns>Returns command status.</returns>
		public CommandStatus InvokeCommand(ICommand command, object instance)
		{
			// Nothing is invoked, including Copy, Cut and Paste, which match CanCopy, CanCut and
			// CanPaste being false.
			return CommandStatus.NotSupported;
		}

#endregion

#region IHelpContext Members

		public IHelpContext HelpContext
		{
			get { return null; }
		}

#endregion

		/// <summary>
		/// Converts a position in display coordinates to a position in real coordinates. This method should be used for example when specifying the difference in command parameters. 
		/// When the user types at the beginning of the string (char (1, 1)) the difference should be specified (0, 0) to the left (with the <see cref="Document.Revision"/> set as left) because we always specify start offsets (inserted offsets).
		/// </summary>
		public Point DisplayPointToRealPoint(Point p)
		{
			// Unlike most position conversions in this class, which return Point.Empty, this one
			// throws.
			throw new NotImplementedException();
		}

        /// <summary>
        /// Gets an actual window handle for the editor.
        /// </summary>
        public IntPtr TextWindowHandle { get { throw new NotImplementedException(); } }
        /// <summary>
        /// Callers reaching AppendText through ITextEditor get this throwing version, not the
        /// public one that returns false.
        /// </summary>
        bool ITextEditor.AppendText(string text)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Replaces a given range (startPos, endPos) of text with the new given text.
        /// </summary>
        bool ITextEditor.ReplaceText(Point startPos, Point endPos, string text)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Converts screen coordinates to coordinates of the text box (line, column).
        /// </summary>
        public Point ScreenToText(int x, int y)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Converts coordinates of the text box (line, column) to screen coordinates on a monitor.
        /// </summary>
        public Point TextToScreen(int x, int y)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets a value indicating whether the specified position is on text.
        /// </summary>
        public bool IsValidText(Point position)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Position in text box coordinates; returns StyleType value from lexer analysis for specified position.
        /// </summary>
        public int GetLexerStyle(Point position)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Captures a screen shot of the text box.
        /// </summary>
        public Bitmap GetScreenshot()
        {
            throw new NotImplementedException();
        }

		/// <summary>
		/// A span tracker that keeps no spans.
		/// </summary>
		internal class NullSpanTracker : ISpanTracker
		{
			public void SetTrackingSpan(Guid id, IBlockScope scope)
			{
			}

			public void RemoveTrackingSpan(Guid id)
			{
			}

			/// <summary>
			/// Always null, even right after SetTrackingSpan is called with the same id.
			/// </summary>
			public IBlockScope GetTrackingSpan(Guid id)
			{
				return null;
			}

			/// <summary>
			/// Edits are ignored, so there are no stored offsets to shift.
			/// </summary>
			public void UpdateSpans(int position, int removedLength, int insertedLength)
			{
			}
		}
	}
}
