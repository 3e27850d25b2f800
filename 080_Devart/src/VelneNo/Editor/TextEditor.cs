/*
 * Presents a text buffer as a list of display lines, where a marker's covered text can be replaced
 * by its v1() text and, in column mode, a line can be split into several display lines at break
 * columns stored as span points. ResolvePointCore maps display positions to document positions
 * (spans first, then markers), and ResolvePointSimple maps the other way (markers first, then
 * spans); FillLineData, GetLineText, enumeration and width tracking all read lines through these
 * mappings. Span points are built lazily: FormatLines walks lines from lastFormattedLine + 1 and
 * records breaks, EnsureFormatted extends that walk whenever a lookup reaches past it, and
 * ClearSpans resets it after a layout change. Marker operations depend on editingEnabled and group
 * state changes between markers.f() and markers.g(). The editor also forwards word-boundary, tab
 * and separator settings to the buffer and loads and saves through FormatTransfer.
 */
using System;
using System.Collections;
using System.Drawing;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal partial class TextEditor : DocumentLines, System.Collections.IEnumerator, VelneNo.Syntax.ISearchTarget, System.Collections.ICollection, System.Collections.IEnumerable, IEditorView2, IScrollable, HighlightedPair, ISelectionHost, IEditorView, IClipboardTarget, VelneNo.Syntax.IEditorDocument, IKeyboardHandler, VelneNo.Syntax.ICaretTracker
	{
		/// <summary>
		/// Orders span points by line (Y), then by column (X).
		/// </summary>
		private class PointOrderComparer : System.Collections.IComparer
		{
			public int Compare(object x, object y)
			{
				Point first = (Point)x;
				Point second = (Point)y;
				int result = first.Y - second.Y;
				if (result == 0)
				{
					result = first.X - second.X;
				}
				return result;
			}
			public PointOrderComparer()
			{
			}
		}
		/// <summary>
		/// Compares a span point with a bare int line key by Y only, so RemoveSpansInRange can
		/// locate a line's spans whatever their columns.
		/// </summary>
		private class LineKeyComparer : System.Collections.IComparer
		{
			public int Compare(object x, object y)
			{
				return ((Point)x).Y - (int)y;
			}
			public LineKeyComparer()
			{
			}
		}
		/// <summary>
		/// Like PointOrderComparer, but negative results are clamped to 0, so a point that precedes
		/// the other compares as equal and only a later one compares greater. Example:
		/// ((5,2),(7,2)) gives max(-2,0) = 0, while ((9,2),(7,2)) gives 2. MapLineToDisplay and
		/// AdjustPointBackward search with it to find the span at or before a position.
		/// </summary>
		private class FloorOrderComparer : System.Collections.IComparer
		{
			public int Compare(object x, object y)
			{
				Point first = (Point)x;
				Point second = (Point)y;
				int result = first.Y - second.Y;
				if (result == 0)
				{
					result = Math.Max(first.X - second.X, 0);
				}
				else
				{
					result = Math.Max(result, 0);
				}
				return result;
			}
			public FloorOrderComparer()
			{
			}
		}
		/// <summary>
		/// Compares a span point with an int key as max(x.Y + ftu + 1 - key, 0), reading ftu from
		/// the owning list at call time, so the result depends on that list's state during the
		/// search; negative results collapse to 0.
		/// </summary>
		private class SpanEndComparer : System.Collections.IComparer
		{
			private VelneNo.Common.GeometryHelper list;
			public SpanEndComparer(VelneNo.Common.GeometryHelper list)
			{
				this.list = list;
			}
			public int Compare(object x, object y)
			{
				return Math.Max(((Point)x).Y + this.list.ftu + 1 - (int)y, 0);
			}
		}
		/// <summary>
		/// Sorted list of span points, with X the column where a new display line starts and Y the
		/// line key passed by FormatLineSegments. Each span adds one display line, so a display
		/// line with index + 1 spans before it belongs to line displayLine - index - 1. Searches
		/// use the base-class ftv and a with the comparers built in the constructor.
		/// </summary>
		private class SpanList : VelneNo.Common.GeometryHelper
		{
			/// <summary>
			/// Comparers are created once and reused by every search; endComparer holds this list
			/// so it can read ftu.
			/// </summary>
			private System.Collections.IComparer pointComparer;
			private System.Collections.IComparer lineComparer;
			private System.Collections.IComparer floorComparer;
			private System.Collections.IComparer endComparer;
			/// <summary>
			/// Owning editor, asked to format lines before a lookup so that the spans it needs
			/// exist.
			/// </summary>
			private TextEditor owner;
			public SpanList(TextEditor owner)
			{
				this.owner = owner;
				this.pointComparer = new TextEditor.PointOrderComparer();
				this.lineComparer = new TextEditor.LineKeyComparer();
				this.floorComparer = new TextEditor.FloorOrderComparer();
				this.endComparer = new TextEditor.SpanEndComparer(this);
			}
			private void ReadSpanOffsets(int line, int index, ref int start, ref int length)
			{
				if (index >= 0)
				{
					Point span = (Point)this[index];
					// The span counts only if it lies on the line this display line maps to;
					// otherwise this is the first segment of its line and start stays as preset.
					if (span.Y == line - index - 1)
					{
						start = span.X;
					}
				}
				// The next span on the same line ends this segment; if it is on a later line the
				// segment runs to the end of the line and length keeps its preset value.
				if (index + 1 < this.Count)
				{
					Point nextSpan = (Point)this[index + 1];
					if (nextSpan.Y == line - index - 1)
					{
						length = nextSpan.X - start;
					}
				}
			}
			/// <summary>
			/// With an empty list, start and length are left untouched; a failed search is treated
			/// as index -1, the first segment of a line.
			/// </summary>
			public void FindSpanOffsets(int line, ref int start, ref int length)
			{
				if (this.Count > 0)
				{
					int index;
					if (!ftv(line, out index, this.endComparer))
					{
						index = -1;
					}
					this.ReadSpanOffsets(line, index, ref start, ref length);
				}
			}
			/// <summary>
			/// Converts a display position to a line position. Formatting is first extended to
			/// cover position.Y so the spans for it exist. Y drops by index + 1 and X is shifted by
			/// the segment's start column, except int.MaxValue, which keeps meaning end of line.
			/// Example: spans (10,0),(20,0), display point (12,1), index 0: Y = 0 and X = 22; the
			/// segment is 10..20, so beyondEnd is true and clamp sets X to 20.
			/// </summary>
			public void AdjustPointForSpans(ref Point position, bool clamp, ref bool beyondEnd)
			{
				this.owner.EnsureFormatted(position.Y, true);
				int line = position.Y;
				int index;
				if (ftv(position.Y, out index, this.endComparer))
				{
					Point span = (Point)this[index];
					position.Y -= index + 1;
					if (span.Y == position.Y && position.X != 2147483647)
					{
						position.X += span.X;
					}
				}
				else
				{
					index = -1;
				}
				// Only a segment followed by another span has an end, so the last segment of a
				// line never reports beyondEnd.
				beyondEnd = false;
				int start = 0;
				int length = 2147483647;
				this.ReadSpanOffsets(line, index, ref start, ref length);
				if (length != 2147483647)
				{
					beyondEnd = (position.X >= start + length);
					if (clamp && beyondEnd)
					{
						position.X = start + length;
					}
				}
			}
			/// <summary>
			/// Inverse of AdjustPointForSpans: maps a line position to a display position,
			/// formatting up to position.Y first. index is the span at or before the position; Y
			/// grows by index + 1 and X becomes relative to that span's column. Example: spans
			/// (10,0),(20,0), point (15,0), index 0 gives (5,1). If no span is found the point is
			/// left unchanged.
			/// </summary>
			public void AdjustPointBackward(ref Point position, bool atSpanStart)
			{
				this.owner.EnsureFormatted(position.Y, false);
				int index;
				if (ftv(position, out index, this.floorComparer))
				{
					Point span = (Point)this[index];
					// With atSpanStart, a point exactly on a break stays at the end of the
					// previous display line instead of the start of the next: Y grows only by
					// index and X becomes relative to the previous span if it is on the same line.
					// Example: point (20,0), index 1 becomes (10,1).
					if (atSpanStart && span.X == position.X && span.Y == position.Y)
					{
						if (index > 0)
						{
							span = (Point)this[index - 1];
							if (span.Y == position.Y)
							{
								position.X -= span.X;
							}
						}
						position.Y += index;
						return;
					}
					if (span.Y == position.Y && position.X != 2147483647)
					{
						position.X -= span.X;
					}
					position.Y += index + 1;
				}
			}
			public int MapLineToDisplay(int line)
			{
				Point value = new Point(2147483647, line);
				int index;
				if (ftv(value, out index, this.floorComparer))
				{
					return line + index + 1;
				}
				return line;
			}
			public int MapDisplayToLine(int displayLine)
			{
				int index;
				if (ftv(displayLine, out index, this.endComparer))
				{
					return displayLine - (index + 1);
				}
				return displayLine;
			}
			/// <summary>
			/// Keeps the list ordered by PointOrderComparer; an equal point is overwritten rather
			/// than added, so formatting the same line twice does not duplicate its breaks.
			/// </summary>
			public Point InsertSpanPoint(int line, int column)
			{
				Point point = new Point(column, line);
				int index;
				if (this.a(point, out index, this.pointComparer))
				{
					this[index] = point;
				}
				else
				{
					this.Insert(index, point);
				}
				return point;
			}
			/// <summary>
			/// Removes every span whose line is in [firstLine, lastLine], walking backward from the
			/// position found for lastLine. Spans above lastLine that the walk meets are kept, and
			/// the walk stops at the first span below firstLine because the list is sorted by line.
			/// Removing from the end keeps the indices of spans not yet visited valid.
			/// </summary>
			public void RemoveSpansInRange(int firstLine, int lastLine)
			{
				int index;
				ftv(lastLine, out index, this.lineComparer);
				for (int i = Math.Min(index, this.Count - 1); i >= 0; i--)
				{
					Point span = (Point)this[i];
					int y = span.Y;
					if (y >= firstLine && y <= lastLine)
					{
						this.RemoveAt(i);
					}
					else if (y < firstLine)
					{
						return;
					}
				}
			}
		}
		/// <summary>
		/// Cursor for IEnumerator; GetEnumerator returns this same object, so all enumerations
		/// share and reset this one cursor.
		/// </summary>
		private int enumIndex = -1;
		/// <summary>
		/// Controls all marker features: while false, markers are cleared, most lookups return null
		/// or empty lists, and line and point mapping skip the marker step.
		/// </summary>
		private bool editingEnabled;
		private VelneNo.Editor.RangeList markers;
		/// <summary>
		/// Break points written only by FormatLineSegments and removed through ClearSpans.
		/// </summary>
		private TextEditor.SpanList spans;
		private bool columnMode;
		private bool wordWrap;
		private VelneNo.Editor.LineStyle2 lineStyle = VelneNo.Editor.Defaults.DefaultSyntaxFlags;
		/// <summary>
		/// Progress of lazy formatting: the last line processed, one past that line's span key, and
		/// the display line that key maps to; -1 means nothing is formatted yet.
		/// </summary>
		private int lastFormattedLine = -1;
		private int lastFormattedIndex = -1;
		private int lastFormattedDisplayLine = -1;
		/// <summary>
		/// Width used by the latest formatting pass, from GetTextAreaWidth or a page's
		/// ContentWidth.
		/// </summary>
		private int cachedWidth;
		/// <summary>
		/// Widest display line measured so far; maxWidthLine is its display line, and widthDirty
		/// (initially true) makes GetMaxLineWidth rescan all lines.
		/// </summary>
		private int maxLineWidth;
		private char[] tabChars = new char[]
		{
			'\t'
		};
		private int maxWidthLine = -1;
		private bool widthDirty = true;
		private ITextBuffer buffer;
		private EditorHost2 host;
		private bool autoScroll;
		private int scrollOffset;
		/// <summary>
		/// Scratch list that GetExpandedLine refills with one line's markers on every call.
		/// </summary>
		private System.Collections.ArrayList markerBuffer;
		public TextEditor(EditorHost2 host, ITextBuffer buffer)
		{
			this.host = host;
			this.markers = new VelneNo.Editor.RangeList(this);
			this.spans = new TextEditor.SpanList(this);
			this.markerBuffer = new System.Collections.ArrayList();
			// Runs after markers and spans exist, because a new buffer triggers RefreshView, which
			// clears and rebuilds spans.
			this.SetTextBuffer(buffer);
		}
		/// <summary>
		/// Copies the buffer's own lines, with no marker substitution or column segments.
		/// </summary>
		public void CopyTo(System.Array array, int index)
		{
			this.buffer.CopyTo(array, index);
		}
		/// <summary>
		/// Resets and returns the editor itself, so two enumerations at once would share one
		/// cursor.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			this.Reset();
			return this;
		}
		public object Current
		{
			get
			{
				// Null before the first MoveNext and after the last line.
				if (this.enumIndex >= 0 && this.enumIndex < this.GetDisplayLineCount())
				{
					return this.GetLineText(this.enumIndex);
				}
				return null;
			}
		}
		public bool MoveNext()
		{
			// The count is re-read on each step; in column mode, reading a line can format more
			// lines and add spans, which raises the count during enumeration.
			this.enumIndex++;
			return this.enumIndex < this.GetDisplayLineCount();
		}
		public void Reset()
		{
			// Sets the index to -1, and MoveNext increments before reading, so the first line read
			// after Reset is line 0.
			this.enumIndex = -1;
		}
		/// <summary>
		/// Each span adds one display line and each marker element counted by ElementCount removes
		/// one; for example 10 lines, 3 spans and ElementCount 2 give 11. No formatting is done
		/// first, so in column mode the value can still grow, unlike Count.
		/// </summary>
		public int GetDisplayLineCount()
		{
			return this.buffer.Count + this.spans.Count - this.markers.ElementCount;
		}
		public int Count
		{
			get
			{
				// Formats every line in column mode before counting, so the span count is
				// complete.
				this.ScrollToCaret(false);
				return this.GetDisplayLineCount();
			}
		}
		public bool IsSynchronized
		{
			get
			{
				return this.buffer.IsSynchronized;
			}
		}
		public object SyncRoot
		{
			get
			{
				return this.buffer.SyncRoot;
			}
		}
		/// <summary>
		/// Returns one more than the a0z() value of the marker at position, or 0 when none is
		/// found; the Auto overloads pass this as level, so a new marker gets the level after the
		/// marker it starts in.
		/// </summary>
		public int GetMarkerSpanAt(Point position)
		{
			VelneNo.Syntax.IMarker marker = this.FindMarkerAt(position);
			if (marker == null)
			{
				return 0;
			}
			return marker.a0z() + 1;
		}
		/// <summary>
		/// Line forms cover column 0 of firstLine through int.MaxValue on lastLine, the whole of
		/// both lines.
		/// </summary>
		public VelneNo.Syntax.IMarker AddLineMarker(int firstLine, int lastLine, int level)
		{
			return this.CreateMarker(new Point(0, firstLine), new Point(2147483647, lastLine), level, Defaults.EllipsisText);
		}
		public VelneNo.Syntax.IMarker AddLineMarkerAuto(int firstLine, int lastLine)
		{
			return this.CreateMarker(new Point(0, firstLine), new Point(2147483647, lastLine), this.GetMarkerSpanAt(new Point(0, firstLine)), Defaults.EllipsisText);
		}
		public VelneNo.Syntax.IMarker AddMarker(Point start, Point end, int level)
		{
			return this.CreateMarker(start, end, level, Defaults.EllipsisText);
		}
		public VelneNo.Syntax.IMarker AddMarkerAuto(Point start, Point end)
		{
			return this.CreateMarker(start, end, this.GetMarkerSpanAt(start), Defaults.EllipsisText);
		}
		public VelneNo.Syntax.IMarker AddLineMarkerText(int firstLine, int lastLine, string text)
		{
			return this.CreateMarker(new Point(0, firstLine), new Point(2147483647, lastLine), this.GetMarkerSpanAt(new Point(0, firstLine)), text);
		}
		public VelneNo.Syntax.IMarker AddLineMarkerTextAt(int firstLine, int lastLine, int level, string text)
		{
			return this.CreateMarker(new Point(0, firstLine), new Point(2147483647, lastLine), level, text);
		}
		public VelneNo.Syntax.IMarker AddMarkerText(Point start, Point end, string text)
		{
			return this.CreateMarker(start, end, this.GetMarkerSpanAt(start), text);
		}
		/// <summary>
		/// Every Add overload ends here; while editing is disabled nothing is created and null
		/// comes back.
		/// </summary>
		public VelneNo.Syntax.IMarker CreateMarker(Point start, Point end, int level, string text)
		{
			if (this.editingEnabled)
			{
				VelneNo.Syntax.IMarker marker = new VelneNo.Editor.RangeMarker(this.markers, start, end, level, text);
				this.markers.Add(marker);
				return marker;
			}
			return null;
		}
		public void RemoveMarker(Point position)
		{
			this.markers.e(position);
		}
		public void RemoveMarkersOnLine(int line)
		{
			this.markers.h(line);
		}
		public void ClearMarkers()
		{
			this.markers.Clear();
		}
		public VelneNo.Syntax.IMarker FindMarkerAt(Point position)
		{
			if (this.editingEnabled)
			{
				// Also null when the item found is not an IMarker.
				return ((VelneNo.Common.IRangeIndex)this.markers).c(position) as VelneNo.Syntax.IMarker;
			}
			return null;
		}
		public VelneNo.Syntax.IMarker FindMarkerOnLine(int line)
		{
			if (this.editingEnabled)
			{
				return this.markers.f(line) as VelneNo.Syntax.IMarker;
			}
			return null;
		}
		/// <summary>
		/// The Collect methods fill list from the marker collection, or clear it when editing is
		/// disabled, and return its count either way.
		/// </summary>
		public int CollectMarkersOnLine(System.Collections.IList list, int line)
		{
			if (this.editingEnabled)
			{
				this.markers.b(list, line);
			}
			else
			{
				list.Clear();
			}
			return list.Count;
		}
		public int CollectMarkersAt(System.Collections.IList list, Point position)
		{
			if (this.editingEnabled)
			{
				((VelneNo.Common.IRangeIndex)this.markers).a(list, position);
			}
			else
			{
				list.Clear();
			}
			return list.Count;
		}
		public int CollectMarkersInRange(System.Collections.IList list, Point start, Point end)
		{
			if (this.editingEnabled)
			{
				this.markers.a(list, start, end);
			}
			else
			{
				list.Clear();
			}
			return list.Count;
		}
		public int CollectMarkers(System.Collections.IList list)
		{
			if (this.editingEnabled)
			{
				this.markers.b(list);
			}
			else
			{
				list.Clear();
			}
			return list.Count;
		}
		public bool IsMarkerSetOnLine(int line)
		{
			VelneNo.Syntax.IMarker marker = this.FindMarkerOnLine(line);
			// The Unset variant below additionally requires the marker's bt() to be on this very
			// line.
			return marker != null && marker.vz();
		}
		public bool IsMarkerUnsetOnLine(int line)
		{
			VelneNo.Syntax.IMarker marker = this.FindMarkerOnLine(line);
			return marker != null && marker.bt().Y == line && !marker.vz();
		}
		/// <summary>
		/// Unlike the Find and Collect methods, these two do not check editingEnabled.
		/// </summary>
		public bool HasMarkerAt(Point position)
		{
			return this.markers.a(position);
		}
		public bool HasMarkerOnLine(int line)
		{
			return this.markers.a(line);
		}
		/// <summary>
		/// Calls v0(false) on markers whose bt() is on this line and whose vz() is set, between
		/// markers.f() and markers.g(); g() sits in finally so it runs even if v0 throws. With
		/// editing disabled the list is empty, but f() and g() are still called.
		/// </summary>
		public void DisableMarkersOnLine(int line)
		{
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
			this.CollectMarkersOnLine(arrayList, line);
			this.markers.f();
			try
			{
				foreach (VelneNo.Syntax.IMarker marker in arrayList)
				{
					if (marker.bt().Y == line && marker.vz())
					{
						marker.v0(false);
					}
				}
			}
			finally
			{
				this.markers.g();
			}
		}
		/// <summary>
		/// Mirror of DisableMarkersOnLine: v0(true) for markers whose bt() is on the line and whose
		/// vz() is false.
		/// </summary>
		public void EnableMarkersOnLine(int line)
		{
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
			this.CollectMarkersOnLine(arrayList, line);
			this.markers.f();
			try
			{
				foreach (VelneNo.Syntax.IMarker marker in arrayList)
				{
					if (marker.bt().Y == line && !marker.vz())
					{
						marker.v0(true);
					}
				}
			}
			finally
			{
				this.markers.g();
			}
		}
		/// <summary>
		/// Ignores where markers start: if any marker of the line has vz() false, every marker of
		/// the line gets v0(true); if none does, f() and g() are skipped.
		/// </summary>
		public void EnableAllMarkersOnLine(int line)
		{
			if (!this.editingEnabled)
			{
				return;
			}
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
			this.CollectMarkersOnLine(arrayList, line);
			bool flag = false;
			foreach (VelneNo.Syntax.IMarker marker in arrayList)
			{
				if (!marker.vz())
				{
					flag = true;
					break;
				}
			}
			if (flag)
			{
				this.markers.f();
				try
				{
					foreach (VelneNo.Syntax.IMarker marker in arrayList)
					{
						marker.v0(true);
					}
				}
				finally
				{
					this.markers.g();
				}
			}
		}
		/// <summary>
		/// Calls v0(true) on markers at position whose vz() is false and whose bt() differs from
		/// position; the first loop only decides whether the f()/g() bracket is needed.
		/// </summary>
		public void EnableMarkersExceptAt(Point position)
		{
			if (!this.editingEnabled)
			{
				return;
			}
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
			this.CollectMarkersAt(arrayList, position);
			bool flag = false;
			foreach (VelneNo.Syntax.IMarker marker in arrayList)
			{
				if (!marker.vz() && !marker.bt().Equals(position))
				{
					flag = true;
					break;
				}
			}
			if (flag)
			{
				this.markers.f();
				try
				{
					foreach (VelneNo.Syntax.IMarker marker in arrayList)
					{
						if (!marker.vz() && !marker.bt().Equals(position))
						{
							marker.v0(true);
						}
					}
				}
				finally
				{
					this.markers.g();
				}
			}
		}
		public void UpdateMarkersFromCaret()
		{
			this.ToggleMarkerGroup(this.markers.e(), this.FindMarkerAt(this.host.GetCaretPosition()));
		}
		/// <summary>
		/// Gives the whole list one state, chosen by a reference marker (the first item when marker
		/// is null): if its vz() is set every item gets v0(false), otherwise v0(true). An empty
		/// list does nothing.
		/// </summary>
		public void ToggleMarkerGroup(System.Collections.IList list, VelneNo.Syntax.IMarker marker)
		{
			if (list.Count == 0)
			{
				return;
			}
			if (marker == null)
			{
				marker = (VelneNo.Syntax.IMarker)list[0];
			}
			if (marker.vz())
			{
				this.DisableMarkers(list);
				return;
			}
			this.EnableMarkers(list);
		}
		/// <summary>
		/// Acts only when the host's SourceEditor reports CanCut(). Each marker gets v0(true) only
		/// when a8e at its bt() returns a run and a8d accepts that run.
		/// </summary>
		public void ApplyHighlightMarkers()
		{
			if (((SourceEditor)this.host.ao2()).CanCut())
			{
				VelneNo.Syntax.ISyntaxHighlighter highlighter = this.host.uu() as VelneNo.Syntax.ISyntaxHighlighter;
				this.markers.f();
				try
				{
					foreach (VelneNo.Syntax.IMarker marker in this.markers)
					{
						VelneNo.Syntax.HighlightRun run = highlighter.a8e(marker.bt());
						marker.v0(run != null && highlighter.a8d(run));
					}
				}
				finally
				{
					this.markers.g();
				}
				return;
			}
		}
		/// <summary>
		/// Skips f()/g() for an empty list, while DisableMarkers brackets even an empty one.
		/// </summary>
		public void EnableMarkers(System.Collections.IList list)
		{
			if (list.Count > 0)
			{
				this.markers.f();
				try
				{
					foreach (VelneNo.Syntax.IMarker marker in list)
					{
						marker.v0(true);
					}
				}
				finally
				{
					this.markers.g();
				}
			}
		}
		public void DisableMarkers(System.Collections.IList list)
		{
			this.markers.f();
			try
			{
				foreach (VelneNo.Syntax.IMarker marker in list)
				{
					marker.v0(false);
				}
			}
			finally
			{
				this.markers.g();
			}
		}
		public void EnableAllMarkers()
		{
			this.EnableMarkers(this.markers.e());
		}
		public void DisableAllMarkers()
		{
			this.DisableMarkers(this.markers.e());
		}
		public void CloneMarkers(System.Collections.IList list)
		{
			this.CloneMarkersKeepState(list, false);
		}
		/// <summary>
		/// Replaces all markers with new RangeMarker copies of list, keeping bt(), bv(), a0z() and
		/// v1(). Without keepState a copy takes the source's vz(); with it, a set source stays set
		/// only if markers.b finds nothing at its bt(), and an unset one becomes set only if the
		/// marker fue returns at that bt() has vz() set. All copies are built before Clear, so list
		/// may hold the current markers.
		/// </summary>
		public void CloneMarkersKeepState(System.Collections.IList list, bool keepState)
		{
			this.markers.f();
			try
			{
				System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
				foreach (VelneNo.Syntax.IMarker marker in list)
				{
					bool flag = marker.vz();
					if (keepState)
					{
						if (flag)
						{
							flag = (this.markers.b(marker.bt()) == null);
						}
						else
						{
							VelneNo.Common.CellRange existing = this.markers.fue(marker.bt());
							flag = (existing != null && ((VelneNo.Syntax.IMarker)existing).vz());
						}
					}
					arrayList.Add(new VelneNo.Editor.RangeMarker(this.markers, marker.bt(), marker.bv(), marker.a0z(), marker.v1(), flag));
				}
				this.markers.Clear();
				foreach (VelneNo.Syntax.IMarker value in arrayList)
				{
					this.markers.Add(value);
				}
			}
			finally
			{
				this.markers.g();
			}
		}
		/// <summary>
		/// Builds a preview of a marker's text: buffer lines from bt().Y to bv().Y (limited to the
		/// last buffer line and Defaults.MarginWidth lines), the bv() line cut at bv().X and the
		/// bt() line cut from bt().X, with the smallest indentation of nonblank lines removed,
		/// joined by CRLF, plus ShortEllipsisText when the limit stopped the loop.
		/// </summary>
		public string GetMarkedText(VelneNo.Syntax.IMarker marker)
		{
			string text = string.Empty;
			int lastLine = this.buffer.Count - 1;
			Point end = marker.bv();
			int endLine = Math.Min(lastLine, end.Y);
			int lineCount = 0;
			int indent = -1;
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
			Point start = marker.bt();
			for (int i = start.Y; i <= endLine; i++)
			{
				string line = this.buffer.p4(i);
				// The end line is cut first, so for a one-line marker the checks below measure the
				// already shortened text.
				if (i == marker.bv().Y)
				{
					line = line.Substring(0, Math.Min(line.Length, marker.bv().X));
				}
				if (i == marker.bt().Y)
				{
					// A first line whose marker column is at or past its last nonblank character
					// adds nothing and is skipped without counting toward the limit.
					if (marker.bt().X >= line.TrimEnd(new char[0]).Length)
					{
						continue;
					}
					Point markerStart = marker.bt();
					int startColumn = markerStart.X;
					// A start column inside the leading whitespace becomes 0, so the line keeps
					// its indentation for the common-indent calculation.
					if (startColumn <= line.Length - line.TrimStart(new char[0]).Length)
					{
						startColumn = 0;
					}
					line = line.Substring(Math.Min(startColumn, line.TrimEnd(new char[0]).Length));
				}
				line = this.buffer.rf(line);
				// Blank lines do not take part, so they cannot force the indent to 0. Example: "
				// if (x)" and "        y();" give indent 4 and the result "if (x)\r\n    y();".
				if (line.Trim() != string.Empty)
				{
					if (indent == -1)
					{
						indent = line.Length - line.TrimStart(new char[0]).Length;
					}
					else
					{
						indent = Math.Min(indent, line.Length - line.TrimStart(new char[0]).Length);
					}
				}
				arrayList.Add(line);
				if (i == endLine)
				{
					break;
				}
				lineCount++;
				// lineCount counts lines kept before the end line; reaching MarginWidth stops the
				// loop and later adds the ellipsis.
				if (lineCount >= Defaults.MarginWidth)
				{
					break;
				}
			}
			System.Collections.IEnumerator enumerator = arrayList.GetEnumerator();
			{
				while (enumerator.MoveNext())
				{
					string current = (string)enumerator.Current;
					if (text == string.Empty)
					{
						// Lines no longer than indent, such as blank ones, are kept whole.
						text = ((indent > 0 && indent < current.Length) ? current.Substring(indent) : current);
					}
					else
					{
						text = text + "\r\n" + ((indent > 0 && indent < current.Length) ? current.Substring(indent) : current);
					}
				}
			}
			if (lineCount >= Defaults.MarginWidth)
			{
				text += Defaults.ShortEllipsisText;
			}
			return text;
		}
		/// <summary>
		/// Expose the same markers.f() and g() pair that the methods above use in try/finally, so
		/// callers can group several marker changes.
		/// </summary>
		public int SuspendMarkerUpdates()
		{
			return this.markers.f();
		}
		public int ResumeMarkerUpdates()
		{
			return this.markers.g();
		}
		public virtual void DisableEditing()
		{
			this.SetEditingEnabled(false);
		}
		public void ResetLineStyle()
		{
			this.SetLineStyle(VelneNo.Editor.Defaults.DefaultSyntaxFlags);
		}
		public int GetMarkerCount()
		{
			if (!this.editingEnabled)
			{
				return 0;
			}
			return this.markers.b().Count;
		}
		public int GetMarkerVersion()
		{
			return this.markers.i();
		}
		public bool GetEditingEnabled()
		{
			return this.editingEnabled;
		}
		public void SetEditingEnabled(bool enabled)
		{
			// Disabling clears all markers, so re-enabling starts with none and asks host.apt() to
			// RebuildItems. The host is invalidated on every call, even when the value does not
			// change.
			if (this.editingEnabled != enabled)
			{
				this.editingEnabled = enabled;
				if (!enabled)
				{
					this.ClearMarkers();
				}
				else
				{
					this.host.apt().RebuildItems();
				}
			}
			if (this.host != null)
			{
				((VelneNo.Editor.PaintSurface)this.host).Invalidate();
			}
		}
		public VelneNo.Editor.LineStyle2 GetLineStyle()
		{
			return this.lineStyle;
		}
		public void SetLineStyle(VelneNo.Editor.LineStyle2 style)
		{
			// The assignment is bracketed by markers.f() and g(), and only when the style differs.
			if (this.lineStyle != style)
			{
				this.markers.f();
				try
				{
					this.lineStyle = style;
				}
				finally
				{
					this.markers.g();
				}
			}
		}
		private void ResetFormatState()
		{
			this.lastFormattedLine = -1;
			this.lastFormattedDisplayLine = -1;
			this.lastFormattedIndex = -1;
		}
		/// <summary>
		/// Extends lazy formatting when line is past what has been formatted: a display line is
		/// compared with lastFormattedDisplayLine, otherwise with lastFormattedIndex. The target is
		/// pushed HistoryLimit lines further, except int.MaxValue, which FormatLines treats as
		/// open-ended.
		/// </summary>
		private void EnsureFormatted(int line, bool isDisplayLine)
		{
			if ((isDisplayLine && line > this.lastFormattedDisplayLine) || (!isDisplayLine && line > this.lastFormattedIndex))
			{
				if (line != 2147483647)
				{
					line += VelneNo.Editor.Defaults.HistoryLimit;
				}
				// Column int.MaxValue maps to the display line of that line's last segment, so +1
				// is where the next line begins.
				int displayLine = (this.lastFormattedLine + 1 > 0) ? (this.GetPointWithScroll(2147483647, this.lastFormattedLine).Y + 1) : 0;
				this.FormatLines(this.lastFormattedLine + 1, line, displayLine);
			}
		}
		/// <summary>
		/// Splits lines firstLine..lastLine into display segments through FormatLineSegments, which
		/// inserts span points keyed by index. It refreshes cachedWidth, clamps the range to the
		/// buffer, maps the start through markers when editing is enabled, and tracks the current
		/// page in paged layout. For lastLine int.MaxValue it stops early, once the current page's
		/// top passes the client height in paged mode, or once index reaches visibleLimit
		/// otherwise.
		/// </summary>
		private void FormatLines(int firstLine, int lastLine, int displayLine)
		{
			this.cachedWidth = this.GetTextAreaWidth();
			// When highlight is set, ab2 on host.ao2() runs with lastLine before any line is read,
			// and the flag makes FormatLineSegments request styles.
			bool highlight = this.host.ao2().ach() != null && !this.host.apd().ai();
			if (highlight)
			{
				this.host.ao2().ab2(lastLine);
			}
			int start = Math.Max(firstLine, 0);
			int end = Math.Min(lastLine, this.buffer.Count - 1);
			int index = start;
			if (this.editingEnabled)
			{
				// index is the span key of the line; with markers it comes from ResolveLineY, the
				// same numbering ClearSpans uses to remove spans.
				this.markers.ResolveLine(ref start);
				index = this.markers.ResolveLineY(start);
			}
			int visibleLimit = 0;
			Rectangle rectangle = this.host.ap7();
			int height = rectangle.Height;
			int page = -1;
			VelneNo.Editor.LayoutModel layout = this.host.apj();
			// In paged layout, page follows the page that displayLine falls on; without wordWrap,
			// that page's ContentWidth replaces the text area width.
			if (layout.LayoutMode() != 0)
			{
				if (start > 0)
				{
					page = layout.GetNearestPage(0, displayLine).PageIndex;
				}
				else
				{
					page = 0;
				}
				if (!this.wordWrap)
				{
					this.cachedWidth = ((VelneNo.Editor.PageView)layout.GetPage(page)).ContentWidth;
				}
			}
			else
			{
				int lineHeight = this.host.apd().ak();
				// The limit is the a0e() value plus the whole lines that fit in the host height
				// plus HistoryLimit; a zero line height adds nothing instead of dividing by zero.
				// Example: a0e() 100 and 25 fitting lines give 125 + HistoryLimit.
				visibleLimit = this.host.apx().a0e() + ((lineHeight != 0) ? (this.host.Height / lineHeight) : 0) + VelneNo.Editor.Defaults.HistoryLimit;
			}
			for (int i = start; i <= end; i++)
			{
				// Only lines that FormatLineSegments handles advance index and the progress
				// fields.
				if (this.FormatLineSegments(i, layout, ref page, index, ref displayLine, ref this.cachedWidth, highlight))
				{
					index++;
					this.lastFormattedLine = i;
					this.lastFormattedIndex = index;
					if (lastLine == 2147483647)
					{
						if (layout.LayoutMode() != 0)
						{
							if (layout.GetPage(page).ClientArea.Top <= height)
							{
								continue;
							}
							break;
						}
						else if (index >= visibleLimit)
						{
							break;
						}
					}
				}
			}
			this.lastFormattedDisplayLine = this.spans.MapLineToDisplay(this.lastFormattedIndex);
		}
		/// <summary>
		/// Moves to the next page when the current page's Scale is below displayLine, lays that
		/// page out and, without wordWrap, takes its ContentWidth. It advances at most one page per
		/// call and runs before every segment.
		/// </summary>
		private void AdvancePage(VelneNo.Editor.LayoutModel layout, ref int page, int displayLine, ref int width)
		{
			if (((VelneNo.Editor.PageView)layout.GetPage(page)).Scale < displayLine)
			{
				page++;
				((VelneNo.Editor.PrintPreviewPageList)layout).LayoutPages(page, page, false);
				if (!this.wordWrap)
				{
					width = ((VelneNo.Editor.PageView)layout.GetPage(page)).ContentWidth;
				}
			}
		}
		private void RaiseLayoutChanged(bool changed, int firstLine, int lastLine)
		{
			// Reports the line range to the host as EditEventKind.p, with changed telling whether
			// spans changed.
			this.host.OnDocumentChanged(this, new VelneNo.Editor.PositionChangedEventArgs(EditEventKind.p, firstLine, lastLine, changed));
		}
		/// <summary>
		/// Always resets formatting progress. The full range 0..int.MaxValue empties the list at
		/// once; a partial range is first converted with ResolveLineY when editing is enabled, so
		/// it matches the keys FormatLines used.
		/// </summary>
		private void ClearSpans(int firstLine, int lastLine)
		{
			this.ResetFormatState();
			if (firstLine == 0 && lastLine == 2147483647)
			{
				this.spans.Clear();
				return;
			}
			if (this.editingEnabled)
			{
				firstLine = this.markers.ResolveLineY(firstLine);
				lastLine = this.markers.ResolveLineY(lastLine);
			}
			this.spans.RemoveSpansInRange(firstLine, lastLine);
		}
		/// <summary>
		/// Splits one line into display segments and records a span point (index, column) at each
		/// break after the first. Returns false and changes nothing when editing is enabled and
		/// HasMarkerOnLine is false for the line. An empty line still takes one display line.
		/// </summary>
		protected virtual bool FormatLineSegments(int line, VelneNo.Editor.LayoutModel layout, ref int page, int index, ref int displayLine, ref int width, bool highlight)
		{
			if (!this.editingEnabled || this.HasMarkerOnLine(line))
			{
				string text = string.Empty;
				short[] styles = null;
				this.GetExpandedLine(line, ref text, ref styles, highlight, true);
				int position = 0;
				int length = text.Length;
				if (length == 0)
				{
					if (page >= 0)
					{
						this.AdvancePage(layout, ref page, displayLine, ref width);
					}
					displayLine++;
				}
				else
				{
					while (position < length)
					{
						if (page >= 0)
						{
							this.AdvancePage(layout, ref page, displayLine, ref width);
						}
						int fitCount;
						// up gets the text, styles, start position and width and returns fitCount,
						// which becomes the segment length.
						this.host.up(text, styles, position, -1, width, out fitCount, true);
						// If the rest of the line does not fit, the segment is shortened to end at
						// the last position CanBreakAt allows; with no such position the full
						// fitCount is kept.
						if (position + fitCount < length)
						{
							for (int i = fitCount; i > 0; i--)
							{
								if (this.CanBreakAt(text, position + i - 1))
								{
									fitCount = i;
									break;
								}
							}
						}
						// At least one character per segment, so even a width too small for any
						// character ends the loop.
						if (fitCount <= 0)
						{
							fitCount = 1;
						}
						position += fitCount;
						// Example: length 25 and a fitCount of 10 each time, with breaks allowed
						// anywhere, give spans at columns 10 and 20 and three display lines; no
						// span follows the last segment.
						if (position < length)
						{
							this.spans.InsertSpanPoint(index, position);
						}
						displayLine++;
					}
				}
				return true;
			}
			return false;
		}
		public bool RefreshSelection()
		{
			return this.UpdateSelectionRange(0, int.MaxValue);
		}
		/// <summary>
		/// In column mode, lines firstLine..lastLine are laid out again, and a change is reported
		/// if the range covers more than one line or the span count differs. Otherwise all spans
		/// are dropped, and a change is reported if any existed. A change widens the reported range
		/// to int.MaxValue, since every later display line may move.
		/// </summary>
		public bool UpdateSelectionRange(int firstLine, int lastLine)
		{
			bool flag;
			if (this.columnMode)
			{
				int count = this.spans.Count;
				// Computed before ClearSpans, so the display line of firstLine - 1 still comes
				// from the existing spans.
				int displayLine = (firstLine > 0) ? (this.GetPointWithScroll(2147483647, firstLine - 1).Y + 1) : 0;
				this.ClearSpans(firstLine, lastLine);
				this.FormatLines(firstLine, lastLine, displayLine);
				flag = (!firstLine.Equals(lastLine) || this.spans.Count != count);
			}
			else
			{
				flag = (this.spans.Count != 0);
				this.ClearSpans(0, 2147483647);
			}
			if (flag)
			{
				lastLine = 2147483647;
			}
			this.RaiseLayoutChanged(flag, firstLine, lastLine);
			return flag;
		}
		public int GetCachedWidth()
		{
			return this.cachedWidth;
		}
		public int GetTextAreaWidth()
		{
			if (this.wordWrap)
			{
				// With wordWrap the width is GetColumnWidth() times apd().aj(); otherwise it is
				// the client width less the gutter's total width.
				return this.host.apb().GetColumnWidth() * this.host.apd().aj();
			}
			return this.host.ap7().Width - ((VelneNo.Editor.Gutter)this.host.ao9()).GetTotalWidth();
		}
		public virtual void DisableColumnMode()
		{
			this.SetColumnMode(false);
		}
		public virtual void DisableWordWrap()
		{
			this.SetWordWrap(false);
		}
		public bool IsColumnMode()
		{
			return this.columnMode;
		}
		public void SetColumnMode(bool value)
		{
			// Any change lays out everything again: spans are rebuilt when the mode is turned on
			// and dropped when it is turned off.
			if (this.columnMode != value)
			{
				this.columnMode = value;
				this.RefreshSelection();
			}
		}
		public bool IsWordWrap()
		{
			return this.wordWrap;
		}
		public void SetWordWrap(bool value)
		{
			if (this.wordWrap != value)
			{
				this.wordWrap = value;
				// The width rule only affects span layout, so layout is refreshed only while
				// column mode is on.
				if (this.columnMode)
				{
					this.RefreshSelection();
				}
			}
		}
		public bool CanBreakAt(string text, int position)
		{
			return this.buffer.rw(text, position);
		}
		public bool CanBreakInLine(int line, int position)
		{
			return this.buffer.rw(this.GetLineText(line), position);
		}
		public bool IsBreakChar(char value)
		{
			return this.buffer.ry(value);
		}
		public bool FindWordBounds(string text, int position, out int start, out int end)
		{
			return this.buffer.rz(text, position, out start, out end);
		}
		public bool FindWordBoundsInLine(int line, int position, out int start, out int end)
		{
			return this.FindWordBounds(this.GetLineText(line), position, out start, out end);
		}
		public string GetWordAt(int line, int position)
		{
			string text = this.GetLineText(line);
			int start;
			int end;
			if (this.FindWordBounds(text, position, out start, out end))
			{
				// FindWordBounds gives an inclusive end, hence end - start + 1; start 4 and end 7
				// give four characters. With no word found the result is empty.
				return text.Substring(start, end - start + 1);
			}
			return string.Empty;
		}
		public string GetWordAtPoint(Point position)
		{
			return this.GetWordAt(position.Y, position.X);
		}
		public virtual void ResetWordBreakChars()
		{
			this.SetWordBreakChars(VelneNo.Editor.Defaults.PunctuationChars.ToCharArray());
		}
		public char[] GetWordBreakChars()
		{
			return this.buffer.r4();
		}
		public void SetWordBreakChars(char[] chars)
		{
			this.buffer.r5(chars);
		}
		public string GetWordBreakText()
		{
			return this.buffer.r6();
		}
		public void SetWordBreakText(string text)
		{
			this.buffer.r7(text);
		}
		public System.Collections.Hashtable GetLineAttributes()
		{
			return this.buffer.r8();
		}
		/// <summary>
		/// Restores a single tab stop of Defaults.DefaultTabSize.
		/// </summary>
		public virtual void ResetTabStops()
		{
			int[] tabStops = new int[1];
			tabStops[0] = VelneNo.Editor.Defaults.DefaultTabSize;
			this.SetTabStops(tabStops);
		}
		public virtual void ResetIndentMode()
		{
			this.SetIndentMode(false);
		}
		public int[] GetTabStops()
		{
			return this.buffer.rk();
		}
		public void SetTabStops(int[] tabStops)
		{
			this.buffer.rl(tabStops);
		}
		public bool GetIndentMode()
		{
			return this.buffer.rm();
		}
		public void SetIndentMode(bool value)
		{
			this.buffer.rn(value);
		}
		public bool SaveToFile(string fileName)
		{
			return this.SaveToFileCore(fileName, VelneNo.Editor.FileFormat.a, null);
		}
		public bool SaveToFileWithEncoding(string fileName, System.Text.Encoding encoding)
		{
			return this.SaveToFileCore(fileName, VelneNo.Editor.FileFormat.a, encoding);
		}
		public bool SaveToFileWithFormat(string fileName, VelneNo.Editor.FileFormat format)
		{
			return this.SaveToFileCore(fileName, format, null);
		}
		/// <summary>
		/// FileMode.Create replaces an existing file, and NewLine is set to the buffer's separator
		/// before writing. buffer.qy() runs only when writing and closing finish without an
		/// exception. Any exception is logged and false returned; the bool from WriteContent is not
		/// used.
		/// </summary>
		public bool SaveToFileCore(string fileName, VelneNo.Editor.FileFormat format, System.Text.Encoding encoding)
		{
			bool result = true;
			try
			{
				using (System.IO.Stream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
				{
					using (System.IO.StreamWriter streamWriter = (encoding != null) ? new System.IO.StreamWriter(stream, encoding) : new System.IO.StreamWriter(stream))
					{
						streamWriter.NewLine = this.GetLineSeparator();
						this.WriteContent(streamWriter, format);
					}
				}
				this.buffer.qy();
			}
			catch (System.Exception ex)
			{
				VelneNo.Common.ErrorLog.a(ex);
				result = false;
			}
			return result;
		}
		public bool WriteToWriter(System.IO.TextWriter writer)
		{
			return this.WriteContent(writer, VelneNo.Editor.FileFormat.a);
		}
		public bool WriteToStream(System.IO.Stream stream)
		{
			return this.WriteToStreamCore(stream, VelneNo.Editor.FileFormat.a, null);
		}
		public string GetLineSeparator()
		{
			return this.buffer.q5();
		}
		public void SetLineSeparator(string separator)
		{
			this.buffer.q6(separator);
		}
		public bool WriteContent(System.IO.TextWriter writer, VelneNo.Editor.FileFormat format)
		{
			VelneNo.Editor.FormatTransfer transfer = new VelneNo.Editor.FormatTransfer(this.host, this.buffer, format);
			return transfer.WriteTo(writer);
		}
		public bool WriteToStreamWithFormat(System.IO.Stream stream, VelneNo.Editor.FileFormat format)
		{
			return this.WriteToStreamCore(stream, format, null);
		}
		public bool WriteToStreamWithEncoding(System.IO.Stream stream, System.Text.Encoding encoding)
		{
			return this.WriteToStreamCore(stream, VelneNo.Editor.FileFormat.a, encoding);
		}
		/// <summary>
		/// Disposing the StreamWriter also closes the caller's stream; exceptions are not caught
		/// here, unlike in the file variants.
		/// </summary>
		public bool WriteToStreamCore(System.IO.Stream stream, VelneNo.Editor.FileFormat format, System.Text.Encoding encoding)
		{
			using (System.IO.TextWriter textWriter = (encoding != null) ? new System.IO.StreamWriter(stream, encoding) : new System.IO.StreamWriter(stream))
			{
				return this.WriteContent(textWriter, format);
			}
		}
		public bool LoadFromFile(string fileName)
		{
			return this.LoadFromFileCore(fileName, VelneNo.Editor.FileFormat.a, null);
		}
		public bool LoadFromFileWithFormat(string fileName, VelneNo.Editor.FileFormat format)
		{
			return this.LoadFromFileCore(fileName, format, null);
		}
		public bool LoadFromFileWithEncoding(string fileName, System.Text.Encoding encoding)
		{
			return this.LoadFromFileCore(fileName, VelneNo.Editor.FileFormat.a, encoding);
		}
		/// <summary>
		/// FileShare.ReadWrite lets the file open while other handles may read or write it.
		/// Exceptions are logged and false returned; the bool from ReadContent is not used.
		/// </summary>
		public bool LoadFromFileCore(string fileName, VelneNo.Editor.FileFormat format, System.Text.Encoding encoding)
		{
			bool result = true;
			try
			{
				using (System.IO.Stream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
				{
					using (System.IO.StreamReader streamReader = (encoding != null) ? new System.IO.StreamReader(stream, encoding) : new System.IO.StreamReader(stream))
					{
						this.ReadContent(streamReader, format);
					}
				}
			}
			catch (System.Exception ex)
			{
				VelneNo.Common.ErrorLog.a(ex);
				result = false;
			}
			return result;
		}
		public bool ReadFromReader(System.IO.TextReader reader)
		{
			return this.ReadContent(reader, VelneNo.Editor.FileFormat.a);
		}
		public bool ReadFromStream(System.IO.Stream stream)
		{
			return this.ReadFromStreamCore(stream, VelneNo.Editor.FileFormat.a, null);
		}
		public bool ReadContent(System.IO.TextReader reader, VelneNo.Editor.FileFormat format)
		{
			VelneNo.Editor.FormatTransfer transfer = new VelneNo.Editor.FormatTransfer(this.host, this.buffer, format);
			return transfer.ReadFrom(reader);
		}
		public bool ReadFromStreamWithFormat(System.IO.Stream stream, VelneNo.Editor.FileFormat format)
		{
			return this.ReadFromStreamCore(stream, format, null);
		}
		public bool ReadFromStreamWithEncoding(System.IO.Stream stream, System.Text.Encoding encoding)
		{
			return this.ReadFromStreamCore(stream, VelneNo.Editor.FileFormat.a, encoding);
		}
		/// <summary>
		/// Disposing the reader also closes the caller's stream.
		/// </summary>
		public bool ReadFromStreamCore(System.IO.Stream stream, VelneNo.Editor.FileFormat format, System.Text.Encoding encoding)
		{
			using (System.IO.TextReader textReader = (encoding != null) ? new System.IO.StreamReader(stream, encoding) : new System.IO.StreamReader(stream))
			{
				return this.ReadContent(textReader, format);
			}
		}
		/// <summary>
		/// Measures display line `line` through FillLineData, so markers and column segments apply;
		/// negative lines measure 0.
		/// </summary>
		private int GetLineWidth(int line)
		{
			if (line < 0)
			{
				return 0;
			}
			string text = string.Empty;
			short[] styles = null;
			this.FillLineData(line, ref text, ref styles, true);
			return this.host.us(text, styles, 0, -1);
		}
		/// <summary>
		/// Reads a line with marker substitution: for each marker returned for the line whose bz()
		/// is false, the covered text is replaced by v1() and that text is styled
		/// TokenKind.Selected2. A marker ending on a later line drops the rest of this line and
		/// continues with the end line from bv().X. Tab handling through IEditorSettings.a runs
		/// after substitution when expandTabs is set. With editing disabled this is a plain
		/// TryGetLine.
		/// </summary>
		private void GetExpandedLine(int line, ref string text, ref short[] styles, bool withStyles, bool expandTabs)
		{
			if (this.editingEnabled)
			{
				this.markers.ResolveLine(ref line);
				if (this.TryGetLine(line, ref text, ref styles, withStyles, false))
				{
					int length = text.Length;
					this.markers.FindIndex(line, this.markerBuffer);
					// Walks the markers from the end; start and removeCount are clamped to limit,
					// the smaller of the current and original lengths, so ranges stay inside the
					// text after earlier replacements.
					for (int i = this.markerBuffer.Count - 1; i >= 0; i--)
					{
						VelneNo.Syntax.IMarker marker = (VelneNo.Syntax.IMarker)this.markerBuffer[i];
						if (!marker.bz())
						{
							string markerText = marker.v1();
							int start = 0;
							int removeCount = 0;
							int limit = Math.Min(text.Length, length);
							start = Math.Min(marker.bt().X, limit);
							if (marker.bv().Y == line)
							{
								// Example: "abcdefgh", bt().X 2, bv().X 5, v1() "...": removeCount
								// is min(8-2, 3) = 3, giving "ab...fgh"; the style array keeps its
								// prefix and shifts its suffix by the length difference.
								removeCount = Math.Min(limit - start, marker.bv().X - marker.bt().X);
								text = text.Remove(start, removeCount).Insert(start, markerText);
								if (withStyles)
								{
									short[] newStyles = new short[styles.Length - removeCount + markerText.Length];
									Array.Copy(styles, 0, newStyles, 0, start);
									Array.Copy(styles, start + removeCount, newStyles, start + markerText.Length, styles.Length - removeCount - start);
									styles = newStyles;
									VelneNo.Editor.Line.a(ref styles, start, markerText.Length, VelneNo.Editor.TokenKind.Selected2, true);
								}
							}
							else
							{
								string endText = string.Empty;
								short[] endStyles = null;
								if (this.TryGetLine(marker.bv().Y, ref endText, ref endStyles, withStyles, false))
								{
									// If bv().X is past the end line's text, nothing follows the
									// marker text.
									if (marker.bv().X < endText.Length)
									{
										text = text.Substring(0, Math.Min(start, text.Length)) + markerText + endText.Substring(marker.bv().X);
									}
									else
									{
										text = text.Substring(0, Math.Min(start, text.Length)) + markerText;
									}
									if (withStyles)
									{
										int endLength = endStyles.Length;
										Point end = marker.bv();
										// tailLength is 0 when bv().X is at or past the end line's
										// styles, and then only the prefix and the marker text get
										// styles.
										int tailLength = Math.Max(endLength - end.X, 0);
										short[] newStyles = new short[start + markerText.Length + tailLength];
										Array.Copy(styles, 0, newStyles, 0, start);
										if (tailLength > 0)
										{
											Array.Copy(endStyles, marker.bv().X, newStyles, start + markerText.Length, tailLength);
										}
										styles = newStyles;
										VelneNo.Editor.Line.a(ref styles, start, markerText.Length, VelneNo.Editor.TokenKind.Selected2, true);
									}
								}
							}
						}
					}
				}
				if (expandTabs)
				{
					((VelneNo.Editor.IEditorSettings)this.buffer).a(ref text, ref styles, withStyles && styles != null);
					return;
				}
			}
			else
			{
				this.TryGetLine(line, ref text, ref styles, withStyles, expandTabs);
			}
		}
		/// <summary>
		/// Keeps text from start for length characters, both clamped to the text; "hello world"
		/// with start 6 and length int.MaxValue gives "world". Styles are cut the same way when
		/// withStyles is set.
		/// </summary>
		private void CutSegment(int start, int length, ref string text, ref short[] styles, bool withStyles)
		{
			int textLength = text.Length;
			start = Math.Min(start, textLength);
			length = Math.Min(length, textLength - start);
			text = text.Substring(start, length);
			if (withStyles)
			{
				short[] segment = new short[length];
				Array.Copy(styles, start, segment, 0, length);
				styles = segment;
			}
		}
		private void GetSpanOffsets(int line, ref int start, ref int length)
		{
			// Outside column mode start and length stay as preset, which callers read as the whole
			// line.
			if (this.columnMode)
			{
				this.spans.FindSpanOffsets(line, ref start, ref length);
			}
		}
		/// <summary>
		/// Keeps maxLineWidth and maxWidthLine current after an edit without a full rescan; nothing
		/// happens while a rescan is pending or horizontal scrolling is off. Some actions measure
		/// the affected display lines and raise the maximum; others set widthDirty when they touch
		/// the widest line, since a smaller maximum cannot be found without measuring every line.
		/// Unknown actions always set it.
		/// </summary>
		private void TrackWidthChange(VelneNo.Syntax.EditAction action, int column, int line, int columnCount, int lineCount)
		{
			if (this.widthDirty || !this.CanScrollHorizontally())
			{
				return;
			}
			Point point = this.GetPointWithScroll(column, line);
			int y = point.Y;
			switch (action)
			{
			case VelneNo.Syntax.EditAction.b:
			{
				int width = this.GetLineWidth(y);
				if (this.maxLineWidth < width)
				{
					this.maxLineWidth = width;
					this.maxWidthLine = y;
					return;
				}
				break;
			}
			case VelneNo.Syntax.EditAction.g:
			{
				// Every display line from the start point to the point at column + columnCount,
				// line + lineCount is measured.
				Point endPoint = this.GetPointWithScroll(column + columnCount, line + lineCount);
				int endY = endPoint.Y;
				for (int i = y; i <= endY; i++)
				{
					int width = this.GetLineWidth(i);
					if (this.maxLineWidth < width)
					{
						this.maxLineWidth = width;
						this.maxWidthLine = i;
					}
				}
				return;
			}
			case VelneNo.Syntax.EditAction.c:
				if (y == this.maxWidthLine)
				{
					this.widthDirty = true;
					return;
				}
				break;
			case VelneNo.Syntax.EditAction.f:
			{
				Point endPoint = this.GetPointWithScroll(column - columnCount, line - lineCount);
				int endY = endPoint.Y;
				// If the widest line lies between the two mapped points, it may have changed, so a
				// full rescan is requested.
				if (this.maxWidthLine >= y && this.maxWidthLine <= endY)
				{
					this.widthDirty = true;
					return;
				}
				break;
			}
			case VelneNo.Syntax.EditAction.e:
			{
				int width = this.GetLineWidth(y);
				if (this.maxLineWidth < width)
				{
					this.maxLineWidth = width;
					this.maxWidthLine = y;
					return;
				}
				// Otherwise maxWidthLine moves up by one when the edit is above it; going below 0
				// requests a rescan.
				if (y < this.maxWidthLine)
				{
					this.maxWidthLine--;
					if (this.maxWidthLine < 0)
					{
						this.widthDirty = true;
						return;
					}
				}
				break;
			}
			case VelneNo.Syntax.EditAction.d:
				if (y == this.maxWidthLine)
				{
					this.widthDirty = true;
					return;
				}
				// Otherwise maxWidthLine moves down by one when the edit is above it.
				if (y < this.maxWidthLine)
				{
					this.maxWidthLine++;
					return;
				}
				break;
			default:
				this.widthDirty = true;
				break;
			}
		}
		/// <summary>
		/// Measures every display line; ScrollToCaret(false) first formats all lines in column mode
		/// so the loop covers every segment.
		/// </summary>
		private void RecalculateMaxWidth()
		{
			int width = 0;
			this.maxLineWidth = 0;
			this.ScrollToCaret(false);
			for (int i = 0; i < this.GetDisplayLineCount(); i++)
			{
				width = this.GetLineWidth(i);
				if (this.maxLineWidth < width)
				{
					this.maxLineWidth = width;
					this.maxWidthLine = i;
				}
			}
			this.widthDirty = false;
		}
		protected void MarkSpaceCharacters(string text, ref short[] styles)
		{
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == ' ')
				{
					VelneNo.Editor.Line.a(ref styles, i, 1, VelneNo.Editor.TokenKind.Whitespace, true);
				}
			}
		}
		/// <summary>
		/// In column mode, lines from the marker's bt().Y on are laid out again (all lines for
		/// null), and the reported range starts at bt().Y and ends at bv().Y only for a marker on
		/// one line, else at int.MaxValue. Outside column mode the whole document is reported.
		/// Width is always marked dirty.
		/// </summary>
		protected internal void SelectMarkerRange(VelneNo.Syntax.IMarker marker)
		{
			int firstLine = 0;
			int lastLine = 2147483647;
			if (this.columnMode)
			{
				if (marker != null)
				{
					firstLine = marker.bt().Y;
					if (marker.bt().Y == marker.bv().Y)
					{
						lastLine = marker.bv().Y;
					}
					this.UpdateSelectionRange(marker.bt().Y, 2147483647);
				}
				else
				{
					this.UpdateSelectionRange(0, 2147483647);
				}
			}
			this.MarkWidthDirty();
			this.host.OnDocumentChanged(this, new VelneNo.Editor.PositionChangedEventArgs(EditEventKind.o, firstLine, lastLine, true));
		}
		protected void RefreshView()
		{
			this.RefreshSelection();
			this.MarkWidthDirty();
		}
		protected internal bool CanScrollHorizontally()
		{
			// True when host.al1() is false and the scroll bar setting includes horizontal, or is
			// a Forced setting while a0c() is at or below 0.
			return !this.host.al1() && (this.host.apx().a0a() == System.Windows.Forms.RichTextBoxScrollBars.Both || this.host.apx().a0a() == System.Windows.Forms.RichTextBoxScrollBars.Horizontal || ((this.host.apx().a0a() == System.Windows.Forms.RichTextBoxScrollBars.ForcedBoth || this.host.apx().a0a() == System.Windows.Forms.RichTextBoxScrollBars.ForcedHorizontal) && this.host.apx().a0c() <= 0));
		}
		/// <summary>
		/// Reads buffer line `line` directly, with no marker or span mapping; out of range returns
		/// false and leaves text and styles unchanged. Spaces are marked as Whitespace in the
		/// styles.
		/// </summary>
		protected internal bool TryGetLine(int line, ref string text, ref short[] styles, bool withStyles, bool expandTabs)
		{
			if (line >= 0 && line < this.buffer.Count)
			{
				VelneNo.Editor.LineContent content = this.buffer.qc(line);
				text = content.pu();
				if (withStyles)
				{
					styles = content.pw();
					this.MarkSpaceCharacters(text, ref styles);
				}
				if (expandTabs)
				{
					((VelneNo.Editor.IEditorSettings)this.buffer).a(ref text, ref styles, withStyles);
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Reads display line `line`: in column mode it is mapped to its line and the segment is
		/// cut out with the span offsets; with editing on, markers shift the point and replace
		/// covered text. Returns the line number that was read. Without spans or markers the buffer
		/// line is read directly.
		/// </summary>
		protected internal int FillLineData(int line, ref string text, ref short[] styles, bool withStyles)
		{
			int result = line;
			if ((this.columnMode && this.spans.Count > 0) || this.editingEnabled)
			{
				Point point = new Point(0, line);
				if (this.columnMode)
				{
					bool flag = false;
					this.spans.AdjustPointForSpans(ref point, false, ref flag);
				}
				if (this.editingEnabled)
				{
					this.markers.ShiftPoint(ref point, false);
				}
				this.GetExpandedLine(point.Y, ref text, ref styles, withStyles, true);
				result = point.Y;
				if (this.columnMode)
				{
					int start = 0;
					int length = 2147483647;
					this.GetSpanOffsets(line, ref start, ref length);
					if (start != 0 || length != 2147483647)
					{
						this.CutSegment(start, length, ref text, ref styles, withStyles && styles != null);
					}
				}
			}
			else
			{
				this.TryGetLine(line, ref text, ref styles, withStyles, true);
			}
			return result;
		}
		protected internal Point ResolvePoint(int column, int line, bool clamp, bool atMarkerEnd, bool roundUp)
		{
			bool flag = false;
			return this.ResolvePointCore(column, line, clamp, atMarkerEnd, roundUp, ref flag);
		}
		/// <summary>
		/// Maps a display position to a document position: clamp Y to the last display line, undo
		/// spans, convert X within the line through IEditorSettings.a with roundUp, then undo
		/// markers with ShiftPoint. Column int.MaxValue skips the X step and keeps meaning end of
		/// line.
		/// </summary>
		protected internal Point ResolvePointCore(int column, int line, bool clamp, bool atMarkerEnd, bool roundUp, ref bool beyondEnd)
		{
			Point point = new Point(column, line);
			int overflow = point.Y - Math.Max(this.GetDisplayLineCount() - 1, 0);
			if (overflow > 0)
			{
				if ((this.host.GetSelectionMode() & TextAppearance.c) != 0)
				{
					return new Point(column, Math.Max(this.host.ao4().Count - 1, 0) + overflow);
				}
				point.Y -= overflow;
			}
			beyondEnd = false;
			if (this.columnMode)
			{
				this.spans.AdjustPointForSpans(ref point, clamp, ref beyondEnd);
			}
			if (point.X != 2147483647)
			{
				string text = string.Empty;
				short[] styles = null;
				this.GetExpandedLine(this.editingEnabled ? this.markers.ResolveLineRaw(point.Y) : point.Y, ref text, ref styles, false, false);
				point.X = ((VelneNo.Editor.IEditorSettings)this.buffer).a(text, point.X, roundUp);
			}
			if (this.editingEnabled)
			{
				this.markers.ShiftPoint(ref point, atMarkerEnd);
			}
			return point;
		}
		/// <summary>
		/// The reverse mapping in reverse order: markers first, then X through buffer.rg, then
		/// spans through AdjustPointBackward, where atSpanStart decides which display line a break
		/// position lands on.
		/// </summary>
		protected internal Point ResolvePointSimple(int column, int line, bool atSpanStart)
		{
			Point point = new Point(column, line);
			if (this.editingEnabled)
			{
				this.markers.ResolvePoint(ref point);
			}
			if (point.X != 2147483647)
			{
				string text = string.Empty;
				short[] styles = null;
				this.GetExpandedLine(line, ref text, ref styles, false, false);
				point.X = this.buffer.rg(text, point.X);
			}
			if (this.columnMode)
			{
				this.spans.AdjustPointBackward(ref point, atSpanStart);
			}
			return point;
		}
		protected internal Point ResolvePointFrom(Point position, bool atSpanStart)
		{
			return this.ResolvePointSimple(position.X, position.Y, atSpanStart);
		}
		protected internal bool IsAtLastLine()
		{
			// Always true outside column mode; in column mode, true once formatting has reached
			// the last line counted with marker elements subtracted.
			return !this.IsColumnMode() || this.lastFormattedLine >= this.buffer.Count - this.markers.ElementCount - 1;
		}
		protected internal void ScrollToCaret(bool refresh)
		{
			// In column mode, formats every buffer line so the spans and the display line count
			// are complete; refresh also calls ab2 on host.ao2() for the last ao4() line.
			if (this.columnMode)
			{
				this.EnsureFormatted(this.buffer.Count - 1, false);
			}
			if (refresh)
			{
				this.host.ao2().ab2(this.host.ao4().Count - 1);
			}
		}
		protected internal void UpdateMarkersInRect(Rectangle rectangle)
		{
			if (this.editingEnabled)
			{
				this.markers.RemoveInRect(rectangle);
			}
		}
		protected internal void ApplyEditAction(VelneNo.Syntax.EditAction action, int column, int line, int columnCount, int lineCount)
		{
			// Markers move first because TrackWidthChange maps the edit position to display lines
			// through them.
			if (this.editingEnabled)
			{
				this.markers.UpdatePositions(column, line, columnCount, lineCount);
			}
			this.TrackWidthChange(action, column, line, columnCount, lineCount);
		}
		protected internal void MarkWidthDirty()
		{
			this.widthDirty = true;
		}
		public Point GetPoint(int column, int line)
		{
			bool flag = false;
			return this.ResolvePointCore(column, line, false, false, false, ref flag);
		}
		public Point GetPointWithScroll(int column, int line)
		{
			// autoScroll is passed as atSpanStart and chooses the side of a break in
			// AdjustPointBackward.
			return this.ResolvePointSimple(column, line, this.autoScroll);
		}
		public Point GetPointFromPoint(Point position)
		{
			return this.ResolvePointSimple(position.X, position.Y, this.autoScroll);
		}
		public Point GetPointNoAdjust(Point position)
		{
			return this.ResolvePoint(position.X, position.Y, false, false, false);
		}
		public short[] GetLineStyles(int line)
		{
			string text = string.Empty;
			short[] result = null;
			this.FillLineData(line, ref text, ref result, true);
			return result;
		}
		/// <summary>
		/// Stored styles are one above the returned value; -1 is returned for positions outside the
		/// line, for a line without styles, and for a stored 0.
		/// </summary>
		public int GetStyleAt(Point position)
		{
			short[] styles = this.GetLineStyles(position.Y);
			if (styles == null || position.X < 0 || position.X >= styles.Length)
			{
				return -1;
			}
			return (int)(styles[position.X] - 1);
		}
		protected internal bool GetAutoScroll()
		{
			return this.autoScroll;
		}
		protected internal void SetAutoScroll(bool value)
		{
			this.autoScroll = value;
		}
		protected internal int GetScrollOffset()
		{
			return this.scrollOffset;
		}
		protected internal void SetScrollOffset(int value)
		{
			this.scrollOffset = value;
		}
		public int GetMaxLineWidth()
		{
			// Recalculates only while horizontal scrolling is possible; otherwise the last value
			// is returned even if widthDirty is set.
			if (this.CanScrollHorizontally() && this.widthDirty)
			{
				this.RecalculateMaxWidth();
			}
			return this.maxLineWidth;
		}
		public ITextBuffer GetTextBuffer()
		{
			return this.buffer;
		}
		public void SetTextBuffer(ITextBuffer value)
		{
			// A different buffer lays everything out again and marks the width dirty.
			if (this.buffer != value)
			{
				this.buffer = value;
				this.RefreshView();
			}
		}
		public string GetLineText(int line)
		{
			string result = string.Empty;
			short[] styles = null;
			this.FillLineData(line, ref result, ref styles, false);
			return result;
		}
		/// <summary>
		/// Joins display lines with the buffer's separator and removes the trailing one. The loop
		/// bound is re-read on each pass, so lines formatted during reading extend it.
		/// </summary>
		public string GetText()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			string text = this.buffer.q5();
			for (int i = 0; i < this.GetDisplayLineCount(); i++)
			{
				stringBuilder.Append(this.GetLineText(i) + text);
			}
			if (stringBuilder.Length >= text.Length)
			{
				stringBuilder.Remove(stringBuilder.Length - text.Length, text.Length);
			}
			return stringBuilder.ToString();
		}
		public void SetTextNoOp(string value)
		{
		}
		public bool FindPattern(string pattern, VelneNo.Editor.LineEndingKind options, System.Text.RegularExpressions.Regex regex, ref Point position, out int length, out System.Text.RegularExpressions.Match match)
		{
			// Searches through this editor as ISearchTarget, using the buffer's line attributes.
			return VelneNo.Editor.IEditorSettings.a((VelneNo.Syntax.ISearchTarget)this, this.buffer.r8(), pattern, options, regex, ref position, out length, out match);
		}
		public object SaveViewState()
		{
			return new VelneNo.Editor.FlagBinder(this);
		}
		/// <summary>
		/// state must be an object from SaveViewState; any other type fails the cast.
		/// </summary>
		public void RestoreViewState(object state)
		{
			((VelneNo.Editor.FlagBinder)state).Attach(this);
		}
	}
}
