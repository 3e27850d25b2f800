/*
 * Keeps an editor's text lines and builds caret movement, editing, undo and redo, parsing,
 * markers, selections and bracket highlighting on top of them. Every edit runs inside a
 * BeginEdit/EndEdit pair. The outermost BeginEdit resets the per-block state. The edit methods
 * then write into the line buffer, record an operation through AddUndoOperation, mark dirty lines
 * and shift dependent positions through NotifyEdit. The outermost EndEdit derives the modified
 * flag, runs or schedules parsing and raises Changed. Undo replays recorded operations as their
 * inverses while m_redoing is flipped, so the inverse steps land in the other list. Line parse
 * states are computed lazily up to m_firstUnparsedLine, which EndEdit pulls back to the first
 * changed line.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// Holds the text lines of an editor together with caret, undo/redo and parsing state.
	/// </summary>
	[ToolboxBitmap(typeof(CodeEditor), "Images.TextSource.bmp")]
	internal class CodeEditor : Component, IEditorView, IEditorSurface, IClipboardHost, ISearchHost, IHighlightHost,
		IRenderHost, IEditorEvents, IDocumentListener, IEditorListener, IDocumentStyle, bd, IDocumentMarkup, be, bf, bg, bh
	{
		/// <summary>
		/// Line storage that every edit writes to; OnLinesChanged ignores buffer notifications
		/// while m_internalUpdate is above zero.
		/// </summary>
		private TextBuffer m_txtBuf;
		private ArrayList m_bookmarks;
		private Document m_undoManager;
		/// <summary>
		/// Text held only for callers through PendingText and SetPendingText; no other member here
		/// reads it.
		/// </summary>
		private string m_pendingText = string.Empty;
		private Scroller m_scroller;
		private Highlighter m_highlighter;
		private MarkerList m_markers;
		private SelectionSet m_selections;
		private TextSelection m_activeSelection;
		/// <summary>
		/// While nonzero, NotifyEdit and OnRangeRemoved keep selections they would otherwise clear.
		/// </summary>
		private int m_selectionUpdateLevel;
		private System.Windows.Forms.Timer m_parseTimer;
		/// <summary>
		/// Caret as (column, line); ClampCaret decides whether it may sit past a line end or past
		/// the last line.
		/// </summary>
		private Point m_caret;
		private CursorFlags m_cursorFlags = EditorConstants.k;
		private bool m_readOnly;
		/// <summary>
		/// Static, so one value is shared by every CodeEditor instance.
		/// </summary>
		private static bool s_showWhitespace;
		/// <summary>
		/// Recomputed by the outermost EndEdit from the undo history relative to m_savedUndoIndex.
		/// </summary>
		private bool m_modified;
		/// <summary>
		/// Raised around the editor's own buffer writes so OnLinesChanged does not treat them as
		/// outside changes.
		/// </summary>
		private int m_internalUpdate;
		private bool m_singleLine;
		private IndentFlags m_indentFlags = EditorConstants.l;
		private int m_maxLength;
		/// <summary>
		/// While above zero, NotifyEdit returns at once.
		/// </summary>
		private int m_notifyBlockLevel;
		/// <summary>
		/// Depth of nested BeginEdit calls; only the outermost BeginEdit and EndEdit do the block
		/// bookkeeping.
		/// </summary>
		private int m_updateCount;
		/// <summary>
		/// Flags collected during the current edit block; the outermost BeginEdit resets them to a.
		/// </summary>
		private EditorState m_state;
		/// <summary>
		/// Smallest and largest line marked dirty in the current block; -1 means none recorded yet.
		/// </summary>
		private int m_firstChanged = -1;
		private int m_lastChanged = -1;
		/// <summary>
		/// Lines below this index have computed parse states; EnsureLineComputed advances it and
		/// EndEdit pulls it back.
		/// </summary>
		private int m_firstUnparsedLine;
		/// <summary>
		/// Caret at the start of the current edit block; EndEdit compares against it to detect
		/// moves and line changes.
		/// </summary>
		private Point m_oldCaret;
		/// <summary>
		/// Range covered by the last InsertLines call made with select, measured from the start
		/// caret to the final caret.
		/// </summary>
		private Rectangle m_insertedRange;
		/// <summary>
		/// Line count at the start of the block; a different count at the end sets flag c.
		/// </summary>
		private int m_oldLineCount;
		/// <summary>
		/// Flags stamped on the next undo record; BeginEdit sets b and AddUndoOperation switches to
		/// a after the first record.
		/// </summary>
		private OperationFlags m_operationFlags;
		/// <summary>
		/// Operation kind given to the outermost BeginEdit; every undo record in the block carries
		/// it.
		/// </summary>
		private BufferOperation m_operation;
		/// <summary>
		/// Positions saved by SavePosition; NotifyEdit shifts each of them on every edit.
		/// </summary>
		private ArrayList m_savedPositions;
		/// <summary>
		/// Set by any text change and cleared by RefreshCaret; a line change triggers a synchronous
		/// parse only while it is set.
		/// </summary>
		private bool m_needParse;
		/// <summary>
		/// Whether the parse timer was running when the block began, so EndEdit treats the block as
		/// a text change.
		/// </summary>
		private bool m_parseTimerWasEnabled;
		/// <summary>
		/// Raised with plain EventArgs by ua, with EditChangedEventArgs by NotifyEdit and with
		/// EditRangeEventArgs by DeleteRectangle.
		/// </summary>
		private event EventHandler Changed;
		/// <summary>
		/// Undo records in order of recording; the newest is at the end and is replayed first.
		/// </summary>
		private ArrayList m_undoList;
		/// <summary>
		/// Redo records, filled by Undo while m_redoing is set.
		/// </summary>
		private ArrayList m_redoList;
		private EditorFeatures m_features = EditorConstants.m;
		/// <summary>
		/// Index in the undo list of the last record at the save point; -1 when no record is part
		/// of it or it cannot be reached.
		/// </summary>
		private int m_savedUndoIndex = -1;
		/// <summary>
		/// Extra records dropped beyond the excess each time the undo list is trimmed.
		/// </summary>
		private int m_undoTrimDelta = 16;
		/// <summary>
		/// Flipped by Undo and UndoOnce; selects which list records go to and which one replay
		/// comes from.
		/// </summary>
		private bool m_redoing;
		/// <summary>
		/// Maximum undo list length; 0 means unlimited.
		/// </summary>
		private int m_undoLimit;
		/// <summary>
		/// While above zero, AddUndoOperation records nothing.
		/// </summary>
		private int m_groupDepth;
		/// <summary>
		/// Nesting of BeginMacro; stored on each record, and returning to zero appends a macro
		/// marker.
		/// </summary>
		private int m_macroDepth;
		/// <summary>
		/// Cache from line index to its saved flag; built lazily by GetLineModifiedState and
		/// dropped by EndEdit after text or modified changes.
		/// </summary>
		private Hashtable m_lineModifiedStates;
		private IComparer m_lineMarkerComparer;
		private IDocument m_document;
		/// <summary>
		/// Index of the last line passed to ParseLine, including check-only parses.
		/// </summary>
		private int m_lastEditedLine;
		private bool m_wordWrap;
		/// <summary>
		/// One args object reused by every IsWordCharacter call.
		/// </summary>
		private FindEventArgs m_findEventArgs;
		private Hashtable m_wordCharTable;
		private ISearchHandler m_searchHandler;
		private bool m_highlightEnabled;
		/// <summary>
		/// One args object reused by every RequestCompletion call.
		/// </summary>
		private CompletionEventArgs m_completionEventArgs;
		private Hashtable m_delimiterTable;
		/// <summary>
		/// Caret position exempted from the last completion check, or (-1,-1) when none was
		/// exempted.
		/// </summary>
		private Point m_highlightCaret = new Point(-1, -1);
		private ICompletionHandler m_completionHandler;
		private HighlightMode m_highlightMode;
		private BracketMatcher m_bracketMatcher;
		/// <summary>
		/// Ranges currently carrying flag g from SetHighlightRects; null when none.
		/// </summary>
		private Rectangle[] m_highlightRects;
		private System.Windows.Forms.Timer m_highlightTimer;
		private char[] m_openBrackets = EditorConstants.bl;
		private char[] m_closeBrackets = EditorConstants.bm;
		/// <summary>
		/// Positions of the highlighted bracket pair, (-1,-1) when no pair is highlighted.
		/// </summary>
		private Point m_bracketStart = new Point(-1, -1);
		private Point m_bracketEnd = new Point(-1, -1);
		/// <summary>
		/// Text of the last InsertText call after truncation; the outermost BeginEdit empties it.
		/// </summary>
		private string m_lastInsertedText = string.Empty;

		/// <summary>
		/// Builds the editor through the parameterless constructor, then adds it to the container
		/// so the container's disposal reaches it.
		/// </summary>
		public CodeEditor(IContainer container)
			: this()
		{
			container.Add(this);
		}

		public CodeEditor()
		{
			Init();
		}

		/// <summary>
		/// Switches off and disposes both timers if they were created, empties the undo and redo
		/// lists and passes this editor to m_txtBuf.t9, pairing the t8 call made in Init.
		/// </summary>
		~CodeEditor()
		{
			if (m_parseTimer != null)
			{
				m_parseTimer.Enabled = false;
				m_parseTimer.Dispose();
			}

			if (m_highlightTimer != null)
			{
				m_highlightTimer.Enabled = false;
				m_highlightTimer.Dispose();
			}

			ClearUndoStack();
			ClearRedoStack();

			m_txtBuf.t9(this);
		}

		/// <summary>
		/// Creates the line buffer bound to this editor and every helper collection, with the caret
		/// at (0,0); the two event-args objects made here are reused on every word and completion
		/// query.
		/// </summary>
		private void Init()
		{
			m_txtBuf = new TextBuffer(this);
			m_txtBuf.t8(this);
			m_undoList = new ArrayList();
			m_redoList = new ArrayList();
			m_bookmarks = new ArrayList();
			m_savedPositions = new ArrayList();
			m_caret = new Point(0, 0);
			m_lastInsertedText = string.Empty;
			m_scroller = new Scroller((IEditorView)this);
			m_highlighter = new Highlighter(this);
			m_markers = new MarkerList();
			m_selections = new SelectionSet();
			m_bracketMatcher = new BracketMatcher();
			m_lineMarkerComparer = new LineMarkerComparer();
			m_findEventArgs = new FindEventArgs("", false);
			m_completionEventArgs = new CompletionEventArgs("", true, -1);
			VelneNo.Common.m.a();
		}

		/// <summary>
		/// Fires once after the parse delay: the timer is switched off first so it does not tick
		/// again, then RefreshCaret runs a full parse if the document still supports parsing.
		/// </summary>
		protected void OnParseTimerTick(object sender, EventArgs e)
		{
			DisableParseTimer();
			if (SupportsParsing())
				RefreshCaret();
		}

		/// <summary>
		/// Called by the outermost EndEdit. A text change sets m_needParse and, when the document
		/// parses, starts the delay timer instead of parsing at once if the block carried flag w or
		/// f or the document lacks synchronous parsing. A line change parses immediately when a
		/// parse is pending and synchronous parsing is supported, so leaving an edited line
		/// refreshes the parse without waiting.
		/// </summary>
		private void UpdateParsing(bool textChanged, bool lineChanged)
		{
			m_needParse |= textChanged;
			if (textChanged)
			{
				DisableParseTimer();
				if (SupportsParsing())
				{
					if ((m_state & EditorState.w) != 0 || (m_state & EditorState.f) != 0 || !SupportsSyncParsing())
					{
						// The timer is created on first need and reused afterwards; its interval
						// comes from EditorConstants.dm.
						if (m_parseTimer == null)
						{
							m_parseTimer = new System.Windows.Forms.Timer();
							m_parseTimer.Enabled = false;
							m_parseTimer.Interval = EditorConstants.dm;
							m_parseTimer.Tick += new EventHandler(OnParseTimerTick);
						}
						m_parseTimer.Enabled = true;
					}
				}
			}

			if (lineChanged && m_needParse && SupportsSyncParsing())
			{
				DisableParseTimer();
				RefreshCaret();
			}
		}

		private void DisableParseTimer()
		{
			if (m_parseTimer != null)
			{
				m_parseTimer.Enabled = false;
			}
		}

		/// <summary>
		/// Clears flag h from every marker located on the given line and removes it; walking from
		/// the end keeps the indices of unvisited markers valid while RemoveAt shifts the list.
		/// </summary>
		private void InvalidateMarkersOnLine(IList markers, int line)
		{
			for (int i = markers.Count - 1; i >= 0; i--)
			{
				Marker marker = (Marker)markers[i];
				if (marker.bdy().Y == line)
				{
					ApplyCharFlags(new Rectangle(marker.bdy(), marker.bd0()), CharFlags.h, false);
					markers.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Clears flag h over each marker's rectangle (bdy() location, bd0() size) but leaves the
		/// markers in the list.
		/// </summary>
		private void InvalidateMarkers(IList markers)
		{
			foreach (Marker marker in markers)
			{
				ApplyCharFlags(new Rectangle(marker.bdy(), marker.bd0()), CharFlags.h, false);
			}
		}

		/// <summary>
		/// Replaces m_markers with the syntax document's current markers. An old marker found at a
		/// new marker's location with an equal bdw().bd() is dropped from the old list first, so
		/// the InvalidateMarkers pass that follows clears flags only on markers that went away.
		/// Every new marker then gets flag h and is stored as a MarkerCopy with its bdw().bd()
		/// copied over.
		/// </summary>
		private void UpdateMarkers()
		{
			ISyntaxDocument syntaxDoc = (ISyntaxDocument)Document();
			MarkerList newMarkers = new MarkerList();
			syntaxDoc.bas(newMarkers);
			newMarkers.Sort();
			foreach (Marker marker in newMarkers)
			{
				int index;
				if (m_markers.a(marker.bdy(), true, out index))
				{
					Point oldEnd = ((Marker)m_markers[index]).bdw().bd();
					if (oldEnd.Equals(marker.bdw().bd()))
					{
						m_markers.RemoveAt(index);
					}
				}
			}
			// Lines up to the last new marker, clamped to the last buffer line, are computed
			// before flags are written on them.
			if (newMarkers.Count > 0)
			{
				EnsureLineComputed(Math.Min(((Marker)newMarkers[newMarkers.Count - 1]).bdy().Y, m_txtBuf.Count - 1));
			}
			InvalidateMarkers(m_markers);
			foreach (Marker marker in newMarkers)
			{
				ApplyCharFlags(new Rectangle(marker.bdy(), marker.bd0()), CharFlags.h, true);
			}
			m_markers.Clear();
			foreach (Marker marker in newMarkers)
			{
				Marker copy = new MarkerCopy(marker.bdy(), marker.bds(), marker.bdu());
				copy.bdw().be(marker.bdw().bd());
				m_markers.Add(copy);
			}
		}

		/// <summary>
		/// Full parse: the document receives the line collection through d6, then ba1 runs, markers
		/// are refreshed when supported and flags h, o and u are added; the surrounding
		/// BeginEdit(h)/EndEdit reports them to listeners.
		/// </summary>
		private void Parse()
		{
			BeginEdit(BufferOperation.h);
			try
			{
				ISyntaxDocument syntaxDoc = (ISyntaxDocument)Document();
				syntaxDoc.d6(Lines());
				syntaxDoc.ba1();
				if (SupportsMarkers())
				{
					UpdateMarkers();
				}
				m_state |= EditorState.h | EditorState.o | EditorState.u;
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// Returns only the part of the selection on its start line: from start.X to end.X, capped
		/// at the line length, when both ends share a line, otherwise to the line end. A start
		/// column outside the line or an end before the start yields an empty string; for line
		/// "hello" with start (1,0) and end (4,0) the result is "ell".
		/// </summary>
		private string GetSelectionText(TextSelection selection)
		{
			Point start = selection.bb();
			Point end = selection.bd();
			string line = Lines().sm(start.Y);
			if (start.X >= 0 && start.X < line.Length)
			{
				if (end.Y == start.Y)
				{
					if (start.X > end.X)
					{
						return string.Empty;
					}
					return line.Substring(start.X, Math.Min(end.X, line.Length) - start.X);
				}
				return line.Substring(start.X);
			}
			return string.Empty;
		}

		/// <summary>
		/// Overwrites a selection's first-line text. The caret goes to its start. DeleteForward
		/// removes up to the end column, or to the line end for a multi-line selection because
		/// DeleteForward caps int.MaxValue at the line length. The new text is then inserted, all
		/// in one outer edit block.
		/// </summary>
		private void SetSelectionText(TextSelection selection, string text)
		{
			BeginEdit(BufferOperation.b);
			try
			{
				MoveCaretToPoint(selection.bb());
				DeleteForward(selection.bd().Y == selection.bb().Y ? selection.bd().X - selection.bb().X : int.MaxValue);
				InsertText(text);
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// Copies the text of the given selection into every other selection with the same a()
		/// value whose text differs. The caret is stored through SavePosition, so NotifyEdit keeps
		/// shifting it during these edits, and it is restored before the outer EndEdit.
		/// </summary>
		private void SyncLinkedSelections(TextSelection selection)
		{
			int saved = SavePosition(CaretPosition());
			BeginEdit(BufferOperation.b);
			try
			{
				string text = GetSelectionText(selection);
				for (int i = m_selections.Count - 1; i >= 0; i--)
				{
					TextSelection other = (TextSelection)m_selections[i];
					if (!object.ReferenceEquals(other, selection) && other.a() == selection.a() && GetSelectionText(other) != text)
					{
						SetSelectionText(other, text);
					}
				}
			}
			finally
			{
				SetCaretPosition(RestorePosition(saved));
				EndEdit();
			}
		}

		/// <summary>
		/// Marks the lines from the first selection's start to the last selection's end as dirty
		/// without a text change and sets flag h; an empty set does nothing.
		/// </summary>
		private void InvalidateSelections()
		{
			if (m_selections.Count > 0)
			{
				BeginEdit(BufferOperation.h);
				try
				{
					MarkDirtyLines(((TextRange)m_selections[0]).bb().Y, ((TextRange)m_selections[m_selections.Count - 1]).bd().Y, false);
					m_state |= EditorState.h;
				}
				finally
				{
					EndEdit();
				}
			}
		}

		/// <summary>
		/// Finds the marker at a point through m_markers.a; null when none covers it.
		/// </summary>
		protected internal Marker GetMarkerAt(int x, int y)
		{
			int index;
			if (!m_markers.a(new Point(x, y), false, out index))
			{
				return null;
			}
			return m_markers[index] as Marker;
		}

		protected internal IList GetMarkers()
		{
			return m_markers;
		}

		/// <summary>
		/// Removes flag i from each selection's text before emptying the set. The size passed is
		/// (end.X - start.X, end.Y - start.Y), so the rectangle's Right equals the end column,
		/// which is how ApplyCharFlags reads the bottom row.
		/// </summary>
		protected internal void ClearSelections()
		{
			foreach (TextRange range in m_selections)
			{
				ApplyCharFlags(new Rectangle(range.bb(), new Size(range.bd().X - range.bb().X, range.bd().Y - range.bb().Y)), CharFlags.i, false);
			}
			m_selections.Clear();
		}

		/// <summary>
		/// Finds the selection at a position; null when none.
		/// </summary>
		protected internal TextSelection GetSelectionAt(Point position)
		{
			int index;
			if (!m_selections.a(position, false, out index))
			{
				return null;
			}
			return m_selections[index] as TextSelection;
		}

		/// <summary>
		/// True only when a selection exists at the position and m_selections.d reports it for that
		/// index.
		/// </summary>
		protected internal bool IsSelectionActiveAt(Point position)
		{
			int index;
			return m_selections.a(position, false, out index) && m_selections.d(index);
		}

		protected internal Point OffsetPoint(Point start, int count)
		{
			int lineCount = m_txtBuf.Count;
			int lineLength = 0;
			Point result = start;
			while (count > 0)
			{
				if (start.Y < lineCount)
				{
					lineLength = result.Y < lineCount ? m_txtBuf.sv(result.Y) : 0;
					if (result.Y == start.Y)
					{
						lineLength -= start.X;
					}
					lineLength = Math.Max(lineLength, 0);
				}
				if (count > lineLength)
				{
					result.Y += 1;
				}
				else
				{
					result.X = count;
					if (start.Y == result.Y)
					{
						result.X += start.X;
					}
					break;
				}
				count -= lineLength + 2;
				if (count <= 0 && start.Y != result.Y)
				{
					result.X = Math.Max(count, 0);
				}
			}
			return result;
		}

		/// <summary>
		/// LineIndexAt and PointToIndex both convert a position to a character index through
		/// m_txtBuf.s3; PointAtLine and IndexToPoint both go the other way through s4.
		/// </summary>
		public int LineIndexAt(Point position)
		{
			return m_txtBuf.s3(position);
		}

		public Point PointAtLine(int index)
		{
			return m_txtBuf.s4(index);
		}

		public int PointToIndex(Point position)
		{
			return m_txtBuf.s3(position);
		}

		public Point IndexToPoint(int index)
		{
			return m_txtBuf.s4(index);
		}

		/// <summary>
		/// Recomputes the parse state of one line through RecomputeLineStates(line, line); the
		/// caret and selections are not touched.
		/// </summary>
		public void SelectLine(int line)
		{
			RecomputeLineStates(line, line);
		}

		/// <summary>
		/// True when some per-line pass has work: a document, completion checking, the word pass
		/// enabled by m_wordWrap, or bracket highlighting. Without any of them RecomputeLineStates
		/// does nothing.
		/// </summary>
		public bool HasPendingWork()
		{
			return m_document != null || m_highlightEnabled || m_wordWrap || m_highlightMode != VelneNo.Editor.HighlightMode.a;
		}

		public void RecomputeLineStates(int first, int last)
		{
			if (HasPendingWork())
			{
				int state = first > 0 && first - 1 < m_txtBuf.Count ? m_txtBuf.su(first - 1).si() : (m_document != null ? m_document.bt() : 0);
				// Both ends are clamped to the buffer; an empty buffer makes last -1 and the loop
				// does nothing.
				first = Math.Max(first, 0);
				last = Math.Min(last, m_txtBuf.Count - 1);
				for (int i = first; i <= last; i++)
				{
					Line line = m_txtBuf.su(i);
					if (((byte)line.sg() & 1) == 0 || line.sk() != state)
					{
						line.sl(state);
						state = ParseLine(state, line, i, false);
						line.sj(state);
						line.sh((cg)((byte)line.sg() | 1));
					}
					else
					{
						state = line.si();
					}
				}
				// Selection flags are applied again after the lines have been parsed.
				ApplySelectionFlags();
			}
		}

		/// <summary>
		/// Virtual factory for line objects; this version wraps the text in a LineSplitter.
		/// </summary>
		public virtual Line CreateLineState(string text)
		{
			return new LineSplitter(text);
		}

		/// <summary>
		/// Brings parse states up to date through the requested line and moves m_firstUnparsedLine
		/// past it; a line already below that mark returns at once. Afterwards, bracket flags are
		/// set again when highlighting is on and TryMatchBracket reports no change, and any
		/// highlight rectangles get flag g again.
		/// </summary>
		public void EnsureLineComputed(int line)
		{
			if (m_firstUnparsedLine <= line)
			{
				RecomputeLineStates(m_firstUnparsedLine, line);
				m_firstUnparsedLine = line + 1;
				if (m_highlightMode != 0 && !TryMatchBracket())
				{
					HighlightBrackets();
				}
				if (m_highlightRects != null)
				{
					UpdateHighlightRects(true);
				}
			}
		}

		public void ApplyCharFlags(Rectangle rect, CharFlags flags, bool set)
		{
			for (int y = rect.Top; y <= rect.Bottom; y++)
			{
				int start = 0;
				int end = 0;
				if (y == rect.Top)
				{
					if (y == rect.Bottom)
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
				else if (y == rect.Bottom)
				{
					start = 0;
					end = rect.Right;
				}
				else
				{
					start = 0;
					end = int.MaxValue;
				}
				ApplyCharFlags(new Point(start, y), end == int.MaxValue ? end : end - start, flags, set);
			}
		}

		/// <summary>
		/// Sets or clears a flag on length characters of one line, capped at the line's style array
		/// length minus X. A start column outside the line changes nothing, yet the line is still
		/// marked dirty and flag h set. A negative index or missing line is ignored. The work runs
		/// inside BeginEdit(h) so EndEdit reports it.
		/// </summary>
		public void ApplyCharFlags(Point position, int length, CharFlags flags, bool set)
		{
			if (position.Y >= 0)
			{
				Line line = Lines().su(position.Y);
				if (line != null)
				{
					BeginEdit(BufferOperation.h);
					try
					{
						int lineLength = line.se().Length;
						if (position.X >= 0 && position.X < lineLength)
						{
							length = Math.Min(length, lineLength - position.X);
							if (length > 0)
							{
								line.sa(position.X, length, flags, set);
							}
						}
						MarkLinesDirty(position.Y, position.Y);
						m_state |= EditorState.h;
					}
					finally
					{
						EndEdit();
					}
				}
			}
		}

		protected internal SelectionSet Selections()
		{
			return m_selections;
		}

		/// <summary>
		/// Clears the current selections and their flags, adds each item of the given set, then
		/// applies flag i where d(i) is true.
		/// </summary>
		protected internal void SetSelections(SelectionSet selections)
		{
			ClearSelections();
			foreach (object item in selections)
			{
				m_selections.Add(item);
			}
			ApplySelectionFlags();
		}

		public string PendingText()
		{
			return m_pendingText;
		}

		public void SetPendingText(string text)
		{
			m_pendingText = text;
		}

		public IList Bookmarks()
		{
			return m_bookmarks;
		}

		public LineCollection Lines()
		{
			return m_txtBuf;
		}

		/// <summary>
		/// Hands the collection to m_txtBuf.a; the field keeps the same TextBuffer object.
		/// </summary>
		public void SetLines(LineCollection lines)
		{
			m_txtBuf.a(lines);
		}

		public Document UndoManager()
		{
			return m_undoManager;
		}

		public void SetUndoManager(Document document)
		{
			m_undoManager = document;
		}

		public string DocumentText()
		{
			return Lines().s5();
		}

		public void SetDocumentText(string text)
		{
			Lines().s6(text);
		}

		public az Scroller()
		{
			return m_scroller;
		}

		public void SetScroller(az scroller)
		{
			// Passes the given value to the existing scroller's aat; the editor keeps its own
			// Scroller object.
			m_scroller.aat(scroller);
		}

		public dz Highlighter()
		{
			return m_highlighter;
		}

		public void SetHighlighter(dz highlighter)
		{
			// Passes the given value to the existing highlighter's avs; the field is not replaced.
			m_highlighter.avs(highlighter);
		}

		public IDocument Document()
		{
			return m_document;
		}

		/// <summary>
		/// Switching documents detaches this editor from the old one and attaches it to the new one
		/// when either implements IDocumentListener, then reparses every line; passing the current
		/// document does nothing.
		/// </summary>
		public void SetDocument(IDocument document)
		{
			if (m_document != document)
			{
				if (m_document is IDocumentListener)
				{
					((IDocumentListener)m_document).t9(this);
				}
				m_document = document;
				if (m_document is IDocumentListener)
				{
					((IDocumentListener)m_document).t8(this);
				}
				Reparse();
			}
		}

		public int LastEditedLine()
		{
			return m_lastEditedLine;
		}

		protected internal void SetCursorFlagsInternal(CursorFlags flags)
		{
			m_cursorFlags = flags;
		}

		/// <summary>
		/// Removes trailing whitespace from the caret line when m_txtBuf.s7() allows it. With
		/// moveCaret the removal goes through the caret and DeleteForward, so it is recorded for
		/// undo; cursor flag b is added for that and the old flags are restored in finally. The
		/// caret column is then put back, or capped at the trimmed length with keepCaretInText.
		/// Without moveCaret the trimmed text is written straight into the buffer with no undo
		/// record.
		/// </summary>
		protected void TrimTrailingSpaces(bool moveCaret, bool keepCaretInText)
		{
			if (!m_txtBuf.s7())
			{
				return;
			}
			string line = m_txtBuf.sm(m_caret.Y);
			// TrimEnd drops every trailing whitespace character, tabs included: "ab \t " gives
			// "ab" and a count of 3.
			string trimmed = line.TrimEnd();
			int spaces = line.Length - trimmed.Length;
			if (spaces > 0)
			{
				BeginEdit(BufferOperation.c);
				try
				{
					if (moveCaret)
					{
						CursorFlags oldFlags = m_cursorFlags;
						try
						{
							m_cursorFlags |= VelneNo.Editor.CursorFlags.b;
							int x = m_caret.X;
							MoveCaretToColumn(trimmed.Length);
							DeleteForward(spaces);
							if (keepCaretInText)
							{
								m_caret.X = Math.Min(x, trimmed.Length);
							}
							else
							{
								m_caret.X = x;
							}
						}
						finally
						{
							m_cursorFlags = oldFlags;
						}
					}
					else
					{
						m_internalUpdate++;
						try
						{
							m_txtBuf.ta(m_caret.Y, trimmed);
						}
						finally
						{
							m_internalUpdate--;
						}
					}
					// When trimming changes the line's end parse state, every following line is
					// marked dirty, otherwise only the caret line.
					if (IsLineStateChanged(m_caret.Y))
					{
						MarkDirtyLines(m_caret.Y, int.MaxValue, true);
					}
					else
					{
						MarkDirtyLines(m_caret.Y, m_caret.Y, true);
					}
				}
				finally
				{
					EndEdit();
				}
			}
		}

		/// <summary>
		/// Clamps a position in place. Negatives become 0. Unless cursor flag value 2 is set, or
		/// always in single-line mode, Y is held to the last line (0 when empty). Unless flag value
		/// 1 is set, X is held to the line length, with lines past the end counting as length 0.
		/// With neither flag, (9,7) on a three-line buffer whose last line has 4 characters becomes
		/// (4,2).
		/// </summary>
		public void ClampCaret(ref Point position)
		{
			if (position.Y < 0)
			{
				position.Y = 0;
			}
			if (position.X < 0)
			{
				position.X = 0;
			}
			if ((m_cursorFlags & (CursorFlags)2) == 0 || m_singleLine)
			{
				if (position.Y >= m_txtBuf.Count)
				{
					position.Y = Math.Max(m_txtBuf.Count - 1, 0);
				}
			}
			if ((m_cursorFlags & (CursorFlags)1) == 0)
			{
				int length = position.Y < m_txtBuf.Count ? m_txtBuf.sv(position.Y) : 0;
				if (position.X >= length)
				{
					position.X = length;
				}
			}
		}

		/// <summary>
		/// Stores a position and returns its index; NotifyEdit shifts each stored position through
		/// RangeHelper.a on every edit, so it follows the text.
		/// </summary>
		public int SavePosition(Point position)
		{
			return m_savedPositions.Add(position);
		}

		/// <summary>
		/// Removing the entry moves later entries down one index, so positions must be restored in
		/// reverse order of saving; an index past the end yields (0,0).
		/// </summary>
		public Point RestorePosition(int index)
		{
			Point position;
			if (index < m_savedPositions.Count)
			{
				position = (Point)m_savedPositions[index];
				m_savedPositions.RemoveAt(index);
			}
			else
			{
				position = new Point(0, 0);
			}
			return position;
		}

		/// <summary>
		/// Moves the caret by a delta inside an edit block and clamps it. A vertical move first
		/// trims trailing whitespace on the line being left, going through the recorded path only
		/// when cursor flag value 2 is clear. With AllowsAutoIndent the undo record holds the
		/// clamped delta actually moved, which ReplayOperation reverses; otherwise it holds null
		/// and replay restores stored caret positions. A zero delta does nothing.
		/// </summary>
		public void MoveCaret(int deltaX, int deltaY)
		{
			if (deltaX != 0 || deltaY != 0)
			{
				BeginEdit(BufferOperation.a);
				try
				{
					if (deltaY != 0)
					{
						TrimTrailingSpaces((m_cursorFlags & (CursorFlags)2) == 0, false);
					}
					Point oldCaret = m_caret;
					m_caret.Offset(deltaX, deltaY);
					ClampCaret(ref m_caret);
					if (AllowsAutoIndent())
					{
						AddUndoOperation(OperationKind.g, new Point(m_caret.X - oldCaret.X, m_caret.Y - oldCaret.Y));
					}
					else
					{
						AddUndoOperation(OperationKind.g, null);
					}
				}
				finally
				{
					EndEdit();
				}
			}
		}

		/// <summary>
		/// These absolute variants turn targets into deltas for MoveCaret, so each one is clamped,
		/// recorded for undo and may trim the line being left.
		/// </summary>
		public void MoveCaretTo(int x, int y)
		{
			MoveCaret(x - m_caret.X, y - m_caret.Y);
		}

		public void MoveCaretToColumn(int x)
		{
			MoveCaret(x - m_caret.X, 0);
		}

		public void MoveCaretToLine(int y)
		{
			MoveCaret(0, y - m_caret.Y);
		}

		public void MoveCaretToPoint(Point position)
		{
			MoveCaretTo(position.X, position.Y);
		}

		public virtual void ResetCursorFlags()
		{
			ResetCursorFlags(EditorConstants.k);
		}

		public Point CaretPosition()
		{
			return m_caret;
		}

		/// <summary>
		/// Goes through MoveCaretTo, so setting the caret is clamped and recorded like any caret
		/// move.
		/// </summary>
		public void SetCaretPosition(Point position)
		{
			MoveCaretTo(position.X, position.Y);
		}

		public CursorFlags CursorFlags()
		{
			return m_cursorFlags;
		}

		/// <summary>
		/// A flag change re-clamps the caret at once, since the flags decide how far past line and
		/// buffer ends it may sit; no undo record is made.
		/// </summary>
		public void ResetCursorFlags(CursorFlags flags)
		{
			if (m_cursorFlags != flags)
			{
				m_cursorFlags = flags;
				ClampCaret(ref m_caret);
			}
		}

		/// <summary>
		/// Cuts text so the document stays within m_maxLength, where 0 means no limit and the room
		/// is measured against DocumentText(). With limit 20 and a 17-character document, "abcdef"
		/// becomes "abc". A full or overfull document leaves an empty string.
		/// </summary>
		private void TruncateToMaxLength(ref string text)
		{
			if (m_maxLength > 0)
			{
				int available = m_maxLength - DocumentText().Length;
				if (available > text.Length)
				{
					return;
				}
				text = text.Substring(0, Math.Max(0, available));
			}
		}

		/// <summary>
		/// Same limit for several lines: each line counts its length and each break counts the
		/// length of Lines().tn(). The line crossing the limit is cut and later lines are dropped.
		/// With room 8, break length 2 and {"abc","defgh","x"}, totals reach 3, 5, then 10, so the
		/// second line keeps 5-(10-8)=3 characters and the result is {"abc","def"}.
		/// </summary>
		private void TruncateToMaxLength(ref string[] lines)
		{
			if (m_maxLength > 0)
			{
				int available = m_maxLength - DocumentText().Length;
				int total = 0;
				int eolLength = Lines().tn().Length;
				int count = lines.Length;
				for (int i = 0; i < lines.Length; i++)
				{
					total += lines[i].Length;
					if (total > available)
					{
						int keep = lines[i].Length - (total - available);
						lines[i] = lines[i].Substring(0, Math.Max(0, keep));
						count = i + 1;
						break;
					}
					total += eolLength;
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
		/// True when the list, scanned from its end down to start (clamped at 0), holds any record
		/// other than a caret move (g) or a macro marker (i); EndEdit uses it to decide whether the
		/// text differs from the save point.
		/// </summary>
		private bool HasEditOperations(ArrayList operations, int start, bool isUndo)
		{
			start = Math.Max(0, start);
			for (int i = operations.Count - 1; i >= start; i--)
			{
				EditOperation operation = (EditOperation)operations[i];
				if (operation.a != OperationKind.g && operation.a != OperationKind.i)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Appends empty lines until the caret line exists, so edits past the buffer end have a
		/// line to write into, then marks everything from the caret line on as dirty.
		/// </summary>
		private void EnsureCaretLine()
		{
			if (m_caret.Y >= m_txtBuf.Count)
			{
				while (m_caret.Y >= m_txtBuf.Count)
				{
					m_txtBuf.sn(string.Empty);
				}
				MarkDirtyLines(m_caret.Y, int.MaxValue, false);
			}
		}

		/// <summary>
		/// Returns the leading whitespace of the nearest non-blank line above the caret, with its
		/// width from ty in indentWidth; with no such line it returns an empty string and width 0.
		/// </summary>
		private string GetLeadingWhitespace(out int indentWidth)
		{
			indentWidth = 0;
			for (int i = m_caret.Y - 1; i >= 0; i--)
			{
				string line = Lines().sm(i);
				if (line.Trim() != string.Empty)
				{
					int length = line.Length - line.TrimStart().Length;
					indentWidth = Lines().ty(line, length);
					return line.Substring(0, length);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Width of tabCount tab characters as measured by m_txtBuf.ty.
		/// </summary>
		private int GetIndentWidth(int tabCount)
		{
			return m_txtBuf.ty(new string('\t', tabCount), tabCount);
		}

		/// <summary>
		/// Builds the indent text for the caret line; without IndentFlags.b there is none. With
		/// flag c and a smart-indent document, the level from bao (at least 0) becomes the width of
		/// that many tabs, rebuilt by tu. Otherwise the previous non-blank line decides: flag d
		/// copies its whitespace unchanged, else tu rebuilds it from its width.
		/// </summary>
		private string GetIndentString()
		{
			if ((m_indentFlags & VelneNo.Editor.IndentFlags.b) != 0)
			{
				if ((m_indentFlags & VelneNo.Editor.IndentFlags.c) != 0 && SupportsSmartIndent())
				{
					ISyntaxDocument syntaxDoc = (ISyntaxDocument)m_document;
					int level = Math.Max(syntaxDoc.bao(CaretPosition().Y, true), 0);
					return m_txtBuf.tu(GetIndentWidth(level), 0);
				}
				int width = 0;
				string lead = GetLeadingWhitespace(out width);
				if ((m_indentFlags & VelneNo.Editor.IndentFlags.d) != 0)
				{
					return lead;
				}
				return m_txtBuf.tu(width, 0);
			}
			return string.Empty;
		}

		protected bool IsLineStateChanged(int index)
		{
			if (m_document != null && index >= 0 && index < m_txtBuf.Count)
			{
				int state = m_txtBuf.su(index).si();
				int prevState = index > 0 && index - 1 < m_txtBuf.Count ? m_txtBuf.su(index - 1).si() : m_document.bt();
				Line line = m_txtBuf.su(index);
				return ParseLine(prevState, line, index, true) != state;
			}
			return false;
		}

		/// <summary>
		/// Runs when the modified flag is changed from outside. When it is now false and redo is
		/// allowed, undo records get flag value 2 and redo records lose it, and the active list's
		/// last index becomes the save point; CollectLineStates reads that value as the saved mark.
		/// Without redo both lists are emptied instead. Flag e is set in every case.
		/// </summary>
		protected void MarkUndoStale()
		{
			if (!m_modified)
			{
				if (AllowsRedo())
				{
					for (int i = 0; i < m_undoList.Count; i++)
					{
						EditOperation operation = (EditOperation)m_undoList[i];
						operation.d = (OperationFlags)((byte)operation.d | 2);
					}
					for (int i = 0; i < m_redoList.Count; i++)
					{
						EditOperation operation = (EditOperation)m_redoList[i];
						operation.d = (OperationFlags)((byte)operation.d & 253);
					}
					m_savedUndoIndex = GetActiveUndoList().Count - 1;
				}
				else
				{
					ClearUndoStack();
					ClearRedoStack();
				}
			}
			m_state |= EditorState.e;
		}

		/// <summary>
		/// Runs the document's parser on the line from the given state, stores the returned styles
		/// on the line and returns the end state; without a document the state passes through
		/// unchanged. Only when not checkOnly do the word, completion and bracket passes run, so a
		/// check leaves those flags and the bracket table alone.
		/// </summary>
		protected int ParseLine(int state, Line line, int index, bool checkOnly)
		{
			m_lastEditedLine = index;
			int result = state;
			if (m_document != null)
			{
				short[] styles = line.se();
				result = m_document.bi(state, index, line.sc(), ref styles);
				line.sf(styles);
			}
			if (!checkOnly)
			{
				if (m_wordWrap)
				{
					CheckWords(line, index);
				}
				if (m_highlightEnabled && m_completionHandler != null)
				{
					CheckCompletion(line, index, false);
				}
				if (m_highlightMode != 0)
				{
					FindBrackets(line, index);
				}
			}
			return result;
		}

		/// <summary>
		/// Nesting counter for NotifyEdit suppression; while above zero, positions, markers and
		/// selections are not shifted and no EditChangedEventArgs is raised.
		/// </summary>
		protected internal void BeginNotifyBlock()
		{
			m_notifyBlockLevel++;
		}

		protected internal void EndNotifyBlock()
		{
			m_notifyBlockLevel--;
		}

		/// <summary>
		/// Broadcasts a position shift applied at the caret. The shift goes to Changed listeners
		/// first, then to the bracket table, markers, selections, highlighter, scroller, the syntax
		/// document when it reports capabilities, and every saved position. InsertText passes
		/// (length, 0), DeleteForward (-count, 0) and InsertNewLine (-caret.X, 1).
		/// </summary>
		protected internal void NotifyEdit(BufferOperation operation, int deltaX, int deltaY)
		{
			if (m_notifyBlockLevel > 0)
			{
				return;
			}
			if (Changed != null)
			{
				Changed(this, new EditChangedEventArgs(operation, deltaX, deltaY));
			}
			m_bracketMatcher.a(CaretPosition().X, CaretPosition().Y, deltaX, deltaY);
			m_markers.a(CaretPosition().X, CaretPosition().Y, deltaX, deltaY);
			m_selections.a(CaretPosition().X, CaretPosition().Y, deltaX, deltaY, (m_state & EditorState.v) != 0);
			if (m_selectionUpdateLevel == 0)
			{
				// Outside a selection update, the whole selection set is cleared when
				// m_selections.a reports the caret line.
				if (m_selections.a(CaretPosition().Y))
				{
					ClearSelections();
				}
			}
			if (m_highlighter.aav(CaretPosition().X, CaretPosition().Y, deltaX, deltaY))
			{
				m_state |= EditorState.i;
			}
			if (m_scroller.aav(CaretPosition().X, CaretPosition().Y, deltaX, deltaY))
			{
				m_state |= EditorState.i;
			}
			if (m_document is ISyntaxDocument && ((ISyntaxDocument)m_document).ba8() != 0)
			{
				((ISyntaxDocument)m_document).bba().bd3(CaretPosition().X, CaretPosition().Y, deltaX, deltaY, operation);
			}
			for (int i = 0; i < m_savedPositions.Count; i++)
			{
				Point position = (Point)m_savedPositions[i];
				RangeHelper.a(CaretPosition().X, CaretPosition().Y, deltaX, deltaY, ref position, false);
				m_savedPositions[i] = position;
			}
		}

		/// <summary>
		/// Handles a change to the line collection made outside the editor's own edits. Undo
		/// history no longer matches the text, so both lists are emptied and the modified flag
		/// reset. The range from uc to ud is removed from dependent items and its lines lose their
		/// computed bit. The caret moves to the first changed line, or with cursor flag g only when
		/// it sits on or past the last line.
		/// </summary>
		protected void OnLinesChanged(object sender, EventArgs e)
		{
			if (m_internalUpdate == 0)
			{
				BeginEdit(BufferOperation.h);
				try
				{
					ClearUndoStack();
					ClearRedoStack();
					int first = ((LineCollection)sender).uc();
					int last = ((LineCollection)sender).ud();
					OnRangeRemoved(new Rectangle(0, first, 0, last));
					m_modified = false;
					MarkLinesDirty(first, last);
					SetState(State() | EditorState.m | EditorState.b | EditorState.e | EditorState.c | EditorState.w);
					NotifyEdit(BufferOperation.h, 0, 0);
					ClearLineStates(first, last);
					if ((m_cursorFlags & VelneNo.Editor.CursorFlags.g) == 0)
					{
						MoveCaretToLine(Math.Max(Math.Min(first, m_txtBuf.Count - 1), 0));
					}
					else if (CaretPosition().Y >= m_txtBuf.Count - 1)
					{
						MoveCaretToLine(Math.Max(m_txtBuf.Count - 1, 0));
					}
				}
				finally
				{
					EndEdit();
				}
			}
		}

		/// <summary>
		/// Tells the highlighter, scroller and selections that length characters were removed at a
		/// position on one line; an emptied line counts as removed to its end. A positive answer
		/// sets flag i, or h for selections.
		/// </summary>
		protected void OnTextRemoved(Point position, int length)
		{
			if (position.X == 0 && m_txtBuf.sm(position.Y) == string.Empty)
			{
				length = int.MaxValue;
			}
			Rectangle rect = new Rectangle(position.X, position.Y, length, 0);
			if (((ay)m_highlighter).a(rect))
			{
				m_state |= EditorState.i;
			}
			if (((ay)m_scroller).a(rect))
			{
				m_state |= EditorState.i;
			}
			if (m_selections.b(rect))
			{
				m_state |= EditorState.h;
			}
		}

		/// <summary>
		/// Tells every position holder that a text range is gone. When it starts at column 0 or
		/// spans lines and the bottom line is no longer than Width, Width becomes int.MaxValue so
		/// that line counts as removed to its end. Selections are cleared entirely when
		/// m_selections.a reports the range outside a selection update.
		/// </summary>
		protected void OnRangeRemoved(Rectangle rect)
		{
			if (rect.X == 0 || rect.Height > 0)
			{
				if (m_txtBuf.sv(rect.Bottom) <= rect.Width)
				{
					rect.Width = int.MaxValue;
				}
			}
			m_bracketMatcher.a(rect);
			m_markers.a(rect);
			m_selections.b(rect);
			if (m_selectionUpdateLevel == 0 && m_selections.a(rect))
			{
				ClearSelections();
			}
			if (((ay)m_highlighter).a(rect))
			{
				m_state |= EditorState.i;
			}
			if (((ay)m_scroller).a(rect))
			{
				m_state |= EditorState.i;
			}
			if (m_document is ISyntaxDocument && ((ISyntaxDocument)m_document).ba8() != 0)
			{
				((ISyntaxDocument)m_document).bba().bd2(rect);
			}
		}

		/// <summary>
		/// Indents the caret line. With IndentFlags.e the caret moves right by the indent's display
		/// width, with cursor flag b added for the move and no text inserted. Otherwise the indent
		/// text itself is inserted.
		/// </summary>
		protected internal void InsertIndent()
		{
			string indent = GetIndentString();
			if (indent != string.Empty)
			{
				if ((m_indentFlags & VelneNo.Editor.IndentFlags.e) != 0)
				{
					CursorFlags oldFlags = m_cursorFlags;
					try
					{
						m_cursorFlags |= VelneNo.Editor.CursorFlags.b;
						MoveCaret(m_txtBuf.ty(indent, indent.Length), 0);
					}
					finally
					{
						m_cursorFlags = oldFlags;
					}
				}
				else
				{
					InsertText(indent);
				}
			}
		}

		/// <summary>
		/// Bit value 2 of a line's flag byte marks it locked, and edits touching a locked line
		/// return false; a missing line reads as unlocked.
		/// </summary>
		public bool IsLineLocked(int index)
		{
			Line line = m_txtBuf.su(index);
			return line != null && ((byte)line.sg() & 2) != 0;
		}

		/// <summary>
		/// Sets or clears bit value 2 of the line's flag byte, leaving the other bits; a missing
		/// line is ignored.
		/// </summary>
		public void SetLineLocked(int index, bool locked)
		{
			Line line = m_txtBuf.su(index);
			if (line != null)
			{
				if (locked)
				{
					line.sh((cg)((byte)line.sg() | 2));
					return;
				}
				line.sh((cg)((byte)line.sg() & 253));
			}
		}

		/// <summary>
		/// Inserts text at the caret position.
		/// </summary>
		public bool InsertText(string text)
		{
			// Returns false without change when read-only or when the caret line is locked.
			if (m_readOnly || IsLineLocked(m_caret.Y))
			{
				return false;
			}
			// Truncation happens before the text is remembered and recorded, so undo sees only
			// what was inserted.
			TruncateToMaxLength(ref text);
			m_lastInsertedText = text;
			BeginEdit(BufferOperation.b);
			m_internalUpdate++;
			try
			{
				EnsureCaretLine();
				string line = m_txtBuf.sm(m_caret.Y);
				int length = line.Length;
				// With the caret past the line end, tu is asked for padding of caret.X - length
				// columns, given the line's width. The padding is prefixed and the caret moved
				// back to the end, so the padding counts in the insert and its undo length. For
				// line "ab" and caret X 5, tu is asked for 3 columns.
				if (m_caret.X > length)
				{
					text = m_txtBuf.tu(m_caret.X - length, Lines().ty(line, length)) + text;
					MoveCaretTo(length, m_caret.Y);
				}
				m_txtBuf.ta(m_caret.Y, line.Insert(m_caret.X, text));
				length = text.Length;
				// Undo keeps the inserted length; ReplayOperation reverses it with DeleteForward
				// from the recorded caret.
				AddUndoOperation(OperationKind.a, length);
				if (IsLineStateChanged(m_caret.Y))
				{
					MarkDirtyLines(m_caret.Y, int.MaxValue, true);
				}
				else
				{
					MarkDirtyLines(m_caret.Y, m_caret.Y, true);
				}
				NotifyEdit(BufferOperation.b, length, 0);
				// In normal editing the caret moves past the text with a recorded move. During
				// Undo replay (flag l, which Undo sets) without AllowsAutoIndent, the move runs
				// inside BeginGroup/EndGroup so nothing is recorded. With AllowsAutoIndent the
				// caret stays, since recorded caret deltas are replayed separately.
				if (!AllowsAutoIndent() || (m_state & EditorState.l) == 0)
				{
					if ((m_state & EditorState.l) != 0)
					{
						BeginGroup();
						try
						{
							MoveCaret(length, 0);
						}
						finally
						{
							EndGroup();
						}
					}
					else
					{
						MoveCaret(length, 0);
					}
				}
			}
			finally
			{
				m_internalUpdate--;
				EndEdit();
			}
			return true;
		}

		/// <summary>
		/// Loads the text through tp into a temporary TextBuffer that has no owning editor and
		/// inserts its lines at the caret through InsertDocument.
		/// </summary>
		public bool ReplaceWithText(string text)
		{
			if (m_readOnly)
			{
				return false;
			}
			LineCollection lines = new TextBuffer((CodeEditor)null);
			lines.tp(text);
			return InsertDocument(lines);
		}

		/// <summary>
		/// Deletes up to count characters after the caret on its own line and never joins lines;
		/// for "hello" with caret X 3, count 10 removes "lo". It fails when read-only, locked,
		/// count is not positive, or the caret is past the last line or at or after the line end.
		/// </summary>
		public bool DeleteForward(int count)
		{
			if (m_readOnly || IsLineLocked(m_caret.Y) || count <= 0 || m_caret.Y >= m_txtBuf.Count || m_caret.X >= m_txtBuf.sv(m_caret.Y))
			{
				return false;
			}
			BeginEdit(BufferOperation.c);
			m_internalUpdate++;
			try
			{
				string line = m_txtBuf.sm(m_caret.Y);
				count = Math.Min(count, line.Length - m_caret.X);
				// The removed text is recorded so replay can put it back with InsertText.
				AddUndoOperation(OperationKind.b, line.Substring(m_caret.X, count));
				line = line.Remove(m_caret.X, count);
				m_txtBuf.ta(m_caret.Y, line);
				// Dependent positions are told about the removal before the dirty range and the
				// shift are reported.
				OnTextRemoved(m_caret, count);
				if (IsLineStateChanged(m_caret.Y))
				{
					MarkDirtyLines(m_caret.Y, int.MaxValue, true);
				}
				else
				{
					MarkDirtyLines(m_caret.Y, m_caret.Y, true);
				}
				NotifyEdit(BufferOperation.c, -count, 0);
			}
			finally
			{
				m_internalUpdate--;
				EndEdit();
			}
			return true;
		}

		/// <summary>
		/// Caps count at the caret column so deletion never crosses the line start, moves left and
		/// deletes forward, all in one block; caret X 2 with count 5 moves to column 0 and deletes
		/// 2 characters.
		/// </summary>
		public bool DeleteBackward(int count)
		{
			if (m_readOnly)
			{
				return false;
			}
			BeginEdit(BufferOperation.c);
			try
			{
				count = Math.Min(count, m_caret.X);
				MoveCaret(-count, 0);
				return DeleteForward(count);
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// LineSplitter.a splits the text into lines before insertion.
		/// </summary>
		public bool PasteText(string text)
		{
			return InsertTextLines(LineSplitter.a(text));
		}

		public bool InsertTextLines(string[] lines)
		{
			return InsertLines(lines, false);
		}

		/// <summary>
		/// Inserts lines at the caret. The first goes into the caret line at the caret column, each
		/// following one onto its own new line, and the text that stood after the caret is appended
		/// to the last inserted line. Single-line mode keeps only the first line; read-only, a
		/// locked caret line or an empty array returns false.
		/// </summary>
		public bool InsertLines(string[] lines, bool select)
		{
			if (m_readOnly || IsLineLocked(m_caret.Y) || lines.Length == 0)
			{
				return false;
			}
			if (m_singleLine)
			{
				string[] single = new string[1];
				single[0] = lines[0];
				lines = single;
			}
			TruncateToMaxLength(ref lines);
			BeginEdit(BufferOperation.g);
			m_internalUpdate++;
			try
			{
				Point start = CaretPosition();
				EnsureCaretLine();
				string line = m_txtBuf.sm(m_caret.Y);
				int length = line.Length;
				string tail = string.Empty;
				if (m_caret.X > length)
				{
					lines[0] = m_txtBuf.tu(m_caret.X - length, Lines().ty(line, length)) + lines[0];
					MoveCaretTo(length, m_caret.Y);
				}
				// The undo length counts each line plus two per break, matching OffsetPoint, which
				// DeleteText uses when this is undone: {"ab","cde"} gives 2+2+3 = 7 with a line
				// delta of 1.
				length = 0;
				foreach (string s in lines)
				{
					length += s.Length + 2;
				}
				length -= 2;
				AddUndoOperation(OperationKind.e, new Point(length, lines.Length - 1));
				for (int i = 0; i < lines.Length; i++)
				{
					if (i == 0)
					{
						string first = m_txtBuf.sm(m_caret.Y);
						length = first.Length;
						if (m_caret.X < length)
						{
							tail = first.Substring(m_caret.X, length - m_caret.X);
							first = first.Substring(0, m_caret.X) + lines[0];
						}
						else
						{
							first += lines[0];
						}
						if (i == lines.Length - 1)
						{
							first += tail;
						}
						m_txtBuf.ta(m_caret.Y, first);
					}
					else if (i == lines.Length - 1)
					{
						m_txtBuf.sr(m_caret.Y + i, lines[i] + tail);
					}
					else
					{
						m_txtBuf.sr(m_caret.Y + i, lines[i]);
					}
				}
				// Inserted lines shift everything below, so dirtiness runs to the end of the
				// buffer.
				MarkDirtyLines(m_caret.Y, int.MaxValue, true);
				// For several lines the column delta is relative to the current caret: caret (4,2)
				// with {"ab","cde"} gives deltaY 1 and deltaX 3-4 = -1, so the caret ends at
				// (3,3), just after "cde".
				int deltaY = lines.Length - 1;
				int deltaX = lines[lines.Length - 1].Length;
				if (deltaY > 0)
				{
					deltaX -= CaretPosition().X;
				}
				NotifyEdit(BufferOperation.g, deltaX, deltaY);
				if (!AllowsAutoIndent() || (m_state & EditorState.l) == 0)
				{
					MoveCaret(deltaX, deltaY);
				}
				// With select, flag r is set and m_insertedRange spans from the start caret to the
				// final caret.
				if (select)
				{
					m_state |= EditorState.r;
					m_insertedRange = new Rectangle(start, new Size(m_caret.X - start.X, m_caret.Y - start.Y));
				}
			}
			finally
			{
				m_internalUpdate--;
				EndEdit();
			}
			return true;
		}

		public bool InsertDocument(LineCollection lines)
		{
			return !m_readOnly && InsertTextLines(lines.sz());
		}

		/// <summary>
		/// Deletes count characters forward across lines. OffsetPoint finds the end, and Width is
		/// end.X - caret.X, so the rectangle's Right equals the end column, as DeleteRectangle
		/// reads it for multi-line ranges.
		/// </summary>
		public bool DeleteText(int count)
		{
			Point end = OffsetPoint(m_caret, count);
			return DeleteRectangle(new Rectangle(m_caret.X, m_caret.Y, end.X - m_caret.X, end.Y - m_caret.Y));
		}

		/// <summary>
		/// Deletes the range from (Left, Top) to (Right, Bottom), where Right is the end column on
		/// the bottom line. The height is cut so the range ends at most at the line count, and one
		/// locked line in range blocks the whole delete. Dependent items are told first and the
		/// caret moves to the start. Interior lines, the top line's tail and the bottom line's head
		/// are then removed and the two ends joined.
		/// </summary>
		public bool DeleteRectangle(Rectangle rect)
		{
			if (m_readOnly)
			{
				return false;
			}
			rect.Height = Math.Min(rect.Bottom, m_txtBuf.Count) - rect.Top;
			if (rect.Height < 0)
			{
				return false;
			}
			for (int i = rect.Top; i <= rect.Bottom; i++)
			{
				if (IsLineLocked(i))
				{
					return false;
				}
			}
			BeginEdit(BufferOperation.f);
			m_internalUpdate++;
			try
			{
				OnRangeRemoved(rect);
				if (Changed != null)
				{
					Changed(this, new EditRangeEventArgs(rect));
				}
				MoveCaretTo(rect.Left, rect.Top);
				string line = m_txtBuf.sm(rect.Top);
				int length = line.Length;
				int gap = rect.Left - length;
				// A one-line range starting past the line end removes nothing and returns false;
				// finally still closes the edit block.
				if (rect.Top == rect.Bottom && gap > 0)
				{
					return false;
				}
				int last = rect.Bottom;
				if (last == m_txtBuf.Count)
				{
					last--;
				}
				// One slot per line in range, less one when Bottom equals the line count; the
				// array is registered for undo and then filled, and ReplayOperation reinserts it
				// through InsertLines.
				string[] removed = new string[last - rect.Top + 1];
				AddUndoOperation(OperationKind.f, removed);
				// Interior lines are removed from the bottom up, so each index still points at the
				// original line when it is read.
				for (int i = rect.Bottom - 1; i > rect.Top; i--)
				{
					removed[i - rect.Top] = m_txtBuf.sm(i);
					m_txtBuf.st(i);
				}
				if (rect.Left < length)
				{
					if (rect.Top == rect.Bottom)
					{
						length = Math.Min(rect.Right, length) - rect.Left;
					}
					else
					{
						length = line.Length - rect.Left;
					}
					if (removed.Length > 0)
					{
						removed[0] = line.Substring(rect.Left, length);
					}
					if (rect.Top < m_txtBuf.Count)
					{
						m_txtBuf.ta(rect.Top, line.Remove(rect.Left, length));
					}
				}
				else if (removed.Length > 0)
				{
					removed[0] = string.Empty;
				}
				if (rect.Top != rect.Bottom)
				{
					line = m_txtBuf.sm(rect.Top + 1);
					length = Math.Min(line.Length, rect.Right);
					if (rect.Bottom - rect.Top < removed.Length)
					{
						removed[rect.Bottom - rect.Top] = line.Substring(0, length);
					}
					if (rect.Top < m_txtBuf.Count)
					{
						m_txtBuf.ta(rect.Top, string.Concat(m_txtBuf.sm(rect.Top), gap > 0 ? new string(' ', gap) : string.Empty, line.Remove(0, length)));
						if (rect.Top + 1 < m_txtBuf.Count)
						{
							m_txtBuf.st(rect.Top + 1);
						}
					}
				}
				NotifyEdit(BufferOperation.f, -(rect.Right - rect.Left), -(rect.Bottom - rect.Top));
				MarkDirtyLines(rect.Top, int.MaxValue, true);
			}
			finally
			{
				m_internalUpdate--;
				EndEdit();
			}
			return true;
		}

		/// <summary>
		/// Splits the caret line at the caret, putting the text after it on a new following line;
		/// the caret itself is not moved. Under a length limit the break must fit: the break string
		/// is truncated like inserted text, and an empty result means no room.
		/// </summary>
		public bool InsertNewLine()
		{
			if (m_readOnly || IsLineLocked(m_caret.Y))
			{
				return false;
			}
			if (m_maxLength > 0)
			{
				string eol = Lines().tn();
				TruncateToMaxLength(ref eol);
				if (eol == string.Empty)
				{
					return false;
				}
			}
			// An empty buffer gets one line before the single-line check, so even a refused break
			// leaves a line to type into.
			if (m_caret.Y == 0 && m_txtBuf.Count == 0)
			{
				m_txtBuf.sn(string.Empty);
			}
			if (m_singleLine)
			{
				return false;
			}
			// A caret below the last line is allowed only with cursor flag value 2, which pads the
			// buffer up to it.
			if (m_caret.Y >= m_txtBuf.Count)
			{
				if ((m_cursorFlags & (CursorFlags)2) != 0)
				{
					EnsureCaretLine();
				}
				else
				{
					return false;
				}
			}
			BeginEdit(BufferOperation.d);
			m_internalUpdate++;
			try
			{
				string line = m_txtBuf.sm(m_caret.Y);
				int length = line.Length;
				if (m_caret.X < length)
				{
					m_txtBuf.sr(m_caret.Y + 1, line.Substring(m_caret.X, length - m_caret.X));
					m_txtBuf.ta(m_caret.Y, line.Substring(0, m_caret.X));
				}
				else
				{
					m_txtBuf.sr(m_caret.Y + 1, string.Empty);
				}
				// The record holds no data; replay reverses it with JoinWithNextLine at the
				// recorded caret.
				AddUndoOperation(OperationKind.c, null);
				MarkDirtyLines(m_caret.Y, int.MaxValue, true);
				NotifyEdit(BufferOperation.d, -m_caret.X, 1);
				// Outside undo replay, trailing whitespace left on the caret line is trimmed with
				// the caret column kept within the text.
				if ((m_state & EditorState.l) == 0)
				{
					TrimTrailingSpaces(true, true);
				}
			}
			finally
			{
				m_internalUpdate--;
				EndEdit();
			}
			return true;
		}

		/// <summary>
		/// Appends the next line to the caret line and removes it, but only when caret.X + 1
		/// reaches the line length; otherwise it returns false. When the caret is past the end and
		/// the next line has text, spaces fill the gap: line "abc" with caret X 5 gets two spaces
		/// before the next line's text.
		/// </summary>
		public bool JoinWithNextLine()
		{
			if (m_readOnly || m_caret.Y >= m_txtBuf.Count - 1 || m_txtBuf.Count <= 1 || IsLineLocked(m_caret.Y) || IsLineLocked(m_caret.Y + 1))
			{
				return false;
			}
			string line = m_txtBuf.sm(m_caret.Y);
			// During undo replay, a caret sitting in trailing whitespace cuts the line at the
			// caret first, so that whitespace is dropped by the join.
			if ((m_state & EditorState.l) != 0 && m_caret.X + 1 < line.Length && m_caret.X + 1 >= line.TrimEnd().Length)
			{
				line = line.Substring(0, m_caret.X);
			}
			int length = line.Length;
			if (m_caret.X + 1 >= length)
			{
				BeginEdit(BufferOperation.e);
				m_internalUpdate++;
				try
				{
					length = m_caret.X - length;
					if (length >= 0 && m_txtBuf.sm(m_caret.Y + 1) != string.Empty)
					{
						m_txtBuf.ta(m_caret.Y, string.Concat(line, new string(' ', length), m_txtBuf.sm(m_caret.Y + 1)));
					}
					else
					{
						m_txtBuf.ta(m_caret.Y, string.Concat(line, m_txtBuf.sm(m_caret.Y + 1)));
					}
					m_txtBuf.st(m_caret.Y + 1);
					AddUndoOperation(OperationKind.d, null);
					MarkDirtyLines(m_caret.Y, int.MaxValue, true);
					NotifyEdit(BufferOperation.e, m_caret.X, -1);
				}
				finally
				{
					m_internalUpdate--;
					EndEdit();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// One edit block: break the line, move to column 0 of the new line, then indent. The
		/// result is InsertNewLine's even though the caret moves either way.
		/// </summary>
		public bool InsertLineBelow()
		{
			if (m_singleLine)
			{
				return false;
			}
			BeginEdit(BufferOperation.d);
			try
			{
				bool result = InsertNewLine();
				MoveCaretTo(0, CaretPosition().Y + 1);
				InsertIndent();
				return result;
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// Breaks at column 0, so the current text moves down and the caret stays on the now empty
		/// line, which then receives the indent string.
		/// </summary>
		public bool InsertLineAbove()
		{
			if (m_singleLine)
			{
				return false;
			}
			BeginEdit(BufferOperation.d);
			try
			{
				MoveCaretToColumn(0);
				bool result = InsertNewLine();
				string indent = GetIndentString();
				if (indent != string.Empty)
				{
					InsertText(indent);
				}
				return result;
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// Moves to the end of the caret line and breaks there, so an empty line follows, then
		/// moves onto it and indents; the caret line's text is not split.
		/// </summary>
		public bool SplitLineAtCaret()
		{
			if (m_singleLine)
			{
				return false;
			}
			BeginEdit(BufferOperation.d);
			try
			{
				MoveCaretToColumn(Lines().sm(CaretPosition().Y).Length);
				bool result = InsertNewLine();
				MoveCaretTo(0, CaretPosition().Y + 1);
				string indent = GetIndentString();
				if (indent != string.Empty)
				{
					InsertText(indent);
				}
				return result;
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// The Reset methods restore each default through the setter, so setter side effects such
		/// as reparsing or clearing undo history still happen.
		/// </summary>
		public virtual void ResetIndentFlags()
		{
			SetIndentFlags(EditorConstants.l);
		}

		public virtual void ResetMaxLength()
		{
			SetMaxLength(0);
		}

		public virtual void ResetInvalidated()
		{
			SetInvalidated(false);
		}

		public virtual void ResetShowWhitespace()
		{
			SetShowWhitespace(false);
		}

		public virtual void ResetReadOnly()
		{
			SetReadOnly(false);
		}

		public void ResetSingleLine()
		{
			SetSingleLine(false);
		}

		public bool ReadOnly()
		{
			return m_readOnly;
		}

		/// <summary>
		/// The change runs inside an edit block so EndEdit tells listeners.
		/// </summary>
		public void SetReadOnly(bool readOnly)
		{
			if (m_readOnly != readOnly)
			{
				BeginEdit(BufferOperation.h);
				try
				{
					m_readOnly = readOnly;
				}
				finally
				{
					EndEdit();
				}
			}
		}

		public bool ShowWhitespace()
		{
			return s_showWhitespace;
		}

		/// <summary>
		/// Sets flag d on this editor only, though the stored value is shared by all instances.
		/// </summary>
		public void SetShowWhitespace(bool show)
		{
			if (s_showWhitespace != show)
			{
				BeginEdit(BufferOperation.h);
				try
				{
					SetState(State() | EditorState.d);
					s_showWhitespace = show;
				}
				finally
				{
					EndEdit();
				}
			}
		}

		public bool Invalidated()
		{
			return m_modified;
		}

		/// <summary>
		/// Setting false marks the current text as the save point through MarkUndoStale, which
		/// EndEdit then compares against.
		/// </summary>
		public void SetInvalidated(bool modified)
		{
			if (m_modified != modified)
			{
				BeginEdit(BufferOperation.h);
				try
				{
					m_modified = modified;
					MarkUndoStale();
				}
				finally
				{
					EndEdit();
				}
			}
		}

		public bool SingleLine()
		{
			return m_singleLine;
		}

		public void SetSingleLine(bool singleLine)
		{
			if (m_singleLine != singleLine)
			{
				m_singleLine = singleLine;
				if (singleLine && m_txtBuf.Count > 1)
				{
					DeleteRectangle(new Rectangle(0, 1, 0, m_txtBuf.Count - 1));
					MoveCaretToLine(0);
				}
			}
		}

		public IndentFlags IndentFlags()
		{
			return m_indentFlags;
		}

		public void SetIndentFlags(IndentFlags flags)
		{
			m_indentFlags = flags;
		}

		public int MaxLength()
		{
			return m_maxLength;
		}

		/// <summary>
		/// Only stores the limit; existing text is not cut, and later inserts are truncated against
		/// it.
		/// </summary>
		public void SetMaxLength(int length)
		{
			m_maxLength = length;
		}

		/// <summary>
		/// Line collection events go to OnLinesChanged; events from a document trigger a full
		/// reparse; anything else is ignored.
		/// </summary>
		public void HandleDocumentEvent(object sender, EventArgs e)
		{
			if (sender is LineCollection)
			{
				OnLinesChanged(sender, e);
				return;
			}
			if (sender is IDocument)
			{
				Reparse();
			}
		}

		/// <summary>
		/// Starts an edit block; changes are reported when the matching EndEdit() is called.
		/// </summary>
		public int BeginEdit(BufferOperation operation)
		{
			if (m_updateCount == 0)
			{
				if (operation != BufferOperation.h && operation != 0)
				{
					if (m_highlightMode != 0)
					{
						ClearBracketHighlight();
					}
					InvalidateMarkersOnLine(m_markers, m_caret.Y);
					m_parseTimerWasEnabled = m_parseTimer != null && m_parseTimer.Enabled;
					DisableParseTimer();
				}
				if (operation != BufferOperation.h)
				{
					ClearHighlight();
				}
				m_lastInsertedText = string.Empty;
				m_state = EditorState.a;
				m_firstChanged = -1;
				m_lastChanged = -1;
				m_oldCaret = m_caret;
				m_insertedRange = Rectangle.Empty;
				m_operation = operation;
				m_operationFlags = OperationFlags.b;
				m_oldLineCount = m_txtBuf.Count;
			}
			m_updateCount++;
			return m_updateCount;
		}

		public int BeginUpdate()
		{
			return BeginEdit(BufferOperation.h);
		}

		/// <summary>
		/// Lowers the depth; only the call that reaches zero turns the block's collected flags into
		/// results and notifies listeners through ua.
		/// </summary>
		public int EndEdit()
		{
			m_updateCount--;
			if (m_updateCount == 0)
			{
				// A caret that ends elsewhere than at block start sets flag b.
				if (m_caret != m_oldCaret)
				{
					m_state |= EditorState.b;
				}
				// A text change sets the modified flag, raising e when it was clear, and pulls
				// m_firstUnparsedLine back to the first changed line.
				if ((m_state & EditorState.m) != 0)
				{
					if (!m_modified)
					{
						m_state |= EditorState.e;
					}
					m_modified = true;
					// A first changed line of -1 means no line was recorded, so m_firstUnparsedLine
					// is not moved back by this check.
					if (m_firstChanged >= 0)
					{
						m_firstUnparsedLine = Math.Min(m_firstUnparsedLine, m_firstChanged);
					}
				}
				// Text or modified changes make the per-line modified cache stale; it is rebuilt
				// on the next query.
				if ((m_state & EditorState.m) != 0 || (m_state & EditorState.e) != 0)
				{
					ClearLineModifiedStates();
				}
				if (m_txtBuf.Count != m_oldLineCount)
				{
					m_state |= EditorState.c;
				}
				// Outside undo replay, a text change invalidates redo, and so does a caret move
				// when AllowsAutoIndent records caret deltas.
				if ((m_state & EditorState.l) == 0)
				{
					if ((m_state & EditorState.m) != 0 || (m_state & EditorState.b) != 0 && AllowsAutoIndent())
					{
						ClearRedoStack();
					}
				}
				if (m_state != 0)
				{
					bool wasModified = m_modified;
					// Modified is recomputed against the save point. If the undo list reaches past
					// it, its newer records are checked; otherwise the newest redo records are.
					// Example: save index 4, undo 3 records, redo 4 records gives start 4+3-5 = 2,
					// so redo entries 2 and 3 are examined.
					if (AllowsRedo())
					{
						if (m_undoList.Count > m_savedUndoIndex)
						{
							m_modified = HasEditOperations(m_undoList, m_savedUndoIndex + 1, true);
						}
						else
						{
							m_modified = HasEditOperations(m_redoList, m_redoList.Count + m_undoList.Count - (m_savedUndoIndex + 1), false);
						}
					}
					else
					{
						m_modified = HasEditOperations(m_undoList, 0, true);
					}
					if (wasModified != m_modified)
					{
						m_state |= EditorState.e;
					}
					// A paused timer, text change or flag f or w counts as a text change; a caret
					// line change or line count change counts as a line change.
					bool textChanged = m_parseTimerWasEnabled || (m_state & EditorState.m) != 0 || (m_state & EditorState.f) != 0 || (m_state & EditorState.w) != 0;
					bool lineChanged = m_caret.Y != m_oldCaret.Y || (m_state & EditorState.c) != 0;
					if (textChanged || lineChanged)
					{
						// The depth is raised around UpdateParsing so the BeginEdit inside Parse
						// does not reset m_state as a new outer block would; its flags reach
						// listeners through ua.
						m_updateCount++;
						try
						{
							UpdateParsing(textChanged, lineChanged);
						}
						finally
						{
							m_updateCount--;
						}
					}
					m_parseTimerWasEnabled = false;
					ua();
				}
				// A caret move without a text change re-matches brackets at the new caret.
				if (m_highlightMode != 0 && (m_state & EditorState.b) != 0 && (m_state & EditorState.m) == 0)
				{
					TryMatchBracket();
				}
				// When the caret leaves the line whose word at the caret was exempted from
				// completion checking, that line is checked again with update on.
				if (m_highlightEnabled && (m_state & EditorState.b) != 0 && m_highlightCaret.Y >= 0 && m_highlightCaret.X >= 0 && m_highlightCaret.Y == m_oldCaret.Y && m_oldCaret.Y != m_caret.Y)
				{
					Line line = m_txtBuf.su(m_oldCaret.Y);
					if (line != null)
					{
						CheckCompletion(line, m_oldCaret.Y, true);
					}
				}
			}
			return m_updateCount;
		}

		/// <summary>
		/// t8 and t9 subscribe and unsubscribe a listener's HandleDocumentEvent to Changed.
		/// </summary>
		public void t8(IEditorListener listener)
		{
			Changed += new EventHandler(listener.HandleDocumentEvent);
		}

		public void t9(IEditorListener listener)
		{
			Changed -= new EventHandler(listener.HandleDocumentEvent);
		}

		/// <summary>
		/// Raises Changed with empty arguments; the outermost EndEdit calls it once per block with
		/// changes.
		/// </summary>
		public void ua()
		{
			if (Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}

		public void MarkLinesDirty(int first, int last)
		{
			MarkDirtyLines(first, last, false);
		}

		/// <summary>
		/// Widens the block's dirty line range, where int.MaxValue as last means to the end;
		/// textChanged also sets flags m and n, which EndEdit treats as a text change.
		/// </summary>
		public void MarkDirtyLines(int first, int last, bool textChanged)
		{
			if (m_firstChanged == -1)
			{
				m_firstChanged = first;
			}
			else
			{
				m_firstChanged = Math.Min(m_firstChanged, first);
			}
			m_lastChanged = Math.Max(m_lastChanged, last);
			if (textChanged)
			{
				m_state |= EditorState.m | EditorState.n;
			}
		}

		protected internal Point OldCaretPosition()
		{
			return m_oldCaret;
		}

		protected internal int SelectionUpdateLevel()
		{
			return m_selectionUpdateLevel;
		}

		protected internal void SetSelectionUpdateLevel(int level)
		{
			m_selectionUpdateLevel = level;
		}

		protected internal TextSelection ActiveSelection()
		{
			return m_activeSelection;
		}

		/// <summary>
		/// When the active selection changes, the one being left is first copied into its linked
		/// selections if d() reports it, then the selection lines are marked dirty.
		/// </summary>
		protected internal void SetActiveSelection(TextSelection selection)
		{
			if (!object.ReferenceEquals(m_activeSelection, selection))
			{
				if (m_activeSelection != null)
				{
					int index = m_selections.IndexOf(m_activeSelection);
					if (index >= 0 && Selections().d(index))
					{
						SyncLinkedSelections(m_activeSelection);
					}
				}
				m_activeSelection = selection;
				InvalidateSelections();
			}
		}

		protected internal Rectangle InsertedRange()
		{
			return m_insertedRange;
		}

		/// <summary>
		/// ub, uc and ud expose the edit depth and the first and last changed lines of the current
		/// block.
		/// </summary>
		public int ub()
		{
			return m_updateCount;
		}

		public EditorState State()
		{
			return m_state;
		}

		public void SetState(EditorState state)
		{
			m_state = state;
		}

		public int uc()
		{
			return m_firstChanged;
		}

		public int ud()
		{
			return m_lastChanged;
		}

		/// <summary>
		/// Trims from the oldest end once the list reaches the limit, dropping the excess plus
		/// m_undoTrimDelta. Limit 100 with 100 records removes 16, leaving 84, and the save index
		/// moves down 16. If it falls below 0 the save point is gone, so the modified flag is
		/// recomputed from the whole list.
		/// </summary>
		private void TrimUndoList()
		{
			if (m_undoLimit != 0 && m_undoList.Count >= m_undoLimit)
			{
				int count = Math.Min(m_undoTrimDelta + (m_undoList.Count - m_undoLimit), m_undoList.Count);
				for (int i = 0; i < count; i++)
				{
					m_undoList.RemoveAt(0);
				}
				m_savedUndoIndex -= count;
				if (m_savedUndoIndex < 0)
				{
					m_savedUndoIndex = -1;
					m_modified = HasEditOperations(m_undoList, 0, true);
				}
			}
		}

		/// <summary>
		/// Replays trailing caret moves recorded without a delta, one by one, in their own block;
		/// returns true when that empties the list, so Undo has nothing more to do.
		/// </summary>
		private bool ReplayCaretMoves(ArrayList operations)
		{
			if (operations.Count != 0)
			{
				EditOperation operation = (EditOperation)operations[operations.Count - 1];
				if (operation.a == OperationKind.g && operation.e == null)
				{
					BeginEdit(BufferOperation.a);
					try
					{
						while (operations.Count > 0)
						{
							operation = (EditOperation)operations[operations.Count - 1];
							if (operation.a != OperationKind.g || operation.e != null)
							{
								break;
							}
							ReplayOperation(operation);
							operations.RemoveAt(operations.Count - 1);
						}
					}
					finally
					{
						EndEdit();
					}
				}
			}
			return operations.Count == 0;
		}

		/// <summary>
		/// While m_redoing is set, records go to and replay comes from the redo list.
		/// </summary>
		protected ArrayList GetActiveUndoList()
		{
			if (m_redoing)
			{
				return m_redoList;
			}
			return m_undoList;
		}

		/// <summary>
		/// With AllowsAutoIndent, caret deltas are undoable steps, so only an empty list counts as
		/// navigation only; otherwise a list of nothing but caret moves does.
		/// </summary>
		protected internal bool IsNavigationOnly(ArrayList operations)
		{
			if (AllowsAutoIndent())
			{
				return operations.Count == 0;
			}
			for (int i = operations.Count - 1; i >= 0; i--)
			{
				EditOperation operation = (EditOperation)operations[i];
				if (operation.a != OperationKind.g)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Records nothing when undo is off or a group is open. Each record stores the caret, the
		/// block's operation kind, the macro depth and the current flags; only the first record
		/// after BeginEdit gets the block's starting flags. When not redoing and the undo list
		/// reaches the limit, it is trimmed.
		/// </summary>
		protected internal void AddUndoOperation(OperationKind kind, object data)
		{
			if (AllowsUndo() && m_groupDepth == 0)
			{
				EditOperation operation = new EditOperation(kind, data);
				operation.f = m_caret;
				operation.b = m_operation;
				operation.c = m_macroDepth;
				operation.d = m_operationFlags;
				GetActiveUndoList().Add(operation);
				if (!m_redoing && m_undoLimit != 0 && m_undoList.Count >= m_undoLimit)
				{
					TrimUndoList();
				}
				m_operationFlags = OperationFlags.a;
			}
		}

		/// <summary>
		/// Applies the inverse of a record. Without AllowsAutoIndent the stored caret is restored
		/// first for text records. The saved mark (flag value 2) is passed to the records this
		/// replay creates. Inserted text is deleted and deleted text inserted; inserted lines are
		/// deleted by length and removed lines reinserted; a line break is joined and a join is
		/// broken again. Caret deltas are reversed, and delta-less moves and h records are only
		/// re-recorded.
		/// </summary>
		public void ReplayOperation(EditOperation operation)
		{
			if (!AllowsAutoIndent())
			{
				if (operation.a <= OperationKind.f || operation.a == OperationKind.h)
				{
					m_caret = operation.f;
				}
			}
			m_operationFlags = ((byte)operation.d & 2) != 0 ? (OperationFlags)((byte)m_operationFlags | 2) : (OperationFlags)((byte)m_operationFlags & 253);
			switch (operation.a)
			{
				case OperationKind.a:
					DeleteForward((int)operation.e);
					break;
				case OperationKind.b:
					InsertText((string)operation.e);
					break;
				case OperationKind.e:
					DeleteText(((Point)operation.e).X);
					break;
				case OperationKind.f:
					InsertLines((string[])operation.e, m_operation == BufferOperation.c || m_operation == BufferOperation.f);
					break;
				case OperationKind.c:
					JoinWithNextLine();
					break;
				case OperationKind.d:
					InsertNewLine();
					break;
				case OperationKind.g:
					if (operation.e != null)
					{
						MoveCaret(-((Point)operation.e).X, -((Point)operation.e).Y);
						break;
					}
					AddUndoOperation(OperationKind.g, null);
					break;
				case OperationKind.h:
					AddUndoOperation(OperationKind.h, operation.e);
					break;
			}
		}

		/// <summary>
		/// Replays the newest records from the active list while recording their inverses into the
		/// other one. It stops at a record with a different operation kind outside a macro, and at
		/// a macro marker unless replay began on one. It also stops after a record with flag value
		/// 1 when typeover is off and no macro is open, or, with feature f, for break and join
		/// blocks.
		/// </summary>
		public void Undo()
		{
			ArrayList operations = GetActiveUndoList();
			if (AllowsUndo() && operations.Count > 0 && !m_readOnly)
			{
				m_redoing = !m_redoing;
				try
				{
					if (ReplayCaretMoves(operations))
					{
						return;
					}
					EditOperation operation = (EditOperation)operations[operations.Count - 1];
					BufferOperation bufferOperation = operation.b;
					bool isMacro = operation.a == OperationKind.i;
					BeginEdit(bufferOperation);
					try
					{
						m_state |= EditorState.l;
						while (operations.Count > 0)
						{
							operation = (EditOperation)operations[operations.Count - 1];
							int macroDepth = operation.c;
							if (bufferOperation != operation.b && macroDepth == 0)
							{
								break;
							}
							bool groupStart = ((byte)operation.d & 1) != 0;
							OperationKind kind = operation.a;
							if (kind == OperationKind.i && !isMacro)
							{
								break;
							}
							ReplayOperation(operation);
							operations.RemoveAt(operations.Count - 1);
							if (groupStart && (!AllowsTypeover() && macroDepth <= 0 || (m_features & EditorFeatures.f) != 0 && (bufferOperation == BufferOperation.d || bufferOperation == BufferOperation.e)))
							{
								break;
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
					m_redoing = !m_redoing;
				}
			}
		}

		/// <summary>
		/// Redo: flipping m_redoing first makes Undo replay from the redo list and record inverses
		/// into the undo list.
		/// </summary>
		public void UndoOnce()
		{
			m_redoing = !m_redoing;
			try
			{
				Undo();
			}
			finally
			{
				m_redoing = !m_redoing;
			}
		}

		public bool CanUndo()
		{
			return AllowsUndo() && !IsNavigationOnly(m_undoList);
		}

		public bool CanRedo()
		{
			return AllowsUndo() && !IsNavigationOnly(m_redoList);
		}

		public void ClearUndoStack()
		{
			m_undoList.Clear();
		}

		/// <summary>
		/// A save point beyond the undo list can only be reached through redo, so it is dropped
		/// together with the redo list.
		/// </summary>
		public void ClearRedoStack()
		{
			m_redoList.Clear();
			if (m_savedUndoIndex >= m_undoList.Count)
			{
				m_savedUndoIndex = -1;
			}
		}

		/// <summary>
		/// While a group is open nothing is recorded for undo.
		/// </summary>
		public int BeginGroup()
		{
			m_groupDepth++;
			return m_groupDepth;
		}

		public int EndGroup()
		{
			m_groupDepth--;
			return m_groupDepth;
		}

		public int BeginMacro()
		{
			m_macroDepth++;
			return m_macroDepth;
		}

		/// <summary>
		/// Leaving the outermost macro appends an i marker, which Undo and HasEditOperations treat
		/// as a boundary and not as an edit.
		/// </summary>
		public int EndMacro()
		{
			m_macroDepth--;
			if (m_macroDepth == 0)
			{
				AddUndoOperation(OperationKind.i, null);
			}
			return m_macroDepth;
		}

		public virtual void ResetUndoLimit()
		{
			SetUndoLimit(0);
		}

		public virtual void ResetFeatures()
		{
			SetFeatures(EditorConstants.m);
		}

		protected bool AllowsUndo()
		{
			return (m_features & EditorFeatures.b) != 0;
		}

		protected bool AllowsTypeover()
		{
			return (m_features & EditorFeatures.c) != 0;
		}

		protected bool AllowsRedo()
		{
			return (m_features & EditorFeatures.e) != 0;
		}

		protected bool AllowsAutoIndent()
		{
			return (m_features & EditorFeatures.d) != 0;
		}

		public EditorFeatures Features()
		{
			return m_features;
		}

		/// <summary>
		/// Toggling feature bit value 1 empties both history lists before the new features take
		/// effect.
		/// </summary>
		public void SetFeatures(EditorFeatures features)
		{
			if (m_features != features)
			{
				if ((((int)m_features ^ (int)features) & 1) != 0)
				{
					ClearUndoStack();
					ClearRedoStack();
				}
				m_features = features;
			}
		}

		public int UndoLimit()
		{
			return m_undoLimit;
		}

		/// <summary>
		/// A new limit trims the undo list at once.
		/// </summary>
		public void SetUndoLimit(int limit)
		{
			if (m_undoLimit != limit)
			{
				m_undoLimit = limit;
				TrimUndoList();
			}
		}

		public int GroupDepth()
		{
			return m_groupDepth;
		}

		public IList UndoStack()
		{
			return m_undoList;
		}

		public IList RedoStack()
		{
			return m_redoList;
		}

		/// <summary>
		/// Searches the sorted marker list for a line with LineMarkerComparer; index receives the
		/// match or the insert position.
		/// </summary>
		private bool FindLineMarker(RangeHelper markers, int line, out int index)
		{
			return markers.egi(line, out index, m_lineMarkerComparer);
		}

		/// <summary>
		/// A line already marked stays saved only if both entries were saved; otherwise a new
		/// marker is inserted in order.
		/// </summary>
		private void AddLineMarker(RangeHelper markers, int line, bool saved)
		{
			int index;
			if (FindLineMarker(markers, line, out index))
			{
				((LineMarker)markers[index]).Saved &= saved;
				return;
			}
			markers.Insert(index, new LineMarker(line, saved));
		}

		protected void CollectLineStates(ArrayList operations, RangeHelper markers)
		{
			for (int i = 0; i < operations.Count; i++)
			{
				EditOperation operation = (EditOperation)operations[i];
				int line = operation.f.Y;
				int delta = 0;
				bool changesText = true;
				switch (operation.a)
				{
					case OperationKind.a:
					case OperationKind.b:
						delta = 0;
						break;
					case OperationKind.c:
						delta = 1;
						break;
					case OperationKind.d:
						delta = -1;
						break;
					case OperationKind.e:
						delta = ((Point)operation.e).Y;
						break;
					case OperationKind.f:
						delta = -((string[])operation.e).Length + 1;
						break;
					default:
						changesText = false;
						break;
				}
				if (changesText)
				{
					bool saved = ((byte)operation.d & 2) != 0;
					if (delta != 0)
					{
						for (int j = markers.Count - 1; j >= 0; j--)
						{
							LineMarker marker = (LineMarker)markers[j];
							if (marker.Line < line)
							{
								break;
							}
							if (marker.Line + delta < line)
							{
								saved &= marker.Saved;
								markers.RemoveAt(j);
							}
							else
							{
								marker.Line += delta;
							}
						}
					}
					for (int j = 0; j <= Math.Max(delta, 0); j++)
					{
						AddLineMarker(markers, line + j, saved);
					}
				}
			}
		}

		/// <summary>
		/// Maps every touched line to whether all its records carry the saved mark.
		/// </summary>
		protected void BuildLineModifiedStates()
		{
			m_lineModifiedStates = new Hashtable();
			RangeHelper markers = new RangeHelper();
			CollectLineStates(m_undoList, markers);
			foreach (LineMarker marker in markers)
			{
				m_lineModifiedStates[marker.Line] = marker.Saved;
			}
			markers.Clear();
		}

		protected void ClearLineModifiedStates()
		{
			if (m_lineModifiedStates != null)
			{
				m_lineModifiedStates.Clear();
			}
			m_lineModifiedStates = null;
		}

		/// <summary>
		/// Returns whether an undo record touched the line; saved tells whether every touch
		/// happened before the save point.
		/// </summary>
		public virtual bool GetLineModifiedState(int line, out bool saved)
		{
			if (m_lineModifiedStates == null)
			{
				BuildLineModifiedStates();
			}
			object state = m_lineModifiedStates[line];
			saved = state != null ? (bool)state : false;
			return state != null;
		}

		/// <summary>
		/// Invalidates all parse results: every line loses its computed bit, the bracket table,
		/// marker flags and selections are cleared, and flag f makes EndEdit schedule a parse.
		/// </summary>
		private void Reparse()
		{
			BeginEdit(BufferOperation.h);
			try
			{
				m_firstUnparsedLine = 0;
				m_state |= EditorState.f;
				ClearLineStates(0, m_txtBuf.Count - 1);
				m_bracketMatcher.Clear();
				InvalidateMarkers(m_markers);
				ClearSelections();
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// Clears bit value 1 of each line's flag byte so RecomputeLineStates reparses it; last is
		/// capped at the buffer end.
		/// </summary>
		protected void ClearLineStates(int first, int last)
		{
			for (int i = first; i <= Math.Min(last, m_txtBuf.Count - 1); i++)
			{
				Line line = m_txtBuf.su(i);
				line.sh((cg)((byte)line.sg() & 254));
			}
		}

		/// <summary>
		/// Moves the parse mark and forgets the block's first changed line, so EndEdit does not
		/// pull the mark back.
		/// </summary>
		protected internal void SetFirstUnparsedLine(int line)
		{
			m_firstUnparsedLine = line;
			m_firstChanged = -1;
		}

		public bool SaveFile(string fileName)
		{
			return SaveFileWithEncoding(fileName, null);
		}

		public bool SaveFileWithEncoding(string fileName, Encoding encoding)
		{
			return m_txtBuf.te(fileName, encoding);
		}

		public bool SaveTo(TextWriter writer)
		{
			return m_txtBuf.th(writer);
		}

		public bool SaveToStream(Stream stream)
		{
			return SaveToStreamWithEncoding(stream, null);
		}

		/// <summary>
		/// Closing the writer in finally also closes the stream passed in, even when saving throws.
		/// </summary>
		public bool SaveToStreamWithEncoding(Stream stream, Encoding encoding)
		{
			TextWriter writer = encoding != null ?
				new StreamWriter(stream, encoding) : new StreamWriter(stream);
			try
			{
				return SaveTo(writer);
			}
			finally
			{
				writer.Close();
			}
		}

		public string Content()
		{
			return m_txtBuf.tn();
		}

		public void SetContent(string text)
		{
			m_txtBuf.to(text);
		}

		public bool LoadFile(string fileName)
		{
			return LoadFileWithEncoding(fileName, null);
		}

		public bool LoadFileWithEncoding(string fileName, Encoding encoding)
		{
			return m_txtBuf.tq(fileName, encoding);
		}

		public bool LoadFrom(TextReader reader)
		{
			return m_txtBuf.tr(reader);
		}

		public bool LoadFromStream(Stream stream)
		{
			return LoadFromStreamWithEncoding(stream, null);
		}

		/// <summary>
		/// Closing the reader in finally also closes the stream passed in.
		/// </summary>
		public bool LoadFromStreamWithEncoding(Stream stream, Encoding encoding)
		{
			TextReader reader = encoding != null ?
				new StreamReader(stream, encoding) : new StreamReader(stream);
			try
			{
				return LoadFrom(reader);
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Built once. Letters map to true, digits and the characters of EditorConstants.br to
		/// false; CheckWords starts words only at true entries but continues through any entry.
		/// </summary>
		private void InitWordCharTable()
		{
			if (m_wordCharTable == null)
			{
				m_wordCharTable = new Hashtable();
				for (char ch = 'A'; ch <= 'Z'; ch++)
				{
					m_wordCharTable.Add(ch, true);
				}
				for (char ch = 'a'; ch <= 'z'; ch++)
				{
					m_wordCharTable.Add(ch, true);
				}
				for (char ch = '0'; ch <= '9'; ch++)
				{
					m_wordCharTable.Add(ch, false);
				}
				foreach (char ch in EditorConstants.br.ToCharArray())
				{
					m_wordCharTable.Add(ch, false);
				}
			}
		}

		/// <summary>
		/// Finds each run that starts with a letter and continues over characters in the table,
		/// asks IsWordCharacter about it and sets flag f where it says true. In "12ab3" the digits
		/// are skipped as starts and "ab3" is one run.
		/// </summary>
		protected internal void CheckWords(Line line, int index)
		{
			string text = line.sc();
			int length = text.Length;
			int start = 0;
			int end = 0;
			int pos = 0;
			InitWordCharTable();
			while (start < length)
			{
				pos = start;
				for (; start < length; start++)
				{
					object isLetter = m_wordCharTable[text[start]];
					if (isLetter != null && (bool)isLetter)
					{
						break;
					}
				}
				end = start;
				for (; end < length && m_wordCharTable.ContainsKey(text[end]); end++)
				{
				}
				if (end != start && IsWordCharacter(text.Substring(start, end - start)))
				{
					line.sa(start, end - start, CharFlags.f, true);
				}
				start = end;
				// Makes the scan advance when a pass consumed nothing.
				if (start == pos)
				{
					start++;
				}
			}
		}

		/// <summary>
		/// The default answer comes from ew.a; a registered search handler receives the word and
		/// that default in the shared m_findEventArgs and may replace the answer.
		/// </summary>
		public bool IsWordCharacter(string word)
		{
			bool result = ew.a(word);
			if (m_searchHandler != null)
			{
				m_findEventArgs.a = word;
				m_findEventArgs.b = result;
				m_searchHandler(this, m_findEventArgs);
				result = m_findEventArgs.b;
			}
			return result;
		}

		public virtual void ResetWordWrap()
		{
			SetWordWrap(false);
		}

		public bool WordWrap()
		{
			return m_wordWrap;
		}

		/// <summary>
		/// The word pass runs during parsing, so a change reparses every line.
		/// </summary>
		public void SetWordWrap(bool wordWrap)
		{
			if (m_wordWrap != wordWrap)
			{
				m_wordWrap = wordWrap;
				Reparse();
			}
		}

		public Hashtable WordCharTable()
		{
			if (m_wordCharTable == null)
			{
				InitWordCharTable();
			}
			return m_wordCharTable;
		}

		/// <summary>
		/// Synchronized, so adding and removing handlers is serialized on this instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddSearchHandler(ISearchHandler handler)
		{
			m_searchHandler += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveSearchHandler(ISearchHandler handler)
		{
			m_searchHandler -= handler;
		}

		/// <summary>
		/// Built once from the characters of EditorConstants.bs.
		/// </summary>
		private void InitDelimiterTable()
		{
			if (m_delimiterTable == null)
			{
				m_delimiterTable = new Hashtable();
				foreach (char ch in EditorConstants.bs.ToCharArray())
				{
					m_delimiterTable.Add(ch, ch);
				}
			}
		}

		/// <summary>
		/// Asks the completion handler about a non-empty run, passing the style of its first
		/// character; a false answer sets flag e on the run, and with update the line is dirtied
		/// and flag h set.
		/// </summary>
		private void CheckCompletionRange(Line line, int index, int start, int end, bool update)
		{
			if (start != end && !RequestCompletion(line.sc().Substring(start, end - start), line.se()[start]))
			{
				line.sa(start, end - start, CharFlags.e, true);
				if (update)
				{
					MarkLinesDirty(index, index);
					m_state |= EditorState.h;
				}
			}
		}

		/// <summary>
		/// Splits the line into alternating delimiter and other runs, delimiters coming from the
		/// table or m_txtBuf.ue, and checks each non-delimiter run. In "ab cd" with a space
		/// delimiter, "ab" is checked at the space and "cd" after the loop. After a text change, a
		/// run holding the caret on that line is skipped and the caret remembered.
		/// </summary>
		protected internal void CheckCompletion(Line line, int index, bool update)
		{
			string text = line.sc();
			if (text != string.Empty)
			{
				InitDelimiterTable();
				bool atCaret = (m_state & EditorState.m) != 0 && m_caret.Y == index;
				m_highlightCaret = atCaret ? m_caret : new Point(-1, -1);
				int start = 0;
				bool prevDelimiter = false;
				bool delimiter = false;
				int length = text.Length;
				if (update)
				{
					BeginEdit(BufferOperation.h);
				}
				try
				{
					for (int i = 0; i < length; i++)
					{
						delimiter = m_delimiterTable.ContainsKey(text[i]) || m_txtBuf.ue(text, i);
						if (i == 0)
						{
							prevDelimiter = delimiter;
						}
						if (prevDelimiter != delimiter)
						{
							if (delimiter)
							{
								if (!atCaret || m_highlightCaret.X <= start || m_highlightCaret.X > i)
								{
									CheckCompletionRange(line, index, start, i, update);
								}
							}
							prevDelimiter = delimiter;
							start = i;
						}
					}
					if (!prevDelimiter)
					{
						if (!atCaret || m_highlightCaret.X <= start || m_highlightCaret.X > length)
						{
							CheckCompletionRange(line, index, start, length, update);
						}
					}
				}
				finally
				{
					if (update)
					{
						EndEdit();
					}
				}
			}
		}

		protected internal bool HasCompletionHandler()
		{
			return m_completionHandler != null;
		}

		public bool RequestCompletion(string text)
		{
			return RequestCompletion(text, 0);
		}

		/// <summary>
		/// Defaults to true; a handler receives text, default and style in the shared args object
		/// and may replace the answer.
		/// </summary>
		public bool RequestCompletion(string text, int style)
		{
			bool result = true;
			if (m_completionHandler != null)
			{
				m_completionEventArgs.a = text;
				m_completionEventArgs.b = result;
				m_completionEventArgs.c = style;
				m_completionHandler(this, m_completionEventArgs);
				result = m_completionEventArgs.b;
			}
			return result;
		}

		public virtual void ResetHighlightEnabled()
		{
			SetHighlightEnabled(false);
		}

		protected internal Hashtable DelimiterTable()
		{
			return m_delimiterTable;
		}

		public bool HighlightEnabled()
		{
			return m_highlightEnabled;
		}

		/// <summary>
		/// Completion checks run during parsing, so a change reparses every line.
		/// </summary>
		public void SetHighlightEnabled(bool enabled)
		{
			if (m_highlightEnabled != enabled)
			{
				m_highlightEnabled = enabled;
				Reparse();
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddCompletionHandler(ICompletionHandler handler)
		{
			m_completionHandler += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveCompletionHandler(ICompletionHandler handler)
		{
			m_completionHandler -= handler;
		}

		/// <summary>
		/// Restarts the highlight timer, creating it on first use with interval EditorConstants.dn.
		/// </summary>
		private void StartHighlightTimer()
		{
			StopHighlightTimer();
			if (m_highlightTimer == null)
			{
				m_highlightTimer = new System.Windows.Forms.Timer();
				m_highlightTimer.Enabled = false;
				m_highlightTimer.Interval = EditorConstants.dn;
				m_highlightTimer.Tick += new EventHandler(OnHighlightTimerTick);
			}
			m_highlightTimer.Enabled = true;
		}

		private void StopHighlightTimer()
		{
			if (m_highlightTimer != null)
			{
				m_highlightTimer.Enabled = false;
			}
		}

		/// <summary>
		/// Sets flag i over each selection that d(i) reports.
		/// </summary>
		private void ApplySelectionFlags()
		{
			for (int i = 0; i < m_selections.Count; i++)
			{
				if (m_selections.d(i))
				{
					TextRange range = (TextRange)m_selections[i];
					ApplyCharFlags(new Rectangle(range.bb(), new Size(range.bd().X - range.bb().X, range.bd().Y - range.bb().Y)), CharFlags.i, true);
				}
			}
		}

		/// <summary>
		/// Rebuilds the bracket table for one line, registering each open or close bracket by its
		/// index in the matching array, except characters whose style the document's bp().a6e
		/// reports.
		/// </summary>
		private void FindBrackets(Line line, int index)
		{
			m_bracketMatcher.b(index);
			string text = line.sc();
			short[] styles = line.se();
			for (int i = 0; i < text.Length; i++)
			{
				if (m_document == null || !m_document.bp().a6e((byte)styles[i] - 1))
				{
					char ch = text[i];
					int bracket = Array.IndexOf<char>(m_openBrackets, ch);
					if (bracket >= 0)
					{
						m_bracketMatcher.a(index, i, bracket, true);
					}
					else
					{
						bracket = Array.IndexOf<char>(m_closeBrackets, ch);
						if (bracket >= 0)
						{
							m_bracketMatcher.a(index, i, bracket, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adjusts the search start: one column left when a close bracket precedes the caret, one
		/// column right when an open bracket sits at it. It then finds the open bracket and
		/// searches for its close one column past it. With HighlightMode.c a pair counts only when
		/// the caret is at the open bracket or just after the close. Changed positions move the
		/// flags, and a found pair with mode d starts the clearing timer.
		/// </summary>
		private bool MatchBracketAt(Point position)
		{
			Point oldStart = m_bracketStart;
			Point oldEnd = m_bracketEnd;
			Point start = position;
			m_bracketStart = new Point(-1, -1);
			m_bracketEnd = new Point(-1, -1);
			bool found = false;
			bool isOpen = false;
			if (position.X > 0 && m_bracketMatcher.a(new Point(position.X - 1, position.Y), out isOpen) && !isOpen)
			{
				start.X -= 1;
			}
			else if (m_bracketMatcher.a(position, out isOpen))
			{
				if (isOpen)
				{
					start.X += 1;
				}
			}
			int bracket = -1;
			if (FindOpenBracket(ref start, ref bracket))
			{
				Point end = start;
				end.X += 1;
				if (FindCloseBracket(ref end, ref bracket))
				{
					if ((m_highlightMode & VelneNo.Editor.HighlightMode.c) == 0 || position.Equals(start) || position.Equals(new Point(end.X + 1, end.Y)))
					{
						m_bracketStart = start;
						m_bracketEnd = end;
						found = true;
					}
				}
			}
			bool changed = m_bracketStart != oldStart || m_bracketEnd != oldEnd;
			if (changed)
			{
				SetBracketFlag(oldStart, false);
				SetBracketFlag(oldEnd, false);
				HighlightBrackets();
			}
			if (found && (m_highlightMode & VelneNo.Editor.HighlightMode.d) != 0)
			{
				StartHighlightTimer();
			}
			return changed;
		}

		/// <summary>
		/// Sets flag g at both stored bracket positions; ApplyCharFlags ignores (-1,-1).
		/// </summary>
		private void HighlightBrackets()
		{
			SetBracketFlag(m_bracketStart, true);
			SetBracketFlag(m_bracketEnd, true);
		}

		/// <summary>
		/// Sets or clears flag g over every highlight rectangle.
		/// </summary>
		private void UpdateHighlightRects(bool set)
		{
			if (m_highlightRects != null)
			{
				foreach (Rectangle rect in m_highlightRects)
				{
					ApplyCharFlags(rect, CharFlags.g, set);
				}
			}
		}

		private void SetBracketFlag(Point position, bool set)
		{
			ApplyCharFlags(position, 1, CharFlags.g, set);
		}

		/// <summary>
		/// With no bracket arrays both searches report nothing.
		/// </summary>
		private bool FindCloseBracket(ref Point position, ref int bracket)
		{
			if (m_closeBrackets == null)
			{
				return false;
			}
			return m_bracketMatcher.a(ref position, ref bracket, m_closeBrackets.Length);
		}

		private bool FindOpenBracket(ref Point position, ref int bracket)
		{
			if (m_openBrackets == null)
			{
				return false;
			}
			return m_bracketMatcher.b(ref position, ref bracket, m_openBrackets.Length);
		}

		/// <summary>
		/// Removes bracket flags, forgets the pair and stops the timer.
		/// </summary>
		protected internal void ClearBracketHighlight()
		{
			SetBracketFlag(m_bracketStart, false);
			SetBracketFlag(m_bracketEnd, false);
			m_bracketStart = new Point(-1, -1);
			m_bracketEnd = new Point(-1, -1);
			StopHighlightTimer();
		}

		protected internal bool TryMatchBracket()
		{
			return MatchBracketAt(m_caret);
		}

		/// <summary>
		/// Equal only with the same length and the same characters in order.
		/// </summary>
		protected internal bool CharsEqual(char[] first, char[] second)
		{
			bool equal = first.Length == second.Length;
			if (equal)
			{
				for (int i = 0; i < first.Length; i++)
				{
					equal = first[i] == second[i];
					if (!equal)
					{
						break;
					}
				}
			}
			return equal;
		}

		/// <summary>
		/// The timer ends temporary highlighting: bracket flags when bracket highlighting is on,
		/// and any rectangles.
		/// </summary>
		protected void OnHighlightTimerTick(object sender, EventArgs e)
		{
			if (m_highlightMode != 0)
			{
				ClearBracketHighlight();
			}
			ClearHighlight();
		}

		/// <summary>
		/// Public wrappers around the two bracket searches; the coordinate forms copy the result
		/// back only when a match is found.
		/// </summary>
		public bool TryMatchBracketAt(ref Point position)
		{
			int bracket = -1;
			return FindCloseBracket(ref position, ref bracket);
		}

		public bool TryMatchBracketCoords(ref int x, ref int y)
		{
			Point position = new Point(x, y);
			if (TryMatchBracketAt(ref position))
			{
				x = position.X;
				y = position.Y;
				return true;
			}
			return false;
		}

		public bool TryFindBracketAt(ref Point position)
		{
			int bracket = -1;
			return FindOpenBracket(ref position, ref bracket);
		}

		public bool TryFindBracketCoords(ref int x, ref int y)
		{
			Point position = new Point(x, y);
			if (TryFindBracketAt(ref position))
			{
				x = position.X;
				y = position.Y;
				return true;
			}
			return false;
		}

		public void SetHighlightRects(Rectangle[] rects)
		{
			ApplyHighlightRects(rects);
		}

		/// <summary>
		/// Rectangles and brackets both use flag g, so bracket flags are set again after the
		/// rectangles are cleared.
		/// </summary>
		public void ClearHighlight()
		{
			ApplyHighlightRects(null);
			HighlightBrackets();
		}

		public virtual void ResetOpenBrackets()
		{
			SetOpenBrackets(EditorConstants.bl);
		}

		public virtual void ResetCloseBrackets()
		{
			SetCloseBrackets(EditorConstants.bm);
		}

		public virtual void ResetHighlightMode()
		{
			SetHighlightMode(VelneNo.Editor.HighlightMode.a);
		}

		/// <summary>
		/// Compared with the defaults by content, not by reference.
		/// </summary>
		public bool IsOpenBracketsChanged()
		{
			return !CharsEqual(m_openBrackets, EditorConstants.bl);
		}

		public bool IsCloseBracketsChanged()
		{
			return !CharsEqual(m_closeBrackets, EditorConstants.bm);
		}

		protected internal Rectangle[] HighlightRects()
		{
			return m_highlightRects;
		}

		/// <summary>
		/// Compared by reference: the old rectangles lose flag g and the new ones gain it, and a
		/// non-null array starts the clearing timer.
		/// </summary>
		protected internal void ApplyHighlightRects(Rectangle[] rects)
		{
			if (m_highlightRects != rects)
			{
				UpdateHighlightRects(false);
				m_highlightRects = rects;
				UpdateHighlightRects(true);
				if (rects != null)
				{
					StartHighlightTimer();
				}
			}
		}

		public char[] OpenBrackets()
		{
			return m_openBrackets;
		}

		/// <summary>
		/// Keeps a copy of the array; brackets are found while parsing, so bracket highlighting
		/// reparses.
		/// </summary>
		public void SetOpenBrackets(char[] brackets)
		{
			m_openBrackets = new char[brackets.Length];
			Array.Copy(brackets, m_openBrackets, brackets.Length);
			if (m_highlightMode != 0)
			{
				Reparse();
			}
		}

		public char[] CloseBrackets()
		{
			return m_closeBrackets;
		}

		public void SetCloseBrackets(char[] brackets)
		{
			m_closeBrackets = new char[brackets.Length];
			Array.Copy(brackets, m_closeBrackets, brackets.Length);
			if (m_highlightMode != 0)
			{
				Reparse();
			}
		}

		public HighlightMode HighlightMode()
		{
			return m_highlightMode;
		}

		/// <summary>
		/// Reparses so brackets are collected; without mode d rectangle flags are cleared, and mode
		/// b matches at the caret at once.
		/// </summary>
		public void SetHighlightMode(HighlightMode mode)
		{
			if (m_highlightMode != mode)
			{
				m_highlightMode = mode;
				Reparse();
				if ((mode & VelneNo.Editor.HighlightMode.d) == 0)
				{
					UpdateHighlightRects(false);
				}
				if ((mode & VelneNo.Editor.HighlightMode.b) != 0)
				{
					TryMatchBracket();
				}
			}
		}

		/// <summary>
		/// Asks the document about the caret position recorded when the last edit block began.
		/// </summary>
		public bool GetQuickInfo(out string text)
		{
			text = string.Empty;
			return SupportsQuickInfo() && ((ISyntaxDocument)m_document).baq(m_oldCaret, out text);
		}

		public bool HasPendingText()
		{
			return m_pendingText != string.Empty;
		}

		public bool HasLines()
		{
			return m_txtBuf.Count > 0;
		}

		public bool HasDocument()
		{
			return Document() != null;
		}

		public bool IsCursorFlagsChanged()
		{
			return m_cursorFlags != EditorConstants.k;
		}

		public bool IsFeaturesChanged()
		{
			return m_features != EditorConstants.m;
		}

		public bool IsIndentFlagsChanged()
		{
			return m_indentFlags != EditorConstants.l;
		}

		/// <summary>
		/// Clears the pending-parse flag, stops the timer and runs a full Parse when supported; the
		/// caret is not touched.
		/// </summary>
		public void RefreshCaret()
		{
			m_needParse = false;
			DisableParseTimer();
			if (SupportsParsing())
			{
				Parse();
			}
		}

		public bool SupportsSmartIndent()
		{
			return m_document is ISyntaxDocument && (((ISyntaxDocument)m_document).ba8() & SyntaxCapabilities.c) != 0;
		}

		public bool SupportsFormatting()
		{
			return m_document is ISyntaxDocument && (((ISyntaxDocument)m_document).ba8() & SyntaxCapabilities.b) != 0;
		}

		/// <summary>
		/// Any capability value other than a counts as parsing support; the other checks test
		/// single capability bits.
		/// </summary>
		public bool SupportsParsing()
		{
			return m_document is ISyntaxDocument && ((ISyntaxDocument)m_document).ba8() != SyntaxCapabilities.a;
		}

		public bool SupportsQuickInfo()
		{
			return m_document is ISyntaxDocument && (((ISyntaxDocument)m_document).ba8() & SyntaxCapabilities.h) != 0;
		}

		public bool SupportsSyncParsing()
		{
			return m_document is ISyntaxDocument && (((ISyntaxDocument)m_document).ba8() & SyntaxCapabilities.f) != 0;
		}

		public bool SupportsCompletion()
		{
			return m_document is ISyntaxDocument && (((ISyntaxDocument)m_document).ba8() & SyntaxCapabilities.d) != 0;
		}

		public bool SupportsMarkers()
		{
			return m_document is ISyntaxDocument && (((ISyntaxDocument)m_document).ba8() & SyntaxCapabilities.e) != 0;
		}

		public bool SupportsFolding()
		{
			return m_document is ISyntaxDocument && (((ISyntaxDocument)m_document).ba8() & SyntaxCapabilities.g) != 0;
		}

		public string[] GetLineStrings()
		{
			string[] lines = new string[m_txtBuf.Count];
			for (int i = 0; i < m_txtBuf.Count; i++)
			{
				lines[i] = m_txtBuf.sm(i);
			}
			return lines;
		}

		/// <summary>
		/// Rebuilds the buffer from the strings between t6 and t7, with t7 in finally so it runs
		/// even if adding fails.
		/// </summary>
		public void SetLineStrings(string[] lines)
		{
			m_txtBuf.t6();
			try
			{
				m_txtBuf.so();
				foreach (string line in lines)
				{
					m_txtBuf.sn(line);
				}
			}
			finally
			{
				m_txtBuf.t7();
			}
		}

		/// <summary>
		/// SetSnapshot accepts only objects returned by Snapshot; any other type makes the cast
		/// throw InvalidCastException.
		/// </summary>
		public virtual object Snapshot()
		{
			return new eb(this);
		}

		public virtual void SetSnapshot(object snapshot)
		{
			((eb)snapshot).a(this);
		}

		/// <summary>
		/// One line touched by undo history, and whether every touch is tagged with the saved mark.
		/// </summary>
		private class LineMarker
		{
			public int Line;
			public bool Saved;

			public LineMarker(int line, bool saved)
			{
				this.Line = line;
				this.Saved = saved;
			}
		}

		/// <summary>
		/// Compares a LineMarker with an int line key by subtraction: negative, zero or positive as
		/// the marker lies before, at or after the key.
		/// </summary>
		protected internal class LineMarkerComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((LineMarker)x).Line - (int)y;
			}

			public LineMarkerComparer()
			{
			}
		}
	}
}
