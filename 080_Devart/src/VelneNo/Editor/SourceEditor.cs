/*
 * Keeps an editor's lines and routes every change through nested BeginEdit/EndEdit calls; the
 * outermost EndEdit recomputes the modified state, clears redo history after a new change,
 * schedules reparsing and raises one change notification. Editing methods write the buffer with
 * internalEditCount raised, record an undo item, mark dirty lines and call OnTextEdited to shift
 * markers, tokens, spans and stacked carets around the caret. UndoLastAction serves both undo and
 * redo: toggling redoing swaps the list AddUndo writes to, so each replayed item records its
 * inverse on the other list. Parsing chains line states and also drives link colouring, spell
 * checking and bracket indexing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;
using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
	/// <summary>
	/// Holds the text of an editor together with its undo history, syntax colouring and bracket state.
	/// </summary>
	[ToolboxBitmap(typeof(SourceEditor), "Images.TextSource.bmp")]
	internal partial class SourceEditor : Component, ITextSource, IEditOperations, IUndoOperations, INavigation, ILineStorage, IFileStorage, ISyntaxOwner, IDocumentNotifier, IDocumentListener, ICaretTracker, IBracketMatcher, IEditorDocument, ILink, ILineStyles, ITextStyle, ISnapshotProvider
	{
		#region Fields

		/// <summary>
		/// The line store that every edit reads and writes. Initialize registers this object as its
		/// listener and the finalizer removes it; SetDocument assigns into it rather than replacing
		/// the field, so that registration stays in place.
		/// </summary>
		private IEditorSettings		buffer;
		private ArrayList			pendingLines;
		private EditorHost2			highlightService;
		private TrackedCellGrid		markerLayer;
		private MarkerList			selectionLayer;
		/// <summary>
		/// Link tokens painted with TokenKind.Hyperlink; UpdateTokenHighlights rebuilds them after
		/// a reparse, BeginEdit unpaints those on the caret line, and OnTextEdited and
		/// RemoveMarkersInRect keep their positions in step with edits.
		/// </summary>
		private TokenList			tokens;
		/// <summary>
		/// Linked spans painted with TokenKind.Error2; only the first span of each text is painted,
		/// and leaving the active span copies its text into the other spans with the same Text.
		/// </summary>
		private SpanCollection		tagSpans;
		private TagSpan				activeSpan;
		/// <summary>
		/// While zero, an edit touching any span (on the caret line in OnTextEdited, inside the
		/// rectangle in RemoveMarkersInRect) clears the whole span collection; a non-zero value
		/// keeps spans alive through edits.
		/// </summary>
		private int					suspendDepth;
		/// <summary>
		/// Created on first use by ScheduleParse; its tick runs the delayed full reparse through
		/// OnDelayedRefresh.
		/// </summary>
		private Timer				parseTimer;
		private Point				caret;
		/// <summary>
		/// When set, InsertText, DeleteCharsRight, InsertLines, DeleteRectangle, SplitLine,
		/// JoinWithNextLine and the methods built on them return false without touching the text,
		/// and UndoLastAction does nothing.
		/// </summary>
		private bool				locked;
		private bool				readOnlyMode;
		/// <summary>
		/// Whether the text differs from the last save point; EndEdit recomputes it from the undo
		/// history, and GetOverwriteFlag and SetOverwriteFlag read and write it.
		/// </summary>
		private bool				modified;
		/// <summary>
		/// Raised around the editor's own buffer writes. OnBufferChanged only acts while it is
		/// zero, so only changes made to the buffer from elsewhere clear undo history and count as
		/// a reload.
		/// </summary>
		private int					internalEditCount;
		private bool				autoIndentOff;
		/// <summary>
		/// Character cap on the whole text, enforced by TruncateToMaxLength and SplitLine; zero or
		/// less means no cap. GetTabWidth and SetTabWidth read and write this field.
		/// </summary>
		private int					maxLength;
		/// <summary>
		/// While positive, OnTextEdited returns at once, so listeners are not told and markers,
		/// tokens, spans and stacked carets are not shifted.
		/// </summary>
		private int					notifySuspendCount;
		/// <summary>
		/// Nesting depth of BeginEdit/EndEdit. Per-edit state is reset only when BeginEdit is
		/// entered at depth zero, and the closing work in EndEdit runs only when the depth returns
		/// to zero.
		/// </summary>
		private int					editDepth;
		/// <summary>
		/// Flags gathered during the outermost edit; EndEdit reads them to decide redo clearing,
		/// modified state, parsing and whether to raise Notification.
		/// </summary>
		private EditEventKind		editState;
		/// <summary>
		/// Lines before this index count as parsed by ParseToLine; EndEdit lowers it to the first
		/// changed line, and ResetHighlighting sets it to zero.
		/// </summary>
		private int					parsedLine;
		/// <summary>
		/// Caret at the start of the outermost edit; EndEdit compares it with the caret to set
		/// CaretMoved, to parse at once on a line change, and to find the line whose spelling check
		/// was deferred.
		/// </summary>
		private Point				editStartCaret;
		/// <summary>
		/// Area of the last block inserted with select set; emptied by each outermost BeginEdit.
		/// </summary>
		private Rectangle			lastInsertRect;
		private int					editStartLineCount;
		/// <summary>
		/// Flags for the next undo item. BeginEdit sets GroupStart and AddUndo resets it to None
		/// after each item, so only the first item of an outermost edit carries GroupStart.
		/// </summary>
		private UndoItemFlags		undoItemFlags;
		/// <summary>
		/// Action of the outermost edit, stored in each undo item so UndoLastAction can group items
		/// of one kind.
		/// </summary>
		private EditAction			currentAction;
		/// <summary>
		/// Positions saved by PushCaret; OnTextEdited shifts every entry with the same edit point
		/// and deltas, so a caret restored after several edits still refers to the same text.
		/// </summary>
		private ArrayList			caretStack;
		/// <summary>
		/// Set by any request to start the parse timer and cleared by RefreshView, so a pending
		/// request survives until a reparse actually runs.
		/// </summary>
		private bool				needsReparse;
		/// <summary>
		/// Whether the parse timer was running when the outermost non-navigation edit began;
		/// EndEdit then restarts it even without a text change.
		/// </summary>
		private bool				timerWasActive;
		/// <summary>
		/// Raised with EditEventArgs for each edit from OnTextEdited, with RegionEventArgs before
		/// DeleteRectangle removes text, and with EventArgs.Empty once per outermost edit that
		/// changed anything.
		/// </summary>
		private event EventHandler	Notification;
		/// <summary>
		/// CellContext items, newest last; UndoLastAction pops from the end and replays each item's
		/// inverse.
		/// </summary>
		private ArrayList			undoList;
		private ArrayList			redoList;
		/// <summary>
		/// Selects which list AddUndo writes to and GetActiveUndoList returns; UndoLastAction and
		/// RedoLastAction each toggle it so replayed items land on the opposite list.
		/// </summary>
		private bool				redoing;
		/// <summary>
		/// Maximum undo items; zero means unlimited.
		/// </summary>
		private int					undoLimit;
		/// <summary>
		/// While positive AddUndo records nothing; InsertText raises it around its caret advance
		/// during undo.
		/// </summary>
		private int					undoSuppressCount;
		/// <summary>
		/// Stored as each undo item's Index; a non-zero level keeps UndoLastAction from stopping
		/// where the action kind changes or after a group start.
		/// </summary>
		private int					groupEditLevel;
		/// <summary>
		/// Maps a line number to whether every recorded change on it carries SavePoint; built
		/// lazily by TryGetUndoFlag and dropped by EndEdit when text or modified state changes.
		/// </summary>
		private Hashtable			undoFlagCache;
		private IComparer			flagComparer;
		private SyntaxDefinition	syntax;
		/// <summary>
		/// Index of the last line passed to ParseLine; GetChangeCount returns it.
		/// </summary>
		private int					lastParsedLine;
		private bool				colorizeLinks;
		/// <summary>
		/// Argument objects created once and refilled for every LinkCheck or WordCheck raise, so a
		/// handler sees them change on the next call.
		/// </summary>
		private NameChangedEventArgs	wordCheckArgs;
		private Hashtable			wordChars;
		private event ContentChangedHandler LinkCheck;
		private bool				spellCheck;
		private ItemChangedEventArgs	spellCheckArgs;
		private Hashtable			separators;
		private event LineChangedHandler WordCheck;
		/// <summary>
		/// None turns off bracket indexing and matching; the Enabled, AdjacentOnly and
		/// TemporaryHighlight bits are tested in SetBracketMode and MatchBracketAt.
		/// </summary>
		private PenStyle			bracketMode;
		/// <summary>
		/// Per-line positions of opening and closing bracket characters, filled by IndexBrackets
		/// during parsing and searched by MatchBracketAt.
		/// </summary>
		private LineMarkerIndex		bracketIndex;
		/// <summary>
		/// Regions painted as TokenKind.Decorated until the bracket timer fires or ResetSelection
		/// runs; ParseToLine repaints them because parsing sets new styles.
		/// </summary>
		private Rectangle[]			highlightRects;
		private Timer				bracketTimer;

		private string				caption				= string.Empty;
		private TextAppearance		selectionMode		= Defaults.DefaultWrapFlags;
		private TextAlignment		cursorMode			= Defaults.DefaultBorderFlags;
		/// <summary>
		/// Range of lines touched by the outermost edit; -1 means none yet. MarkRangeDirty widens
		/// it and EndEdit uses the first value to lower parsedLine.
		/// </summary>
		private int					firstChangedLine	= -1;
		private int					lastChangedLine		= -1;
		private FontChoice			editFlags			= Defaults.DefaultPaintFlags;
		/// <summary>
		/// Index in the active undo list of the last item present at the save point; -1 means the
		/// save point is not in the undo list.
		/// </summary>
		private int					savedUndoIndex		= -1;
		/// <summary>
		/// Extra items dropped once the undo limit is reached, so trimming does not happen on every
		/// new item.
		/// </summary>
		private int					undoTrimCount		= 16;
		/// <summary>
		/// Caret position whose word CheckSpelling skipped while it was being typed; (-1,-1) means
		/// none.
		/// </summary>
		private Point				spellCheckSkipPos	= new Point(-1, -1);
		/// <summary>
		/// Bracket characters indexed by IndexBrackets; a mark stores the character's index in one
		/// of these arrays.
		/// </summary>
		private char[]				openBrackets		= Defaults.OpenBrackets;
		private char[]				closeBrackets		= Defaults.CloseBrackets;
		/// <summary>
		/// Current matched pair; (-1,-1) means no match, and PaintRange ignores such negative
		/// lines.
		/// </summary>
		private Point				openBracketPos		= new Point(-1, -1);
		private Point				closeBracketPos		= new Point(-1, -1);
		private string				lastInsertedText	= string.Empty;

		#endregion

		#region Constructors

		/// <summary>
		/// Adds this component to the container after default initialisation, so the container owns
		/// it.
		/// </summary>
		public SourceEditor(IContainer container) : this()
		{
			container.Add(this);
		}

		public SourceEditor()
		{
			this.Initialize();
		}

		/// <summary>
		/// Stops and disposes both timers, empties undo and redo, and unregisters from the buffer.
		/// </summary>
		~SourceEditor()
		{
			if (parseTimer != null)
			{
				parseTimer.Enabled = false;
				parseTimer.Dispose();
			}
			if (this.bracketTimer != null)
			{
				this.bracketTimer.Enabled = false;
				this.bracketTimer.Dispose();
			}
			ClearUndoStack();
			ClearRedoStack();
			buffer.RemoveListener(this);
		}

		/// <summary>
		/// Creates the buffer with this editor as owner and listener, plus empty undo, redo and
		/// caret stacks, marker layers, token and span lists and the bracket index.
		/// </summary>
		private void Initialize()
		{
			buffer = new IEditorSettings(this);
			buffer.AddListener(this);
			undoList = new ArrayList();
			redoList = new ArrayList();
			pendingLines = new ArrayList();
			caretStack = new ArrayList();
			caret = new Point(0, 0);
			this.lastInsertedText = string.Empty;
			markerLayer = new TrackedCellGrid(this);
			selectionLayer = new MarkerList(this);
			tokens = new TokenList();
			tagSpans = new SpanCollection();
			this.bracketIndex = new LineMarkerIndex();
			flagComparer = new FlagComparer();
			wordCheckArgs = new NameChangedEventArgs("", false);
			spellCheckArgs = new ItemChangedEventArgs("", true, -1);
			CommonInitializer.Initialize();
		}

		#endregion

		#region Parsing

		/// <summary>
		/// Tick handler of the parse timer; disabling the timer first makes it fire once per
		/// scheduling.
		/// </summary>
		protected void OnDelayedRefresh(object sender, EventArgs e)
		{
			this.StopParseTimer();
			if (this.CanPaste()) RefreshView();
		}

		/// <summary>
		/// startTimer restarts the parse timer, but only when the highlighter has some option set
		/// and either a reload or syntax change happened or SyncParse is off. parseNow reparses
		/// synchronously when a request is pending and SyncParse is on; so with SyncParse on, an
		/// ordinary text edit waits until the caret changes line or the line count changes.
		/// </summary>
		private void ScheduleParse(bool startTimer, bool parseNow)
		{
			needsReparse |= startTimer;
			if (startTimer)
			{
				this.StopParseTimer();
				if (this.CanPaste() && ((editState & EditEventKind.Reloaded) != 0 || (editState & EditEventKind.SyntaxChanged) != 0 || !this.CanIndent()))
				{
					if (parseTimer == null)
					{
						parseTimer = new Timer();
						parseTimer.Enabled = false;
						parseTimer.Interval = Defaults.DelayMs;
						parseTimer.Tick += new EventHandler(this.OnDelayedRefresh);
					}
					parseTimer.Enabled = true;
				}
			}
			if (parseNow && needsReparse && this.CanIndent())
			{
				this.StopParseTimer();
				RefreshView();
			}
		}

		private void StopParseTimer()
		{
			if (parseTimer != null) parseTimer.Enabled = false;
		}

		/// <summary>
		/// Walks backwards so RemoveAt does not shift entries still to be visited; removes and
		/// unpaints only tokens that start on the given line.
		/// </summary>
		private void ClearTokenHighlights(IList list, int line)
		{
			for (int i = list.Count - 1; i >= 0; i--)
			{
				LineEntry token = (LineEntry)list[i];
				if (token.GetStart().Y == line)
				{
					this.PaintRegion(new Rectangle(token.GetStart(), token.GetSize()), TokenKind.Hyperlink, false);
					list.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Unpaints every token but leaves the list intact; callers clear or rebuild it afterwards.
		/// </summary>
		private void ClearTokenHighlights(IList list)
		{
			foreach (LineEntry token in list)
				this.PaintRegion(new Rectangle(token.GetStart(), token.GetSize()), TokenKind.Hyperlink, false);
		}

		/// <summary>
		/// Asks the highlighter for the current link tokens, sorted. Old tokens that match a new
		/// one by start and tag leave the old list first, so only stale tokens are unpainted. Lines
		/// up to the last new token are parsed before painting, then copies of the new tokens
		/// become the stored list.
		/// </summary>
		private void UpdateTokenHighlights()
		{
			ISyntaxHighlighter highlighter = (ISyntaxHighlighter)GetSyntaxService();
			TokenList found = new TokenList();
			highlighter.CollectTokens(found);
			found.Sort();
			foreach (LineEntry token in found)
			{
				int index;
				if (tokens.TryFindToken(token.GetStart(), true, out index) && ((LineEntry)tokens[index]).GetSpan().GetTag().Equals(token.GetSpan().GetTag()))
					tokens.RemoveAt(index);
			}
			if (found.Count > 0) ParseToLine(Math.Min(((LineEntry)found[found.Count - 1]).GetStart().Y, buffer.Count - 1));
			this.ClearTokenHighlights(tokens);
			foreach (LineEntry token in found)
				this.PaintRegion(new Rectangle(token.GetStart(), token.GetSize()), TokenKind.Hyperlink, true);
			tokens.Clear();
			foreach (LineEntry token in found)
			{
				LineEntry copy = new TextToken(token.GetStart(), token.GetText(), token.GetCategory());
				copy.GetSpan().SetTag(token.GetSpan().GetTag());
				tokens.Add(copy);
			}
		}

		/// <summary>
		/// Runs inside an Update edit so all repainting from the reparse is reported once at
		/// EndEdit, with Repaint, OutlineChanged and Parsed added.
		/// </summary>
		private void Reparse()
		{
			BeginEdit(EditAction.Update);
			try
			{
				ISyntaxHighlighter highlighter = (ISyntaxHighlighter)GetSyntaxService();
				highlighter.Attach(GetDocument());
				highlighter.ReparseText();
				if (this.CanFormat()) this.UpdateTokenHighlights();
				editState |= EditEventKind.Repaint | EditEventKind.OutlineChanged | EditEventKind.Parsed;
			}
			finally
			{
				EndEdit();
			}
		}

		#endregion

		#region Spans

		/// <summary>
		/// Returns only text on the span's start line: the part up to the end column when the span
		/// is on one line, otherwise the rest of that line. Example: on "hello world" a span from
		/// column 6 to 11 gives "world"; a start column outside the line gives an empty string.
		/// </summary>
		private string GetSpanText(TagSpan span)
		{
			ITextBuffer document = GetDocument();
			Point start = span.GetStart();
			string text = document.GetLineText(start.Y);
			if (span.GetStart().X >= 0 && span.GetStart().X < text.Length)
			{
				if (span.GetEnd().Y == span.GetStart().Y)
				{
					if (span.GetStart().X > span.GetEnd().X) return string.Empty;
					return text.Substring(span.GetStart().X, Math.Min(span.GetEnd().X, text.Length) - span.GetStart().X);
				}
				return text.Substring(span.GetStart().X);
			}
			return string.Empty;
		}

		/// <summary>
		/// Deletes the span's characters on one line, or the rest of the start line for a
		/// multi-line span (DeleteCharsRight clamps int.MaxValue to the line), then inserts the new
		/// text at the span start.
		/// </summary>
		private void SetSpanText(TagSpan span, string text)
		{
			BeginEdit(EditAction.Insert);
			try
			{
				MoveCaretToPoint(span.GetStart());
				DeleteCharsRight(span.GetEnd().Y == span.GetStart().Y ? span.GetEnd().X - span.GetStart().X : int.MaxValue);
				InsertText(text);
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// Copies the span's text into every other span with the same Text whose content differs.
		/// The caret is pushed on the caret stack so OnTextEdited shifts it with each edit, and it
		/// is restored afterwards; the whole sync is one Insert edit.
		/// </summary>
		private void SyncLinkedSpans(TagSpan span)
		{
			int saved = PushCaret(GetCaretPosition());
			BeginEdit(EditAction.Insert);
			try
			{
				string text = this.GetSpanText(span);
				for (int i = tagSpans.Count - 1; i >= 0; i--)
				{
					TagSpan other = (TagSpan)tagSpans[i];
					if (other != span && other.Text == span.Text && this.GetSpanText(other) != text)
						this.SetSpanText(other, text);
				}
			}
			finally
			{
				SetCaretPosition(PopCaret(saved));
				EndEdit();
			}
		}

		/// <summary>
		/// Marks lines from the start of the first span to the end of the last span for repaint
		/// without counting as a text change.
		/// </summary>
		private void InvalidateSpans()
		{
			if (tagSpans.Count > 0)
			{
				BeginEdit(EditAction.Update);
				try
				{
					MarkRangeDirty(((CellRange)tagSpans[0]).GetStart().Y, ((CellRange)tagSpans[tagSpans.Count - 1]).GetEnd().Y, false);
					editState |= EditEventKind.Repaint;
				}
				finally
				{
					EndEdit();
				}
			}
		}

		protected internal LineEntry GetTokenAt(int x, int y)
		{
			int index;
			if (!tokens.TryFindToken(new Point(x, y), false, out index)) return null;
			return tokens[index] as LineEntry;
		}

		protected internal IList GetTokens()
		{
			return tokens;
		}

		/// <summary>
		/// Unpaints every span's Error2 style before emptying the collection, so no stale styles
		/// remain on the lines.
		/// </summary>
		protected internal void ClearSpans()
		{
			foreach (CellRange span in tagSpans)
				this.PaintRegion(new Rectangle(span.GetStart(), new Size(span.GetEnd().X - span.GetStart().X, span.GetEnd().Y - span.GetStart().Y)), TokenKind.Error2, false);
			tagSpans.Clear();
		}

		protected internal TagSpan GetSpanAt(Point position)
		{
			int index;
			if (!tagSpans.LocateAt(position, false, out index)) return null;
			return tagSpans[index] as TagSpan;
		}

		protected internal bool IsFirstSpanAt(Point position)
		{
			int index;
			if (tagSpans.LocateAt(position, false, out index)) return tagSpans.IsFirstOfText(index);
			return false;
		}

		#endregion

		#region Positions

		protected internal Point AdvancePosition(Point start, int length)
		{
			int count = buffer.Count;
			int lineLength = 0;
			Point result = start;
			while (length > 0)
			{
				if (start.Y < count)
				{
					lineLength = result.Y < count ? buffer.GetLineLength(result.Y) : 0;
					if (result.Y == start.Y) lineLength -= start.X;
					lineLength = Math.Max(lineLength, 0);
				}
				if (length > lineLength)
					result.Y += 1;
				else
				{
					result.X = length;
					if (start.Y == result.Y) result.X += start.X;
					break;
				}
				length -= lineLength + 2;
				if (length <= 0 && start.Y != result.Y) result.X = Math.Max(length, 0);
			}
			return result;
		}

		public int PointToOffset(Point position)
		{
			return buffer.PointToOffset(position);
		}

		public Point OffsetToPoint(int offset)
		{
			return buffer.OffsetToPoint(offset);
		}

		/// <summary>
		/// GetCharIndex and GetCharPosition forward to the same buffer conversions as PointToOffset
		/// and OffsetToPoint.
		/// </summary>
		public int GetCharIndex(Point position)
		{
			return buffer.PointToOffset(position);
		}

		public Point GetCharPosition(int index)
		{
			return buffer.OffsetToPoint(index);
		}

		#endregion

		#region Line parsing

		public void ReparseLine(int line)
		{
			ReparseRange(line, line);
		}

		/// <summary>
		/// True when a syntax, spell checking, link colouring or bracket matching is active;
		/// otherwise ReparseRange does nothing.
		/// </summary>
		public bool NeedsParsing()
		{
			if (syntax == null && !spellCheck && !colorizeLinks) return this.bracketMode != PenStyle.None;
			return true;
		}

		public void ReparseRange(int first, int last)
		{
			if (NeedsParsing())
			{
				int state = !(first <= 0 || first - 1 >= buffer.Count) ? buffer.GetItem(first - 1).GetEndState() : syntax != null ? syntax.GetDefaultState() : 0;
				first = Math.Max(first, 0);
				last = Math.Min(last, buffer.Count - 1);
				for (int i = first; i <= last; i++)
				{
					LineContent line = buffer.GetItem(i);
					if ((line.GetState() & LineState.Parsed) == 0 || line.GetStartState() != state)
					{
						line.SetStartState(state);
						state = this.ParseLine(state, line, i, false);
						line.SetEndState(state);
						line.SetState(line.GetState() | LineState.Parsed);
					}
					else
						state = line.GetEndState();
				}
				// Spans are painted again over the styles the parse has just set.
				this.PaintSpans();
			}
		}

		/// <summary>
		/// Factory for buffer lines; override to supply another LineContent type.
		/// </summary>
		public virtual LineContent CreateLine(string text)
		{
			return new Line(text);
		}

		/// <summary>
		/// Parses lazily from parsedLine through the requested line and moves parsedLine past it.
		/// Bracket and highlight-rectangle styles are then painted again; when HighlightBracket
		/// reports no change, the existing match is repainted explicitly.
		/// </summary>
		public void ParseToLine(int line)
		{
			if (parsedLine <= line)
			{
				ReparseRange(parsedLine, line);
				parsedLine = line + 1;
				if (this.bracketMode != PenStyle.None && !this.HighlightBracket()) this.PaintBrackets();
				if (this.highlightRects != null) this.PaintHighlightRects(true);
			}
		}

		public void PaintRegion(Rectangle rect, TokenKind kind, bool value)
		{
			for (int line = rect.Top; line <= rect.Bottom; line++)
			{
				int start = 0;
				int end = 0;
				if (line == rect.Top)
				{
					if (line == rect.Bottom)
					{
						start = rect.Left;
						end = rect.Right;
					}
					else
					{
						start = rect.Left;
						end = int.MaxValue;
					}
				}
				else if (line == rect.Bottom)
				{
					start = 0;
					end = rect.Right;
				}
				else
				{
					start = 0;
					end = int.MaxValue;
				}
				// int.MaxValue is passed unchanged as a length meaning "to the end of the line";
				// PaintRange clamps it.
				PaintRange(new Point(start, line), end == int.MaxValue ? end : end - start, kind, value);
			}
		}

		/// <summary>
		/// Lines with a negative index are ignored, so clearing a (-1,-1) bracket position is a
		/// no-op. The length is clamped to the line's style array, and the line is marked for
		/// repaint inside an Update edit without counting as a text change.
		/// </summary>
		public void PaintRange(Point position, int length, TokenKind kind, bool value)
		{
			if (position.Y >= 0)
			{
				LineContent line = GetDocument().GetItem(position.Y);
				if (line != null)
				{
					BeginEdit(EditAction.Update);
					try
					{
						int lineLength = line.GetStyles().Length;
						if (position.X >= 0 && position.X < lineLength)
						{
							length = Math.Min(length, lineLength - position.X);
							if (length > 0) line.ApplyStyle(position.X, length, kind, value);
						}
						MarkLinesDirty(position.Y, position.Y);
						editState |= EditEventKind.Repaint;
					}
					finally
					{
						EndEdit();
					}
				}
			}
		}

		#endregion

		#region Properties

		protected internal SpanCollection GetSpans()
		{
			return tagSpans;
		}

		/// <summary>
		/// Clears and unpaints the current spans, copies the given items in, then paints them.
		/// </summary>
		protected internal void SetSpans(SpanCollection value)
		{
			this.ClearSpans();
			foreach (object span in value) tagSpans.Add(span);
			this.PaintSpans();
		}

		public string GetCaption()
		{
			return caption;
		}

		public void SetCaption(string value)
		{
			caption = value;
		}

		public IList GetPendingLines()
		{
			return pendingLines;
		}

		public ITextBuffer GetDocument()
		{
			return buffer;
		}

		public void SetDocument(ITextBuffer value)
		{
			buffer.Assign(value);
		}

		public EditorHost2 GetHighlightService()
		{
			return highlightService;
		}

		public void SetHighlightService(EditorHost2 value)
		{
			highlightService = value;
		}

		public string GetText()
		{
			return GetDocument().GetText();
		}

		public void SetText(string value)
		{
			GetDocument().SetText(value);
		}

		public az GetMarkerLayer()
		{
			return markerLayer;
		}

		public void SetMarkerLayer(az value)
		{
			markerLayer.LoadCells(value);
		}

		public IMarkerCollection GetSelectionLayer()
		{
			return selectionLayer;
		}

		public void SetSelectionLayer(IMarkerCollection value)
		{
			selectionLayer.ReplaceAll(value);
		}

		public SyntaxDefinition GetSyntaxService()
		{
			return syntax;
		}

		/// <summary>
		/// Moves the change subscription from the old syntax to the new one when either raises
		/// notifications, then resets all highlighting so every line is parsed again.
		/// </summary>
		public void SetSyntaxService(SyntaxDefinition value)
		{
			if (syntax != value)
			{
				if (syntax is IDocumentNotifier) ((IDocumentNotifier)syntax).DetachListener(this);
				syntax = value;
				if (syntax is IDocumentNotifier) ((IDocumentNotifier)syntax).AttachListener(this);
				this.ResetHighlighting();
			}
		}

		/// <summary>
		/// Returns the index of the last line passed to ParseLine.
		/// </summary>
		public int GetChangeCount()
		{
			return lastParsedLine;
		}

		protected internal void SetSelectionModeRaw(TextAppearance value)
		{
			selectionMode = value;
		}

		#endregion

		#region Caret

		/// <summary>
		/// Runs only when the buffer trims trailing whitespace and the caret line ends in spaces.
		/// With moveCaret the spaces are removed through DeleteCharsRight, so the removal is
		/// recorded for undo and markers shift; otherwise the line is rewritten directly with no
		/// undo item. Example on "abc   " with the caret at 6: keepColumn leaves it at 3, otherwise
		/// at 6.
		/// </summary>
		protected void TrimTrailingSpaces(bool moveCaret, bool keepColumn)
		{
			if (!buffer.IsTrimmingTrailing()) return;
			string text = buffer.GetLineText(caret.Y);
			string trimmed = text.TrimEnd();
			int count = text.Length - trimmed.Length;
			if (count > 0)
			{
				BeginEdit(EditAction.Delete);
				try
				{
					if (moveCaret)
					{
						TextAppearance oldMode = selectionMode;
						try
						{
							// BeyondEol is widened only for this step so clamping during the move
							// and deletion cannot pull the caret, then restored.
							selectionMode |= TextAppearance.BeyondEol;
							int column = caret.X;
							MoveCaretToColumn(trimmed.Length);
							DeleteCharsRight(count);
							if (keepColumn) caret.X = Math.Min(column, trimmed.Length); else caret.X = column;
						}
						finally
						{
							selectionMode = oldMode;
						}
					}
					else
					{
						internalEditCount++;
						try
						{
							buffer.SetLineText(caret.Y, trimmed);
						}
						finally
						{
							internalEditCount--;
						}
					}
					// When the line's end state changes, following lines may colour differently,
					// so everything to the end counts as dirty.
					if (this.IsLineDirty(caret.Y)) MarkRangeDirty(caret.Y, int.MaxValue, true); else MarkRangeDirty(caret.Y, caret.Y, true);
				}
				finally
				{
					EndEdit();
				}
			}
		}

		/// <summary>
		/// Negative values go to zero. Lines past the end are clamped to the last line (0 in an
		/// empty buffer) unless BeyondEof is set and autoIndentOff is not; columns past the line
		/// end are clamped unless BeyondEol is set.
		/// </summary>
		public void ClampPosition(ref Point position)
		{
			if (position.Y < 0) position.Y = 0;
			if (position.X < 0) position.X = 0;
			if (((selectionMode & TextAppearance.BeyondEof) == 0 || autoIndentOff) && position.Y >= buffer.Count)
				position.Y = Math.Max(buffer.Count - 1, 0);
			if ((selectionMode & TextAppearance.BeyondEol) == 0)
			{
				int length = position.Y < buffer.Count ? buffer.GetLineLength(position.Y) : 0;
				if (position.X >= length) position.X = length;
			}
		}

		/// <summary>
		/// Returns the ArrayList index of the saved position; popping an earlier index shifts the
		/// indices of later entries.
		/// </summary>
		public int PushCaret(Point position)
		{
			return caretStack.Add(position);
		}

		/// <summary>
		/// An index past the end yields (0,0) and removes nothing.
		/// </summary>
		public Point PopCaret(int index)
		{
			Point position;
			if (index < caretStack.Count)
			{
				position = (Point)caretStack[index];
				caretStack.RemoveAt(index);
			}
			else
				position = new Point(0, 0);
			return position;
		}

		/// <summary>
		/// A vertical move first trims trailing spaces on the line being left. The caret is then
		/// offset and clamped; with navigation undo the undo item records the clamped delta,
		/// otherwise a Navigate item without data. Example: from (5,2) moving by (10,0) on an
		/// 8-character line without BeyondEol ends at (8,2) and records (3,0).
		/// </summary>
		public void MoveCaretBy(int deltaX, int deltaY)
		{
			if (deltaX != 0 || deltaY != 0)
			{
				BeginEdit(EditAction.Navigate);
				try
				{
					if (deltaY != 0) this.TrimTrailingSpaces((selectionMode & TextAppearance.BeyondEof) == 0, false);
					Point old = caret;
					caret.Offset(deltaX, deltaY);
					ClampPosition(ref caret);
					if (this.IsNavigationUndoable())
						this.AddUndo(UndoOperation.Navigate, new Point(caret.X - old.X, caret.Y - old.Y));
					else
						this.AddUndo(UndoOperation.Navigate, null);
				}
				finally
				{
					EndEdit();
				}
			}
		}

		public void MoveCaretTo(int x, int y)
		{
			MoveCaretBy(x - caret.X, y - caret.Y);
		}

		public void MoveCaretToColumn(int x)
		{
			MoveCaretBy(x - caret.X, 0);
		}

		public void MoveCaretToLine(int y)
		{
			MoveCaretBy(0, y - caret.Y);
		}

		public void MoveCaretToPoint(Point position)
		{
			MoveCaretTo(position.X, position.Y);
		}

		public virtual void ResetSelectionMode()
		{
			SetSelectionMode(Defaults.DefaultWrapFlags);
		}

		public Point GetCaretPosition()
		{
			return caret;
		}

		public void SetCaretPosition(Point value)
		{
			MoveCaretTo(value.X, value.Y);
		}

		public TextAppearance GetSelectionMode()
		{
			return selectionMode;
		}

		/// <summary>
		/// The caret is clamped again because the new mode may forbid its current position.
		/// </summary>
		public void SetSelectionMode(TextAppearance value)
		{
			if (selectionMode != value)
			{
				selectionMode = value;
				ClampPosition(ref caret);
			}
		}

		#endregion

		#region Editing helpers

		/// <summary>
		/// Shortens text to the room left under maxLength. Example: cap 100, text of 95 characters,
		/// inserting "abcdefg" leaves "abcde"; with no room left it becomes empty.
		/// </summary>
		private void TruncateToMaxLength(ref string text)
		{
			if (maxLength > 0)
			{
				int remaining = maxLength - GetText().Length;
				if (remaining > text.Length) return;
				text = text.Substring(0, Math.Max(0, remaining));
			}
		}

		/// <summary>
		/// Counts each line plus, between lines, the length of the string GetFileName returns, and
		/// cuts at the line where the total exceeds the room left, dropping later lines. Example
		/// with 10 characters of room and a separator length of 1: "abcdef" brings the total to 7,
		/// "ghijkl" to 13, so it keeps 6 - 3 = 3 characters, "ghi".
		/// </summary>
		private void TruncateToMaxLength(ref string[] lines)
		{
			if (maxLength > 0)
			{
				int remaining = maxLength - GetText().Length;
				int total = 0;
				int separatorLength = GetDocument().GetFileName().Length;
				int count = lines.Length;
				for (int i = 0; i < lines.Length; i++)
				{
					total += lines[i].Length;
					if (total > remaining)
					{
						int keep = lines[i].Length - (total - remaining);
						lines[i] = lines[i].Substring(0, Math.Max(0, keep));
						count = i + 1;
						break;
					}
					total += separatorLength;
				}
				if (count < lines.Length)
				{
					string[] result = new string[count];
					Array.Copy(lines, 0, result, 0, count);
					lines = result;
				}
			}
		}

		/// <summary>
		/// True when any item from start to the end of the list is a text change, that is neither
		/// Navigate nor GroupEnd.
		/// </summary>
		private bool HasTextChanges(ArrayList list, int start, bool forward)
		{
			start = Math.Max(0, start);
			for (int i = list.Count - 1; i >= start; i--)
			{
				CellContext item = (CellContext)list[i];
				if (item.Host != UndoOperation.Navigate && item.Host != UndoOperation.GroupEnd) return true;
			}
			return false;
		}

		/// <summary>
		/// Appends empty lines until the caret line exists, used when the caret sits past the last
		/// line.
		/// </summary>
		private void EnsureCaretLine()
		{
			if (caret.Y >= buffer.Count)
			{
				while (caret.Y >= buffer.Count) buffer.AddLine(string.Empty);
				MarkRangeDirty(caret.Y, int.MaxValue, false);
			}
		}

		/// <summary>
		/// Finds the nearest non-blank line above the caret and returns its leading whitespace,
		/// with its measured width in width; none gives an empty string and width 0.
		/// </summary>
		private string GetPreviousIndent(out int width)
		{
			width = 0;
			for (int i = caret.Y - 1; i >= 0; i--)
			{
				string text = GetDocument().GetLineText(i);
				if (text.Trim() != string.Empty)
				{
					int count = text.Length - text.TrimStart().Length;
					width = GetDocument().MeasureIndent(text, count);
					return text.Substring(0, count);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Width of level tab characters as the buffer measures them.
		/// </summary>
		private int GetIndentWidth(int level)
		{
			return buffer.MeasureIndent(new string('\t', level), level);
		}

		/// <summary>
		/// With AutoIndent off the result is empty. With SmartIndent and a highlighter offering it,
		/// the highlighter's level for the caret line (negative treated as 0) is turned into an
		/// indent string; otherwise the previous line's indent is returned as is with
		/// KeepWhitespace, or rebuilt from its width.
		/// </summary>
		private string GetAutoIndentText()
		{
			if ((cursorMode & TextAlignment.AutoIndent) != 0)
			{
				if ((cursorMode & TextAlignment.SmartIndent) != 0 && this.CanCopy())
				{
					ISyntaxHighlighter highlighter = (ISyntaxHighlighter)syntax;
					Point position = GetCaretPosition();
					int level = Math.Max(highlighter.GetIndentLevel(position.Y, true), 0);
					return buffer.GetIndentString(this.GetIndentWidth(level), 0);
				}
				int width = 0;
				string indent = string.Empty;
				indent = this.GetPreviousIndent(out width);
				if ((cursorMode & TextAlignment.KeepWhitespace) != 0) return indent;
				return buffer.GetIndentString(width, 0);
			}
			return string.Empty;
		}

		/// <summary>
		/// Parses the line again in check-only mode from the previous line's end state and reports
		/// whether the resulting end state differs from the stored one. Check-only skips links,
		/// spelling and brackets but still stores the styles the syntax returns.
		/// </summary>
		protected bool IsLineDirty(int line)
		{
			if (syntax != null && line >= 0 && line < buffer.Count)
			{
				int endState = buffer.GetItem(line).GetEndState();
				int startState = !(line <= 0 || line - 1 >= buffer.Count) ? buffer.GetItem(line - 1).GetEndState() : syntax.GetDefaultState();
				LineContent content = buffer.GetItem(line);
				return this.ParseLine(startState, content, line, true) != endState;
			}
			return false;
		}

		/// <summary>
		/// When modified is cleared with UndoAfterSave set, every undo item becomes a save point,
		/// redo items lose the mark and savedUndoIndex points at the newest active item; without
		/// UndoAfterSave both histories are dropped. ModifiedChanged is always added.
		/// </summary>
		protected void UpdateUndoState()
		{
			if (!modified)
			{
				if (this.IsUndoAfterSave())
				{
					for (int i = 0; i < undoList.Count; i++)
					{
						CellContext item = (CellContext)undoList[i];
						item.Layout |= UndoItemFlags.SavePoint;
					}
					for (int i = 0; i < redoList.Count; i++)
					{
						CellContext item = (CellContext)redoList[i];
						item.Layout &= ~UndoItemFlags.SavePoint;
					}
					savedUndoIndex = this.GetActiveUndoList().Count - 1;
				}
				else
				{
					ClearUndoStack();
					ClearRedoStack();
				}
			}
			editState |= EditEventKind.ModifiedChanged;
		}

		/// <summary>
		/// Without a syntax the given state is returned unchanged, so all lines share one state.
		/// Link colouring, spell checking and bracket indexing run only when checkOnly is false.
		/// </summary>
		protected int ParseLine(int state, LineContent line, int index, bool checkOnly)
		{
			lastParsedLine = index;
			int result = state;
			if (syntax != null)
			{
				short[] styles = line.GetStyles();
				result = syntax.ParseLine(state, index, line.GetText(), ref styles);
				line.SetStyles(styles);
			}
			if (!checkOnly)
			{
				if (colorizeLinks) this.ColorizeLinks(line, index);
				if (spellCheck && WordCheck != null) this.CheckSpelling(line, index, false);
				if (this.bracketMode != PenStyle.None) this.IndexBrackets(line, index);
			}
			return result;
		}

		protected internal void SuspendNotifications()
		{
			notifySuspendCount++;
		}

		protected internal void ResumeNotifications()
		{
			notifySuspendCount--;
		}

		/// <summary>
		/// Callers invoke this before moving the caret, so the caret is the edit point and deltaX,
		/// deltaY are the column and line shifts. Listeners are told first, then bracket marks,
		/// tokens, spans, both marker layers, the highlighter's edit tracker and every stacked
		/// caret are shifted around that point.
		/// </summary>
		protected internal void OnTextEdited(EditAction action, int deltaX, int deltaY)
		{
			if (notifySuspendCount > 0) return;
			if (Notification != null) Notification(this, new EditEventArgs(action, deltaX, deltaY));
			this.bracketIndex.ShiftMarks(GetCaretPosition().X, GetCaretPosition().Y, deltaX, deltaY);
			tokens.EditRange(GetCaretPosition().X, GetCaretPosition().Y, deltaX, deltaY);
			tagSpans.UpdateInRange(GetCaretPosition().X, GetCaretPosition().Y, deltaX, deltaY, (editState & EditEventKind.SpanEditing) != 0);
			if (suspendDepth == 0 && tagSpans.CoversLine(GetCaretPosition().Y)) this.ClearSpans();
			if (selectionLayer.AdjustCellsInRow(GetCaretPosition().X, GetCaretPosition().Y, deltaX, deltaY)) editState |= EditEventKind.MarkersChanged;
			if (markerLayer.AdjustCellsInRow(GetCaretPosition().X, GetCaretPosition().Y, deltaX, deltaY)) editState |= EditEventKind.MarkersChanged;
			if (syntax is ISyntaxHighlighter && ((ISyntaxHighlighter)syntax).GetOptions() != HighlighterOptions.None)
				((ISyntaxHighlighter)syntax).GetEditTracker().OnTextEdited(GetCaretPosition().X, GetCaretPosition().Y, deltaX, deltaY, action);
			for (int i = 0; i < caretStack.Count; i++)
			{
				Point position = (Point)caretStack[i];
				GeometryHelper.UpdatePosition(GetCaretPosition().X, GetCaretPosition().Y, deltaX, deltaY, ref position, false);
				caretStack[i] = position;
			}
		}

		/// <summary>
		/// Handles buffer changes made from outside the editor's own methods: history is cleared,
		/// markers in the changed lines dropped, the text counts as unmodified and the changed
		/// lines lose their parsed state. Reloaded makes EndEdit start the parse timer. Without
		/// KeepCaretOnReload the caret jumps to the first changed line; with it the caret only
		/// moves back when on or past the last line.
		/// </summary>
		protected void OnBufferChanged(object sender, EventArgs e)
		{
			if (internalEditCount == 0)
			{
				BeginEdit(EditAction.Update);
				try
				{
					ClearUndoStack();
					ClearRedoStack();
					int first = ((ITextBuffer)sender).GetFirstChangedLine();
					int last = ((ITextBuffer)sender).GetLastChangedLine();
					this.RemoveMarkersInRect(new Rectangle(0, first, 0, last));
					modified = false;
					MarkLinesDirty(first, last);
					SetEditState(GetEditState() | EditEventKind.TextChanged | EditEventKind.CaretMoved | EditEventKind.ModifiedChanged | EditEventKind.LineCountChanged | EditEventKind.Reloaded);
					this.OnTextEdited(EditAction.Update, 0, 0);
					this.InvalidateParse(first, last);
					if ((selectionMode & TextAppearance.KeepCaretOnReload) == 0)
						MoveCaretToLine(Math.Max(Math.Min(first, buffer.Count - 1), 0));
					else if (GetCaretPosition().Y >= buffer.Count - 1)
						MoveCaretToLine(Math.Max(buffer.Count - 1, 0));
				}
				finally
				{
					EndEdit();
				}
			}
		}

		/// <summary>
		/// On an empty line at column 0 the length becomes int.MaxValue, so markers anywhere on
		/// that line go; the zero-height rectangle covers one line.
		/// </summary>
		protected void RemoveMarkersInRange(Point position, int length)
		{
			if (position.X == 0 && buffer.GetLineText(position.Y) == string.Empty) length = int.MaxValue;
			Rectangle rect = new Rectangle(position.X, position.Y, length, 0);
			if (selectionLayer.RemoveCellsInRect(rect)) editState |= EditEventKind.MarkersChanged;
			if (markerLayer.RemoveCellsInRect(rect)) editState |= EditEventKind.MarkersChanged;
			if (tagSpans.RemoveCovered(rect)) editState |= EditEventKind.Repaint;
		}

		/// <summary>
		/// When the rectangle starts at column 0 or spans lines, and the bottom line is no longer
		/// than the width, the width becomes int.MaxValue so markers to the end of that line go.
		/// Example: (0,4,3,0) on a 3-character line covers the whole line.
		/// </summary>
		protected void RemoveMarkersInRect(Rectangle rect)
		{
			if ((rect.X == 0 || rect.Height > 0) && buffer.GetLineLength(rect.Bottom) <= rect.Width) rect.Width = int.MaxValue;
			this.bracketIndex.RemoveInRectangle(rect);
			tokens.RemoveInside(rect);
			tagSpans.RemoveCovered(rect);
			if (suspendDepth == 0 && tagSpans.CoversRectangle(rect)) this.ClearSpans();
			if (selectionLayer.RemoveCellsInRect(rect)) editState |= EditEventKind.MarkersChanged;
			if (markerLayer.RemoveCellsInRect(rect)) editState |= EditEventKind.MarkersChanged;
			if (syntax is ISyntaxHighlighter && ((ISyntaxHighlighter)syntax).GetOptions() != HighlighterOptions.None)
				((ISyntaxHighlighter)syntax).GetEditTracker().OnRangeDeleted(rect);
		}

		/// <summary>
		/// Applies the auto-indent for the caret line. With MoveCaret the caret moves right by the
		/// indent's measured width past the line end without inserting characters; otherwise the
		/// indent text is inserted.
		/// </summary>
		protected internal void PasteFromClipboard()
		{
			string indent = this.GetAutoIndentText();
			if (indent != string.Empty)
			{
				if ((cursorMode & TextAlignment.MoveCaret) != 0)
				{
					TextAppearance oldMode = selectionMode;
					try
					{
						selectionMode |= TextAppearance.BeyondEol;
						MoveCaretBy(buffer.MeasureIndent(indent, indent.Length), 0);
					}
					finally
					{
						selectionMode = oldMode;
					}
				}
				else
					InsertText(indent);
			}
		}

		#endregion

		#region Editing

		/// <summary>
		/// A missing line counts as unlocked.
		/// </summary>
		public bool IsLineLocked(int line)
		{
			LineContent content = buffer.GetItem(line);
			if (content != null) return (content.GetState() & LineState.Locked) != 0;
			return false;
		}

		public void SetLineLocked(int line, bool value)
		{
			LineContent content = buffer.GetItem(line);
			if (content != null)
			{
				if (value)
				{
					content.SetState(content.GetState() | LineState.Locked);
					return;
				}
				content.SetState(content.GetState() & ~LineState.Locked);
			}
		}

		/// <summary>
		/// Truncates to the length cap, then inserts at the caret. A caret past the line end gets
		/// indent padding from the end and the text is placed at the line end. Example: on "ab"
		/// with the caret at 5, the text is prefixed with an indent string 3 columns wide and
		/// inserted at column 2. The undo item stores the inserted length, which undo deletes to
		/// the right of the recorded caret.
		/// </summary>
		public bool InsertText(string text)
		{
			if (locked || IsLineLocked(caret.Y)) return false;
			this.TruncateToMaxLength(ref text);
			this.lastInsertedText = text;
			BeginEdit(EditAction.Insert);
			internalEditCount++;
			try
			{
				this.EnsureCaretLine();
				string line = buffer.GetLineText(caret.Y);
				int length = line.Length;
				if (caret.X > length)
				{
					text = buffer.GetIndentString(caret.X - length, GetDocument().MeasureIndent(line, length)) + text;
					MoveCaretTo(length, caret.Y);
				}
				buffer.SetLineText(caret.Y, line.Insert(caret.X, text));
				length = text.Length;
				this.AddUndo(UndoOperation.Insert, length);
				if (this.IsLineDirty(caret.Y)) MarkRangeDirty(caret.Y, int.MaxValue, true); else MarkRangeDirty(caret.Y, caret.Y, true);
				this.OnTextEdited(EditAction.Insert, length, 0);
				// While undoing with navigation undo, the caret is left where it is because the
				// Navigate items replay its moves; while undoing without it, the move runs with
				// undo suppressed so no Navigate item reaches the redo list.
				if (!this.IsNavigationUndoable() || (editState & EditEventKind.Undoing) == 0)
				{
					if ((editState & EditEventKind.Undoing) != 0)
					{
						SuspendUndo();
						try
						{
							MoveCaretBy(length, 0);
						}
						finally
						{
							ResumeUndo();
						}
					}
					else
						MoveCaretBy(length, 0);
				}
			}
			finally
			{
				internalEditCount--;
				EndEdit();
			}
			return true;
		}

		/// <summary>
		/// Splits the text through a detached buffer and inserts its lines at the caret like a
		/// paste.
		/// </summary>
		public bool LoadText(string text)
		{
			if (locked) return false;
			ITextBuffer document = new IEditorSettings((SourceEditor)null);
			document.SetText(text);
			return InsertDocument(document);
		}

		/// <summary>
		/// Deletes only within the caret line and refuses when nothing lies right of the caret;
		/// count is clamped to what remains. The undo item stores the deleted text.
		/// </summary>
		public bool DeleteCharsRight(int count)
		{
			if (locked || IsLineLocked(caret.Y) || count <= 0 || caret.Y >= buffer.Count || caret.X >= buffer.GetLineLength(caret.Y)) return false;
			BeginEdit(EditAction.Delete);
			internalEditCount++;
			try
			{
				string line = buffer.GetLineText(caret.Y);
				count = Math.Min(count, line.Length - caret.X);
				this.AddUndo(UndoOperation.Delete, line.Substring(caret.X, count));
				line = line.Remove(caret.X, count);
				buffer.SetLineText(caret.Y, line);
				this.RemoveMarkersInRange(caret, count);
				if (this.IsLineDirty(caret.Y)) MarkRangeDirty(caret.Y, int.MaxValue, true); else MarkRangeDirty(caret.Y, caret.Y, true);
				this.OnTextEdited(EditAction.Delete, -count, 0);
			}
			finally
			{
				internalEditCount--;
				EndEdit();
			}
			return true;
		}

		/// <summary>
		/// count is clamped to the caret column, so this never joins lines. Example: caret at
		/// column 3 and count 5 moves to 0 and deletes 3 characters, all as one edit.
		/// </summary>
		public bool DeleteCharsLeft(int count)
		{
			if (locked) return false;
			BeginEdit(EditAction.Delete);
			try
			{
				count = Math.Min(count, caret.X);
				MoveCaretBy(-count, 0);
				return DeleteCharsRight(count);
			}
			finally
			{
				EndEdit();
			}
		}

		public bool PasteText(string text)
		{
			return InsertLines(Line.SplitLines(text));
		}

		public bool InsertLines(string[] lines)
		{
			return this.InsertLines(lines, false);
		}

		/// <summary>
		/// With autoIndentOff only the first line is kept. The undo item stores the inserted
		/// length, counting 2 per line break as AdvancePosition does, and the added line count;
		/// ["ab","cde"] gives (7,1). Text right of the caret moves to the end of the last inserted
		/// line.
		/// </summary>
		public bool InsertLines(string[] lines, bool select)
		{
			if (locked || IsLineLocked(caret.Y) || lines.Length == 0) return false;
			if (autoIndentOff)
			{
				string[] single = new string[1];
				single[0] = lines[0];
				lines = single;
			}
			this.TruncateToMaxLength(ref lines);
			BeginEdit(EditAction.InsertBlock);
			internalEditCount++;
			try
			{
				Point start = GetCaretPosition();
				this.EnsureCaretLine();
				string line = buffer.GetLineText(caret.Y);
				int length = line.Length;
				string tail = string.Empty;
				if (caret.X > length)
				{
					lines[0] = buffer.GetIndentString(caret.X - length, GetDocument().MeasureIndent(line, length)) + lines[0];
					MoveCaretTo(length, caret.Y);
				}
				length = 0;
				foreach (string s in lines) length += s.Length + 2;
				length -= 2;
				this.AddUndo(UndoOperation.InsertBlock, new Point(length, lines.Length - 1));
				for (int i = 0; i < lines.Length; i++)
				{
					if (i == 0)
					{
						string text = buffer.GetLineText(caret.Y);
						length = text.Length;
						if (caret.X < length)
						{
							tail = text.Substring(caret.X, length - GetCaretPosition().X);
							text = text.Substring(0, caret.X) + lines[0];
						}
						else
							text += lines[0];
						if (i == lines.Length - 1) text += tail;
						buffer.SetLineText(caret.Y, text);
					}
					else if (i == lines.Length - 1)
						buffer.InsertLine(caret.Y + i, lines[i] + tail);
					else
						buffer.InsertLine(caret.Y + i, lines[i]);
				}
				MarkRangeDirty(caret.Y, int.MaxValue, true);
				// For a multi-line insert deltaX is relative to the caret column. Example: caret
				// (4,0) inserting ["x","yz"] gives deltaY 1 and deltaX 2 - 4 = -2, so the caret
				// ends at (2,1).
				int deltaY = lines.Length - 1;
				int deltaX = lines[lines.Length - 1].Length;
				if (deltaY > 0) deltaX -= GetCaretPosition().X;
				this.OnTextEdited(EditAction.InsertBlock, deltaX, deltaY);
				if (!this.IsNavigationUndoable() || (editState & EditEventKind.Undoing) == 0) MoveCaretBy(deltaX, deltaY);
				if (select)
				{
					editState |= EditEventKind.BlockInserted;
					lastInsertRect = new Rectangle(start, new Size(caret.X - start.X, caret.Y - start.Y));
				}
			}
			finally
			{
				internalEditCount--;
				EndEdit();
			}
			return true;
		}

		public bool InsertDocument(ITextBuffer document)
		{
			if (!locked) return InsertLines(document.GetLines());
			return false;
		}

		/// <summary>
		/// Deletes count characters from the caret, with line breaks counted as 2, by turning the
		/// end found by AdvancePosition into a rectangle whose Right and Bottom are that end.
		/// </summary>
		public bool ExtendSelection(int count)
		{
			Point end = this.AdvancePosition(caret, count);
			return DeleteRectangle(new Rectangle(caret.X, caret.Y, end.X - caret.X, end.Y - caret.Y));
		}

		/// <summary>
		/// The rectangle is a text range from (Left,Top) to (Right,Bottom), not a column block, and
		/// fails when any line in it is locked. The removed pieces are kept for undo: the tail of
		/// the top line, whole middle lines and the head of the bottom line. Example on
		/// "abcdef","ghij","klmno" from (2,0) to (3,2): removed "cdef","ghij","klm", leaving
		/// "abno".
		/// </summary>
		public bool DeleteRectangle(Rectangle rect)
		{
			if (locked) return false;
			rect.Height = Math.Min(rect.Bottom, buffer.Count) - rect.Top;
			if (rect.Height < 0) return false;
			for (int i = rect.Top; i <= rect.Bottom; i++)
				if (IsLineLocked(i)) return false;
			BeginEdit(EditAction.DeleteBlock);
			internalEditCount++;
			try
			{
				this.RemoveMarkersInRect(rect);
				if (Notification != null) Notification(this, new RegionEventArgs(rect));
				MoveCaretTo(rect.Left, rect.Top);
				string line = buffer.GetLineText(rect.Top);
				int length = line.Length;
				int padding = rect.Left - length;
				// A single-line range starting past the line end has nothing to delete; the
				// finally block still closes the edit.
				if (rect.Top == rect.Bottom && padding > 0) return false;
				int last = rect.Bottom;
				if (last == buffer.Count) last--;
				string[] removed = new string[last - rect.Top + 1];
				this.AddUndo(UndoOperation.DeleteBlock, removed);
				// Middle lines are removed bottom-up so the indices still to be visited keep
				// pointing at the right lines.
				for (int i = rect.Bottom - 1; i > rect.Top; i--)
				{
					removed[i - rect.Top] = buffer.GetLineText(i);
					buffer.RemoveLine(i);
				}
				if (rect.Left < length)
				{
					if (rect.Top == rect.Bottom) length = Math.Min(rect.Right, length) - rect.Left; else length = line.Length - rect.Left;
					if (removed.Length > 0) removed[0] = line.Substring(rect.Left, length);
					if (rect.Top < buffer.Count) buffer.SetLineText(rect.Top, line.Remove(rect.Left, length));
				}
				else if (removed.Length > 0)
					removed[0] = string.Empty;
				if (rect.Top != rect.Bottom)
				{
					line = buffer.GetLineText(rect.Top + 1);
					length = Math.Min(line.Length, rect.Right);
					if (rect.Bottom - rect.Top < removed.Length) removed[rect.Bottom - rect.Top] = line.Substring(0, length);
					if (rect.Top < buffer.Count)
					{
						// The remainder of the bottom line is joined to the top line, padded with
						// spaces when the range started past the top line's end.
						buffer.SetLineText(rect.Top, string.Concat(buffer.GetLineText(rect.Top), padding > 0 ? new string(' ', padding) : string.Empty, line.Remove(0, length)));
						if (rect.Top + 1 < buffer.Count) buffer.RemoveLine(rect.Top + 1);
					}
				}
				this.OnTextEdited(EditAction.DeleteBlock, -(rect.Right - rect.Left), -(rect.Bottom - rect.Top));
				MarkRangeDirty(rect.Top, int.MaxValue, true);
			}
			finally
			{
				internalEditCount--;
				EndEdit();
			}
			return true;
		}

		/// <summary>
		/// Refuses when locked, when the cap leaves no room for the string GetFileName returns, or
		/// with autoIndentOff; an empty buffer first gets one line. Past the last line, lines are
		/// added only with BeyondEof. Text right of the caret moves to a new line below, and the
		/// caret stays on the original line for callers to move.
		/// </summary>
		public bool SplitLine()
		{
			if (locked || IsLineLocked(caret.Y)) return false;
			if (maxLength > 0)
			{
				string text = GetDocument().GetFileName();
				this.TruncateToMaxLength(ref text);
				if (text == string.Empty) return false;
			}
			if (caret.Y == 0 && buffer.Count == 0) buffer.AddLine(string.Empty);
			if (autoIndentOff) return false;
			if (caret.Y >= buffer.Count)
			{
				if ((selectionMode & TextAppearance.BeyondEof) != 0) this.EnsureCaretLine(); else return false;
			}
			BeginEdit(EditAction.BreakLine);
			internalEditCount++;
			try
			{
				string line = buffer.GetLineText(caret.Y);
				int length = line.Length;
				if (caret.X < length)
				{
					buffer.InsertLine(caret.Y + 1, line.Substring(caret.X, length - caret.X));
					buffer.SetLineText(caret.Y, line.Substring(0, caret.X));
				}
				else
					buffer.InsertLine(caret.Y + 1, string.Empty);
				this.AddUndo(UndoOperation.BreakLine, null);
				MarkRangeDirty(caret.Y, int.MaxValue, true);
				// Marks at and after the caret move down one line and left by the caret column, so
				// they stay on the text that moved.
				this.OnTextEdited(EditAction.BreakLine, -caret.X, 1);
				if ((editState & EditEventKind.Undoing) == 0) this.TrimTrailingSpaces(true, true);
			}
			finally
			{
				internalEditCount--;
				EndEdit();
			}
			return true;
		}

		/// <summary>
		/// Joins only when the caret is on the last character of its line or beyond; beyond the
		/// end, spaces pad up to the caret column unless the next line is empty. Example: caret at
		/// 5 on "abc" with "de" below gives "abc  de". While undoing, a line whose non-blank text
		/// ends by column caret + 1 is first cut to the caret column.
		/// </summary>
		public bool JoinWithNextLine()
		{
			if (locked || caret.Y >= buffer.Count - 1 || buffer.Count <= 1 || IsLineLocked(caret.Y) || IsLineLocked(caret.Y + 1)) return false;
			string line = buffer.GetLineText(caret.Y);
			if ((editState & EditEventKind.Undoing) != 0 && caret.X + 1 < line.Length && caret.X + 1 >= line.TrimEnd().Length) line = line.Substring(0, caret.X);
			int length = line.Length;
			if (caret.X + 1 >= length)
			{
				BeginEdit(EditAction.UnbreakLine);
				internalEditCount++;
				try
				{
					length = caret.X - length;
					if (length >= 0 && buffer.GetLineText(caret.Y + 1) != string.Empty)
						buffer.SetLineText(caret.Y, string.Concat(line, new string(' ', length), buffer.GetLineText(caret.Y + 1)));
					else
						buffer.SetLineText(caret.Y, string.Concat(line, buffer.GetLineText(caret.Y + 1)));
					buffer.RemoveLine(caret.Y + 1);
					this.AddUndo(UndoOperation.UnbreakLine, null);
					MarkRangeDirty(caret.Y, int.MaxValue, true);
					this.OnTextEdited(EditAction.UnbreakLine, caret.X, -1);
				}
				finally
				{
					internalEditCount--;
					EndEdit();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Splits at the caret, moves to the start of the new line below and applies auto-indent
		/// there, all as one edit.
		/// </summary>
		public bool InsertLineAbove()
		{
			if (autoIndentOff) return false;
			BeginEdit(EditAction.BreakLine);
			try
			{
				bool result = SplitLine();
				MoveCaretTo(0, GetCaretPosition().Y + 1);
				this.PasteFromClipboard();
				return result;
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// Moves to column 0 and splits, so the whole line moves down and an empty line stays at
		/// the caret, then inserts the auto-indent on that empty line.
		/// </summary>
		public bool InsertLineBelow()
		{
			if (autoIndentOff) return false;
			BeginEdit(EditAction.BreakLine);
			try
			{
				MoveCaretToColumn(0);
				bool result = SplitLine();
				string indent = this.GetAutoIndentText();
				if (indent != string.Empty) InsertText(indent);
				return result;
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// Moves to the line end, splits to create an empty line below, moves onto it and inserts
		/// the auto-indent.
		/// </summary>
		public bool InsertLineAfterCaret()
		{
			if (autoIndentOff) return false;
			BeginEdit(EditAction.BreakLine);
			try
			{
				MoveCaretToColumn(GetDocument().GetLineText(GetCaretPosition().Y).Length);
				bool result = SplitLine();
				MoveCaretTo(0, GetCaretPosition().Y + 1);
				string indent = this.GetAutoIndentText();
				if (indent != string.Empty) InsertText(indent);
				return result;
			}
			finally
			{
				EndEdit();
			}
		}

		#endregion

		#region Modes

		public virtual void ResetCursorMode()
		{
			SetCursorMode(Defaults.DefaultBorderFlags);
		}

		/// <summary>
		/// Sets maxLength to 0, which turns the length cap off.
		/// </summary>
		public virtual void ResetTabWidth()
		{
			SetTabWidth(0);
		}

		/// <summary>
		/// Clears modified through SetOverwriteFlag, which also sets a save point.
		/// </summary>
		public virtual void ResetReadOnlyMode()
		{
			SetOverwriteFlag(false);
		}

		/// <summary>
		/// Clears readOnlyMode.
		/// </summary>
		public virtual void ResetLockedMode()
		{
			SetReadOnlyMode(false);
		}

		/// <summary>
		/// Clears locked so the editing methods accept changes again.
		/// </summary>
		public virtual void ResetOverwriteFlag()
		{
			SetLockedMode(false);
		}

		/// <summary>
		/// Clears only autoIndentOff.
		/// </summary>
		public void ResetAll()
		{
			SetAutoIndentOff(false);
		}

		public bool GetLockedMode()
		{
			return locked;
		}

		public void SetLockedMode(bool value)
		{
			if (locked != value)
			{
				BeginEdit(EditAction.Update);
				try
				{
					locked = value;
				}
				finally
				{
					EndEdit();
				}
			}
		}

		public bool GetReadOnlyMode()
		{
			return readOnlyMode;
		}

		/// <summary>
		/// readOnlyMode is stored and reported through ReadOnlyChanged; none of the editing methods
		/// here consult it.
		/// </summary>
		public void SetReadOnlyMode(bool value)
		{
			if (readOnlyMode != value)
			{
				BeginEdit(EditAction.Update);
				try
				{
					SetEditState(GetEditState() | EditEventKind.ReadOnlyChanged);
					readOnlyMode = value;
				}
				finally
				{
					EndEdit();
				}
			}
		}

		public bool GetOverwriteFlag()
		{
			return modified;
		}

		/// <summary>
		/// Clearing it sets a save point through UpdateUndoState; setting it marks the text
		/// modified.
		/// </summary>
		public void SetOverwriteFlag(bool value)
		{
			if (modified != value)
			{
				BeginEdit(EditAction.Update);
				try
				{
					modified = value;
					this.UpdateUndoState();
				}
				finally
				{
					EndEdit();
				}
			}
		}

		public bool GetAutoIndentOff()
		{
			return autoIndentOff;
		}

		public void SetAutoIndentOff(bool value)
		{
			if (autoIndentOff != value)
			{
				autoIndentOff = value;
				if (value && buffer.Count > 1)
				{
					DeleteRectangle(new Rectangle(0, 1, 0, buffer.Count - 1));
					MoveCaretToLine(0);
				}
			}
		}

		public TextAlignment GetCursorMode()
		{
			return cursorMode;
		}

		public void SetCursorMode(TextAlignment value)
		{
			cursorMode = value;
		}

		public int GetTabWidth()
		{
			return maxLength;
		}

		public void SetTabWidth(int value)
		{
			maxLength = value;
		}

		#endregion

		#region Edit notification

		/// <summary>
		/// A buffer sender means a buffer change and a syntax sender means new highlighting rules;
		/// other senders are ignored.
		/// </summary>
		public void OnDocumentChanged(object sender, EventArgs e)
		{
			if (sender is ITextBuffer)
			{
				this.OnBufferChanged(sender, e);
				return;
			}
			if (sender is SyntaxDefinition) this.ResetHighlighting();
		}

		/// <summary>
		/// Only the outermost call resets per-edit state. Edits other than Update and Navigate also
		/// unpaint the bracket match and the caret line's link tokens and pause the parse timer,
		/// remembering whether it ran; every action but Update clears highlight rectangles. Returns
		/// the new depth.
		/// </summary>
		public int BeginEdit(EditAction action)
		{
			if (editDepth == 0)
			{
				switch (action)
				{
					case EditAction.Update:
					case EditAction.Navigate:
						break;
					default:
						if (this.bracketMode != PenStyle.None) this.ClearBrackets();
						this.ClearTokenHighlights(tokens, caret.Y);
						timerWasActive = parseTimer != null && parseTimer.Enabled;
						this.StopParseTimer();
						break;
				}
				if (action != EditAction.Update) ResetSelection();
				this.lastInsertedText = string.Empty;
				editState = EditEventKind.None;
				firstChangedLine = -1;
				lastChangedLine = -1;
				editStartCaret = caret;
				lastInsertRect = Rectangle.Empty;
				currentAction = action;
				undoItemFlags = UndoItemFlags.GroupStart;
				editStartLineCount = buffer.Count;
			}
			editDepth++;
			return editDepth;
		}

		public int BeginEditDefault()
		{
			return BeginEdit(EditAction.Update);
		}

		public int EndEdit()
		{
			editDepth--;
			if (editDepth == 0)
			{
				// Closing work of the outermost edit: derive CaretMoved, count a text change as a
				// modification, and set LineCountChanged.
				if (caret != editStartCaret) editState |= EditEventKind.CaretMoved;
				if ((editState & EditEventKind.TextChanged) != 0)
				{
					if (!modified) editState |= EditEventKind.ModifiedChanged;
					modified = true;
					// Moving parsedLine back makes the next ParseToLine re-run from the first
					// changed line, line 0 included; -1 means nothing changed and does not lower it.
					if (firstChangedLine >= 0) parsedLine = Math.Min(parsedLine, firstChangedLine);
				}
				// The per-line save-point cache depends on history and modified state, so it is
				// rebuilt on next use.
				if ((editState & EditEventKind.TextChanged) != 0 || (editState & EditEventKind.ModifiedChanged) != 0) this.ClearUndoFlagCache();
				if (buffer.Count != editStartLineCount) editState |= EditEventKind.LineCountChanged;
				// A new text change, or a caret move when navigation is undoable, drops the redo
				// history unless the change is itself an undo or redo.
				if ((editState & EditEventKind.Undoing) == 0 && ((editState & EditEventKind.TextChanged) != 0 || (editState & EditEventKind.CaretMoved) != 0 && this.IsNavigationUndoable()))
					ClearRedoStack();
				if (editState != EditEventKind.None)
				{
					bool wasModified = modified;
					// With UndoAfterSave, modified is true when a text item follows the save point
					// in the undo list or, if the save point was undone, lies in the redo list
					// among items undone since. Example: save at index 4, 3 undo items and 5 redo
					// items scan redo items from 5 + 3 - 5 = 3. Without UndoAfterSave any text
					// item in the undo list counts.
					if (this.IsUndoAfterSave())
					{
						if (undoList.Count > savedUndoIndex)
							modified = this.HasTextChanges(undoList, savedUndoIndex + 1, true);
						else
							modified = this.HasTextChanges(redoList, redoList.Count + undoList.Count - (savedUndoIndex + 1), false);
					}
					else
						modified = this.HasTextChanges(undoList, 0, true);
					if (wasModified != modified) editState |= EditEventKind.ModifiedChanged;
					// The timer starts when it was running before the edit, text or syntax
					// changed, or a reload happened; parsing runs at once when the caret changed
					// line or the line count changed.
					bool startTimer = !(!timerWasActive && (editState & EditEventKind.TextChanged) == 0 && (editState & EditEventKind.SyntaxChanged) == 0) || (editState & EditEventKind.Reloaded) != 0;
					bool parseNow = caret.Y != editStartCaret.Y || (editState & EditEventKind.LineCountChanged) != 0;
					if (startTimer || parseNow)
					{
						// Raising the depth makes edits started by parsing nest inside this one,
						// so they add to editState instead of resetting it and running this
						// closing work again.
						editDepth++;
						try
						{
							this.ScheduleParse(startTimer, parseNow);
						}
						finally
						{
							editDepth--;
						}
					}
					timerWasActive = false;
					RaiseChangedEvent();
				}
				// A pure caret move searches for a new bracket match here; text edits reach the
				// bracket search through reparsing.
				if (this.bracketMode != PenStyle.None && (editState & EditEventKind.CaretMoved) != 0 && (editState & EditEventKind.TextChanged) == 0) this.HighlightBracket();
				// When the caret leaves the line where CheckSpelling skipped the word being typed,
				// that line is checked again in full.
				if (spellCheck && (editState & EditEventKind.CaretMoved) != 0 && spellCheckSkipPos.Y >= 0 && spellCheckSkipPos.X >= 0 && spellCheckSkipPos.Y == editStartCaret.Y && editStartCaret.Y != caret.Y)
				{
					LineContent line = buffer.GetItem(editStartCaret.Y);
					if (line != null) this.CheckSpelling(line, editStartCaret.Y, true);
				}
			}
			return editDepth;
		}

		public void AttachListener(IDocumentListener listener)
		{
			Notification += new EventHandler(listener.OnDocumentChanged);
		}

		public void DetachListener(IDocumentListener listener)
		{
			Notification -= new EventHandler(listener.OnDocumentChanged);
		}

		public void RaiseChangedEvent()
		{
			if (Notification != null) Notification(this, EventArgs.Empty);
		}

		public void MarkLinesDirty(int first, int last)
		{
			MarkRangeDirty(first, last, false);
		}

		/// <summary>
		/// Widens the changed-line range; with first at 5 and last at 7, calling with (3,4) gives 3
		/// to 7. textChanged adds TextChanged and LinesChanged.
		/// </summary>
		public void MarkRangeDirty(int first, int last, bool textChanged)
		{
			if (firstChangedLine == -1) firstChangedLine = first; else firstChangedLine = Math.Min(firstChangedLine, first);
			lastChangedLine = Math.Max(lastChangedLine, last);
			if (textChanged) editState |= EditEventKind.TextChanged | EditEventKind.LinesChanged;
		}

		protected internal Point GetSelectionAnchor()
		{
			return editStartCaret;
		}

		protected internal int GetSuspendDepth()
		{
			return suspendDepth;
		}

		protected internal void SetSuspendDepth(int value)
		{
			suspendDepth = value;
		}

		protected internal TagSpan GetSourceSelection()
		{
			return activeSpan;
		}

		/// <summary>
		/// When the span being left is the first of its text, its content is copied to the linked
		/// spans before the new span becomes active and spans are repainted.
		/// </summary>
		protected internal void SetSourceSelection(TagSpan value)
		{
			if (activeSpan != value)
			{
				if (activeSpan != null)
				{
					int index = tagSpans.IndexOf(activeSpan);
					if (index >= 0 && this.GetSpans().IsFirstOfText(index)) this.SyncLinkedSpans(activeSpan);
				}
				activeSpan = value;
				this.InvalidateSpans();
			}
		}

		protected internal Rectangle GetSelectionRectangle()
		{
			return lastInsertRect;
		}

		public int GetEditDepth()
		{
			return editDepth;
		}

		public EditEventKind GetEditState()
		{
			return editState;
		}

		public void SetEditState(EditEventKind value)
		{
			editState = value;
		}

		public int GetFirstChangedLine()
		{
			return firstChangedLine;
		}

		public int GetLastChangedLine()
		{
			return lastChangedLine;
		}

		#endregion

		#region Undo

		/// <summary>
		/// Removes the oldest items when the limit is reached, plus undoTrimCount extra. Example:
		/// limit 100 with 105 items removes 16 + 5 = 21 and moves savedUndoIndex back by 21; a save
		/// point pushed below zero is lost, so modified is recomputed from the remaining items.
		/// </summary>
		private void TrimUndoList()
		{
			if (undoLimit != 0 && undoList.Count >= undoLimit)
			{
				int count = Math.Min(undoTrimCount + (undoList.Count - undoLimit), undoList.Count);
				for (int i = 0; i < count; i++) undoList.RemoveAt(0);
				savedUndoIndex -= count;
				if (savedUndoIndex < 0)
				{
					savedUndoIndex = -1;
					modified = this.HasTextChanges(undoList, 0, true);
				}
			}
		}

		/// <summary>
		/// Consumes Navigate items without data at the top by replaying them, which records
		/// matching items on the other list, and returns true when the list ends up empty.
		/// </summary>
		private bool SkipNavigationItems(ArrayList list)
		{
			if (list.Count != 0)
			{
				CellContext item = (CellContext)list[list.Count - 1];
				if (item.Host == UndoOperation.Navigate && item.Data == null)
				{
					BeginEdit(EditAction.Navigate);
					try
					{
						while (list.Count > 0)
						{
							item = (CellContext)list[list.Count - 1];
							if (item.Host != UndoOperation.Navigate || item.Data != null) break;
							ApplyUndo(item);
							list.RemoveAt(list.Count - 1);
						}
					}
					finally
					{
						EndEdit();
					}
				}
			}
			return list.Count == 0;
		}

		protected ArrayList GetActiveUndoList()
		{
			if (redoing) return redoList;
			return undoList;
		}

		/// <summary>
		/// With navigation undo any item counts; otherwise only non-Navigate items do.
		/// </summary>
		protected internal bool IsUndoListEmpty(ArrayList list)
		{
			if (this.IsNavigationUndoable()) return list.Count == 0;
			for (int i = list.Count - 1; i >= 0; i--)
			{
				CellContext item = (CellContext)list[i];
				if (item.Host != UndoOperation.Navigate) return false;
			}
			return true;
		}

		/// <summary>
		/// Records the caret before the change, the outermost action, the group level and the
		/// pending flags, on whichever list is active; during replay the inverse lands on the
		/// opposite list. Only the undo list is trimmed to the limit.
		/// </summary>
		protected internal void AddUndo(UndoOperation operation, object data)
		{
			if (this.IsUndoEnabled() && undoSuppressCount == 0)
			{
				CellContext item = new CellContext(operation, data);
				item.Location = caret;
				item.Kind = currentAction;
				item.Index = groupEditLevel;
				item.Layout = undoItemFlags;
				this.GetActiveUndoList().Add(item);
				if (!redoing && undoLimit != 0 && undoList.Count >= undoLimit) this.TrimUndoList();
				undoItemFlags = UndoItemFlags.None;
			}
		}

		/// <summary>
		/// Without navigation undo, text operations up to DeleteBlock in the UndoOperation order
		/// and Custom restore the recorded caret first. The SavePoint mark is carried to the
		/// inverse item. Each case performs the inverse edit, which records its own item;
		/// InsertBlock is undone by deleting the stored length, DeleteBlock by reinserting the
		/// removed lines.
		/// </summary>
		public void ApplyUndo(CellContext item)
		{
			if (!this.IsNavigationUndoable() && (item.Host <= UndoOperation.DeleteBlock || item.Host == UndoOperation.Custom)) caret = item.Location;
			undoItemFlags = (item.Layout & UndoItemFlags.SavePoint) != 0 ? undoItemFlags | UndoItemFlags.SavePoint : undoItemFlags & ~UndoItemFlags.SavePoint;
			switch (item.Host)
			{
				case UndoOperation.Insert:
					DeleteCharsRight((int)item.Data);
					return;
				case UndoOperation.Delete:
					InsertText((string)item.Data);
					return;
				case UndoOperation.InsertBlock:
					this.ExtendSelection(((Point)item.Data).X);
					return;
				case UndoOperation.DeleteBlock:
					this.InsertLines((string[])item.Data, currentAction == EditAction.Delete || currentAction == EditAction.DeleteBlock);
					return;
				case UndoOperation.BreakLine:
					JoinWithNextLine();
					return;
				case UndoOperation.UnbreakLine:
					SplitLine();
					return;
				case UndoOperation.Navigate:
					if (item.Data != null)
					{
						MoveCaretBy(-((Point)item.Data).X, -((Point)item.Data).Y);
						return;
					}
					this.AddUndo(UndoOperation.Navigate, null);
					return;
				case UndoOperation.Custom:
					this.AddUndo(UndoOperation.Custom, item.Data);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Replays items from the end of the active list inside one edit marked Undoing. It stops
		/// at an item of another action kind at group level 0, at a GroupEnd unless the first item
		/// was one, and after a GroupStart when group undo is off at level 0 or when
		/// BreakOnLineChanges is set for line breaks and joins.
		/// </summary>
		public void UndoLastAction()
		{
			ArrayList list = this.GetActiveUndoList();
			if (this.IsUndoEnabled() && list.Count > 0 && !locked)
			{
				// The list was fetched before this toggle, so it is read from the current side
				// while AddUndo writes inverses to the other.
				redoing = !redoing;
				try
				{
					if (this.SkipNavigationItems(list)) return;
					CellContext item = (CellContext)list[list.Count - 1];
					EditAction action = item.Kind;
					bool groupEnd = item.Host == UndoOperation.GroupEnd;
					BeginEdit(action);
					try
					{
						editState |= EditEventKind.Undoing;
						while (list.Count > 0)
						{
							item = (CellContext)list[list.Count - 1];
							int level = item.Index;
							if (action != item.Kind && level == 0) break;
							bool groupStart = (item.Layout & UndoItemFlags.GroupStart) != 0;
							UndoOperation operation = item.Host;
							if (operation == UndoOperation.GroupEnd && !groupEnd) break;
							ApplyUndo(item);
							list.RemoveAt(list.Count - 1);
							if (groupStart)
							{
								if (!this.IsGroupUndo() && level <= 0) break;
								if ((editFlags & FontChoice.BreakOnLineChanges) != 0 && (action == EditAction.BreakLine || action == EditAction.UnbreakLine)) break;
							}
						}
					}
					finally
					{
						EndEdit();
					}
				}
				finally
				{
					redoing = !redoing;
				}
			}
		}

		/// <summary>
		/// Toggling first makes UndoLastAction read the redo list and, after its own toggle, record
		/// the inverses in the undo list.
		/// </summary>
		public void RedoLastAction()
		{
			redoing = !redoing;
			try
			{
				UndoLastAction();
			}
			finally
			{
				redoing = !redoing;
			}
		}

		public bool CanUndo()
		{
			if (this.IsUndoEnabled()) return !this.IsUndoListEmpty(undoList);
			return false;
		}

		public bool CanRedo()
		{
			if (this.IsUndoEnabled()) return !this.IsUndoListEmpty(redoList);
			return false;
		}

		public void ClearUndoStack()
		{
			undoList.Clear();
		}

		/// <summary>
		/// A save point at or beyond the end of the undo list can no longer be reached once redo is
		/// gone, so it is dropped.
		/// </summary>
		public void ClearRedoStack()
		{
			redoList.Clear();
			if (savedUndoIndex >= undoList.Count) savedUndoIndex = -1;
		}

		public int SuspendUndo()
		{
			undoSuppressCount++;
			return undoSuppressCount;
		}

		public int ResumeUndo()
		{
			undoSuppressCount--;
			return undoSuppressCount;
		}

		public int BeginGroupEdit()
		{
			groupEditLevel++;
			return groupEditLevel;
		}

		/// <summary>
		/// Closing the outermost group appends a GroupEnd marker; UndoLastAction only passes it
		/// when the first item replayed was such a marker.
		/// </summary>
		public int EndGroupEdit()
		{
			groupEditLevel--;
			if (groupEditLevel == 0) this.AddUndo(UndoOperation.GroupEnd, null);
			return groupEditLevel;
		}

		public virtual void ResetUndoLimit()
		{
			SetUndoLimit(0);
		}

		public virtual void ResetMode()
		{
			SetEditFlags(Defaults.DefaultPaintFlags);
		}

		protected bool IsUndoEnabled()
		{
			return (editFlags & FontChoice.UndoEnabled) != 0;
		}

		protected bool IsGroupUndo()
		{
			return (editFlags & FontChoice.GroupUndo) != 0;
		}

		protected bool IsUndoAfterSave()
		{
			return (editFlags & FontChoice.UndoAfterSave) != 0;
		}

		protected bool IsNavigationUndoable()
		{
			return (editFlags & FontChoice.UndoNavigation) != 0;
		}

		public FontChoice GetEditFlags()
		{
			return editFlags;
		}

		/// <summary>
		/// Switching UndoEnabled on or off discards both histories.
		/// </summary>
		public void SetEditFlags(FontChoice value)
		{
			if (editFlags != value)
			{
				if (((editFlags ^ value) & FontChoice.UndoEnabled) != 0)
				{
					ClearUndoStack();
					ClearRedoStack();
				}
				editFlags = value;
			}
		}

		public int GetUndoLimit()
		{
			return undoLimit;
		}

		public void SetUndoLimit(int value)
		{
			if (undoLimit != value)
			{
				undoLimit = value;
				this.TrimUndoList();
			}
		}

		/// <summary>
		/// Returns the undo suppression count, not a list size.
		/// </summary>
		public int GetUndoDepth()
		{
			return undoSuppressCount;
		}

		public IList GetUndoStack()
		{
			return undoList;
		}

		public IList GetRedoStack()
		{
			return redoList;
		}

		/// <summary>
		/// Searches the sorted flags by line through GeometryHelper.BinarySearch with FlagComparer;
		/// on a miss index receives the position passed to Insert.
		/// </summary>
		private bool FindFlag(GeometryHelper flags, int line, out int index)
		{
			return flags.BinarySearch(line, out index, flagComparer);
		}

		/// <summary>
		/// An existing flag is ANDed, so a line counts as saved only when every change to it was; a
		/// new flag is inserted at the search index to keep the list sorted.
		/// </summary>
		private void SetFlag(GeometryHelper flags, int line, bool enabled)
		{
			int index;
			if (this.FindFlag(flags, line, out index))
			{
				((LineFlag)flags[index]).Enabled &= enabled;
				return;
			}
			flags.Insert(index, new LineFlag(line, enabled));
		}

		protected void CollectLineFlags(ArrayList items, GeometryHelper flags)
		{
			for (int i = 0; i < items.Count; i++)
			{
				CellContext item = (CellContext)items[i];
				int line = item.Location.Y;
				int delta = 0;
				bool apply = true;
				switch (item.Host)
				{
					case UndoOperation.Insert:
					case UndoOperation.Delete:
						delta = 0;
						break;
					case UndoOperation.BreakLine:
						delta = 1;
						break;
					case UndoOperation.UnbreakLine:
						delta = -1;
						break;
					case UndoOperation.InsertBlock:
						delta = ((Point)item.Data).Y;
						break;
					case UndoOperation.DeleteBlock:
						// Removing n lines of text joins them into one, so the line count drops by
						// n - 1.
						delta = -((string[])item.Data).Length + 1;
						break;
					default:
						apply = false;
						break;
				}
				if (apply)
				{
					bool saved = (item.Layout & UndoItemFlags.SavePoint) != 0;
					if (delta != 0)
					{
						for (int j = flags.Count - 1; j >= 0; j--)
						{
							LineFlag flag = (LineFlag)flags[j];
							if (flag.Line < line) break;
							if (flag.Line + delta < line)
							{
								saved &= flag.Enabled;
								flags.RemoveAt(j);
							}
							else
								flag.Line += delta;
						}
					}
					for (int k = 0; k <= Math.Max(delta, 0); k++) this.SetFlag(flags, line + k, saved);
				}
			}
		}

		/// <summary>
		/// Flattens the replayed flags into a table of line to saved state.
		/// </summary>
		protected void BuildUndoFlagCache()
		{
			undoFlagCache = new Hashtable();
			GeometryHelper flags = new GeometryHelper();
			this.CollectLineFlags(undoList, flags);
			foreach (LineFlag flag in flags) undoFlagCache[flag.Line] = flag.Enabled;
			flags.Clear();
		}

		protected void ClearUndoFlagCache()
		{
			if (undoFlagCache != null) undoFlagCache.Clear();
			undoFlagCache = null;
		}

		/// <summary>
		/// Returns false for a line with no recorded change; otherwise value tells whether every
		/// change on it carries SavePoint.
		/// </summary>
		public virtual bool TryGetUndoFlag(int line, out bool value)
		{
			if (undoFlagCache == null) this.BuildUndoFlagCache();
			object flag = undoFlagCache[line];
			value = flag != null ? (bool)flag : false;
			return flag != null;
		}

		#endregion

		#region Highlighting reset

		private void ResetHighlighting()
		{
			BeginEdit(EditAction.Update);
			try
			{
				parsedLine = 0;
				editState |= EditEventKind.SyntaxChanged;
				this.InvalidateParse(0, buffer.Count - 1);
				this.bracketIndex.Clear();
				this.ClearTokenHighlights(tokens);
				this.ClearSpans();
			}
			finally
			{
				EndEdit();
			}
		}

		protected void InvalidateParse(int first, int last)
		{
			for (int i = first; i <= Math.Min(last, buffer.Count - 1); i++)
			{
				LineContent line = buffer.GetItem(i);
				line.SetState(line.GetState() & ~LineState.Parsed);
			}
		}

		/// <summary>
		/// Also clears firstChangedLine so EndEdit does not lower parsedLine again.
		/// </summary>
		protected internal void SetParsedLine(int line)
		{
			parsedLine = line;
			firstChangedLine = -1;
		}

		#endregion

		#region Files

		public bool LoadFile(string fileName)
		{
			return LoadFile(fileName, null);
		}

		public bool LoadFile(string fileName, Encoding encoding)
		{
			return buffer.LoadFile(fileName, encoding);
		}

		public bool WriteTo(TextWriter writer)
		{
			return buffer.WriteTo(writer);
		}

		public bool WriteTo(Stream stream)
		{
			return WriteTo(stream, null);
		}

		/// <summary>
		/// Closing the writer also closes the given stream.
		/// </summary>
		public bool WriteTo(Stream stream, Encoding encoding)
		{
			TextWriter writer = encoding != null ? new StreamWriter(stream, encoding) : new StreamWriter(stream);
			try
			{
				return WriteTo(writer);
			}
			finally
			{
				writer.Close();
			}
		}

		public string GetFileName()
		{
			return buffer.GetFileName();
		}

		public void SetFileName(string value)
		{
			buffer.SetFileName(value);
		}

		public bool SaveFile(string fileName)
		{
			return SaveFile(fileName, null);
		}

		public bool SaveFile(string fileName, Encoding encoding)
		{
			return buffer.SaveFile(fileName, encoding);
		}

		public bool ReadFrom(TextReader reader)
		{
			return buffer.ReadFrom(reader);
		}

		public bool ReadFrom(Stream stream)
		{
			return ReadFrom(stream, null);
		}

		/// <summary>
		/// Closing the reader also closes the given stream.
		/// </summary>
		public bool ReadFrom(Stream stream, Encoding encoding)
		{
			TextReader reader = encoding != null ? new StreamReader(stream, encoding) : new StreamReader(stream);
			try
			{
				return ReadFrom(reader);
			}
			finally
			{
				reader.Close();
			}
		}

		#endregion

		#region Links

		/// <summary>
		/// Letters map to true and may start a word; digits and Defaults.UrlChars map to false and
		/// may only continue one.
		/// </summary>
		private void InitWordChars()
		{
			if (wordChars == null)
			{
				wordChars = new Hashtable();
				for (char c = 'A'; c <= 'Z'; c++) wordChars.Add(c, true);
				for (char c = 'a'; c <= 'z'; c++) wordChars.Add(c, true);
				for (char c = '0'; c <= '9'; c++) wordChars.Add(c, false);
				foreach (char c in Defaults.UrlChars.ToCharArray()) wordChars.Add(c, false);
			}
		}

		/// <summary>
		/// Scans forward to a character that may start a word, extends through any character in the
		/// table, and styles the run as TokenKind.Special when IsKnownWord accepts it. A step that
		/// makes no progress advances by one, so the loop always ends.
		/// </summary>
		protected internal void ColorizeLinks(LineContent line, int index)
		{
			string text = line.GetText();
			int length = text.Length;
			int start = 0;
			int end = 0;
			int previous = 0;
			this.InitWordChars();
			while (start < length)
			{
				previous = start;
				for (; start < length; start++)
				{
					object value = wordChars[text[start]];
					if (value != null && (bool)value) break;
				}
				end = start;
				for (; end < length && wordChars.ContainsKey(text[end]); end++)
				{
				}
				if (end != start && IsKnownWord(text.Substring(start, end - start))) line.ApplyStyle(start, end - start, TokenKind.Special, true);
				start = end;
				if (start == previous) start++;
			}
		}

		/// <summary>
		/// LinkClassifier gives the first answer, and LinkCheck handlers may overturn it through
		/// the shared argument object.
		/// </summary>
		public bool IsKnownWord(string word)
		{
			bool result = LinkClassifier.IsKnownLink(word);
			if (LinkCheck != null)
			{
				wordCheckArgs.Name = word;
				wordCheckArgs.Enabled = result;
				LinkCheck(this, wordCheckArgs);
				result = wordCheckArgs.Enabled;
			}
			return result;
		}

		public virtual void ResetColorize()
		{
			SetColorizeMode(false);
		}

		public bool GetColorizeMode()
		{
			return colorizeLinks;
		}

		public void SetColorizeMode(bool value)
		{
			if (colorizeLinks != value)
			{
				colorizeLinks = value;
				this.ResetHighlighting();
			}
		}

		public Hashtable GetWordCharTable()
		{
			if (wordChars == null) this.InitWordChars();
			return wordChars;
		}

		/// <summary>
		/// Synchronized locks on this instance while the handler list changes.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddSourceChangeHandler(ContentChangedHandler handler)
		{
			LinkCheck += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveSourceChangeHandler(ContentChangedHandler handler)
		{
			LinkCheck -= handler;
		}

		#endregion

		#region Spelling

		private void InitSeparators()
		{
			if (separators == null)
			{
				separators = new Hashtable();
				foreach (char c in Defaults.WordBreakChars.ToCharArray()) separators.Add(c, c);
			}
		}

		/// <summary>
		/// Asks CheckWord with the style of the word's first character and styles a rejected word
		/// as TokenKind.Matched; with update the line is also marked for repaint.
		/// </summary>
		private void CheckSpellingWord(LineContent content, int line, int start, int end, bool update)
		{
			if (start != end && !this.CheckWord(content.GetText().Substring(start, end - start), content.GetStyles()[start]))
			{
				content.ApplyStyle(start, end - start, TokenKind.Matched, true);
				if (update)
				{
					MarkLinesDirty(line, line);
					editState |= EditEventKind.Repaint;
				}
			}
		}

		/// <summary>
		/// Splits the line into runs where separator and non-separator characters alternate and
		/// checks each non-separator run when it ends. After a text change on the caret line, the
		/// run containing the caret column in (start, end] is skipped and the caret remembered.
		/// Example: typing in "hello world" at column 3 skips "hello" and checks "world".
		/// </summary>
		protected internal void CheckSpelling(LineContent content, int line, bool update)
		{
			string text = content.GetText();
			if (text != string.Empty)
			{
				this.InitSeparators();
				bool atCaret = (editState & EditEventKind.TextChanged) != 0 && caret.Y == line;
				spellCheckSkipPos = atCaret ? caret : new Point(-1, -1);
				int start = 0;
				bool wasSeparator = false;
				bool isSeparator = false;
				int length = text.Length;
				if (update) BeginEdit(EditAction.Update);
				try
				{
					for (int i = 0; i < length; i++)
					{
						isSeparator = separators.ContainsKey(text[i]) || buffer.IsDelimiter(text, i);
						if (i == 0) wasSeparator = isSeparator;
						if (wasSeparator != isSeparator)
						{
							if (isSeparator && (!atCaret || spellCheckSkipPos.X <= start || spellCheckSkipPos.X > i)) this.CheckSpellingWord(content, line, start, i, update);
							wasSeparator = isSeparator;
							start = i;
						}
					}
					if (!wasSeparator && (!atCaret || spellCheckSkipPos.X <= start || spellCheckSkipPos.X > length)) this.CheckSpellingWord(content, line, start, length, update);
				}
				finally
				{
					if (update) EndEdit();
				}
			}
		}

		protected internal bool HasSyntaxHighlighter()
		{
			return WordCheck != null;
		}

		public bool CheckWord(string word)
		{
			return this.CheckWord(word, 0);
		}

		/// <summary>
		/// Accepts by default; WordCheck handlers may reject through the shared argument object,
		/// which also carries the style.
		/// </summary>
		public bool CheckWord(string word, int style)
		{
			bool result = true;
			if (WordCheck != null)
			{
				spellCheckArgs.Name = word;
				spellCheckArgs.Enabled = result;
				spellCheckArgs.Index = style;
				WordCheck(this, spellCheckArgs);
				result = spellCheckArgs.Enabled;
			}
			return result;
		}

		public virtual void ResetSpellCheck()
		{
			SetSpellCheckMode(false);
		}

		protected internal Hashtable GetSeparatorTable()
		{
			return separators;
		}

		public bool GetSpellCheckMode()
		{
			return spellCheck;
		}

		public void SetSpellCheckMode(bool value)
		{
			if (spellCheck != value)
			{
				spellCheck = value;
				this.ResetHighlighting();
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddChangeHandler(LineChangedHandler handler)
		{
			WordCheck += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveChangeHandler(LineChangedHandler handler)
		{
			WordCheck -= handler;
		}

		#endregion

		#region Brackets

		/// <summary>
		/// Restarts the bracket timer, whose tick clears the bracket match and highlight
		/// rectangles.
		/// </summary>
		private void StartBracketTimer()
		{
			this.StopBracketTimer();
			if (this.bracketTimer == null)
			{
				this.bracketTimer = new Timer();
				this.bracketTimer.Enabled = false;
				this.bracketTimer.Interval = Defaults.LongDelayMs;
				this.bracketTimer.Tick += new EventHandler(this.OnBlinkTick);
			}
			this.bracketTimer.Enabled = true;
		}

		private void StopBracketTimer()
		{
			if (this.bracketTimer != null) this.bracketTimer.Enabled = false;
		}

		/// <summary>
		/// Only the first span of each text is painted; the linked copies stay unmarked.
		/// </summary>
		private void PaintSpans()
		{
			for (int i = 0; i < tagSpans.Count; i++)
			{
				if (tagSpans.IsFirstOfText(i))
				{
					CellRange span = (CellRange)tagSpans[i];
					this.PaintRegion(new Rectangle(span.GetStart(), new Size(span.GetEnd().X - span.GetStart().X, span.GetEnd().Y - span.GetStart().Y)), TokenKind.Error2, true);
				}
			}
		}

		/// <summary>
		/// Rebuilds the line's bracket marks, storing each character's index in openBrackets or
		/// closeBrackets. With a syntax, characters whose style minus one is a token the Language
		/// from syntax.b7() reports enabled are skipped; without one every character counts.
		/// </summary>
		private void IndexBrackets(LineContent content, int line)
		{
			this.bracketIndex.RemoveLine(line);
			string text = content.GetText();
			short[] styles = content.GetStyles();
			for (int i = 0; i < text.Length; i++)
			{
				if (syntax == null || !((Language)syntax.b7()).IsTokenEnabled((byte)styles[i] - 1))
				{
					char c = text[i];
					int index = Array.IndexOf<char>(this.openBrackets, c);
					if (index >= 0)
						this.bracketIndex.AddMark(line, i, index, true);
					else
					{
						index = Array.IndexOf<char>(this.closeBrackets, c);
						if (index >= 0) this.bracketIndex.AddMark(line, i, index, false);
					}
				}
			}
		}

		/// <summary>
		/// Starts on a closing bracket just left of the caret, or one column past an opening
		/// bracket under the caret, searches back for an opening bracket and then forward from just
		/// after it for a closing one. With AdjacentOnly a pair counts only when the caret is on
		/// the opening bracket or just after the closing one. Repaints only when the pair changed.
		/// </summary>
		private bool MatchBracketAt(Point position)
		{
			Point oldOpen = this.openBracketPos;
			Point oldClose = this.closeBracketPos;
			Point start = position;
			this.openBracketPos = new Point(-1, -1);
			this.closeBracketPos = new Point(-1, -1);
			bool found = false;
			bool isOpen = false;
			if (position.X > 0 && this.bracketIndex.TryGetMark(new Point(position.X - 1, position.Y), out isOpen) && !isOpen)
				start.X -= 1;
			else if (this.bracketIndex.TryGetMark(position, out isOpen))
			{
				if (isOpen) start.X += 1;
			}
			int index = -1;
			if (this.FindOpeningBracket(ref start, ref index))
			{
				Point end = start;
				end.X += 1;
				if (this.FindClosingBracket(ref end, ref index) && ((this.bracketMode & PenStyle.AdjacentOnly) == 0 || position.Equals(start) || position.Equals(new Point(end.X + 1, end.Y))))
				{
					this.openBracketPos = start;
					this.closeBracketPos = end;
					found = true;
				}
			}
			bool changed = this.openBracketPos != oldOpen || this.closeBracketPos != oldClose;
			if (changed)
			{
				this.PaintBracket(oldOpen, false);
				this.PaintBracket(oldClose, false);
				this.PaintBrackets();
			}
			if (found && (this.bracketMode & PenStyle.TemporaryHighlight) != 0) this.StartBracketTimer();
			return changed;
		}

		private void PaintBrackets()
		{
			this.PaintBracket(this.openBracketPos, true);
			this.PaintBracket(this.closeBracketPos, true);
		}

		private void PaintHighlightRects(bool value)
		{
			if (this.highlightRects != null)
			{
				foreach (Rectangle rect in this.highlightRects) this.PaintRegion(rect, TokenKind.Decorated, value);
			}
		}

		/// <summary>
		/// Styles one character as Decorated; PaintRange ignores the (-1,-1) no-match position.
		/// </summary>
		private void PaintBracket(Point position, bool value)
		{
			PaintRange(position, 1, TokenKind.Decorated, value);
		}

		private bool FindClosingBracket(ref Point position, ref int index)
		{
			if (this.closeBrackets == null) return false;
			return this.bracketIndex.FindNextMark(ref position, ref index, this.closeBrackets.Length);
		}

		private bool FindOpeningBracket(ref Point position, ref int index)
		{
			if (this.openBrackets == null) return false;
			return this.bracketIndex.FindPreviousMark(ref position, ref index, this.openBrackets.Length);
		}

		protected internal void ClearBrackets()
		{
			this.PaintBracket(this.openBracketPos, false);
			this.PaintBracket(this.closeBracketPos, false);
			this.openBracketPos = new Point(-1, -1);
			this.closeBracketPos = new Point(-1, -1);
			this.StopBracketTimer();
		}

		protected internal bool HighlightBracket()
		{
			return this.MatchBracketAt(caret);
		}

		protected internal bool SameChars(char[] first, char[] second)
		{
			bool result = first.Length == second.Length;
			if (result)
			{
				for (int i = 0; i < first.Length; i++)
				{
					result = first[i] == second[i];
					if (!result) break;
				}
			}
			return result;
		}

		protected void OnBlinkTick(object sender, EventArgs e)
		{
			if (this.bracketMode != PenStyle.None) this.ClearBrackets();
			ResetSelection();
		}

		/// <summary>
		/// Searches forward from position for a closing bracket mark and writes its position back.
		/// </summary>
		public bool TryGetSymbolAt(ref Point position)
		{
			int index = -1;
			return this.FindClosingBracket(ref position, ref index);
		}

		public bool TryGetSymbolAtCoords(ref int x, ref int y)
		{
			Point position = new Point(x, y);
			if (TryGetSymbolAt(ref position))
			{
				x = position.X;
				y = position.Y;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Searches backward from position for an opening bracket mark and writes its position
		/// back.
		/// </summary>
		public bool TryGetWordAt(ref Point position)
		{
			int index = -1;
			return this.FindOpeningBracket(ref position, ref index);
		}

		public bool TryGetWordAtCoords(ref int x, ref int y)
		{
			Point position = new Point(x, y);
			if (TryGetWordAt(ref position))
			{
				x = position.X;
				y = position.Y;
				return true;
			}
			return false;
		}

		public void SetHighlightRects(Rectangle[] rects)
		{
			this.SetHighlightRectsCore(rects);
		}

		/// <summary>
		/// Highlight rectangles and bracket marks share TokenKind.Decorated, so unpainting the
		/// rectangles can remove bracket styling, which is painted again afterwards.
		/// </summary>
		public void ResetSelection()
		{
			this.SetHighlightRectsCore(null);
			this.PaintBrackets();
		}

		public virtual void ResetOpenBrackets()
		{
			SetOpenBrackets(Defaults.OpenBrackets);
		}

		public virtual void ResetCloseBrackets()
		{
			SetCloseBrackets(Defaults.CloseBrackets);
		}

		public virtual void ResetBracketMode()
		{
			SetBracketMode(PenStyle.None);
		}

		public bool HasOpenBracketChange()
		{
			return !this.SameChars(this.openBrackets, Defaults.OpenBrackets);
		}

		public bool HasCloseBracketChange()
		{
			return !this.SameChars(this.closeBrackets, Defaults.CloseBrackets);
		}

		protected internal Rectangle[] GetHighlightRects()
		{
			return this.highlightRects;
		}

		/// <summary>
		/// Compares by reference; unpaints the old rectangles, paints the new ones and starts the
		/// bracket timer so they are cleared on its tick.
		/// </summary>
		protected internal void SetHighlightRectsCore(Rectangle[] rects)
		{
			if (this.highlightRects != rects)
			{
				this.PaintHighlightRects(false);
				this.highlightRects = rects;
				this.PaintHighlightRects(true);
				if (rects != null) this.StartBracketTimer();
			}
		}

		public char[] GetOpenBrackets()
		{
			return this.openBrackets;
		}

		/// <summary>
		/// Copies the array so later changes by the caller have no effect; with bracket mode on,
		/// every line is indexed again.
		/// </summary>
		public void SetOpenBrackets(char[] value)
		{
			this.openBrackets = new char[value.Length];
			Array.Copy(value, this.openBrackets, value.Length);
			if (this.bracketMode != PenStyle.None) this.ResetHighlighting();
		}

		public char[] GetCloseBrackets()
		{
			return this.closeBrackets;
		}

		public void SetCloseBrackets(char[] value)
		{
			this.closeBrackets = new char[value.Length];
			Array.Copy(value, this.closeBrackets, value.Length);
			if (this.bracketMode != PenStyle.None) this.ResetHighlighting();
		}

		public PenStyle GetBracketMode()
		{
			return this.bracketMode;
		}

		/// <summary>
		/// Resets highlighting to index brackets again, unpaints highlight rectangles when
		/// TemporaryHighlight is off and searches for a match at once when Enabled is set.
		/// </summary>
		public void SetBracketMode(PenStyle value)
		{
			if (this.bracketMode != value)
			{
				this.bracketMode = value;
				this.ResetHighlighting();
				if ((value & PenStyle.TemporaryHighlight) == 0) this.PaintHighlightRects(false);
				if ((value & PenStyle.Enabled) != 0) this.HighlightBracket();
			}
		}

		#endregion

		#region Syntax options

		/// <summary>
		/// Asks the highlighter for text at the start of the outermost edit, only when it offers
		/// QuickInfo.
		/// </summary>
		public bool TryGetSelectedText(out string text)
		{
			text = string.Empty;
			if (this.CanSelectAll()) return ((ISyntaxHighlighter)syntax).TryGetTextAt(editStartCaret, out text);
			return false;
		}

		public bool HasCaption()
		{
			return caption != string.Empty;
		}

		public bool HasLines()
		{
			return buffer.Count > 0;
		}

		public bool HasDocument()
		{
			return GetSyntaxService() != null;
		}

		public bool ShouldSerializeSelectionMode()
		{
			return selectionMode != Defaults.DefaultWrapFlags;
		}

		public bool ShouldSerializeEditFlags()
		{
			return editFlags != Defaults.DefaultPaintFlags;
		}

		public bool ShouldSerializeCursorMode()
		{
			return cursorMode != Defaults.DefaultBorderFlags;
		}

		/// <summary>
		/// Clears the pending request and stops the timer before reparsing, so a reparse is not
		/// also scheduled.
		/// </summary>
		public void RefreshView()
		{
			needsReparse = false;
			this.StopParseTimer();
			if (this.CanPaste()) this.Reparse();
		}

		/// <summary>
		/// Each Can method tests one highlighter option: CanCopy SmartIndent, CanCut
		/// CodeCompletion, CanPaste any option, CanSelectAll QuickInfo, CanIndent SyncParse,
		/// CanGoToDefinition Outlining, CanFormat PairHighlight, CanRename CodeFormatting; without
		/// a highlighter each is false.
		/// </summary>
		public bool CanCopy()
		{
			if (syntax is ISyntaxHighlighter) return (((ISyntaxHighlighter)syntax).GetOptions() & HighlighterOptions.SmartIndent) != 0;
			return false;
		}

		public bool CanCut()
		{
			if (syntax is ISyntaxHighlighter) return (((ISyntaxHighlighter)syntax).GetOptions() & HighlighterOptions.CodeCompletion) != 0;
			return false;
		}

		public bool CanPaste()
		{
			if (syntax is ISyntaxHighlighter) return ((ISyntaxHighlighter)syntax).GetOptions() != HighlighterOptions.None;
			return false;
		}

		public bool CanSelectAll()
		{
			if (syntax is ISyntaxHighlighter) return (((ISyntaxHighlighter)syntax).GetOptions() & HighlighterOptions.QuickInfo) != 0;
			return false;
		}

		public bool CanIndent()
		{
			if (syntax is ISyntaxHighlighter) return (((ISyntaxHighlighter)syntax).GetOptions() & HighlighterOptions.SyncParse) != 0;
			return false;
		}

		public bool CanGoToDefinition()
		{
			if (syntax is ISyntaxHighlighter) return (((ISyntaxHighlighter)syntax).GetOptions() & HighlighterOptions.Outlining) != 0;
			return false;
		}

		public bool CanFormat()
		{
			if (syntax is ISyntaxHighlighter) return (((ISyntaxHighlighter)syntax).GetOptions() & HighlighterOptions.PairHighlight) != 0;
			return false;
		}

		public bool CanRename()
		{
			if (syntax is ISyntaxHighlighter) return (((ISyntaxHighlighter)syntax).GetOptions() & HighlighterOptions.CodeFormatting) != 0;
			return false;
		}

		#endregion

		#region Lines and snapshots

		public string[] GetLines()
		{
			string[] lines = new string[buffer.Count];
			for (int i = 0; i < buffer.Count; i++) lines[i] = buffer.GetLineText(i);
			return lines;
		}

		/// <summary>
		/// Clearing and refilling happen inside one buffer edit.
		/// </summary>
		public void SetLines(string[] value)
		{
			buffer.BeginEditDefault();
			try
			{
				buffer.Clear();
				foreach (string line in value) buffer.AddLine(line);
			}
			finally
			{
				buffer.EndEdit();
			}
		}

		public virtual object CreateSnapshot()
		{
			return new DocumentBinding(this);
		}

		public virtual void RestoreSnapshot(object snapshot)
		{
			((DocumentBinding)snapshot).PushToHost(this);
		}

		#endregion

		#region Nested types

		/// <summary>
		/// A line and whether every change recorded on it carried SavePoint.
		/// </summary>
		private class LineFlag
		{
			public int Line;
			public bool Enabled;

			public LineFlag(int line, bool enabled)
			{
				this.Line = line;
				this.Enabled = enabled;
			}
		}

		/// <summary>
		/// Compares a LineFlag's Line with a plain int key by subtraction, so x must be a LineFlag
		/// and y an int.
		/// </summary>
		protected internal class FlagComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((LineFlag)x).Line - (int)y;
			}

			public FlagComparer()
			{
			}
		}

		#endregion
	}
}
