/*
 * Tracks each text marker against an object it creates in the editor source, and keeps the two in
 * step as either side changes. Add turns a marker into a backing object by its internal type: a
 * block separator becomes its top line number, a single-character marker becomes a new BookMark,
 * and a normal marker becomes a line style with a priority from GetPriority. _map links each
 * marker to its backing object, and _normalMarkers links each backing object to the markers
 * sharing it. Bookmark events push range changes to markers and remove deleted ones, and a marker
 * span change rebuilds its backing object. Source notifications reach Notification, which shifts
 * or deletes block separator markers at or after the edited line.
 */
using Devart.Shell;
using System.Collections.Generic;
using Wintellect.PowerCollections;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;
using System;
using System.Drawing;

namespace U7S4
{
	/// <summary>
	/// Maps text markers to bookmarks, line styles and lines of the editor source
	/// </summary>
	internal class SpanBookmarksMap : INotifier, IDisposable
	{
		#region Private members

		private Dictionary<object, List<ITextMarkerImpl>> _normalMarkers = new Dictionary<object, List<ITextMarkerImpl>>(); // Represents mapping bookmarks to markers in order to handle bookmark events
		private Dictionary<ITextMarkerImpl, object> _map = new Dictionary<ITextMarkerImpl, object>(); // Represents mapping markers to bookmarks in order to removing markers
		/// <summary>
		/// Lock for _normalMarkers and the lists in it. bookMark_BookMarkDeleted calls RemoveMarker
		/// while already holding it, which works because Monitor locks are re-entrant.
		/// </summary>
		private object _sync = new object();
		private SyntaxEdit _editor;
		#endregion
		/// <summary>
		/// Initializes a new instance of the <see cref="SpanBookmarksMap"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public SpanBookmarksMap(SyntaxEdit editor)
		{
			_editor = editor;
			// Registering makes the source call Notification on every change, until Dispose
			// removes this map again.
			_editor.Source.AddNotifier(this);
		}
		#region Public methods

		/// <summary>
		/// Adds the specified marker.
		/// </summary>
		/// <param name="marker">The marker.</param>
		/// <exception cref="ArgumentException">The text marker is already exists in the collection.</exception>
		public void Add(ITextMarkerImpl marker)
		{
			if (_map.ContainsKey(marker))
				throw new ArgumentException("The text marker is already exists in the collection.");
			// The backing object is created in the source before either dictionary is touched. An
			// unknown internal type throws here, so nothing is recorded for that marker.
			object value = CorrespondingTextSpan(marker);
			_map[marker] = value;
			List<ITextMarkerImpl> markers = null;
			lock (_sync)
			{
				// Two block separators on the same line get equal boxed int keys and share one
				// list. Removing one of them clears the line only once the list is down to its
				// last marker.
				if (!_normalMarkers.TryGetValue(value, out markers))
					_normalMarkers[value] = markers = new List<ITextMarkerImpl>();
				markers.Add(marker);
			}

			// Events are wired last, after both dictionaries hold the marker, because the handlers
			// look the marker up in them.
			SubscribeMarkerEvents(marker, value);
		}

		/// <summary>
		/// Removes the specified marker.
		/// </summary>
		/// <param name="marker">The marker.</param>
		public void Remove(ITextMarkerImpl marker)
		{
			RemoveMarker(marker, true);
		}

		/// <summary>
		/// Gets the line style priority of the specified marker type.
		/// </summary>
		/// <param name="markerType">The marker type.</param>
		/// <returns>The priority.</returns>
		public static int GetPriority(TextMarkerType markerType)
		{
			// Returns a fixed priority per marker type, passed to SetLineStyle. For example, Error
			// gets 90, above CurrentStatement at 80. The bracket and snippet types get 1, and any
			// type not listed gets 100.
			switch (markerType)
			{
				case TextMarkerType.BracketHighlight:
				case TextMarkerType.MatchingBracket:
				case TextMarkerType.SnippetField:
				case TextMarkerType.SnippetActiveField:
				case TextMarkerType.SnippetEnd:
					return 1;
				case TextMarkerType.Error:
					return 90;
				case TextMarkerType.CurrentStatement:
					return 80;
				case TextMarkerType.DisabledBreakpoint:
					return 70;
				case TextMarkerType.Breakpoint:
					return 60;
				case TextMarkerType.Comment:
					return 50;
				case TextMarkerType.ReferenceHighlight:
				case TextMarkerType.ReadReference:
				case TextMarkerType.WriteReference:
					return 40;
				case TextMarkerType.Warning:
					return 30;
				case TextMarkerType.Bookmark:
					return 20;
				default:
					return 100;
			}
		}

		/// <summary>
		/// Determines whether the specified marker is shown as a line style.
		/// </summary>
		/// <param name="marker">The marker.</param>
		/// <returns>
		///   <c>true</c> if the specified marker is shown as a line style; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsNormal(ITextMarkerImpl marker)
		{
			return (marker.TextMarkerType == TextMarkerTypeInternal.Normal);
		}
		#endregion
		#region Private methods

		/// <summary>
		/// With forced true (from Remove), the backing object is cleared from the source, but only
		/// for the last marker sharing it. With forced false (from a deleted bookmark), the source
		/// side is already gone, so the marker itself is deleted instead.
		/// </summary>
		private void RemoveMarker(ITextMarkerImpl marker, bool forced)
		{
			object value = null;
			if (!_map.TryGetValue(marker, out value))
				return;

			UnsubscribeMarkerEvents(marker, value);
			lock (_sync)
			{
				List<ITextMarkerImpl> list;
				if (!_normalMarkers.TryGetValue(value, out list))
					return;
				// Taken before list.Remove, so the same flag decides both the clearing and the
				// dropping of the dictionary key.
				bool listWillBeEmpty = (list.Count == 1);
				if (forced && listWillBeEmpty)
					ClearSpan(marker);
				// Removed before marker.Delete, so if Delete leads back into Remove, TryGetValue
				// finds no entry and that call returns early.
				_map.Remove(marker);

				if (!forced)
					marker.Delete();

				list.Remove(marker);

				if (listWillBeEmpty)
					_normalMarkers.Remove(value);
			}
		}

		private object CorrespondingTextSpan(ITextMarkerImpl marker)
		{
			object result = null;
			ITextSource source = _editor.Source;
			TextSpan span = marker.TextSpan;
			switch (marker.TextMarkerType)
			{
				case TextMarkerTypeInternal.BlockSeparator:
					{
						// The top line, boxed as int, becomes the key. Only that one line is
						// marked changed, and BlockChanged is set inside the update.
						int y = span.Top;

						result = y;

						source.BeginUpdate(UpdateReason.Navigate);
						try
						{
							source.LinesChanged(y, y);
							source.State |= NotifyState.BlockChanged;
						}
						finally
						{
							source.EndUpdate();
						}
						break;
					}
				case TextMarkerTypeInternal.SingleCharacterMarker:
					{
						source.BeginUpdate(UpdateReason.Navigate);
						try
						{
							// The bookmark sits at the span's top-left point, and is then added to
							// the source's bookmarks.
							result = new BookMark(span.Top, span.Left, 0);
							source.BookMarks.Add((BookMark)result);
						}
						finally
						{
							source.EndUpdate();
						}
					}
					break;
				case TextMarkerTypeInternal.Normal:
					{
						// The line style is looked up by the name of the marker's MarkerType. Its
						// priority comes from GetPriority.
						int styleIndex = _editor.LineStyles.IndexOfName(marker.MarkerType.ToString());
						result = (BookMark)source.LineStyles.SetLineStyle(new VelneNo.Common.Range(span.Start, span.End), GetPriority(marker.MarkerType), styleIndex);
						break;
					}

				default:
					throw new ArgumentException("Unknown text marker type");
			}

			return result;
		}

		private void ClearSpan(ITextMarkerImpl marker)
		{
			ITextSource source = _editor.Source;
			switch (marker.TextMarkerType)
			{
				case TextMarkerTypeInternal.BlockSeparator:
					{
						int y = marker.TextSpan.Top;
						source.BeginUpdate(UpdateReason.Navigate);
						try
						{
							source.LinesChanged(y, y);
							source.State |= NotifyState.BlockChanged;
						}
						finally
						{
							source.EndUpdate();
						}
						break;
					}
				case TextMarkerTypeInternal.SingleCharacterMarker:
					source.BeginUpdate(UpdateReason.Navigate);
					try
					{
						// The backing object is read from _map, so ClearSpan must run before
						// RemoveMarker deletes the entry.
						source.BookMarks.Remove((BookMark)_map[marker]);
					}
					finally
					{
						source.EndUpdate();
					}
					break;
				case TextMarkerTypeInternal.Normal:
					{
						source.BeginUpdate(UpdateReason.Navigate);
						try
						{
							ILineStyle ls = (ILineStyle)_map[marker];
							int index = source.LineStyles.IndexOf(ls);
							// If the style is no longer in the source, nothing is removed or
							// redrawn. Otherwise its lines, from start to end, are marked changed
							// after removal.
							if (index >= 0)
							{
								int startLine = ls.Range.StartPoint.Y;
								int endLine = ls.Range.EndPoint.Y;
								source.LineStyles.RemoveAt(index);
								source.State |= NotifyState.BookMarkChanged;
								source.LinesChanged(startLine, endLine);
							}
						}
						finally
						{
							source.EndUpdate();
						}
						break;
					}
			}
		}

		private void SubscribeMarkerEvents(ITextMarkerImpl marker, object span)
		{
			// Only BookMark backing objects raise range and delete events. Int keys get only
			// SpanChanged and are moved by the position scan.
			BookMark bookMark = span as BookMark;
			if (bookMark != null)
			{
				bookMark.RangeChanged += bookMark_RangeChanged;
				bookMark.BookMarkDeleted += bookMark_BookMarkDeleted;
			}
			marker.SpanChanged += marker_SpanChanged;
		}

		private void UnsubscribeMarkerEvents(ITextMarkerImpl marker, object span)
		{
			BookMark bookMark = span as BookMark;
			if (bookMark != null)
			{
				bookMark.RangeChanged -= bookMark_RangeChanged;
				bookMark.BookMarkDeleted -= bookMark_BookMarkDeleted;
			}
			marker.SpanChanged -= marker_SpanChanged;
		}

		private void bookMark_RangeChanged(BookMark bookMark)
		{
			lock (_sync)
			{
				List<ITextMarkerImpl> markers = _normalMarkers[bookMark];
				for (int i = 0; i < markers.Count; i++)
				{
					// Every marker sharing the bookmark receives the same new span, copied from
					// the bookmark's range.
					markers[i].TextSpan = new TextSpan(bookMark.Range.StartPoint, bookMark.Range.EndPoint);
				}
			}
		}

		private void bookMark_BookMarkDeleted(BookMark bookMark)
		{
			lock (_sync)
			{
				List<ITextMarkerImpl> markers = _normalMarkers[bookMark];
				// Walks backward because RemoveMarker takes each marker out of this list. When the
				// last one goes, the list leaves the dictionary, but this local reference is still
				// iterated.
				for (int i = (markers.Count - 1); i >= 0; i--)
				{
					var marker = markers[i];
					RemoveMarker(marker, false);
				}
			}
		}

		private void marker_SpanChanged(object sender, EventArgs e)
		{
			ITextMarkerImpl marker = (ITextMarkerImpl)sender;
			ITextSource source = _editor.Source;
			source.BeginUpdate(UpdateReason.Navigate);
			try
			{
				// A block separator is keyed by its line, so it is re-added at its new line; a
				// marker whose style has left the source is not re-added.
				object value = _map[marker];
				ILineStyle lineStyle = value as ILineStyle;
				if (value is int || (lineStyle != null && source.LineStyles.IndexOf(lineStyle) >= 0))
				{
					// Remove and Add rebuild the backing object at the marker's new span. An
					// exception from Add is swallowed, which leaves the marker outside the map.
					// The new span's lines are then marked changed.
					Remove(marker);
					try
					{
						Add(marker);
					}
					catch { }
					source.State |= NotifyState.BookMarkChanged;
					source.LinesChanged(marker.TextSpan.Start.Y, marker.TextSpan.End.Y);
				}
			}
			finally
			{
				source.EndUpdate();
			}
		}

		private List<ITextMarkerImpl> GetIntersectMarkers(Dictionary<object, List<ITextMarkerImpl>> items, int textPointY, bool sameLine)
		{
			List<ITextMarkerImpl> intersectMarkers = new List<ITextMarkerImpl>();
			lock (_sync)
			{
				foreach (KeyValuePair<object, List<ITextMarkerImpl>> item in items)
				{
					// Only int keys, which are block separators, take part. Bookmark and
					// line-style keys are skipped.
					int? key = item.Key as int?;
					if (!key.HasValue)
						continue;
					if (sameLine)
					{
						if (textPointY != key)
							continue;
					}
					else
					{
						// On a multi-line edit, every separator on the edited line or any later
						// line is collected.
						if (!(key.Value >= textPointY))
							continue;
					}
					foreach (var marker in item.Value)
					{
						// Comment markers are left out even when they are block separators.
						if (marker.MarkerType != TextMarkerType.Comment && marker.TextMarkerType == TextMarkerTypeInternal.BlockSeparator)
						{
							intersectMarkers.Add(marker);
						}
					}
				}
			}
			return intersectMarkers;
		}

		private TextSpan CalculateNewSpan(Point point, int deltaX, int deltaY)
		{
			// Builds the span from the edit point, extended forward by the size of the change. For
			// example, point (5,3) with deltaX 4 and deltaY 2 gives end (9,5). Point (5,3) with
			// deltaX -4 and deltaY -2 also gives (9,5), because the column is moved by -deltaX
			// when deltaY is negative.
			int maxLine = point.Y + Math.Abs(deltaY);
			int maxX = point.X;
			if (deltaY > 0)
				maxX += deltaX;
			else if (deltaY == 0)
				maxX += Math.Abs(deltaX);
			else
				maxX -= deltaX;

			return new TextSpan(point, new Point(maxX, maxLine));
		}

		private void SourceTextPositionChanged(TextSource source, PositionChangedEventArgs e)
		{
			if (e == null)
				return;
			if (e.DeltaX == 0 && e.DeltaY == 0)
				return;

			Point modifiedPosition = source.Position;
			// A change with no line delta only affects separators on the same line.
			bool sameLine = (e.DeltaY == 0);
			
			var markers = GetIntersectMarkers(_normalMarkers, modifiedPosition.Y, sameLine);
			if (markers.Count == 0)
				return;

			TextSpan newSpan = CalculateNewSpan(modifiedPosition, e.DeltaX, e.DeltaY);
			foreach (var marker in markers)
			{
				TextSpan markerSpan = marker.TextSpan;
				if (markerSpan.GetIntersect(modifiedPosition) > 0) // If cursor enter into marker then don't changing it
					continue;
				if (markerSpan.IntersectWith(newSpan, false)) // Marker is affected by the text (with side of cursor position)
				{
					marker.Delete();
				}
				else // Marker ending after cursor position
				{
					// The marker is shifted past the edit. When lines moved, it is removed and
					// re-added, so its int key matches its new top line. The loop walks a separate
					// list, so this does not change the collection being enumerated.
					marker.TextSpan = markerSpan.Move(newSpan.End, e.DeltaX, e.DeltaY);
					if (!sameLine)
					{
						Remove(marker);
						try
						{
							Add(marker);
						}
						catch
						{
						}
					}
				}

			}
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Casts the editor to SourceTextManager to open a marker update. Calls should be paired
		/// with EndUpdate.
		/// </summary>
		internal void BeginUpdate()
		{
			((SourceTextManager)_editor).BeginMarkerUpdate();
		}

		internal void EndUpdate()
		{
			((SourceTextManager)_editor).EndMarkerUpdate();
		}

		#endregion

		#region INotifier Members

		public void Notification(object sender, EventArgs e)
		{
			// Any notification that is not a position change becomes null, and
			// SourceTextPositionChanged ignores it.
			var pcea = (e as PositionChangedEventArgs);

			SourceTextPositionChanged((TextSource)sender, pcea);
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// The notifier is removed first, so no edit can arrive while the dictionaries are
			// being cleared.
			_editor.Source.RemoveNotifier(this);
			foreach (var pair in _map)
				UnsubscribeMarkerEvents(pair.Key, pair.Value);
			lock (_sync)
			{
				_map.Clear();
				_normalMarkers.Clear();
			}
		}
		#endregion
	}
}
