/*
 * Turns the VelneNo syntax editor into the shell's text editing surface and adds clipboard,
 * find/replace, incremental search and target-selection behaviour on top of the base editor. The
 * constructor subscribes to shared services: visual style, option changes, the parent editor's
 * marker collection and, for code editors, debugger gutter clicks. Dispose undoes those
 * subscriptions. Settings come from a named option group through ApplyOptions, which is guarded
 * against re-entry and also runs on style, option and lexer changes. Custom-draw hooks paint
 * syntax contours, wrap glyphs, the block-selection edge and wave-line markers. Search state
 * (findEngine, selectionLines, matchHighlighted) lives until a selection change that
 * NavigateToMatch or ReplaceCurrent did not cause. Typing over a selection can wrap it in a
 * bracket or quote pair, and the closing character is then skipped if it is typed next.
 */
namespace Devart.Shell
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Globalization;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Windows.Forms;
	using Devart.Common;
	using Devart.ComponentModel.Extensions;
	using Devart.Shell;
	using Devart.Shell.Common;
	using Devart.Shell.Common.FindReplace.Engines;
	using Devart.Shell.Common.FindReplace.Providers;
	using Devart.Shell.Common.Text;
	using Devart.Shell.Common.Utils;
	using Devart.Shell.Core.TextEditor;
	using Devart.Shell.Debugger;
	using Devart.Shell.LanguageService;
	using VelneNo.Common;
	using VelneNo.Editor;
	using VelneNo.Editor.TextSource;
	using VelneNo.Syntax;
	using VelneNo.Syntax.Lexer;

	internal partial class CustomSyntaxEdit : VelneNo.Editor.SyntaxEdit, Devart.Shell.IClipboardUser, Devart.Shell.ICustomSyntaxEdit, Devart.Shell.IUndoManagerProvider, Devart.Shell.ISearchable, Devart.Shell.ITextSearchProvider, Devart.Shell.IIncrementalSearchProvider, Devart.Shell.ITargetSelection
	{
		private EventHandler<StringEventArgs> cutHandler;
		private EventHandler<PasteEventArgs> pasteHandler;
		private IEditorSource editorSource;
		/// <summary>
		/// Created only when a parent editor exists and this edit is the first edit of its text
		/// source, so edits sharing one source register a single notifier. Dispose removes it from
		/// the source.
		/// </summary>
		private readonly ojhe2yUMUlTwT6BNaoR9 resultsTracker;
		/// <summary>
		/// Re-entry guard for ApplyOptions. ApplyLexerSettings calls ApplyOptions, and option
		/// handlers can fire while options are being applied.
		/// </summary>
		private bool applyingOptions;
		private IDisposable disposableResource;
		/// <summary>
		/// Nesting depth of SuspendRedraw calls. Only the transitions from 0 to 1 and from 1 to 0
		/// send a window message.
		/// </summary>
		private int redrawSuspendCount;
		/// <summary>
		/// Set by HandleWrapWhitespace when it suppresses the wrap character. It is consumed by the
		/// next beyond-end-of-line pass of DrawWrapSymbol, which draws the glyph once.
		/// </summary>
		private bool drawWrapSymbol;
		/// <summary>
		/// Glyph geometry cached by BuildWrapSymbol for the size held in wrapSymbolSize. Points 0
		/// to 2 are the arrowhead and the rest form the polyline.
		/// </summary>
		private Point[] wrapSymbolPoints;
		/// <summary>
		/// Becomes true once SetGutterVisible is called. From then on ApplyBehaviorOptions no
		/// longer overwrites gutter visibility from the "ShowIndicatorMargin" option.
		/// </summary>
		private bool gutterVisibilitySet;
		private bool contoursEnabled;
		private Color contourColor;
		private bool shortcutsInitialized;
		/// <summary>
		/// Guard so that OnSourceStateChanged ignores notifications raised while the lexer strings
		/// and settings are being reapplied.
		/// </summary>
		private bool updatingSyntax;
		private bool breakpointsEnabled;
		/// <summary>
		/// The first and last text lines currently on screen. UpdateVisibleLineRange recomputes
		/// them before each contour pass, and DrawContour uses them to skip off-screen spans.
		/// </summary>
		private int firstVisibleLine;
		private int lastVisibleLine;
		private Pen borderPen;
		/// <summary>
		/// Background colour taken from the visual style. Option colours that are Transparent fall
		/// back to it for the editor and the line-number background.
		/// </summary>
		private Color defaultBackColor;
		private bool surroundSelection;
		/// <summary>
		/// Closing character inserted by SurroundSelectedText. If the user types it next,
		/// ProcessKeyPress moves over it instead of inserting. '\0' means none, and any edit-change
		/// notification clears it.
		/// </summary>
		private char pendingCloseChar;
		private string popupMenuId;
		private TextChangedReason textChangedReason;
		/// <summary>
		/// Indexed by the integer value of TextMarkerType. Each entry holds the index of the line
		/// style with the same name, or -1 when no such style exists.
		/// </summary>
		private int[] markerLineMap;
		private bool outliningSuppressed;
		private readonly ITextEditor parentEditor;
		private EventHandler contentChangedHandler;
		private KeyPressEventHandler keyPressHandler;
		private FindTextByLinesEngine findEngine;
		private SelectionLinesProvider selectionLines;
		/// <summary>
		/// True while the editor moves the selection itself, so OnSelectionChangedInternal does not
		/// discard the find engine and highlight state.
		/// </summary>
		private bool navigatingToMatch;
		/// <summary>
		/// True after NavigateToMatch sets a highlighted selection. It makes
		/// ITargetSelection.IsEmpty report empty and lets regex searches restart at the match.
		/// </summary>
		private bool matchHighlighted;
		/// <summary>
		/// Set when an incremental search step finds nothing. IncrementalSearch then refuses
		/// further forward typing until a backward step or an empty search string resets it.
		/// </summary>
		private bool incrementalSearchFailed;
		/// <summary>
		/// Set when an incremental search step wraps past its start. The next incremental-search
		/// status update appends the passed-end text once and then clears it.
		/// </summary>
		private bool searchPassedEnd;

		/// <summary>
		/// Lock-free add: combines the handler with a snapshot of the field and uses
		/// CompareExchange to publish it, retrying if another thread changed the field in between.
		/// The same pattern is used for every add and remove pair below.
		/// </summary>
		public void AddCutHandler(EventHandler<StringEventArgs> value)
		{
			EventHandler<StringEventArgs> eventHandler = this.cutHandler;
			EventHandler<StringEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<StringEventArgs> value2 = (EventHandler<StringEventArgs>)Delegate.Combine(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<StringEventArgs>>(ref this.cutHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		/// <summary>
		/// Lock-free removal, mirroring AddCutHandler: Delegate.Remove on a snapshot, retried until
		/// CompareExchange confirms the field was unchanged.
		/// </summary>
		public void RemoveCutHandler(EventHandler<StringEventArgs> value)
		{
			EventHandler<StringEventArgs> eventHandler = this.cutHandler;
			EventHandler<StringEventArgs> value2;
			do
			{
				value2 = eventHandler;
				EventHandler<StringEventArgs> value3 = (EventHandler<StringEventArgs>)Delegate.Remove(value2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<StringEventArgs>>(ref this.cutHandler, value3, value2);
			}
			while (eventHandler != value2);
		}
		public void AddPasteHandler(EventHandler<PasteEventArgs> value)
		{
			EventHandler<PasteEventArgs> eventHandler = this.pasteHandler;
			EventHandler<PasteEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<PasteEventArgs> value2 = (EventHandler<PasteEventArgs>)Delegate.Combine(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<PasteEventArgs>>(ref this.pasteHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		public void RemovePasteHandler(EventHandler<PasteEventArgs> value)
		{
			EventHandler<PasteEventArgs> eventHandler = this.pasteHandler;
			EventHandler<PasteEventArgs> value2;
			do
			{
				value2 = eventHandler;
				EventHandler<PasteEventArgs> value3 = (EventHandler<PasteEventArgs>)Delegate.Remove(value2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<PasteEventArgs>>(ref this.pasteHandler, value3, value2);
			}
			while (eventHandler != value2);
		}
		public bool CanCut
		{
			get
			{
				return this.Selection.CanCut();
			}
		}
		public bool CanPaste
		{
			get
			{
				return this.Selection.CanPaste();
			}
		}
		public bool CanCopy
		{
			get
			{
				return this.Selection.CanCopy();
			}
		}
		public void Copy()
		{
			this.Selection.Copy();
		}
		/// <summary>
		/// Does nothing when the selection cannot be cut. After a cut, subscribers receive the
		/// removed text.
		/// </summary>
		public void Cut()
		{
			if (!this.CanCut)
			{
				return;
			}
			// With nothing selected, the whole caret line is selected first, so Cut removes the
			// current line.
			if (this.Selection.IsEmpty)
			{
				this.Selection.SelectLine();
			}
			// Captured before Selection.Cut, because the selection is gone afterwards.
			string text = this.Selection.SelectedText;
			this.Selection.Cut();
			if (this.cutHandler != null)
			{
				this.cutHandler(this, new StringEventArgs(text));
			}
		}
		public void Paste()
		{
			// The insertion point is the caret when nothing is selected. Otherwise it is the
			// top-left corner of the selection rectangle, where the pasted text will replace the
			// selection.
			Point point = (this.Selection.IsEmpty ? base.Position : this.Selection.SelectionRect.Location);
			// The block flag passed to handlers is true when base.IsValidText rejects the
			// insertion point.
			bool isBlockFormat = !base.IsValidText(point);
			TextSpan before = new TextSpan(point, point);
			this.Selection.Paste();
			// The span starts at the insertion point and ends at the caret position after pasting,
			// so paste handlers receive the range the paste covered.
			before.End = base.Position;
			if (this.pasteHandler != null)
			{
				this.pasteHandler(this, new PasteEventArgs(null, before, isBlockFormat));
			}
		}
		/// <summary>
		/// Adjusts the library-wide EditConsts defaults once, before any instance exists. It sets
		/// no completion trigger characters and no completion delay, stops page navigation from
		/// extending the selection, makes a triple click select a line, removes the wrap image and
		/// scales the collapsed-outline image width for the display.
		/// </summary>
		static CustomSyntaxEdit()
		{
			EditConsts.DefaultCodeCompletionChars = string.Empty;
			EditConsts.DefaultCompletionStartDelay = 0;
			EditConsts.DefaultSelectionOptions &= ~SelectionOptions.ExtendSelByPageNavigation;
			EditConsts.DefaultSelectionOptions |= SelectionOptions.SelectLineOnTripleClick;
			EditConsts.DefaultWrapImageIndex = -1;
			EditConsts.DefaultCollasedImageWidth = global::Devart.Shell.Common.Utils.WinUtils.Scale(EditConsts.DefaultCollasedImageWidth);
			global::VelneNo.Syntax.SyntaxConsts.DefaultCaretSymbol = '¤';
		}
		/// <summary>
		/// Without a parent editor, the constructor skips the results tracker and option
		/// application, and SubscribeMarkers returns early.
		/// </summary>
		public CustomSyntaxEdit() : this((ITextEditor)null)
		{
		}
		private string optionGroupId = "Text";
		private int wrapSymbolSize = -1;
		private bool horizontalScrollEnabled = true;
		private Color syntaxErrorColor = Color.Red;
		private Color serverErrorColor = Color.Red;
		private Color warningColor = Color.Navy;
		private Color codeAnalysisErrorColor = Color.Red;
		private bool bracketMatchingEnabled = true;
		/// <summary>
		/// Maps each opening character to the character typed after the selection by
		/// SurroundSelectedText. Quote characters map to themselves, so they leave no pending close
		/// char.
		/// </summary>
		private readonly Dictionary<char, char> surroundPairs = new Dictionary<char, char>
		{
			{ '(', ')' },
			{ '[', ']' },
			{ '{', '}' },
			{ '<', '>' },
			{ '"', '"' },
			{ '\'', '\'' },
			{ '`', '`' }
		};
		/// <summary>
		/// Order matters here. InitializeLineStyles must run before BuildMarkerLineMap because the
		/// map looks styles up by name. The visual style is applied before ApplyOptions, so
		/// defaultBackColor is set when options fall back to it.
		/// </summary>
		public CustomSyntaxEdit(ITextEditor textEditor) : base()
		{
			this.DoubleBuffered = true;
			this.parentEditor = textEditor;
			this.Outlining = new CustomOutlining(this);
			IVisualStyleService iVisualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			if (iVisualStyleService != null)
			{
				this.ApplyVisualStyle(iVisualStyleService);
				iVisualStyleService.StyleChanged += this.OnVisualStyleChanged;
			}
			this.Selection.Options |= SelectionOptions.UseColors;
			this.InitializeEditor();
			this.InitializeLineStyles();
			this.SubscribeMarkers(true);
			this.BuildMarkerLineMap();
			// Source.Edits[0] == this identifies the first edit of a shared text source. Split
			// views created later see another edit at index 0 and skip the tracker.
			if (textEditor != null && this.Source.Edits[0] == this)
			{
				this.resultsTracker = new ojhe2yUMUlTwT6BNaoR9(this);
				this.Source.AddNotifier(this.resultsTracker);
			}
			// Options are applied and tracked only for editors with a parent and a running option
			// service. A bare control keeps the InitializeEditor defaults.
			if (textEditor != null && ServiceManager.Options != null)
			{
				this.ApplyOptions();
				ServiceManager.Options.OptionsChanged += this.OnOptionsChanged;
			}
			this.CustomDraw += this.OnCustomDraw;
			this.Scrolling.HorizontalScroll += this.OnHorizontalScroll;
			this.Scrolling.VerticalScroll += this.OnVerticalScroll;
		}
		public string GetOptionGroupId()
		{
			return this.optionGroupId;
		}
		/// <summary>
		/// Options are reapplied only when the group id actually changes, for example when
		/// switching to "TextPrint".
		/// </summary>
		public void SetOptionGroupId(string value)
		{
			if (this.optionGroupId != value)
			{
				this.optionGroupId = value;
				this.ApplyOptions();
			}
		}
		public bool DoubleBuffer
		{
			get
			{
				return base.GetStyle(ControlStyles.OptimizedDoubleBuffer);
			}
			set
			{
				base.SetStyle(ControlStyles.OptimizedDoubleBuffer, value);
			}
		}

		public bool IsBracketMatchingEnabled()
		{
			return this.bracketMatchingEnabled;
		}
		/// <summary>
		/// Stores the local flag and reapplies using the "Text" group's BracketMatching option.
		/// ApplyBracketMatching ANDs the two, so highlighting needs both to be true.
		/// </summary>
		public void SetBracketMatchingEnabled(bool value)
		{
			this.bracketMatchingEnabled = value;
			this.ApplyBracketMatching(ServiceManager.Options.GetValue<bool>("Text", "BracketMatching"));
		}
		/// <summary>
		/// Drops are accepted only when the editor's form is not the shell main window.
		/// </summary>
		public override bool AllowDrop
		{
			get
			{
				return this.FindForm() != ServiceManager.MainWindow;
			}
		}

		public IEditorSource GetEditorSource()
		{
			return this.editorSource;
		}
		/// <summary>
		/// Moves the Parsed subscription from the old source to the new one. A new source also
		/// replaces the lexer with its colorizer cast to ILexer, which is null if it is not one.
		/// Setting null leaves the current lexer in place.
		/// </summary>
		public void SetEditorSource(IEditorSource value)
		{
			if (this.editorSource != value)
			{
				if (this.editorSource != null)
				{
					this.editorSource.Parsed -= this.OnEditorSourceParsed;
				}
				this.editorSource = value;
				if (this.editorSource != null)
				{
					base.Lexer = this.editorSource.CodeColorizer as global::VelneNo.Syntax.Lexer.ILexer;
					this.editorSource.Parsed += this.OnEditorSourceParsed;
				}
			}
		}
		public object UndoManager
		{
			get
			{
				return this.ParentEditor?.UndoManager;
			}
		}
		/// <summary>
		/// Each completed parse refreshes outlining, because parse results can change the outline
		/// regions.
		/// </summary>
		private void OnEditorSourceParsed(object sender, EventArgs e)
		{
			base.OnOutlineChanged(false);
		}
		public string PopupMenuId
		{
			get
			{
				return this.popupMenuId;
			}
			set
			{
				this.popupMenuId = value;
			}
		}
		public bool GetBreakpointsEnabled()
		{
			return this.breakpointsEnabled;
		}
		/// <summary>
		/// The flag is always stored, but the gutter-click handler is attached or detached only for
		/// code editors when the debugger service is registered. An unchanged value returns at
		/// once, so the handler is never attached twice.
		/// </summary>
		public void SetBreakpointsEnabled(bool value)
		{
			if (this.breakpointsEnabled == value)
			{
				return;
			}
			this.breakpointsEnabled = value;
			if (this.ParentEditor is ICodeEditor && ServiceManager.IsServiceRegistered<global::Devart.Shell.Debugger.IDebuggerService>())
			{
				if (this.breakpointsEnabled)
				{
					base.GutterClick += this.OnGutterClick;
				}
				else
				{
					base.GutterClick -= this.OnGutterClick;
				}
			}
		}
		public TextChangedReason GetTextChangedReason()
		{
			return this.textChangedReason;
		}
		public void SetTextChangedReason(TextChangedReason value)
		{
			this.textChangedReason = value;
		}

		/// <summary>
		/// Looks up the document through the parent's document view first. If that yields nothing,
		/// it uses the document window that hosts this control, and returns null otherwise.
		/// </summary>
		private IDocument Document
		{
			get
			{
				IDocument iDocument = (this.ParentEditor as IDocumentViewControl)?.DocumentView?.Document;
				if (iDocument == null)
				{
					IDocumentWindow documentWindow = global::Devart.Shell.Common.Utils.MiscUtils.GetWindowFromControl(this) as IDocumentWindow;
					if (documentWindow == null)
					{
						return null;
					}
					iDocument = documentWindow.Document;
				}
				return iDocument;
			}
		}
		/// <summary>
		/// Renders the editor into a new bitmap that the caller owns and must dispose. When the
		/// vertical scrollbar is visible, the height becomes the display line count times the line
		/// height, so content beyond the viewport is included; for example, 300 display lines of 16
		/// px give 4800 px.
		/// </summary>
		public global::System.Drawing.Bitmap RenderToBitmap()
		{
			int width = base.ClientRect.Width;
			int height = base.ClientRect.Height;
			if (base.Scrolling.VScrollBar.Visible)
			{
				height = base.DisplayLines.DisplayCount * base.Painter.LineHeight;
			}
			Rectangle rect = new Rectangle(0, 0, width, height);
			global::System.Drawing.Bitmap bitmap = new global::System.Drawing.Bitmap(width, height);
			global::System.Drawing.Graphics graphics = global::System.Drawing.Graphics.FromImage(bitmap);
			base.Painter.BeginPaint(graphics);
			try
			{
				base.SyntaxPaint.PaintWindow(base.Painter, 0, rect, Point.Empty, 1f, 1f, false, false);
			}
			finally
			{
				base.Painter.EndPaint();
				graphics.Dispose();
			}
			return bitmap;
		}
		/// <summary>
		/// Only the outermost call sends message 11 with wParam 0; nested calls just increase the
		/// count. Each call must be paired with ResumeRedraw.
		/// </summary>
		public void SuspendRedraw()
		{
			if (this.redrawSuspendCount == 0)
			{
				UnsafeNativeMethods.SendMessage(this.Handle, 11, 0, 0);
			}
			this.redrawSuspendCount++;
		}
		/// <summary>
		/// Extra calls when the count is already zero are ignored. The call that brings the count
		/// back to zero sends message 11 with wParam 1 and then refreshes to repaint what was
		/// suppressed.
		/// </summary>
		public void ResumeRedraw()
		{
			if (this.redrawSuspendCount <= 0)
			{
				return;
			}
			this.redrawSuspendCount--;
			if (this.redrawSuspendCount == 0)
			{
				UnsafeNativeMethods.SendMessage(this.Handle, 11, 1, 0);
				this.Refresh();
			}
		}
		/// <summary>
		/// The base editor calls this to create edits, for example split views. Passing the parent
		/// keeps each new edit tied to the same editor.
		/// </summary>
		public override global::VelneNo.Editor.SyntaxEdit CreateSyntaxEdit()
		{
			return new CustomSyntaxEdit(this.ParentEditor);
		}
		/// <summary>
		/// Checks in order. A keypress matching the pending close char steps over it. Otherwise a
		/// surround-pair key with an active selection wraps the selection. Everything else goes to
		/// the base editor.
		/// </summary>
		public override void ProcessKeyPress(char key)
		{
			if (this.pendingCloseChar == key)
			{
				this.SkipPendingCloseChar();
				return;
			}
			char c;
			if (this.TryGetSurroundPair(key, out c))
			{
				this.SurroundSelectedText(key, c);
				return;
			}
			base.ProcessKeyPress(key);
		}
		/// <summary>
		/// Prefers token-aware navigation from a lexer that provides token data. It falls back to
		/// plain word movement when there is no such lexer or it declines.
		/// </summary>
		public override void MoveWordLeft()
		{
			ITokenDataProvider tokenDataProvider = base.Lexer as ITokenDataProvider;
			Point point;
			if (tokenDataProvider != null && tokenDataProvider.TryNavigateOnToken(base.Position, true, out point))
			{
				base.MoveTo(point);
				return;
			}
			base.MoveWordLeft();
		}
		public override void MoveWordRight()
		{
			ITokenDataProvider tokenDataProvider = base.Lexer as ITokenDataProvider;
			if (tokenDataProvider != null)
			{
				Point point;
				// The probe starts one column right of the caret before asking the lexer for the
				// next token boundary forward.
				if (tokenDataProvider.TryNavigateOnToken(new Point(base.Position.X + 1, base.Position.Y), false, out point))
				{
					base.MoveTo(point);
					return;
				}
			}
			base.MoveWordRight();
		}
		/// <summary>
		/// Moves the caret to the start of the file, then extends the selection to the end of the
		/// file.
		/// </summary>
		public void SelectAll()
		{
			this.MoveFileBegin();
			base.Selection.SelectFileEnd();
		}
		/// <summary>
		/// Works only while the gutter is visible. It collects bookmarks anywhere on the caret line
		/// (columns 0 to int.MaxValue). If there are none, it sets one at the caret with index
		/// int.MaxValue; otherwise it toggles each one found.
		/// </summary>
		public void ToggleBookmark()
		{
			if (base.Gutter.Visible)
			{
				List<IBookMark> list = new List<IBookMark>();
				this.Source.BookMarks.GetBookMarks(new Point(0, base.Position.Y), new Point(2147483647, base.Position.Y), list);
				if (list.Count == 0)
				{
					this.Source.BookMarks.SetBookMark(base.Position, 2147483647);
					return;
				}
				foreach (IBookMark iBookMark2 in list)
				{
					this.Source.BookMarks.ToggleBookMark(iBookMark2);
				}
			}
		}
		internal int[] GetMarkerLineMap()
		{
			return this.markerLineMap;
		}
		private void SetMarkerLineMap(int[] value)
		{
			this.markerLineMap = value;
		}
		/// <summary>
		/// Contours are drawn only if this edit enables them and the editor source also has the
		/// HighlightContours option.
		/// </summary>
		internal bool IsContoursHighlighted()
		{
			return this.contoursEnabled && this.editorSource != null && (this.editorSource.Options & EditorSourceOptions.HighlightContours) != EditorSourceOptions.None;
		}
		internal void SetContoursEnabled(bool value)
		{
			this.contoursEnabled = value;
		}
		internal bool IsOutliningSuppressed()
		{
			return this.outliningSuppressed;
		}
		internal void SetOutliningSuppressed(bool value)
		{
			this.outliningSuppressed = value;
		}
		/// <summary>
		/// Forces an immediate parse when a pending format timer was stopped or when an update is
		/// open with unsaved modifications. Running inside BeginUpdate/EndUpdate with reason
		/// TextChanged lets the TextParsed, Outline and BlockChanged flags set here be broadcast
		/// when the update ends.
		/// </summary>
		internal void UpdateSyntaxParse()
		{
			if (this.Source == null)
			{
				return;
			}
			global::VelneNo.Editor.TextSource.TextSource textSource = this.Source as global::VelneNo.Editor.TextSource.TextSource;
			if (textSource.EndFmtTimer() || (textSource.UpdateCount != 0 && textSource.Modified))
			{
				textSource.BeginUpdate(UpdateReason.TextChanged);
				try
				{
					(this.Lexer as global::VelneNo.Syntax.ISyntaxParser).Strings = textSource.Lines;
					this.GetEditorSource().Parse();
					textSource.State |= NotifyState.TextParsed | NotifyState.Outline | NotifyState.BlockChanged;
				}
				finally
				{
					textSource.EndUpdate();
				}
			}
		}
		public ITextEditor ParentEditor
		{
			get
			{
				return this.parentEditor;
			}
		}

		internal bool HasStyleModifier()
		{
			return ((EditSyntaxPaint)this.SyntaxPaint).StyleModifier != null;
		}
		/// <summary>
		/// Enabled means ModifyStyle is consulted per character while painting, letting the parent
		/// editor's colorizer override style indices. Disabled removes the hook.
		/// </summary>
		internal void SetStyleModifierEnabled(bool value)
		{
			((EditSyntaxPaint)this.SyntaxPaint).StyleModifier = ((!value) ? null : new StyleModifierDelegate(this.ModifyStyle));
		}
		/// <summary>
		/// Appends at the end of the document. A null or empty string does nothing.
		/// </summary>
		internal void AppendText(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return;
			}
			if (this.Source.ReadOnly)
			{
				// Read-only sources are changed through Lines directly. The first line of s joins
				// the current last line and the remaining lines are added. For example, last line
				// "ab" plus "c\r\nd\r\n" gives "abc", "d", "".
				using (global::System.IO.StringReader stringReader = new global::System.IO.StringReader(s))
				{
					ITextStrings lines = this.Lines;
					string text;
					((ITextNotify)this.Source).BeginUpdate(UpdateReason.Paste);
					try
					{
						if ((text = stringReader.ReadLine()) != null)
						{
							lines[lines.Count - 1] += text;
						}
						while ((text = stringReader.ReadLine()) != null)
						{
							lines.Add(text);
						}
						// ReadLine drops a trailing line break, so a trailing Environment.NewLine
						// is restored as an empty last line.
						if (s.EndsWith(global::System.Environment.NewLine, StringComparison.Ordinal))
						{
							lines.Add(string.Empty);
						}
					}
					finally
					{
						((ITextNotify)this.Source).State &= ~NotifyState.EditChanged;
						this.Source.EndUpdate();
					}
				}
			}
			else
			{
				((ITextNotify)this.Source).BeginUpdate(UpdateReason.Paste);
				try
				{
					// Editable path: inserts the text as a block at the end of the last line.
					// Afterwards the source position goes back to that point, the start of the
					// appended text.
					Point point = new Point(this.Lines[this.Lines.Count - 1].Length, this.Lines.Count - 1);
					((INavigate)this.Source).Position = point;
					((IEdit)this.Source).InsertBlock(s);
					((INavigate)this.Source).Position = point;
				}
				finally
				{
					this.Source.EndUpdate();
				}
			}
		}
		/// <summary>
		/// Saves the caret, the selection type and the selection rectangle, and restores them in
		/// finally, even if the insertion throws.
		/// </summary>
		public void InsertTextPreservingCaret(Point point, Point anchor, string s)
		{
			Rectangle selectionRect = this.Selection.SelectionRect;
			SelectionType selectionType = this.Selection.SelectionType;
			Point position = this.Position;
			try
			{
				this.InsertTextFromProvider2(point, anchor, s);
			}
			finally
			{
				this.Position = position;
				this.Selection.SetSelection(selectionType, selectionRect);
			}
		}
		internal void InsertTextFromProvider2(Point point, Point anchor, string s)
		{
			// Inserts at the given point and anchor with UpdateReason.Paste through the base
			// provider insertion.
			this.InsertTextFromProvider(null, s, point, anchor, true, UpdateReason.Paste, false);
		}
		/// <summary>
		/// Builds a stream selection from column 0 to the end of the caret line, using the source
		/// position rather than the display position.
		/// </summary>
		internal void SelectCurrentLine()
		{
			Point position = ((INavigate)this.Source).Position;
			position.X = 0;
			Point point = new Point(this.Strings[position.Y].Length, position.Y);
			this.Selection.SetSelection(SelectionType.Stream, position, point);
		}
		internal void AddContentChangedHandler(EventHandler value)
		{
			EventHandler eventHandler = this.contentChangedHandler;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.contentChangedHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		internal void RemoveContentChangedHandler(EventHandler value)
		{
			EventHandler eventHandler = this.contentChangedHandler;
			EventHandler value2;
			do
			{
				value2 = eventHandler;
				EventHandler value3 = (EventHandler)Delegate.Remove(value2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.contentChangedHandler, value3, value2);
			}
			while (eventHandler != value2);
		}
		internal void AddKeyPressHandler(KeyPressEventHandler value)
		{
			KeyPressEventHandler keyPressEventHandler = this.keyPressHandler;
			KeyPressEventHandler keyPressEventHandler2;
			do
			{
				keyPressEventHandler2 = keyPressEventHandler;
				KeyPressEventHandler value2 = (KeyPressEventHandler)Delegate.Combine(keyPressEventHandler2, value);
				keyPressEventHandler = Interlocked.CompareExchange<KeyPressEventHandler>(ref this.keyPressHandler, value2, keyPressEventHandler2);
			}
			while (keyPressEventHandler != keyPressEventHandler2);
		}
		internal void RemoveKeyPressHandler(KeyPressEventHandler value)
		{
			KeyPressEventHandler keyPressEventHandler = this.keyPressHandler;
			KeyPressEventHandler value2;
			do
			{
				value2 = keyPressEventHandler;
				KeyPressEventHandler value3 = (KeyPressEventHandler)Delegate.Remove(value2, value);
				keyPressEventHandler = Interlocked.CompareExchange<KeyPressEventHandler>(ref this.keyPressHandler, value3, value2);
			}
			while (keyPressEventHandler != value2);
		}

		protected override bool ScaleChildren
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Factory overrides that the base editor calls to build its parts, so selection, display
		/// lines, scrolling, text source and printing use the shell's subclasses.
		/// </summary>
		protected override global::VelneNo.Editor.Selection CreateSelection()
		{
			return new Devart.Shell.CustomSelection(this);
		}
		protected override global::VelneNo.Editor.DisplayStrings CreateDisplayStrings()
		{
			return new CustomDisplayStrings(this, this.Lines);
		}
		protected override global::VelneNo.Editor.IScrolling CreateScrolling()
		{
			return new CustomSyntaxEdit.ImageScrolling(this);
		}
		/// <summary>
		/// The base creates the split edit through CreateSyntaxEdit, so the cast yields a
		/// CustomSyntaxEdit. The split shares this edit's editor source and lexer, then receives
		/// the popup menu id and view settings.
		/// </summary>
		protected override global::VelneNo.Editor.ISyntaxEdit CreateSplitEdit(bool vertical)
		{
			CustomSyntaxEdit splitEdit = base.CreateSplitEdit(vertical) as CustomSyntaxEdit;
			splitEdit.SetEditorSource(this.editorSource);
			splitEdit.Lexer = base.Lexer;
			splitEdit.PopupMenuId = this.PopupMenuId;
			this.CopySettingsTo(splitEdit);
			return splitEdit;
		}
		/// <summary>
		/// Copies view and behaviour settings from this edit onto the given edit. The parameter is
		/// the receiver, not the source.
		/// </summary>
		private void CopySettingsTo(CustomSyntaxEdit sourceEdit)
		{
			sourceEdit.Outlining.AllowOutlining = base.Outlining.AllowOutlining;
			sourceEdit.SetOutliningSuppressed(this.IsOutliningSuppressed());
			sourceEdit.AcceptTabs = base.AcceptTabs;
			sourceEdit.Source.UndoOptions = this.Source.UndoOptions;
			sourceEdit.BackColor = base.BackColor;
			sourceEdit.BorderStyle = base.BorderStyle;
			sourceEdit.Font = base.Font;
			sourceEdit.SetGutterVisible(base.Gutter.Visible);
			sourceEdit.NavigateOptions = this.NavigateOptions;
			sourceEdit.Selection.Options = base.Selection.Options;
			sourceEdit.SetWordWrap(sourceEdit.WordWrap);
			sourceEdit.Gutter.Options = base.Gutter.Options;
			sourceEdit.ShowLineNumbers = this.ShowLineNumbers;
			sourceEdit.DoubleBuffer = this.DoubleBuffer;
			sourceEdit.WhiteSpace.Visible = this.WhiteSpace.Visible;
			sourceEdit.SetBreakpointsEnabled(this.GetBreakpointsEnabled());
		}
		protected override ITextSource CreateTextSource()
		{
			return new CustomTextSource();
		}
		/// <summary>
		/// Releases what the constructor and later calls acquired: the border pen, the results
		/// tracker, the parse, marker, visual-style and option subscriptions, and the extra
		/// disposable. The option event is detached only if the option service was loaded.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.borderPen != null)
				{
					this.borderPen.Dispose();
					this.borderPen = null;
				}
				if (this.resultsTracker != null)
				{
					this.Source.RemoveNotifier(this.resultsTracker);
					this.resultsTracker.Dispose();
				}
				if (this.disposableResource != null)
				{
					this.disposableResource.Dispose();
					this.disposableResource = null;
				}
				if (this.editorSource != null)
				{
					this.editorSource.Parsed -= this.OnEditorSourceParsed;
				}
				this.SubscribeMarkers(false);
				IVisualStyleService iVisualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
				if (iVisualStyleService != null)
				{
					iVisualStyleService.StyleChanged -= this.OnVisualStyleChanged;
				}
				if (ServiceManager.IsServiceLoaded<IOptionService>())
				{
					ServiceManager.Options.OptionsChanged -= this.OnOptionsChanged;
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Read-only editors reject the drop. Otherwise an extended-query payload replaces the
		/// selection when the editor is empty (text length 0 or -1) or key-state bit 8 is set.
		/// Because '|' binds tighter than '&amp;&amp;', the format check applies to both cases.
		/// </summary>
		protected virtual void DoEditorDragDrop(DragEventArgs e)
		{
			if (this.ReadOnly)
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			if (this.GetEditorSource() != null)
			{
				bool flag = (e.KeyState & 8) == 8;
				if ((this.ParentEditor.TextLength == 0 || this.ParentEditor.TextLength == -1) | flag && Array.IndexOf<string>(e.Data.GetFormats(), "CF_EXTENDED_QUERY") >= 0)
				{
					string text = (string)e.Data.GetData("CF_EXTENDED_QUERY");
					if (!string.IsNullOrEmpty(text))
					{
						this.Selection.Clear();
						this.Selection.SelectedText = text;
						// After inserting the payload itself, the effect is set to None before
						// OnDragDrop passes the event on to the base handler.
						e.Effect = DragDropEffects.None;
					}
				}
			}
		}
		/// <summary>
		/// Content-changed subscribers are notified after every key the base editor processes.
		/// </summary>
		protected override void InternalProcessKey(char ch)
		{
			base.InternalProcessKey(ch);
			this.RaiseContentChanged();
		}
		/// <summary>
		/// Inside a document, file drops are handled by the shell utility and go no further.
		/// Anything else focuses the editor and is treated as a text drop.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			if (this.Document == null || !global::Devart.Shell.Common.Utils.DragDropUtils.DragDropFile(e))
			{
				if (this.CanFocus)
				{
					this.Focus();
				}
				this.DoEditorDragDrop(e);
				base.OnDragDrop(e);
			}
		}
		/// <summary>
		/// File drags over a document-hosted editor are left to the shell utility. Other drags get
		/// the base editor's feedback.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			if (this.Document == null || !global::Devart.Shell.Common.Utils.DragDropUtils.CheckFileDrag(e))
			{
				base.OnDragOver(e);
			}
		}
		protected override void OnDragEnter(DragEventArgs e)
		{
			if (!global::Devart.Shell.Common.Utils.DragDropUtils.CheckFileDrag(e))
			{
				base.OnDragEnter(e);
			}
		}
		/// <summary>
		/// The painter's font is synchronised before the base handler, so layout uses the new
		/// metrics.
		/// </summary>
		protected override void OnFontChanged(EventArgs e)
		{
			base.Painter.Font = base.Font;
			base.OnFontChanged(e);
		}
		/// <summary>
		/// Reports the parent editor to the text editor service on focus, and correspondingly on
		/// focus loss.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			TextEditorService textEditorService = ServiceManager.TextEditors as TextEditorService;
			if (textEditorService != null)
			{
				textEditorService.LihUJcvwsOr(this.ParentEditor);
			}
			base.OnGotFocus(e);
		}
		/// <summary>
		/// In read-only mode the Return key is marked handled so the base editor ignores it. For
		/// every other key Handled is reset to false first.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			e.Handled = this.ReadOnly && e.KeyCode == Keys.Return;
			base.OnKeyDown(e);
		}
		/// <summary>
		/// External key-press handlers run before the base editor and can set Handled to stop it.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			KeyPressEventHandler keyPressEventHandler = this.keyPressHandler;
			if (keyPressEventHandler != null)
			{
				keyPressEventHandler(this, e);
			}
			base.OnKeyPress(e);
		}
		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			// The context-menu key opens the popup one font height below the caret. If that point
			// lies outside the text area, the text area's top-left corner is used instead.
			if (e.KeyCode == Keys.Apps && !string.IsNullOrEmpty(this.PopupMenuId))
			{
				Point point = base.DisplayToScreen(base.Position.X, base.Position.Y);
				point.Y += base.Font.Height;
				Rectangle rectangle = this.GetTextAreaRect();
				if (!rectangle.Contains(point))
				{
					point = rectangle.Location;
				}
				point = base.PointToScreen(point);
				this.ShowPopupMenu(point);
			}
		}
		/// <summary>
		/// Losing focus also ends any incremental search in progress.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			TextEditorService textEditorService = ServiceManager.TextEditors as TextEditorService;
			if (textEditorService != null)
			{
				textEditorService.hPcUJ0BH9SI(this.ParentEditor);
			}
			if (base.InIncrementalSearch)
			{
				base.FinishIncrementalSearch();
			}
		}
		/// <summary>
		/// Ctrl+click outside the current selection selects the word under the mouse and switches
		/// to word selection state, so a following drag extends by whole words.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if ((Control.ModifierKeys & Keys.Control) == Keys.Control && !base.Selection.IsPosInSelection(base.ScreenToText(e.Location)))
			{
				base.Selection.UpdateSelStart(false);
				base.Selection.SelectWord();
				base.Selection.StartSelection();
				base.Selection.SelectionState = SelectionState.SelectWord;
			}
		}
		/// <summary>
		/// A right-button release focuses the editor and opens the configured popup menu at the
		/// mouse position.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!string.IsNullOrEmpty(this.PopupMenuId) && e.Button == MouseButtons.Right)
			{
				if (this.CanFocus)
				{
					this.Focus();
				}
				this.ShowPopupMenu(Cursor.Position);
			}
		}
		/// <summary>
		/// Ctrl alone with the wheel changes the font size through the option group. Any other
		/// modifier combination scrolls normally.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (Control.ModifierKeys == Keys.Control)
			{
				this.ChangeFontSize(e.Delta);
				return;
			}
			base.OnMouseWheel(e);
		}
		/// <summary>
		/// Shortcuts are set up at the first paint that happens outside the main window form. After
		/// that the flag prevents repeated setup.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (!this.shortcutsInitialized && this.FindForm() != ServiceManager.MainWindow)
			{
				(base.KeyList as KeyList).InitShortcuts();
				this.shortcutsInitialized = true;
			}
			base.OnPaint(e);
		}
		/// <summary>
		/// Ignores notifications after disposal and those raised by its own lexer update below.
		/// </summary>
		protected override void OnSourceStateChanged(NotifyState state, int offset, int len)
		{
			if (base.IsDisposed || this.updatingSyntax)
			{
				return;
			}
			// Any edit change cancels the pending close char, so only a keypress made right after
			// surrounding can skip it.
			if (this.pendingCloseChar != 0 && (state & NotifyState.EditChanged) > NotifyState.None)
			{
				this.pendingCloseChar = '\0';
			}
			ICodeLexer codeLexer = base.Lexer as ICodeLexer;
			// On a syntax change the lexer receives the current lines and its settings are
			// reapplied. updatingSyntax blocks the notifications this raises from re-entering.
			if (codeLexer != null && (state & NotifyState.SyntaxChanged) == NotifyState.SyntaxChanged)
			{
				try
				{
					this.updatingSyntax = true;
					codeLexer.SetStrings(this.Lines);
					this.ApplyLexerSettings(codeLexer);
				}
				finally
				{
					this.updatingSyntax = false;
				}
			}
			// Mirrors the incremental-search state into the status bar. The passed-end suffix is
			// shown once per wrap and the flag is then cleared. Outside incremental search the
			// status returns to Ready.
			if (ServiceManager.TryGetService<IStatusBarService>() != null && (state & NotifyState.IncrementalSearchChanged) != NotifyState.None)
			{
				if (base.InIncrementalSearch)
				{
					string text = string.Format(CultureInfo.CurrentCulture, StringsRes.IncrementalSearchStatus, base.IncrementalSearchString);
					if (!this.searchPassedEnd)
					{
						ServiceManager.StatusBar.SetText(text);
					}
					else
					{
						ServiceManager.StatusBar.SetText(text + " " + StringsRes.PassedEnd, true);
						this.searchPassedEnd = false;
					}
				}
				else
				{
					ServiceManager.StatusBar.SetText(GlossaryRes.Ready);
				}
			}
			base.OnSourceStateChanged(state, offset, len);
		}
		/// <summary>
		/// Among split views sharing a source, focus is redirected to the active edit. The base
		/// selection logic runs only when this edit is active or none is.
		/// </summary>
		protected override void Select(bool directed, bool forward)
		{
			if (this.Source.ActiveEdit == this || this.Source.ActiveEdit == null)
			{
				base.Select(directed, forward);
				return;
			}
			(this.Source.ActiveEdit as Control).Select();
		}
		/// <summary>
		/// Visibility changes during disposal are not passed to the base editor.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			if (base.Disposing)
			{
				return;
			}
			base.OnVisibleChanged(e);
		}
		/// <summary>
		/// Message 526 takes the high word of WParam as a signed 16-bit delta and scrolls by its
		/// negation. Message 133 paints the single-line border when a border colour is set. Every
		/// other message goes straight to base.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			int num = m.Msg;
			if (num != 133)
			{
				if (num == 526)
				{
					short num2 = (short)(((long)m.WParam >> 16) & 65535L);
					base.Scrolling.MouseScroll(-num2, false);
					m.Result = (IntPtr)1;
				}
			}
			else if (base.BorderStyle == EditBorderStyle.FixedSingle && base.BorderColor != Color.Empty)
			{
				// The whole-window device context is released in finally, whether drawing
				// succeeds, throws or returns early.
				IntPtr windowDC = OSUtils.GetWindowDC(base.Handle);
				try
				{
					using (global::System.Drawing.Graphics graphics = global::System.Drawing.Graphics.FromHdc(windowDC))
					{
						// The pen is cached and rebuilt only when BorderColor changes. The old pen
						// is disposed first.
						if (this.borderPen == null || this.borderPen.Color != base.BorderColor)
						{
							if (this.borderPen != null)
							{
								this.borderPen.Dispose();
							}
							this.borderPen = new Pen(base.BorderColor);
						}
						try
						{
							NativeMethods.WINDOWPLACEMENT windowplacement = default(NativeMethods.WINDOWPLACEMENT);
							UnsafeNativeMethods.GetWindowPlacement(base.Handle, ref windowplacement);
							// The rectangle size comes from the window placement's normal-position
							// bounds. For example, left 10 and right 210 give a rectangle spanning
							// x = 0 to 199, the last visible column.
							graphics.DrawRectangle(this.borderPen, 0, 0, windowplacement.rcNormalPosition_right - windowplacement.rcNormalPosition_left - 1, windowplacement.rcNormalPosition_bottom - windowplacement.rcNormalPosition_top - 1);
							// After drawing succeeds the method returns without calling base. On
							// an exception it logs and falls through to base.WndProc.
							m.Result = (IntPtr)1;
							return;
						}
						catch (Exception ex)
						{
							Devart.Shell.Common.Tracer.WriteException(ex);
						}
					}
				}
				finally
				{
					OSUtils.ReleaseDC(base.Handle, windowDC);
				}
			}
			base.WndProc(ref m);
		}
		protected override global::VelneNo.Editor.IPrinting CreatePrinting()
		{
			return new CustomPrinting(this);
		}
		/// <summary>
		/// Maps to the PaintLineNumbers gutter flag. Setting it also recomputes word wrap.
		/// </summary>
		internal bool ShowLineNumbers
		{
			get
			{
				return (base.Gutter.Options & GutterOptions.PaintLineNumbers) == GutterOptions.PaintLineNumbers;
			}
			set
			{
				if (value)
				{
					base.Gutter.Options |= GutterOptions.PaintLineNumbers;
				}
				else
				{
					base.Gutter.Options &= ~GutterOptions.PaintLineNumbers;
				}
				base.DisplayLines.UpdateWordWrap();
			}
		}
		/// <summary>
		/// Turning wrap on resets the horizontal origin to column 0 and marks display lines for
		/// rebuilding. The horizontal scrollbar is shown only while wrap is off.
		/// </summary>
		internal void SetWordWrap(bool wrap)
		{
			this.WordWrap = wrap;
			if (this.WordWrap)
			{
				base.Scrolling.WindowOriginX = 0;
				base.DisplayLines.UpdateNeeded();
			}
			this.SetHorizontalScroll(!this.WordWrap);
		}
		/// <summary>
		/// When enabled and "HighlightCurrentLineColor" is present, the entry's fore colour becomes
		/// the line colour. Its back colour becomes the highlight at alpha 50, and Transparent
		/// becomes Empty. When enabled without that entry, only the option flag is set.
		/// </summary>
		internal void ApplyLineHighlight(bool hightlightLine, SortedList<string, ColoredElement> itemTable)
		{
			if (hightlightLine)
			{
				base.LineSeparator.Options |= SeparatorOptions.HighlightCurrentLine;
				if (itemTable != null && itemTable.ContainsKey("HighlightCurrentLineColor"))
				{
					base.LineSeparator.LineColor = itemTable["HighlightCurrentLineColor"].ForeColor;
					Color backColor = itemTable["HighlightCurrentLineColor"].BackColor;
					base.LineSeparator.HighlightBackColor = ((backColor == Color.Transparent) ? Color.Empty : Color.FromArgb(50, backColor));
					return;
				}
			}
			else
			{
				base.LineSeparator.Options &= ~SeparatorOptions.HighlightCurrentLine;
			}
		}
		/// <summary>
		/// Marks gutter visibility as explicitly set, so later option application leaves it alone.
		/// </summary>
		public void SetGutterVisible(bool value)
		{
			this.gutterVisibilitySet = true;
			base.Gutter.Visible = value;
		}
		/// <summary>
		/// Reads the current option group and its "FontColorsOptions" table, then applies lexer
		/// styles, line-style colours, element colours, editor options and behaviour options in
		/// that order. Editor options are skipped for the "TextPrint" group. Everything runs in one
		/// source update.
		/// </summary>
		internal void ApplyOptions()
		{
			if (this.applyingOptions)
			{
				return;
			}
			this.applyingOptions = true;
			this.Source.BeginUpdate();
			try
			{
				IOptionGroup optionGroup = ServiceManager.Options.GetOptionGroup(this.GetOptionGroupId());
				SortedList<string, ColoredElement> sortedList = (SortedList<string, ColoredElement>)optionGroup.GetValue("FontColorsOptions");
				// The parent editor's "Inplaced" property is cast to bool. Inplaced editors keep
				// their own gutter, line numbers, whitespace, highlight and virtual-whitespace
				// settings.
				bool flag = this.ParentEditor != null && (bool)this.ParentEditor.GetProperty("Inplaced");
				this.ApplyLexerStyles(sortedList);
				this.ApplyLineStyleColors(sortedList);
				this.ApplyElementColors(sortedList);
				if (this.GetOptionGroupId() != "TextPrint")
				{
					this.ApplyEditorOptions(optionGroup, sortedList, flag);
				}
				this.ApplyBehaviorOptions(optionGroup, flag);
			}
			finally
			{
				// The finally block always restores scrolling and word wrap, ends the update,
				// invalidates and releases the guard, even if applying an option throws.
				this.SetHorizontalScroll(!this.WordWrap);
				if (this.WordWrap)
				{
					this.UpdateWordWrap();
				}
				this.Source.EndUpdate();
				this.Invalidate();
				this.applyingOptions = false;
			}
		}
		/// <summary>
		/// For every lexer scheme style whose name has a table entry, it copies only the parts that
		/// entry enables. Transparent colours become Empty, so the style falls back to the default.
		/// It does nothing without a lexer scheme.
		/// </summary>
		internal void ApplyLexerStyles(SortedList<string, ColoredElement> itemTable)
		{
			ILexScheme lexScheme = base.Lexer?.Scheme;
			if (lexScheme == null)
			{
				return;
			}
			for (int i = 0; i < lexScheme.Styles.Count; i++)
			{
				if (itemTable.ContainsKey(lexScheme.Styles[i].Name))
				{
					TextElement textElement = (TextElement)itemTable[lexScheme.Styles[i].Name];
					if ((textElement.EnabledControls & TextElementControls.ForeColorArray) != 0)
					{
						lexScheme.Styles[i].ForeColor = ((textElement.ForeColor != Color.Transparent) ? textElement.ForeColor : Color.Empty);
					}
					if ((textElement.EnabledControls & TextElementControls.FontStyleArray) != 0)
					{
						lexScheme.Styles[i].FontStyle = textElement.FontStyle;
					}
					if ((textElement.EnabledControls & TextElementControls.BackColorArray) != 0)
					{
						lexScheme.Styles[i].BackColor = ((textElement.BackColor != Color.Transparent) ? textElement.BackColor : Color.Empty);
					}
				}
			}
		}
		/// <summary>
		/// "SelectedLine" always takes its entry's colours. Other line styles are coloured only
		/// when the lexer is a syntax parser, so without a parser the loop can stop once
		/// SelectedLine is done. Bordered text elements colour the style's pen instead of its text.
		/// </summary>
		private void ApplyLineStyleColors(SortedList<string, ColoredElement> itemTable)
		{
			bool flag = base.Lexer is ISyntaxParser;
			foreach (IEditLineStyle editLineStyle in base.LineStyles)
			{
				ColoredElement coloredElement;
				if (itemTable.TryGetValue(editLineStyle.Name, out coloredElement))
				{
					if (editLineStyle.Name == "SelectedLine")
					{
						editLineStyle.ForeColor = coloredElement.ForeColor;
						editLineStyle.BackColor = coloredElement.BackColor;
						if (!flag)
						{
							break;
						}
						continue;
					}
					else if (flag)
					{
						editLineStyle.BackColor = coloredElement.BackColor;
						TextElement textElement = coloredElement as TextElement;
						if (textElement != null && textElement.Bordered)
						{
							editLineStyle.PenColor = coloredElement.ForeColor;
						}
						else
						{
							editLineStyle.ForeColor = coloredElement.ForeColor;
						}
					}
				}
			}
			ColoredElement coloredElement2;
			// With a parser, the "Select Marker" fore colour becomes the contour colour used by
			// DrawContour.
			if (flag && itemTable.TryGetValue("Select Marker", out coloredElement2))
			{
				this.contourColor = coloredElement2.ForeColor;
			}
		}
		/// <summary>
		/// Copies individual table entries onto gutter line numbers, whitespace symbols, brace
		/// highlighting and the four marker colours used by GetMarkerColor. A missing or null entry
		/// keeps the current value.
		/// </summary>
		private void ApplyElementColors(SortedList<string, ColoredElement> itemTable)
		{
			ColoredElement coloredElement;
			if (itemTable.TryGetValue("LineNumbers", out coloredElement) && coloredElement != null)
			{
				base.Gutter.LineNumbersForeColor = coloredElement.ForeColor;
				base.Gutter.LineNumbersBackColor = ((coloredElement.BackColor != Color.Transparent) ? coloredElement.BackColor : this.defaultBackColor);
			}
			if (itemTable.TryGetValue("Whitespace", out coloredElement) && coloredElement != null)
			{
				base.WhiteSpace.SymbolColor = coloredElement.ForeColor;
			}
			if (itemTable.TryGetValue("BraceMatching", out coloredElement) && coloredElement != null)
			{
				base.Braces.BackColor = coloredElement.BackColor;
				base.Braces.FontStyle = ((TextElement)coloredElement).FontStyle;
			}
			if (itemTable.TryGetValue("SyntaxError", out coloredElement) && coloredElement != null)
			{
				this.syntaxErrorColor = coloredElement.BackColor;
			}
			if (itemTable.TryGetValue("ServerError", out coloredElement) && coloredElement != null)
			{
				this.serverErrorColor = coloredElement.BackColor;
			}
			if (itemTable.TryGetValue("CodeAnalysisError", out coloredElement) && coloredElement != null)
			{
				this.codeAnalysisErrorColor = coloredElement.BackColor;
			}
			if (itemTable.TryGetValue("Warning", out coloredElement) && coloredElement != null)
			{
				this.warningColor = coloredElement.BackColor;
			}
			ColoredElement coloredElement2;
			if (itemTable.TryGetValue("SelectedLine", out coloredElement2))
			{
				// The selection background is the SelectedLine back colour at alpha 80 blended
				// over the editor background, which gives an opaque colour; see BlendColors for a
				// worked value.
				base.Selection.BackColor = CustomSyntaxEdit.BlendColors(Color.FromArgb(80, coloredElement2.BackColor), base.BackColor);
			}
		}
		/// <summary>
		/// Applies only when the parent is a TextEditorBase. Each setting is skipped if the editor
		/// marked that property as customized, so per-editor choices survive option changes.
		/// </summary>
		private void ApplyEditorOptions(IOptionGroup optionGroup, SortedList<string, ColoredElement> itemTable, bool inplaced)
		{
			TextEditorBase textEditor = this.ParentEditor as TextEditorBase;
			if (textEditor != null)
			{
				if (!textEditor.IsPropertyCustomized("WordWrap"))
				{
					this.SetWordWrap((bool)optionGroup.GetValue("WordWrap"));
				}
				textEditor.ShowNavigationBar = (bool)optionGroup.GetValue("ShowNavigationBar");
				textEditor.HideNavigationBarIfEmpty = (bool)optionGroup.GetValue("HideNavigationBarIfEmpty");
				if (!textEditor.IsPropertyCustomized("Font"))
				{
					// The "Code" entry supplies the default text colour, font and background. A
					// new Font is created only when family, size or style differ, which avoids a
					// relayout on unchanged options.
					TextElement textElement = (TextElement)itemTable["Code"];
					base.ForeColor = textElement.ForeColor;
					Devart.Shell.Common.Utils.WinUtils.FixFPU();
					if (base.Font.FontFamily.Name != textElement.FontName || base.Font.Size != textElement.FontSize || base.Font.Style != textElement.FontStyle)
					{
						base.Font = new Font(textElement.FontName, textElement.FontSize, textElement.FontStyle);
					}
					if (textElement.BackColor != Color.Transparent)
					{
						base.BackColor = textElement.BackColor;
					}
					else
					{
						base.BackColor = this.defaultBackColor;
					}
				}
				if (!inplaced)
				{
					if (!textEditor.IsPropertyCustomized("ShowLineNumbers"))
					{
						this.ShowLineNumbers = (bool)optionGroup.GetValue("ShowLineNumbers");
					}
					if (!textEditor.IsPropertyCustomized("ViewWhiteSpaces"))
					{
						base.WhiteSpace.Visible = (bool)optionGroup.GetValue("ShowWhiteSpaces");
					}
					if (!textEditor.IsPropertyCustomized("HighlightCurrentLine"))
					{
						this.ApplyLineHighlight((bool)optionGroup.GetValue("HighlightCurrentLine"), itemTable);
					}
					object value = optionGroup.GetValue("SurroundSelection");
					// The "SurroundSelection" value is accepted only if it is a boxed bool, so a
					// missing value disables surrounding.
					this.surroundSelection = value is bool && (bool)value;
				}
			}
		}
		/// <summary>
		/// Inplaced editors keep their gutter and caret-beyond-end-of-line settings. Indent style,
		/// the single tab stop, bracket matching and tab versus space handling apply to all
		/// editors. KeepTabs is inverted into UseSpaces.
		/// </summary>
		private void ApplyBehaviorOptions(IOptionGroup optionGroup, bool inplaced)
		{
			if (!inplaced)
			{
				if (!this.gutterVisibilitySet)
				{
					base.Gutter.Visible = (bool)optionGroup.GetValue("ShowIndicatorMargin");
				}
				this.SetVirtualWhitespace((bool)optionGroup.GetValue("VirtualWhitespace"));
			}
			this.SetIndentStyle((int)optionGroup.GetValue("IndentStyle"));
			base.Lines.TabStops = new int[] { (int)optionGroup.GetValue("TabSize") };
			this.ApplyBracketMatching((bool)optionGroup.GetValue("BracketMatching"));
			base.Lines.UseSpaces = !(bool)optionGroup.GetValue("KeepTabs");
		}
		private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
		{
			if (e.OptionGroupId == this.GetOptionGroupId())
			{
				this.ApplyOptions();
			}
		}
		/// <summary>
		/// Highlighting is on only when both the option and the local flag are true. Turning it off
		/// also removes braces that are currently highlighted.
		/// </summary>
		private void ApplyBracketMatching(bool value)
		{
			value &= this.IsBracketMatchingEnabled();
			if (value)
			{
				base.Braces.BracesOptions = BracesOptions.HighlightBounds;
				return;
			}
			base.Braces.BracesOptions = BracesOptions.None;
			base.Braces.UnhighlightBraces();
		}
		/// <summary>
		/// The parameter means "show the horizontal scrollbar". Callers pass !WordWrap, so wrapped
		/// text shows only the forced vertical bar.
		/// </summary>
		private void SetHorizontalScroll(bool wordWrap)
		{
			this.horizontalScrollEnabled = wordWrap;
			base.Scrolling.ScrollBars = (this.horizontalScrollEnabled ? RichTextBoxScrollBars.ForcedBoth : RichTextBoxScrollBars.ForcedVertical);
		}
		/// <summary>
		/// Option value 1 gives auto indent with jump to indent, 2 adds smart indent, and any other
		/// value disables indenting.
		/// </summary>
		private void SetIndentStyle(int indentStyle)
		{
			switch (indentStyle)
			{
			case 1:
				base.IndentOptions = IndentOptions.AutoIndent | IndentOptions.JumpToIndent;
				return;
			case 2:
				base.IndentOptions = IndentOptions.AutoIndent | IndentOptions.SmartIndent | IndentOptions.JumpToIndent;
				return;
			default:
				base.IndentOptions = IndentOptions.None;
				return;
			}
		}
		/// <summary>
		/// Virtual whitespace maps to the BeyondEol navigation flag, which lets the caret move past
		/// the end of a line.
		/// </summary>
		private void SetVirtualWhitespace(bool value)
		{
			if (value)
			{
				this.NavigateOptions |= NavigateOptions.BeyondEol;
				return;
			}
			this.NavigateOptions &= ~NavigateOptions.BeyondEol;
		}
		/// <summary>
		/// Returns the client area minus the horizontal scrollbar, the vertical scrollbar and the
		/// left margin. For example, with width 500, client width 430 and a 17 px vertical bar, X =
		/// 500 - 430 - 17 = 53 and width = 430.
		/// </summary>
		private Rectangle GetTextAreaRect()
		{
			Rectangle clientRectangle = this.ClientRectangle;
			if (base.Scrolling.HorzScrollbarVisible)
			{
				clientRectangle.Height -= base.Scrolling.HScrollBar.Height;
			}
			clientRectangle.X += clientRectangle.Width - base.GetClientWidth(false);
			if (base.Scrolling.VertScrollbarVisible)
			{
				clientRectangle.X -= base.Scrolling.VScrollBar.Width;
			}
			clientRectangle.Width = base.GetClientWidth(false);
			return clientRectangle;
		}
		/// <summary>
		/// Lets the lexer choose word delimiters from the defaults, re-applies options for the new
		/// lexer, and turns on outlining with lines, buttons and hints unless outlining is
		/// suppressed.
		/// </summary>
		private void ApplyLexerSettings(ICodeLexer codeLexer)
		{
			IList<char> supportedDelimiters = codeLexer.GetSupportedDelimiters(EditConsts.DefaultDelimiters);
			if (supportedDelimiters != null)
			{
				char[] array = new char[supportedDelimiters.Count];
				supportedDelimiters.CopyTo(array, 0);
				base.Lines.Delimiters = array;
			}
			this.ApplyOptions();
			if (!this.IsOutliningSuppressed())
			{
				base.Outlining.AllowOutlining = true;
				base.Outlining.OutlineOptions = OutlineOptions.DrawLines | OutlineOptions.DrawButtons | OutlineOptions.ShowHints;
			}
		}
		/// <summary>
		/// Sets the starting look and behaviour: single border, gutter hidden, monospace font,
		/// outlining off, undo recorded as actions and no built-in menu. Scrolling changes are
		/// batched between BeginUpdate and EndUpdate.
		/// </summary>
		private void InitializeEditor()
		{
			base.BorderStyle = EditBorderStyle.FixedSingle;
			base.Braces.BracesOptions = BracesOptions.None;
			base.Gutter.Visible = false;
			base.Gutter.Options = GutterOptions.PaintBookMarks | GutterOptions.PaintLineModificators;
			base.Gutter.Width = global::Devart.Shell.Common.Utils.WinUtils.Scale(20);
			global::Devart.Shell.Common.Utils.WinUtils.FixFPU();
			base.Font = new Font(VisualStyleConstants.FontMonotype.FontFamily, 9.75f, FontStyle.Regular);
			base.NavigateOptions = (NavigateOptions.UpAtLineBegin | NavigateOptions.DownAtLineEnd | NavigateOptions.MoveOnRightButton | NavigateOptions.KeepCaret);
			base.Outlining.AllowOutlining = false;
			this.Source.UndoOptions |= UndoOptions.UndoAsAction;
			this.UseDefaultMenu = false;
			base.Scrolling.BeginUpdate();
			try
			{
				base.Scrolling.DefaultHorzScrollSize = 0;
				base.Scrolling.Options = ScrollingOptions.SmoothScroll;
				base.Scrolling.ScrollBars = RichTextBoxScrollBars.ForcedBoth;
			}
			finally
			{
				base.Scrolling.EndUpdate();
			}
		}
		/// <summary>
		/// Style names are TextMarkerType names, so BuildMarkerLineMap, ModifyStyle and
		/// DrawEmptyMarkerLine can find them by name. Debugger line styles are added only for code
		/// editors when the debugger service is registered.
		/// </summary>
		private void InitializeLineStyles()
		{
			base.Gutter.Images = ServiceManager.Images.Images;
			base.Gutter.BookMarkImageIndex = ServiceManager.Images.GetImageIndex(200);
			base.LineStyles.AddLineStyle(TextMarkerType.Identifier.ToString(), Color.Empty, Color.Empty, Color.Empty, -1, LineStyleOptions.None);
			base.LineStyles.AddLineStyle(TextMarkerType.HighlightedIdentifier.ToString(), Color.FromArgb(255, 219, 163), Color.FromArgb(51, 153, 255), Color.Empty, -1, LineStyleOptions.BeyondEol);
			base.LineStyles.AddLineStyle(TextMarkerType.PropertyChanged.ToString(), Color.Empty, Color.LightSalmon, base.BorderColor, -1, LineStyleOptions.DottedMarker);
			base.LineStyles.AddLineStyle(TextMarkerType.PropertyApplied.ToString(), Color.Empty, Color.LightGreen, base.BorderColor, -1, LineStyleOptions.DottedMarker);
			base.LineStyles.AddLineStyle(TextMarkerType.NullMarker.ToString(), Color.Empty, Color.LightGreen, Color.LightGreen, -1, LineStyleOptions.LineOnEmptyMarker);
			base.LineStyles.AddLineStyle(TextMarkerType.EmptyMarker.ToString(), Color.Empty, Color.LightGray, Color.Black, -1, LineStyleOptions.DottedMarker | LineStyleOptions.LineOnEmptyMarker);
			base.LineStyles.AddLineStyle(TextMarkerType.InsertTemplate.ToString(), Color.Empty, Color.LightBlue, Color.Empty, -1, LineStyleOptions.LineOnEmptyMarker);
			base.LineStyles.AddLineStyle(TextMarkerType.SearchText.ToString(), Color.Red, Color.FromArgb(207, 216, 243), Color.Empty, -1, LineStyleOptions.BeyondEol);
			base.LineStyles.AddLineStyle(TextMarkerType.HighlightText.ToString(), Color.Empty, Color.FromArgb(245, 201, 201), Color.Empty, -1, LineStyleOptions.BeyondEol);
			base.LineStyles.AddLineStyle(TextMarkerType.OccurrencesOfHighlightedIdentifier.ToString(), Color.Empty, Color.FromArgb(65, 0, 150, 250), Color.Empty, -1, LineStyleOptions.BeyondEol);
			base.LineStyles.AddLineStyle(TextMarkerType.UnusedSelection.ToString(), Color.Gray, Color.Empty, Color.Empty, -1, LineStyleOptions.None);
			base.LineStyles.AddLineStyle(TextMarkerType.SelectedLine.ToString(), Color.White, SystemColors.ActiveCaption, Color.Empty, -1, LineStyleOptions.None);
			base.LineStyles.AddLineStyle(TextMarkerType.SelectedUnfocusedLine.ToString(), Color.White, Color.Gray, Color.Empty, -1, LineStyleOptions.None);
			if (this.ParentEditor is ICodeEditor && ServiceManager.IsServiceRegistered<global::Devart.Shell.Debugger.IDebuggerService>())
			{
				base.LineStyles.AddLineStyle(TextMarkerType.CurrentLine.ToString(), Color.White, Color.DarkRed, Color.Empty, ServiceManager.Images.GetImageIndex(222), LineStyleOptions.None);
				base.LineStyles.AddLineStyle(TextMarkerType.CurrentUnfocusedLine.ToString(), Color.White, Color.DarkRed, Color.Empty, ServiceManager.Images.GetImageIndex(224), LineStyleOptions.None);
				base.LineStyles.AddLineStyle(TextMarkerType.ErrorLine.ToString(), Color.Empty, Color.Empty, Color.Empty, ServiceManager.Images.GetImageIndex(225), LineStyleOptions.None);
				base.LineStyles.AddLineStyle(TextMarkerType.ErrorUnfocusedLine.ToString(), Color.Empty, Color.Empty, Color.Empty, ServiceManager.Images.GetImageIndex(223), LineStyleOptions.None);
				base.LineStyles.AddLineStyle(TextMarkerType.EnabledBreakpointMarker.ToString(), Color.Black, Color.Yellow, Color.Empty, ServiceManager.Images.GetImageIndex(220), LineStyleOptions.None);
				base.LineStyles.AddLineStyle(TextMarkerType.DisabledBreakpointMarker.ToString(), Color.Black, Color.LightGreen, Color.Empty, ServiceManager.Images.GetImageIndex(221), LineStyleOptions.None);
			}
		}
		/// <summary>
		/// Converts the mouse position to a text line and ignores lines outside the document. For
		/// code editors with a document view and a breakpoint manager, it toggles a breakpoint at
		/// column 0 of that line.
		/// </summary>
		private void OnGutterClick(object sender, EventArgs e)
		{
			ICodeEditor codeEditor = this.ParentEditor as ICodeEditor;
			if ((codeEditor as IDocumentViewControl)?.DocumentView != null && ServiceManager.IsServiceRegistered<IBreakpointManager>())
			{
				ServiceManager.GetService<IBreakpointManager>();
				int line = base.ScreenToText(base.PointToClient(Control.MousePosition)).Y;
				if (line < 0 || line >= this.Lines.Count)
				{
					return;
				}
				if (codeEditor != null)
				{
					global::Devart.Shell.Common.CodeEditorExtentions.AddRemoveBreakpoint(codeEditor, this.GetEditorSource().Container, new Point(0, line), true);
				}
			}
		}
		private void RaiseContentChanged()
		{
			EventHandler eventHandler = this.contentChangedHandler;
			if (eventHandler == null)
			{
				return;
			}
			eventHandler(this, EventArgs.Empty);
		}
		/// <summary>
		/// The first visible line comes from the vertical scroll origin. The walk then adds one
		/// line height per line that outlining reports visible until the client bottom is reached.
		/// With 16 px lines and a bottom of 160, ten visible lines are counted; collapsed lines
		/// widen the range without adding height.
		/// </summary>
		private void UpdateVisibleLineRange()
		{
			Rectangle clientRect = base.GetClientRect(true);
			this.firstVisibleLine = base.DisplayLines.DisplayPointToPoint(0, base.Scrolling.WindowOriginY).Y;
			int visibleHeight = 0;
			this.lastVisibleLine = this.firstVisibleLine;
			while (this.lastVisibleLine < this.Lines.Count)
			{
				if (base.Outlining.IsVisible(this.lastVisibleLine))
				{
					visibleHeight += base.Painter.LineHeight;
					if (visibleHeight >= clientRect.Bottom)
					{
						break;
					}
				}
				this.lastVisibleLine++;
			}
		}
		private bool IsLineVisible(int line)
		{
			return line >= this.firstVisibleLine && line <= this.lastVisibleLine;
		}
		/// <summary>
		/// Draws the outline of one contour span. Spans lying entirely above or below the visible
		/// range are skipped.
		/// </summary>
		private void DrawContour(IPainter painter, TextSpan range, Color color)
		{
			int top = range.Start.Y;
			int bottom = range.End.Y;
			if (!this.IsLineVisible(top) && !this.IsLineVisible(bottom) && (top > this.lastVisibleLine || bottom < this.firstVisibleLine))
			{
				return;
			}
			painter.ForeColor = color;
			Point point = base.TextToScreen(range.Start);
			Point point2 = base.TextToScreen(range.End);
			// Both ends are clamped to the gutter width so the outline never crosses into the
			// gutter.
			point.X = Math.Max(point.X, base.Gutter.Rect.Width);
			point2.X = Math.Max(point2.X, base.Gutter.Rect.Width);
			// A right column of int.MaxValue marks an open-ended span, which is drawn to the right
			// edge of the client area.
			if (range.Right == 2147483647)
			{
				point2.X = base.ClientRect.Right - 1;
			}
			Point[] array = this.GetContourPoints(point, point2, painter.LineHeight);
			if (array == null)
			{
				return;
			}
			// The first flag is true when a span covers two adjacent lines and its end column lies
			// left of its start column, so the two parts do not overlap horizontally. The second
			// flag also requires the end to be scrolled out of view to the left; then only
			// segments 0 to 2 and 7 are drawn.
			bool flag = range.Bottom - range.Top == 1 && range.Right < range.Left;
			bool flag2 = flag && range.Right <= base.Scrolling.WindowOriginX;
			for (int i = 0; i < array.Length; i++)
			{
				if (!flag2 || i <= 2 || i >= 7)
				{
					// Segment i joins points i and i+1, and the last segment closes the shape by
					// joining point 7 back to point 0. Each pair is swapped if needed so it runs
					// left-to-right or top-to-bottom before drawing.
					Point point3 = array[(i < array.Length - 1) ? i : 0];
					Point point4 = array[(i < array.Length - 1) ? (i + 1) : i];
					if (point3.X > point4.X || point3.Y > point4.Y)
					{
						point4 = array[(i < array.Length - 1) ? i : 0];
						point3 = array[(i < array.Length - 1) ? (i + 1) : i];
					}
					// For the two-line case, segments 2 and 6 are trimmed to the start and end
					// columns so the two parts appear as separate outlines.
					if (flag && i == 2)
					{
						point3.X = point.X;
					}
					else if (flag && i == 6)
					{
						point4.X = point2.X;
					}
					Rectangle rectangle = new Rectangle(point3.X, point3.Y, Math.Max(1, point4.X - point3.X + 1), Math.Max(1, point4.Y - point3.Y + 1));
					painter.DrawLine(point3.X, point3.Y, point4.X, point4.Y);
					// Each drawn segment is excluded from the clip region so that later painting
					// in this pass does not overwrite the contour.
					painter.ExcludeClipRect(rectangle);
				}
			}
		}
		/// <summary>
		/// Runs after each painted chunk. It skips chunks left of the view, editors without
		/// markers, and states other than text or beyond-end-of-line.
		/// </summary>
		private void DrawMarkers(CustomDrawEventArgs e)
		{
			if (e.Rect.Right < 0)
			{
				return;
			}
			TextMarkerCollection markerCollection = (TextMarkerCollection)this.ParentEditor.Markers;
			if (markerCollection == null || markerCollection.Count == 0 || (e.DrawState & (DrawState.Text | DrawState.BeyondEol)) == DrawState.None)
			{
				return;
			}
			int line;
			if (!this.WordWrap)
			{
				Point point = base.DisplayLines.DisplayPointToPoint(e.DrawInfo.Char, e.DrawInfo.Line);
				line = point.Y;
			}
			else
			{
				Point point = base.DisplayLines.DisplayPointToPoint(e.DrawInfo.Char, e.DrawInfo.Line);
				line = point.Y;
			}
			IList<ITextMarker> markers = markerCollection.GetMarkers(line);
			if (markers == null || markers.Count == 0)
			{
				return;
			}
			// Text chunks draw wave underlines and zero-width marker lines for each marker on the
			// line.
			if ((e.DrawState & DrawState.Text) != DrawState.None)
			{
				foreach (TextMarker tokenMarker in markers)
				{
					Rectangle rectangle = this.ToDisplayRect(tokenMarker.TextSpan);
					this.DrawMarkerWave(e, tokenMarker, rectangle);
					this.DrawEmptyMarkerLine(e, tokenMarker, rectangle);
				}
				return;
			}
			// In the beyond-end-of-line area, a wave marker that ends past the display line's
			// length on its last line gets a one-space-wide wave. On the document's last line with
			// whitespace shown, that wave moves left by one character width.
			if ((e.DrawState & DrawState.BeyondEol) != DrawState.None)
			{
				foreach (TextMarker tokenMarker2 in markers)
				{
					Rectangle rectangle2 = this.ToDisplayRect(tokenMarker2.TextSpan);
					Point point = base.DisplayLines.PointToDisplayPoint(0, e.DrawInfo.Line);
					int y = point.Y;
					if (tokenMarker2.VelneNoMarkerType == VelneNoMarkerType.WaveLine && y == rectangle2.Bottom && rectangle2.Right > base.DisplayLines[y].Length)
					{
						Rectangle rectangle3 = new Rectangle(e.Rect.Location, new Size(e.Painter.StringWidth(" "), e.Rect.Height));
						if ((bool)ServiceManager.Options.GetValue(this.GetOptionGroupId(), "ShowWhiteSpaces") && y == this.Lines.Count - 1)
						{
							rectangle3.X -= e.Painter.CharWidth('\0', 1);
						}
						e.Painter.DrawWave(rectangle3, this.GetMarkerColor(tokenMarker2.MarkerType));
					}
				}
			}
		}
		/// <summary>
		/// Draws the part of a wave marker that falls inside the current text chunk, [Char, Char +
		/// Text.Length).
		/// </summary>
		private void DrawMarkerWave(CustomDrawEventArgs e, TextMarker tokenMarker, Rectangle displayRange)
		{
			int line = e.DrawInfo.Line;
			if (tokenMarker.VelneNoMarkerType != VelneNoMarkerType.WaveLine || line < displayRange.Top || line > displayRange.Bottom)
			{
				return;
			}
			// A marker spanning several display lines is cut to the current line: the first line
			// runs from its start column to the line end, the last line starts at column 0, and
			// middle lines cover the whole line.
			if (displayRange.Top != displayRange.Bottom)
			{
				if (line == displayRange.Top)
				{
					displayRange.Size = new Size(base.DisplayLines[line].Length - displayRange.X, 0);
				}
				else if (line == displayRange.Bottom)
				{
					displayRange.Location = new Point(0, displayRange.Bottom);
				}
				else
				{
					displayRange = new Rectangle(0, 0, base.DisplayLines[line].Length, 0);
				}
			}
			// Chunks entirely left or right of the marker are skipped. Partial overlap is trimmed
			// by measured string widths. For example, a chunk "abcdef" at column 10 with a marker
			// from 12 to 14 loses the width of "ab" on the left and "ef" on the right.
			if (displayRange.Right < e.DrawInfo.Char || (displayRange.X > e.DrawInfo.Char && displayRange.X >= e.DrawInfo.Char + e.DrawInfo.Text.Length))
			{
				return;
			}
			Rectangle rect = e.Rect;
			if (displayRange.X > e.DrawInfo.Char)
			{
				rect.X += e.Painter.StringWidth(e.DrawInfo.Text, 0, displayRange.X - e.DrawInfo.Char);
				rect.Width = e.Rect.Width - (rect.X - e.Rect.X);
			}
			if (displayRange.Right < e.DrawInfo.Char + e.DrawInfo.Text.Length)
			{
				rect.Width -= e.Painter.StringWidth(e.DrawInfo.Text, displayRange.Right - e.DrawInfo.Char, e.DrawInfo.Char + e.DrawInfo.Text.Length - displayRange.Right);
			}
			if (rect.Width > 0)
			{
				e.Painter.DrawWave(rect, this.GetMarkerColor(tokenMarker.MarkerType));
			}
		}
		/// <summary>
		/// Zero-length markers whose line style has LineOnEmptyMarker are drawn as a 1 px vertical
		/// line in the style's back colour. The line sits at the chunk's left edge when the marker
		/// column starts the chunk, or inside the chunk at the measured width of the characters
		/// before it.
		/// </summary>
		private void DrawEmptyMarkerLine(CustomDrawEventArgs e, TextMarker tokenMarker, Rectangle displayRange)
		{
			if (!tokenMarker.TextSpan.IsEmpty)
			{
				return;
			}
			int styleIndex = base.LineStyles.IndexOfName(tokenMarker.MarkerType.ToString());
			if (styleIndex < 0)
			{
				return;
			}
			IEditLineStyle editLineStyle = base.LineStyles[styleIndex];
			if ((editLineStyle.Options & LineStyleOptions.LineOnEmptyMarker) == LineStyleOptions.None)
			{
				return;
			}
			if (e.DrawInfo.Line != displayRange.Top)
			{
				return;
			}
			int @char = e.DrawInfo.Char;
			int length = e.DrawInfo.Text.Length;
			if (@char == displayRange.Left)
			{
				e.Painter.DrawLine(e.Rect.X, e.Rect.Top, e.Rect.X, e.Rect.Bottom, editLineStyle.BackColor, 1, System.Drawing.Drawing2D.DashStyle.Solid);
				return;
			}
			if (@char < displayRange.Left && @char + length > displayRange.Left)
			{
				int textWidth = e.Painter.StringWidth(e.DrawInfo.Text, 0, displayRange.Left - @char);
				int x = e.Rect.X + textWidth;
				e.Painter.DrawLine(x, e.Rect.Top, x, e.Rect.Bottom, editLineStyle.BackColor, 1, System.Drawing.Drawing2D.DashStyle.Solid);
			}
		}
		/// <summary>
		/// Paints the wrap glyph once for each wrapped whitespace seen by HandleWrapWhitespace. The
		/// glyph size is 1.5 font widths capped at the line height, placed against the right edge.
		/// With font width 8 and height 16, the size is 12, x = Right - 13 and y = Top + 8 - 3.
		/// </summary>
		private void DrawWrapSymbol(CustomDrawEventArgs e)
		{
			if ((e.DrawState & DrawState.BeyondEol) == DrawState.None || !this.drawWrapSymbol)
			{
				return;
			}
			this.drawWrapSymbol = false;
			int height = e.Rect.Height;
			int num = Math.Min(e.Painter.FontWidth * 3 >> 1, height);
			int num2 = e.Rect.Right - num - 1;
			int num3 = e.Rect.Top + (height >> 1) - (num >> 2);
			this.BuildWrapSymbol(num);
			e.Painter.BackColor = (e.Painter.ForeColor = base.WhiteSpace.SymbolColor);
			// Points 3 onward form the hook and are drawn as line segments, each ordered
			// left-to-right. Points 0 to 2 are then filled as the arrowhead polygon.
			for (int i = 3; i < this.wrapSymbolPoints.Length - 1; i++)
			{
				Point point = new Point(num2 + this.wrapSymbolPoints[i].X, num3 + this.wrapSymbolPoints[i].Y);
				Point point2 = new Point(num2 + this.wrapSymbolPoints[i + 1].X, num3 + this.wrapSymbolPoints[i + 1].Y);
				if (point.X <= point2.X)
				{
					e.Painter.DrawLine(point.X, point.Y, point2.X, point2.Y);
				}
				else
				{
					e.Painter.DrawLine(point2.X, point2.Y, point.X, point.Y);
				}
			}
			Point[] array = new Point[]
			{
				new Point(num2 + this.wrapSymbolPoints[0].X, num3 + this.wrapSymbolPoints[0].Y),
				new Point(num2 + this.wrapSymbolPoints[1].X, num3 + this.wrapSymbolPoints[1].Y),
				new Point(num2 + this.wrapSymbolPoints[2].X, num3 + this.wrapSymbolPoints[2].Y)
			};
			e.Painter.DrawPolygon(array, e.Painter.BackColor);
		}
		/// <summary>
		/// Returns eight screen points going clockwise around the span, or null for a zero-length
		/// span. A single-line span gives a box from one pixel left of the start to one pixel right
		/// of the end. A multi-line span runs from its start to the right client edge, down to the
		/// end line, and back to the gutter edge.
		/// </summary>
		private Point[] GetContourPoints(Point xs, Point xe, int lineHeight)
		{
			if (xs == xe)
			{
				return null;
			}
			int width = base.Gutter.Rect.Width;
			int right = base.ClientRect.Right - 1;
			bool flag = xs.Y == xe.Y;
			// When the end sits exactly at the gutter edge, the bottom edge collapses onto the end
			// line's top, so no empty last line is outlined.
			bool flag2 = xe.X == width;
			return new Point[]
			{
				new Point(xs.X - 1, xs.Y),
				new Point(flag ? (xe.X + 1) : (right + 1), xs.Y),
				new Point(flag ? (xe.X + 1) : (right + 1), xe.Y),
				new Point(xe.X + 1, xe.Y),
				new Point(xe.X + 1, flag2 ? xe.Y : (xe.Y + lineHeight)),
				new Point(flag ? (xs.X - 1) : (width - 1), flag2 ? xe.Y : (xe.Y + lineHeight)),
				new Point(flag ? (xs.X - 1) : (width - 1), xs.Y + lineHeight),
				new Point(xs.X - 1, xs.Y + lineHeight)
			};
		}
		/// <summary>
		/// Unlisted marker types use the warning colour.
		/// </summary>
		private Color GetMarkerColor(TextMarkerType markerType)
		{
			switch (markerType)
			{
			case TextMarkerType.ExcessCharMarker:
				return this.syntaxErrorColor;
			case TextMarkerType.ServerErrorMarker:
				return this.serverErrorColor;
			case TextMarkerType.CodeAnalysisErrorMarker:
				return this.codeAnalysisErrorColor;
			case TextMarkerType.WarningMarker:
				return this.warningColor;
			}
			return this.warningColor;
		}
		/// <summary>
		/// Location is the display position of the span's start. Size is the difference to its end,
		/// so Right and Bottom are the display end column and line.
		/// </summary>
		private Rectangle ToDisplayRect(TextSpan range)
		{
			Point point = base.DisplayLines.PointToDisplayPoint(range.Left, range.Top);
			Point point2 = base.DisplayLines.PointToDisplayPoint(range.Right, range.Bottom);
			Size size = new Size(point2.X - point.X, point2.Y - point.Y);
			return new Rectangle(point, size);
		}
		/// <summary>
		/// Before stage: current-line highlight painting is suppressed while the painter's fore
		/// colour is Transparent. Other states handle wrap whitespace, and for the control
		/// background draw contours before any text so text paints over them.
		/// </summary>
		private void OnCustomDraw(object sender, CustomDrawEventArgs e)
		{
			DrawStage drawStage = e.DrawStage;
			if (drawStage == DrawStage.Before)
			{
				if (((Enum)e.DrawState).HasFlag(DrawState.LineHighlight))
				{
					if (base.Painter.ForeColor == Color.Transparent)
					{
						e.Handled = true;
						return;
					}
				}
				else
				{
					this.HandleWrapWhitespace(e);
					if (e.DrawState == DrawState.Control && this.IsContoursHighlighted())
					{
						IList<TextSpan> contours = this.editorSource.Contours;
						this.UpdateVisibleLineRange();
						if (contours != null && contours.Count != 0)
						{
							foreach (TextSpan textSpan in contours)
							{
								this.DrawContour(e.Painter, textSpan, this.contourColor);
							}
						}
					}
				}
				return;
			}
			// After stage: the block-selection edge, the pending wrap glyph and, when there is a
			// parent editor, markers are painted over the text.
			if (drawStage != DrawStage.After)
			{
				return;
			}
			this.DrawBlockSelectionEdge();
			this.DrawWrapSymbol(e);
			if (this.ParentEditor != null)
			{
				this.DrawMarkers(e);
			}
		}
		/// <summary>
		/// For non-stream selections, draws a vertical line in the selection colour at the block's
		/// left column, as tall as the selected row count. For example, text-area X 40, selection
		/// column 5, scroll origin 2 and font width 8 give x = 40 + 3 * 8 = 64.
		/// </summary>
		private void DrawBlockSelectionEdge()
		{
			Rectangle rectangle = this.GetTextAreaRect();
			int num = base.Selection.SelectedCount();
			Point point = new Point(rectangle.X + (this.Selection.SelectionRect.X - base.Scrolling.WindowOriginX) * base.Painter.FontWidth, rectangle.Y + (base.Selection.SelectionRect.Y - base.Scrolling.WindowOriginY) * base.Painter.FontHeight);
			Point point2 = new Point(point.X, point.Y + num * base.Painter.FontHeight);
			if (point.X >= rectangle.X && point2.Y - point.Y > 1 && base.Selection.SelectionType != SelectionType.Stream)
			{
				base.Painter.DrawLine(point.X, point.Y, point2.X, point2.Y, base.Selection.BackColor, 0, DashStyle.Solid);
			}
		}
		/// <summary>
		/// Rebuilt only when the size changes. With quarter q = size/4, half h = size/2 and
		/// three-quarter t = 3*size/4, it produces the arrowhead (q,h), (h,q), (h,t), a top bar
		/// (0,0) to (t,0), and max(2,(q+1)/2) points on a right-hand half circle of radius q around
		/// (t,q), ending at (t,h) and (h,h).
		/// </summary>
		private void BuildWrapSymbol(int size)
		{
			if (this.wrapSymbolSize == size)
			{
				return;
			}
			this.wrapSymbolSize = size;
			int num = size >> 2;
			int num2 = size >> 1;
			int num3 = size * 3 >> 2;
			int num4 = Math.Max(2, num + 1 >> 1);
			int num5 = 0;
			this.wrapSymbolPoints = new Point[num4 + 7];
			this.wrapSymbolPoints[num5++] = new Point(num, num2);
			this.wrapSymbolPoints[num5++] = new Point(num2, num);
			this.wrapSymbolPoints[num5++] = new Point(num2, num3);
			this.wrapSymbolPoints[num5++] = new Point(0, 0);
			this.wrapSymbolPoints[num5++] = new Point(num3, 0);
			// Angle step for the arc points, which sit at equal angles strictly between 0 and pi.
			// For size 12 (q 3, t 9, two points), the steps are pi/3 and 2pi/3, giving (11,2) and
			// (11,4).
			double num6 = Math.PI / (double)((float)(num4 + 1));
			double num7 = (double)num;
			for (int i = 1; i <= num4; i++)
			{
				double num8 = (double)i * num6;
				this.wrapSymbolPoints[num5++] = new Point(num3 + (int)(Math.Sin(num8) * num7), num - (int)(Math.Cos(num8) * num7));
			}
			this.wrapSymbolPoints[num5++] = new Point(num3, num2);
			this.wrapSymbolPoints[num5++] = new Point(num2, num2);
		}
		/// <summary>
		/// When a whitespace chunk begins with the word-wrap symbol, it paints only the background,
		/// marks the chunk handled and flags DrawWrapSymbol to draw the glyph at the next
		/// beyond-end-of-line pass.
		/// </summary>
		private void HandleWrapWhitespace(CustomDrawEventArgs e)
		{
			if ((e.DrawState & DrawState.WhiteSpace) == DrawState.None || e.DrawInfo.Text[0] != EditConsts.WordWrapSymbol)
			{
				return;
			}
			this.drawWrapSymbol = true;
			e.Painter.FillRectangle(e.Rect);
			e.Handled = true;
		}
		/// <summary>
		/// Source-over blend into an opaque colour. Alpha 255 returns top and alpha 0 returns
		/// bottom. For example, top alpha 80 with R 200 over bottom R 255 gives (255 * 175 + 200 *
		/// 80) / 255 = 237.
		/// </summary>
		private static Color BlendColors(Color top, Color bottom)
		{
			if ((int)top.A == 255)
			{
				return top;
			}
			if ((int)top.A == 0)
			{
				return bottom;
			}
			int num = ((int)bottom.R * (255 - (int)top.A) + (int)top.R * (int)top.A) / 255;
			int num2 = ((int)bottom.G * (255 - (int)top.A) + (int)top.G * (int)top.A) / 255;
			int num3 = ((int)bottom.B * (255 - (int)top.A) + (int)top.B * (int)top.A) / 255;
			return Color.FromArgb(255, num, num2, num3);
		}
		/// <summary>
		/// Sizes the map to the largest TextMarkerType value plus one and fills it with -1. It then
		/// records the line style index for each enum name that has a style, so ModifyStyle can
		/// look up by integer value.
		/// </summary>
		private void BuildMarkerLineMap()
		{
			Type typeFromHandle = typeof(TextMarkerType);
			string[] names = Enum.GetNames(typeFromHandle);
			Array values = Enum.GetValues(typeFromHandle);
			int num = 0;
			for (int i = 0; i < values.Length; i++)
			{
				int num2 = (int)values.GetValue(i);
				if (num2 > num)
				{
					num = num2;
				}
			}
			this.SetMarkerLineMap(new int[num + 1]);
			for (int j = 0; j < this.GetMarkerLineMap().Length; j++)
			{
				this.GetMarkerLineMap()[j] = -1;
			}
			for (int k = 0; k < names.Length; k++)
			{
				string text = names[k];
				int num3 = base.LineStyles.IndexOfName(text);
				if (num3 >= 0)
				{
					int num4 = (int)values.GetValue(k);
					this.GetMarkerLineMap()[num4] = num3;
				}
			}
		}
		/// <summary>
		/// Asks the parent's colorizer for a marker type at this column and row, starting from
		/// Identifier. An Identifier result leaves the style index unchanged. Other in-range values
		/// replace it with the mapped line style, which can be -1 when no style was registered.
		/// </summary>
		private void ModifyStyle(int col, int row, ref int colorIndex)
		{
			ICustomizableTextEditor customizableTextEditor = this.ParentEditor as ICustomizableTextEditor;
			if (customizableTextEditor == null || customizableTextEditor.Colorizer == null)
			{
				return;
			}
			TextMarkerType textMarkerType = TextMarkerType.Identifier;
			customizableTextEditor.Colorizer(col, row, ref textMarkerType);
			int num = (int)textMarkerType;
			if (textMarkerType == TextMarkerType.Identifier)
			{
				return;
			}
			if (num >= 0 && num < this.GetMarkerLineMap().Length)
			{
				colorIndex = this.GetMarkerLineMap()[num];
			}
		}
		/// <summary>
		/// Contours are positioned in screen pixels, so a horizontal scroll repaints to redraw
		/// them.
		/// </summary>
		private void OnHorizontalScroll(object sender, EventArgs e)
		{
			if (this.IsContoursHighlighted())
			{
				this.Invalidate();
			}
		}
		private void OnVisualStyleChanged(object sender, EventArgs e)
		{
			this.ApplyVisualStyle((IVisualStyleService)sender);
			this.ApplyOptions();
		}
		/// <summary>
		/// The border, the outline lines and the gutter pen share one skin colour. The style back
		/// colour is also stored as defaultBackColor for Transparent option colours. The warning
		/// colour switches between SkyBlue and Navy by theme darkness.
		/// </summary>
		private void ApplyVisualStyle(IVisualStyleService service)
		{
			Color color;
			base.Outlining.OutlineColor = (color = (base.BorderColor = service.GetColor(SkinColors.AuxColor1)));
			base.Gutter.PenColor = color;
			base.Gutter.BrushColor = service.GetColor(SkinColors.ControlBackgroundColor);
			base.Gutter.LineNumbersBackColor = service.GetColor(SkinColors.StateWindowFrameColor);
			base.ForeColor = service.GetColor(SkinColors.StateWindowCaptionColor);
			color = (base.BackColor = service.GetColor(SkinColors.StateWindowFrameColor));
			this.defaultBackColor = color;
			base.CodeCompletionHint.PopupControl.BackColor = service.GetColor(SkinColors.ControlBackgroundColor);
			this.warningColor = (service.IsDark ? Color.SkyBlue : Color.Navy);
			base.Selection.InActiveBackColor = service.GetColor(SkinColors.CompoundMenuImageGutter1Color);
			base.Gutter.LineModificatorChangedColor = service.GetColor(SkinColors.DockingTextColor3);
			base.Gutter.LineModificatorSavedColor = service.GetColor(SkinColors.WindowsListHotTextColor);
		}
		/// <summary>
		/// Edits the option group's font size: a positive delta adds 1 while below 24, a negative
		/// delta subtracts 1 while above 6, and zero restores the default. Finishing the edit
		/// raises OptionsChanged, and ApplyOptions then applies the new font.
		/// </summary>
		internal void ChangeFontSize(int delta)
		{
			IOptionService service = ServiceManager.GetService<IOptionService>();
			IEditorStylesOptionGroup editorStylesOptionGroup = (IEditorStylesOptionGroup)service.StartEditGroup(this.GetOptionGroupId());
			if (editorStylesOptionGroup == null)
			{
				return;
			}
			if (delta > 0)
			{
				if (editorStylesOptionGroup.FontSize < 24f)
				{
					editorStylesOptionGroup.FontSize += 1f;
				}
			}
			else if (delta < 0)
			{
				if (editorStylesOptionGroup.FontSize > 6f)
				{
					editorStylesOptionGroup.FontSize -= 1f;
				}
			}
			else
			{
				editorStylesOptionGroup.FontSize = TextElement.DefaultFontSize;
			}
			service.FinishEditGroup(this.GetOptionGroupId(), true);
		}
		/// <summary>
		/// Marks display lines for rebuilding and refreshes the scrollbars after each vertical
		/// scroll.
		/// </summary>
		private void OnVerticalScroll(object sender, EventArgs e)
		{
			this.displayLines.UpdateNeeded();
			base.Scrolling.UpdateScroll(true);
		}
		/// <summary>
		/// Commands from the popup go to the parent editor, or to this control when there is no
		/// parent.
		/// </summary>
		private void ShowPopupMenu(Point pt)
		{
			ICommandTarget commandTarget = (this.ParentEditor != null) ? this.ParentEditor : (this as ICommandTarget);
			ServiceManager.CommandBars.ShowPopup(this.PopupMenuId, pt, commandTarget);
		}
		/// <summary>
		/// Surround applies only with the option enabled, a non-empty selection and a key that
		/// appears in surroundPairs.
		/// </summary>
		private bool TryGetSurroundPair(char ch, out char opposite)
		{
			opposite = '\0';
			return this.surroundSelection && base.Selection != null && !base.Selection.IsEmpty && this.surroundPairs.TryGetValue(ch, out opposite);
		}
		/// <summary>
		/// Undo is disabled so stepping over the auto-inserted close char leaves no undo step. The
		/// pending char is cleared in finally even if moving throws.
		/// </summary>
		private void SkipPendingCloseChar()
		{
			IUndo source = this.Source;
			source.DisableUndo();
			try
			{
				this.Selection.Clear();
				this.MoveCharRight();
			}
			finally
			{
				source.EnableUndo();
				this.pendingCloseChar = '\0';
			}
		}
		/// <summary>
		/// The selection is captured before base.ProcessKeyPress replaces it with the typed opening
		/// character. For a stream selection "abc" and the key '(', the result is "(abc)" with
		/// "abc" selected and ')' pending.
		/// </summary>
		private void SurroundSelectedText(char ch, char opposite)
		{
			CustomSyntaxEdit.SurroundState state = new CustomSyntaxEdit.SurroundState();
			state.owner = this;
			state.closeChar = opposite;
			CustomTextSource customTextSource = (CustomTextSource)this.Source;
			Rectangle selectionRect = this.Selection.SelectionRect;
			SelectionType selectionType = this.Selection.SelectionType;
			int max;
			IList<string> list = this.GetSelectedLines(out max);
			base.ProcessKeyPress(ch);
			// If any block row is empty or whitespace, GetSelectedLines returns null, and only the
			// typed character remains, with no surround.
			if (list == null)
			{
				return;
			}
			// The reinsertion and selection restore form one compound undo action.
			customTextSource.StartCompoundAction(TextEditorSR.UndoActionSurroundSelection);
			try
			{
				// Block mode reinserts each row's text plus the close char, one column after the
				// block's left edge on successive lines. The block width becomes the widest row.
				if (selectionType == SelectionType.Block)
				{
					state.startColumn = selectionRect.X;
					state.startLine = selectionRect.Y;
					list.ForEach(new Action<string>(state.AppendLineAt));
					selectionRect.Width = max;
				}
				else
				{
					// Stream mode inserts the original text and close char at the caret after the
					// typed character. Multi-line selections reduce the width by one.
					this.InsertBlock(string.Format("{0}{1}", list[0], state.closeChar));
					selectionRect.Width -= ((selectionRect.Height > 0) ? 1 : 0);
				}
				// Shifts the restored selection one column right, past the opening character, with
				// the caret at its bottom-right.
				selectionRect.X++;
				this.MoveTo(selectionRect.Right, selectionRect.Bottom);
				this.Selection.SetSelection(selectionType, selectionRect);
				// Only differing pairs leave a pending close char. Quotes and backticks do not,
				// since typing the same character again should insert it.
				if (ch != state.closeChar)
				{
					this.pendingCloseChar = state.closeChar;
				}
			}
			finally
			{
				customTextSource.FinishCompoundAction();
			}
		}

		private void InsertSurrounded(string src, char opposite, int nextX, int nextY)
		{
			this.MoveTo(nextX + 1, nextY);
			this.Insert(string.Format("{0}{1}", src, opposite));
		}
		/// <summary>
		/// A stream selection returns its whole text as one item with max 0. A block returns each
		/// row's substring starting at Left with width Width, cut to the line end, and max is the
		/// widest substring.
		/// </summary>
		private IList<string> GetSelectedLines(out int max)
		{
			max = 0;
			if (this.Selection.SelectionType == SelectionType.Stream)
			{
				return new string[] { this.Selection.SelectedText };
			}
			Rectangle selectionRect = this.Selection.SelectionRect;
			List<string> list = new List<string>(selectionRect.Height + 1);
			for (int i = selectionRect.Top; i <= selectionRect.Bottom; i++)
			{
				string text = this.Lines[i];
				// Rows shorter than the block's right edge are truncated. For example, Left 4,
				// Width 6 and line length 7 give 3 characters.
				int num = ((selectionRect.Right > text.Length) ? (text.Length - selectionRect.Left) : selectionRect.Width);
				string text2;
				// A row with no characters in the block, or only whitespace, makes the whole
				// result null, which cancels surrounding.
				if (num <= 0 || string.IsNullOrWhiteSpace(text2 = text.Substring(selectionRect.Left, num)))
				{
					return null;
				}
				max = Math.Max(max, num);
				list.Add(text2);
			}
			return list;
		}
		/// <summary>
		/// Does nothing without a parent editor. A parent with no marker collection is logged and
		/// left unsubscribed.
		/// </summary>
		private void SubscribeMarkers(bool subscribe)
		{
			if (this.ParentEditor == null)
			{
				return;
			}
			if (this.ParentEditor.Markers == null)
			{
				Devart.Shell.Common.Tracer.WriteErrorLine(string.Format("{0} does not provide a markers collection. ScrollAnnotations disabled.", this.ParentEditor));
				return;
			}
			if (subscribe)
			{
				this.ParentEditor.Markers.TextMarkerAdded += this.OnTextMarkerAdded;
				this.ParentEditor.Markers.TextMarkerDeleted += this.OnTextMarkerDeleted;
				this.ParentEditor.Markers.TextMarkerChanged += this.OnTextMarkerChanged;
				return;
			}
			this.ParentEditor.Markers.TextMarkerAdded -= this.OnTextMarkerAdded;
			this.ParentEditor.Markers.TextMarkerDeleted -= this.OnTextMarkerDeleted;
			this.ParentEditor.Markers.TextMarkerChanged -= this.OnTextMarkerChanged;
		}
		/// <summary>
		/// Marker additions, deletions and changes are each forwarded to the object returned by
		/// EJ0HoOLgsNu.
		/// </summary>
		private void OnTextMarkerAdded(object sender, TextMarkerEventArgs e)
		{
			this.EJ0HoOLgsNu().AddTextMarker(e.TextMarker);
		}
		private void OnTextMarkerDeleted(object sender, TextMarkerEventArgs e)
		{
			this.EJ0HoOLgsNu().RemoveTextMarker(e.TextMarker);
		}
		private void OnTextMarkerChanged(object sender, TextMarkerChangedEventArgs e)
		{
			this.EJ0HoOLgsNu().UpdateTextMarker(e);
		}
		public virtual string CurrentText
		{
			get
			{
				return this.GetTextToSearchAtCursor();
			}
		}
		/// <summary>
		/// Prefers the document moniker from the parent's document view, then the caption of the
		/// hosting window, and returns null when neither exists.
		/// </summary>
		public string Moniker
		{
			get
			{
				string text = (this.ParentEditor as IDocumentViewControl)?.DocumentView?.Document?.Moniker;
				if (text == null)
				{
					IWindow windowFromControl = global::Devart.Shell.Common.Utils.MiscUtils.GetWindowFromControl(this);
					if (windowFromControl == null)
					{
						return null;
					}
					text = windowFromControl.Caption;
				}
				return text;
			}
		}
		public string DocumentView
		{
			get
			{
				return (this.ParentEditor as IDocumentViewControl)?.DocumentView?.Name;
			}
		}
		/// <summary>
		/// Returns Guid.Empty when no document can be found.
		/// </summary>
		public virtual Guid EditorFactoryId
		{
			get
			{
				return this.Document?.EditorFactoryId ?? Guid.Empty;
			}
		}
		/// <summary>
		/// Creates an engine that starts at the caret and keeps it for later FindNext calls. When
		/// searching in the selection, the engine's selection provider is kept so its bounds follow
		/// replacements.
		/// </summary>
		public virtual bool Find(IFindReplaceParameters parameters)
		{
			this.findEngine = this.CreateFindEngine(parameters, false);
			this.selectionLines = this.findEngine.Lines as CustomSyntaxEdit.SelectionLinesProvider;
			return this.FindNext();
		}
		/// <summary>
		/// Searches the whole context from the origin. Each match becomes a result at its start
		/// point, and the method returns true if there was any match.
		/// </summary>
		public virtual bool FindAll(IFindReplaceParameters parameters, ISearchResultSet resultsToFill)
		{
			IList<TextSpan> list = this.CreateFindEngine(parameters, true).FindAll();
			foreach (TextSpan textSpan in list)
			{
				resultsToFill.Add(this.CreateSearchResult(textSpan));
			}
			return list.Count > 0;
		}
		/// <summary>
		/// In incremental search mode it repeats the base incremental find. Otherwise it needs the
		/// engine from Find, which a user selection change discards, and returns false without one.
		/// </summary>
		public override bool FindNext()
		{
			if (base.InIncrementalSearch)
			{
				return this.FindNextIncremental();
			}
			if (this.findEngine == null)
			{
				return false;
			}
			TextSpan textSpan = this.findEngine.Find();
			bool flag = !textSpan.IsEmpty;
			if (flag)
			{
				this.HighlightMatch(textSpan);
			}
			return flag;
		}
		/// <summary>
		/// Moves the caret to the result's start without highlighting, then gives focus to the
		/// parent editor control.
		/// </summary>
		public virtual void GoToResult(ISearchResult result)
		{
			Devart.Shell.Common.SearchResult searchResult = (Devart.Shell.Common.SearchResult)result;
			this.NavigateToMatch(((TextAddress)searchResult).TextSpan, false);
			(this.ParentEditor as global::System.Windows.Forms.Control).Select();
		}
		public void HighlightMatch(TextSpan textSpan)
		{
			this.NavigateToMatch(textSpan, true);
		}
		/// <summary>
		/// All bookmark changes happen in one source update. Matches get a bookmark at their start
		/// with index int.MaxValue, the same kind ToggleBookmark creates, and the match count is
		/// returned.
		/// </summary>
		public virtual int MarkAll(IFindReplaceParameters parameters, bool clearBookmarks)
		{
			((ITextNotify)this.Source).BeginUpdate(UpdateReason.TextChanged);
			int num;
			try
			{
				if (clearBookmarks)
				{
					this.Source.BookMarks.ClearAllUnnumberedBookmarks();
				}
				IList<TextSpan> list = this.CreateFindEngine(parameters, true).FindAll();
				foreach (TextSpan textSpan in list)
				{
					this.Source.BookMarks.SetBookMark(textSpan.Start, 2147483647);
				}
				num = list.Count;
			}
			finally
			{
				this.Source.EndUpdate();
			}
			return num;
		}

		/// <summary>
		/// Returns 0 for read-only editors. Otherwise it finds and replaces repeatedly in one
		/// source update until the engine returns an empty span. Each result records the span as
		/// found, before replacement.
		/// </summary>
		public virtual int ReplaceAll(IFindReplaceParameters parameters, ISearchResultSet resultsToFill)
		{
			if (this.ReadOnly)
			{
				return 0;
			}
			this.Source.BeginUpdate();
			int num;
			try
			{
				FindTextByLinesEngine findTextByLinesEngine = this.CreateFindEngine(parameters, true);
				int num2 = 0;
				for (;;)
				{
					TextSpan textSpan = findTextByLinesEngine.Find();
					if (textSpan.IsEmpty)
					{
						break;
					}
					num2++;
					findTextByLinesEngine.Replace(textSpan);
					resultsToFill.Add(this.CreateSearchResult(textSpan));
				}
				num = num2;
			}
			finally
			{
				this.Source.EndUpdate();
			}
			return num;
		}
		/// <summary>
		/// Replaces only when the current selection equals the engine's last match text. An empty
		/// span makes the provider replace the selection, and navigatingToMatch keeps the resulting
		/// selection change from discarding the engine.
		/// </summary>
		public virtual bool ReplaceCurrent(IFindReplaceParameters parameters)
		{
			string text = ((this.findEngine != null) ? this.findEngine.LastMatch : null);
			if (this.ReadOnly || string.IsNullOrEmpty(text) || this.Selection.IsEmpty || this.Selection.SelectedText != text)
			{
				return false;
			}
			this.navigatingToMatch = true;
			bool flag;
			try
			{
				this.findEngine.Replace(TextSpan.Empty);
				flag = true;
			}
			finally
			{
				this.navigatingToMatch = false;
			}
			return flag;
		}
		/// <summary>
		/// Replace-all is offered only for editable text. Marking requires a visible gutter,
		/// matching ToggleBookmark.
		/// </summary>
		public virtual FindReplaceOperations SupportedOperations
		{
			get
			{
				FindReplaceOperations findReplaceOperations = FindReplaceOperations.Find | FindReplaceOperations.FindAll;
				if (!this.ReadOnly)
				{
					findReplaceOperations |= FindReplaceOperations.ReplaceAll;
				}
				if (base.Gutter.Visible)
				{
					findReplaceOperations |= FindReplaceOperations.Mark;
				}
				return findReplaceOperations;
			}
		}
		public virtual ITargetSelection TargetSelection
		{
			get
			{
				return this;
			}
		}
		public virtual void TrackResults(IList<ISearchResult> results)
		{
			this.resultsTracker.qAcUMlMkUjA(results);
		}
		/// <summary>
		/// Only a user-made, non-empty stream selection counts as a search target. Block selections
		/// and highlighted matches report empty.
		/// </summary>
		bool Devart.Shell.ITargetSelection.IsEmpty
		{
			get
			{
				return this.Selection.SelectionType != SelectionType.Stream || this.matchHighlighted || this.Selection.IsEmpty;
			}
		}
		public Rectangle ContentRect
		{
			get
			{
				return base.Selection.SelectionRect;
			}
		}
		/// <summary>
		/// Converts the selection's top-left corner and the point below its bottom-right corner to
		/// screen coordinates, so the height includes the last row.
		/// </summary>
		public Rectangle ScreenRect
		{
			get
			{
				Rectangle selectionRect = base.Selection.SelectionRect;
				Point point = base.PointToScreen(base.TextToScreen(selectionRect.Location));
				Point point2 = base.PointToScreen(base.TextToScreen(new Point(selectionRect.Right, selectionRect.Bottom + 1)));
				selectionRect = new Rectangle(point.X, point.Y, point2.X - point.X, point2.Y - point.Y);
				return selectionRect;
			}
		}
		public int ItemCount
		{
			get
			{
				return 1;
			}
		}
		public ITextSearchProvider NextTarget
		{
			get
			{
				return null;
			}
		}
		public ITextSearchProvider SearchTarget
		{
			get
			{
				return this.Source.ActiveEdit as ITextSearchProvider;
			}
		}
		/// <summary>
		/// A restart moves the caret to the document start. Search options are reset, and only the
		/// backward flag is added when requested.
		/// </summary>
		public void StartIncrementalSearch(IFindReplaceParameters parameters, bool backward, bool restart)
		{
			if (restart)
			{
				this.Position = Point.Empty;
			}
			this.SearchOptions = SearchOptions.None;
			if (backward)
			{
				this.SearchOptions |= SearchOptions.BackwardSearch;
			}
			base.StartIncrementalSearch(backward);
		}
		/// <summary>
		/// A multi-line selection yields an empty string. Without a selection, the base word at the
		/// caret is rejected if it is empty or starts with a delimiter.
		/// </summary>
		public override string GetTextToSearchAtCursor()
		{
			if (!base.Selection.IsEmpty)
			{
				if (base.Selection.SelectionRect.Top != base.Selection.SelectionRect.Bottom)
				{
					return string.Empty;
				}
				return base.Selection.SelectedText;
			}
			else
			{
				string textToSearchAtCursor = base.GetTextToSearchAtCursor();
				if (textToSearchAtCursor.Length <= 0 || this.Lines.IsDelimiter(textToSearchAtCursor[0]))
				{
					return string.Empty;
				}
				return textToSearchAtCursor;
			}
		}
		/// <summary>
		/// Expands a collapsed outline region at the match's top line (checked only when something
		/// is collapsed), then scrolls the span into view. Highlighting puts the caret at the end
		/// and sets a highlighted selection; otherwise the caret goes to the start.
		/// </summary>
		private void NavigateToMatch(TextSpan textSpan, bool highlight)
		{
			this.navigatingToMatch = true;
			try
			{
				if (base.Outlining.CollapsedCount > 0)
				{
					IOutlineRange outlineRange = base.DisplayLines.GetOutlineRange(textSpan.Top);
					if (outlineRange != null && !outlineRange.Visible)
					{
						outlineRange.Visible = true;
					}
				}
				this.EnsureRangeVisible(textSpan);
				base.Position = (highlight ? textSpan.End : textSpan.Start);
				if (highlight)
				{
					base.Selection.SetHighlightedSelection(SelectionType.Stream, new Rectangle(textSpan.Start, textSpan.Size));
					this.matchHighlighted = true;
				}
			}
			finally
			{
				this.navigatingToMatch = false;
			}
		}
		/// <summary>
		/// After a failure, a backward step restores the status and clears the failure, returning
		/// true, while forward typing is refused without searching. An empty search string resets
		/// the failure state.
		/// </summary>
		public override bool IncrementalSearch(string str, bool backward)
		{
			if (string.IsNullOrEmpty(base.IncrementalSearchString))
			{
				this.incrementalSearchFailed = false;
			}
			if (this.incrementalSearchFailed)
			{
				if (backward)
				{
					base.OnSourceStateChanged(NotifyState.IncrementalSearchChanged, 0, 0);
					this.incrementalSearchFailed = false;
					return true;
				}
				return false;
			}
			this.incrementalSearchFailed = false;
			// Wrap detection compares against the position before this step: the saved incremental
			// start for the first character, otherwise the current SearchPos.
			Point point = ((base.IncrementalSearchString.Length == 0) ? this.incrSearchPosition : this.SearchPos);
			bool flag = base.IncrementalSearch(str, backward);
			IFindReplaceController findReplaceController = ServiceManager.Container.Resolve<IFindReplaceController>(new object[0]);
			// Mirrors the incremental search string into the shared find/replace parameters.
			findReplaceController.Parameters.Pattern = base.IncrementalSearchString;
			if (this.HasPassedSearchStart(point))
			{
				this.searchPassedEnd = true;
			}
			if (flag)
			{
				base.OnSourceStateChanged(NotifyState.IncrementalSearchChanged, 0, 0);
			}
			else
			{
				// A miss shows the not-found status and blocks further forward steps until reset.
				this.incrementalSearchFailed = true;
				if (ServiceManager.StatusBar != null)
				{
					ServiceManager.StatusBar.SetText(string.Format(CultureInfo.CurrentCulture, StringsRes.IncrementalSearchStatus + " " + StringsRes.NotFoundStatus, base.IncrementalSearchString), true);
				}
			}
			return flag;
		}
		/// <summary>
		/// Does nothing if both ends are already visible. Otherwise it scrolls to the start, or to
		/// the end column on the start line when the end is hidden and the start is not left of the
		/// horizontal origin.
		/// </summary>
		private void EnsureRangeVisible(TextSpan range)
		{
			bool flag = base.DisplayLines.IsPointVisible(range.Start);
			bool flag2 = base.DisplayLines.IsPointVisible(range.End);
			if (flag && flag2)
			{
				return;
			}
			Point point = range.Start;
			if (!flag2 && range.Start.X >= base.Scrolling.WindowOriginX)
			{
				point.X = range.End.X;
			}
			base.MakeVisible(point, true);
		}
		/// <summary>
		/// Any selection change that NavigateToMatch or ReplaceCurrent did not cause drops the
		/// match highlight and discards the find engine and selection provider, so FindNext returns
		/// false until Find is called again.
		/// </summary>
		public void OnSelectionChangedInternal()
		{
			base.OnSelectionChanged();
			if (this.navigatingToMatch)
			{
				return;
			}
			this.matchHighlighted = false;
			this.selectionLines = null;
			this.findEngine = null;
		}
		/// <summary>
		/// Context searches (FindAll, MarkAll, ReplaceAll) drop the cached selection provider.
		/// Searches outside the selection read all editor lines from GetSearchStart. Selection
		/// searches reuse the cached provider or build one from the current selection.
		/// </summary>
		private FindTextByLinesEngine CreateFindEngine(IFindReplaceParameters parameters, bool searchContext)
		{
			if (searchContext)
			{
				this.selectionLines = null;
			}
			if (parameters.CurrentLookIn != LookInPlace.SelectedText)
			{
				return new FindTextByLinesEngine(new CustomSyntaxEdit.EditorLinesProvider(this), parameters, this.GetSearchStart(parameters, searchContext), searchContext);
			}
			return new FindTextByLinesEngine(this.selectionLines ?? new CustomSyntaxEdit.SelectionLinesProvider(this), parameters);
		}
		/// <summary>
		/// Results record a zero-length span at the match start and the full text of that line.
		/// </summary>
		private ISearchResult CreateSearchResult(TextSpan textSpan)
		{
			Point start = textSpan.Start;
			return new Devart.Shell.Common.SearchResult(this, new TextSpan(start, start), this.Lines[start.Y]);
		}
		/// <summary>
		/// incrSearchFlag is set only for this base Find call and is reset in finally.
		/// </summary>
		private bool FindNextIncremental()
		{
			this.incrSearchFlag = true;
			bool flag;
			try
			{
				flag = base.Find(base.IncrementalSearchString, this.SearchOptions, (Regex)null);
			}
			finally
			{
				this.incrSearchFlag = false;
			}
			return flag;
		}
		/// <summary>
		/// Adjusts only when caret-beyond-end-of-line navigation is enabled: the row is limited to
		/// the last line and the column to the line length. For example, caret column 12 on a
		/// 5-character line becomes 5.
		/// </summary>
		private Point ClampToText(Point pos)
		{
			if ((this.NavigateOptions & NavigateOptions.BeyondEol) == NavigateOptions.None)
			{
				return pos;
			}
			pos.Y = Math.Min(pos.Y, this.Lines.Count - 1);
			int length = this.Lines[pos.Y].Length;
			pos.X = Math.Min(pos.X, length);
			return pos;
		}
		/// <summary>
		/// Context searches start at the origin. A highlighted regex match restarts from the
		/// selection start. Other searches start from the caret, clamped to the text.
		/// </summary>
		private Point GetSearchStart(IFindReplaceParameters parameters, bool searchContext)
		{
			if (searchContext)
			{
				return Point.Empty;
			}
			if (this.matchHighlighted && ((Enum)parameters.Options).HasFlag(FindReplaceOptions.RegularExpression))
			{
				return base.Selection.SelectionRect.Location;
			}
			return this.ClampToText(base.Position);
		}
		/// <summary>
		/// Forward search: true when the start point lies strictly after the new SearchPos, meaning
		/// the search wrapped; for example, start (5,3) and position (2,1). Backward search: true
		/// when the start lies strictly before the new position.
		/// </summary>
		private bool HasPassedSearchStart(Point pointStart)
		{
			if ((this.SearchOptions & SearchOptions.BackwardSearch) == SearchOptions.None)
			{
				return pointStart.Y > this.SearchPos.Y || (pointStart.Y == this.SearchPos.Y && pointStart.X > this.SearchPos.X);
			}
			return pointStart.Y <= this.SearchPos.Y && (pointStart.Y != this.SearchPos.Y || pointStart.X < this.SearchPos.X);
		}
		/// <summary>
		/// Splitter buttons use shell image-list images and sizes. UpdateFlat is skipped while
		/// Owner is null.
		/// </summary>
		private class ImageScrolling : global::VelneNo.Editor.Scrolling
		{
			public override void UpdateFlat()
			{
				if (base.Owner != null)
				{
					base.UpdateFlat();
				}
			}
			public ImageScrolling(global::VelneNo.Editor.ISyntaxEdit owner) : base(owner)
			{
				this.horizontalSplitterImage = ServiceManager.Images.GetImageIndex(227);
				this.verticalSplitterImage = ServiceManager.Images.GetImageIndex(226);
			}
			protected override global::VelneNo.Editor.IScrollingButton CreateSplitterButton(bool vertical)
			{
				global::VelneNo.Editor.IScrollingButton scrollingButton = base.CreateSplitterButton(vertical);
				scrollingButton.Button.ImageList = ServiceManager.Images.Images;
				scrollingButton.Button.ImageIndex = (vertical ? this.verticalSplitterImage : this.horizontalSplitterImage);
				scrollingButton.Button.Height = ServiceManager.Images.ImageSize.Height;
				scrollingButton.Button.Width = ServiceManager.Images.ImageSize.Width;
				return scrollingButton;
			}
			private readonly int horizontalSplitterImage;
			private readonly int verticalSplitterImage;
		}
		/// <summary>
		/// Gives the find engine read access to all editor lines. The indexer setter ignores
		/// writes, so edits go through Replace. The range runs from the origin to the end of the
		/// last line.
		/// </summary>
		private class EditorLinesProvider : ITextByLinesProvider
		{
			public EditorLinesProvider(CustomSyntaxEdit owner)
			{
				this.editor = owner;
			}
			public string this[int index]
			{
				get
				{
					return this.editor.Lines[index];
				}
				set
				{
				}
			}
			public virtual Point End
			{
				get
				{
					int num = this.editor.Lines.Count - 1;
					return new Point(this.editor.Lines[num].Length, num);
				}
			}
			public virtual Point Start
			{
				get
				{
					return Point.Empty;
				}
			}
			/// <summary>
			/// Hidden lines are collected once, on first use. The cursor only moves forward, so
			/// callers must ask for indexes in non-decreasing order over an ascending list.
			/// </summary>
			public bool IsLineHidden(int index)
			{
				if (this.hiddenLines == null)
				{
					this.hiddenLines = this.CollectHiddenLines();
				}
				while (this.hiddenLineIndex < this.hiddenLines.Count && this.hiddenLines[this.hiddenLineIndex] < index)
				{
					this.hiddenLineIndex++;
				}
				return this.hiddenLineIndex < this.hiddenLines.Count && this.hiddenLines[this.hiddenLineIndex] == index;
			}
			/// <summary>
			/// An empty span replaces the current selection. Otherwise the span's block is deleted,
			/// the caret moves to its start and the text is inserted there. Either way, the
			/// affected top line's new text is returned.
			/// </summary>
			public virtual string Replace(string s, TextSpan textRange)
			{
				if (textRange.IsEmpty)
				{
					this.ReplaceSelection(s);
				}
				else
				{
					this.editor.DeleteBlock(textRange.ToRect());
					this.editor.Position = textRange.Start;
					this.editor.InsertBlock(s);
				}
				return this[this.GetSelectionTopLine(textRange)];
			}
			protected int GetSelectionTopLine(TextSpan textRange)
			{
				if (!textRange.IsEmpty)
				{
					return textRange.Top;
				}
				return this.editor.Selection.SelectionRect.Top;
			}
			private void ReplaceSelection(string s)
			{
				this.editor.Source.BeginUpdate();
				this.editor.Selection.BeginUpdate();
				try
				{
					this.editor.Selection.Delete();
					this.editor.InsertBlock(s);
				}
				finally
				{
					this.editor.Selection.EndUpdate();
					this.editor.Source.EndUpdate();
				}
			}
			/// <summary>
			/// The number of hidden lines is the text line count minus the display line count. When
			/// that is zero or negative, as with wrapping, the list is empty. Otherwise every line
			/// from start to end of each collapsed outline range is listed.
			/// </summary>
			private List<int> CollectHiddenLines()
			{
				int num = this.editor.Lines.Count - this.editor.DisplayLines.Count;
				if (num <= 0)
				{
					return new List<int>(0);
				}
				List<int> list = new List<int>(num + 1);
				List<IRange> list2 = new List<IRange>();
				this.editor.DisplayLines.GetOutlineRanges(list2);
				foreach (IRange range in list2)
				{
					IOutlineRange outlineRange = range as IOutlineRange;
					if (outlineRange != null && !outlineRange.Visible)
					{
						for (int i = range.StartPoint.Y; i <= range.EndPoint.Y; i++)
						{
							list.Add(i);
						}
					}
				}
				return list;
			}
			protected CustomSyntaxEdit editor;
			private List<int> hiddenLines;
			private int hiddenLineIndex;
		}
		/// <summary>
		/// Limits the search to the bounds the selection had when the provider was built, and keeps
		/// them across selection changes made by replacements.
		/// </summary>
		private class SelectionLinesProvider : CustomSyntaxEdit.EditorLinesProvider
		{
			public SelectionLinesProvider(CustomSyntaxEdit owner) : base(owner)
			{
				Rectangle selectionRect = owner.Selection.SelectionRect;
				this.range = new TextSpan(selectionRect.Location, new Point(selectionRect.Right, selectionRect.Bottom));
			}
			public override Point End
			{
				get
				{
					return this.range.End;
				}
			}
			public override Point Start
			{
				get
				{
					return this.range.Start;
				}
			}
			/// <summary>
			/// When replacing on the bottom line of the range, the line-length change is applied to
			/// the range end. For example, a 20-character line that grows to 22 extends the range
			/// by 2 columns.
			/// </summary>
			public override string Replace(string s, TextSpan textRange)
			{
				int num = this.GetSelectionTopLine(textRange);
				int num2 = 0;
				if (num == this.range.Bottom)
				{
					num2 = this[num].Length;
				}
				string text;
				try
				{
					text = base.Replace(s, textRange);
				}
				finally
				{
					if (num2 != 0)
					{
						num2 = this[num].Length - num2;
						this.range = this.range.Increase(num2, 0);
					}
				}
				return text;
			}
			private TextSpan range;
		}
		/// <summary>
		/// Carries the surround parameters into List.ForEach. Each AppendLineAt call inserts one
		/// block row and advances startLine, so the rows land on consecutive lines from the top.
		/// </summary>
		private sealed class SurroundState
		{
			internal void AppendLineAt(string s)
			{
				CustomSyntaxEdit editor = this.owner;
				string text = s;
				char opposite = this.closeChar;
				int column = this.startColumn;
				int line = this.startLine;
				this.startLine = line + 1;
				editor.InsertSurrounded(text, opposite, column, line);
			}
			public CustomSyntaxEdit owner;
			public char closeChar;
			public int startColumn;
			public int startLine;
		}
	}
}
