/*
 * Keeps paired start and end markers indexed by line. The list holds one LineGroup per line,
 * ordered by line number, and each group holds ColumnMarker entries ordered by column. AddMark,
 * RemoveLine and TryGetMark first look up a group by line and then a marker by column inside it,
 * using the small comparers declared below as key comparisons. ShiftMarks and RemoveInRectangle
 * keep line numbers in step with text edits, and ShiftMarks re-sorts the groups afterwards so the
 * ascending line order every lookup depends on holds again. FindNextMark and FindPreviousMark walk
 * the groups from a position, counting start and end markers per id to find a matching partner.
 */
using System;
using System.Collections;
using System.Reflection;

namespace VelneNo.Editor
{
	[DefaultMember("Item")]
	internal class LineMarkerIndex : VelneNo.Common.GeometryHelper
	{
		/// <summary>
		/// Orders whole groups by ascending line; used only to re-sort after ShiftMarks.
		/// </summary>
		private IComparer lineOrderComparer;
		/// <summary>
		/// Used by the Find methods; it yields 1 or 0 instead of a signed difference.
		/// </summary>
		private IComparer lineSearchComparer;
		/// <summary>
		/// Used by the Find methods to place the scan start on the starting line.
		/// </summary>
		private IComparer columnBoundComparer;
		/// <summary>
		/// Exact-key comparers: group line minus the line key, and marker column minus the column
		/// key.
		/// </summary>
		private IComparer lineKeyComparer;
		private IComparer columnKeyComparer;

		public LineMarkerIndex()
		{
			this.lineOrderComparer = new LineMarkerIndex.LineOrderComparer();
			this.lineSearchComparer = new LineMarkerIndex.LineSearchComparer();
			this.columnBoundComparer = new LineMarkerIndex.ColumnBoundComparer();
			this.lineKeyComparer = new LineMarkerIndex.LineKeyComparer();
			this.columnKeyComparer = new LineMarkerIndex.ColumnKeyComparer();
		}

		/// <summary>
		/// Only the rectangle's Top and Bottom matter: every group whose line lies in that
		/// inclusive range is removed, whatever its markers' columns. Returns true if any group was
		/// removed.
		/// </summary>
		public bool RemoveInRectangle(System.Drawing.Rectangle bounds)
		{
			bool result = false;
			int num;
			this.b(bounds.Bottom, out num, this.lineKeyComparer);
			if (num >= 0)
			{
				// Walks backward from the lookup index, clamped to the last group; because groups
				// are sorted by line, the first group above Top ends the scan, and removing at i
				// during a backward walk leaves unvisited indices intact.
				for (int i = System.Math.Min(num, this.Count - 1); i >= 0; i--)
				{
					LineMarkerIndex.LineGroup group = this.GetGroup(i);
					if (group.GetLine() >= bounds.Top && group.GetLine() <= bounds.Bottom)
					{
						result = true;
						this.RemoveAt(i);
					}
					else if (group.GetLine() < bounds.Top)
					{
						break;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Returns false without changes when lineDelta is 0, so column-only edits leave every
		/// marker alone. Otherwise each group from the lookup index onward has its line passed
		/// through GeometryHelper.a, and true is returned if any group moved.
		/// </summary>
		public bool ShiftMarks(int column, int line, int columnDelta, int lineDelta)
		{
			bool result;
			if (lineDelta == 0)
			{
				result = false;
			}
			else
			{
				int num;
				this.b(line, out num, this.lineKeyComparer);
				if (num >= 0)
				{
					System.Drawing.Point pt = default(System.Drawing.Point);
					bool flag = false;
					for (int i = num; i < this.Count; i++)
					{
						LineMarkerIndex.LineGroup group = this.GetGroup(i);
						// The group's point uses column 0; only its adjusted Y is kept.
						pt = new System.Drawing.Point(0, group.GetLine());
						if (VelneNo.Common.GeometryHelper.a(column, line, columnDelta, lineDelta, ref pt, true))
						{
							// Marker columns are adjusted only when both deltas are nonzero; each
							// marker goes through as a point on the group's old line and keeps the
							// adjusted X.
							if (columnDelta != 0 && lineDelta != 0)
							{
								foreach (LineMarkerIndex.ColumnMarker marker in group.GetMarkers())
								{
									System.Drawing.Point pt2 = new System.Drawing.Point(marker.Column, group.GetLine());
									if (VelneNo.Common.GeometryHelper.a(column, line, columnDelta, lineDelta, ref pt2, true))
									{
										marker.Column = pt2.X;
									}
								}
							}
							group.SetLine(pt.Y);
							flag = true;
						}
					}
					if (flag)
					{
						// Re-sort by line so the lookups, which assume ascending line order, work
						// on the changed list.
						this.Sort(this.lineOrderComparer);
						result = true;
					}
					else
					{
						result = false;
					}
				}
				else
				{
					result = false;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Reuses the line's group when the lookup reports a match; otherwise a new group is
		/// inserted at the returned index, keeping line order. The marker then goes into that group
		/// at the position of its column.
		/// </summary>
		public void AddMark(int line, int column, int id, bool isStart)
		{
			int index;
			LineMarkerIndex.LineGroup group;
			if (this.ftv(line, out index, this.lineKeyComparer))
			{
				group = this.GetGroup(index);
			}
			else
			{
				group = new LineMarkerIndex.LineGroup(line);
				this.Insert(index, group);
			}
			group.AddMarker(new LineMarkerIndex.ColumnMarker(column, id, isStart), this.columnKeyComparer);
		}
		/// <summary>
		/// Drops the whole group, so every marker on that line goes at once; a line without a group
		/// is ignored.
		/// </summary>
		public void RemoveLine(int line)
		{
			int index;
			if (this.ftv(line, out index, this.lineKeyComparer))
			{
				this.RemoveAt(index);
			}
		}
		/// <summary>
		/// num holds first the group index and then the marker index inside that group; isStart is
		/// false whenever the method returns false.
		/// </summary>
		public bool TryGetMark(System.Drawing.Point position, out bool isStart)
		{
			isStart = false;
			int num;
			if (this.ftv(position.Y, out num, this.lineKeyComparer))
			{
				LineMarkerIndex.LineGroup group = this.GetGroup(num);
				if (group.TryFindColumn(position.X, out num, this.columnKeyComparer))
				{
					isStart = ((LineMarkerIndex.ColumnMarker)group.GetMarkers()[num]).IsStart;
					return true;
				}
			}
			return false;
		}
		
		
		/// <summary>
		/// Finds the end marker closing the pair the position is in. Each id's counter starts at 1;
		/// scanning forward, a start marker raises its id's counter and an end marker lowers it,
		/// and the first end marker bringing its counter to 0 wins if id is negative or equal to
		/// it. Example: inside a pair of id 2, a nested start then end of id 2 take the counter
		/// 1→2→1, and the next end of id 2 takes it to 0 and is returned. count must exceed every
		/// marker id met.
		/// </summary>
		public bool FindNextMark(ref System.Drawing.Point position, ref int id, int count)
		{
			int num;
			if (this.ftv(position.Y, out num, this.lineSearchComparer))
			{
				int[] array = new int[count];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = 1;
				}
				for (int j = num; j < this.Count; j++)
				{
					LineMarkerIndex.LineGroup group = this.GetGroup(j);
					int num2 = 0;
					if (group.GetLine() == position.Y)
					{
						// On the starting line the scan begins just past the index the bound
						// lookup returns, or at the first marker if that lookup fails; later lines
						// start at their first marker.
						num2 = (group.GetMarkers().ftv(position.X, out num, this.columnBoundComparer) ? (num + 1) : 0);
					}
					for (int k = num2; k < group.GetMarkers().Count; k++)
					{
						LineMarkerIndex.ColumnMarker marker = (LineMarkerIndex.ColumnMarker)group.GetMarkers()[k];
						if (marker.IsStart)
						{
							array[marker.Id]++;
						}
						else
						{
							array[marker.Id]--;
							if (array[marker.Id] == 0 && (id < 0 || id == marker.Id))
							{
								// On success position becomes the marker's column and line, and id
								// becomes its id.
								position = new System.Drawing.Point(marker.Column, group.GetLine());
								id = marker.Id;
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Mirror of FindNextMark walking backward: end markers raise a counter, start markers
		/// lower it, and the start marker that brings its id's counter to 0 is returned. On the
		/// starting line the scan begins at the lookup index itself, or that line is skipped when
		/// the lookup fails.
		/// </summary>
		public bool FindPreviousMark(ref System.Drawing.Point position, ref int id, int count)
		{
			int num;
			if (this.ftv(position.Y, out num, this.lineSearchComparer))
			{
				int[] array = new int[count];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = 1;
				}
				for (int j = num; j >= 0; j--)
				{
					LineMarkerIndex.LineGroup group = this.GetGroup(j);
					int num2 = group.GetMarkers().Count - 1;
					if (group.GetLine() == position.Y)
					{
						num2 = (group.GetMarkers().ftv(position.X, out num, this.columnBoundComparer) ? num : -1);
					}
					for (int k = num2; k >= 0; k--)
					{
						LineMarkerIndex.ColumnMarker marker = (LineMarkerIndex.ColumnMarker)group.GetMarkers()[k];
						if (!marker.IsStart)
						{
							array[marker.Id]++;
						}
						else
						{
							array[marker.Id]--;
							if (array[marker.Id] == 0 && (id < 0 || id == marker.Id))
							{
								position = new System.Drawing.Point(marker.Column, group.GetLine());
								id = marker.Id;
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Yields null instead of throwing when the item is not a LineGroup.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		private LineMarkerIndex.LineGroup GetGroup(int index)
		{
			return base[index] as LineMarkerIndex.LineGroup;
		}

		private class LineOrderComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((LineMarkerIndex.LineGroup)x).GetLine() - ((LineMarkerIndex.LineGroup)y).GetLine();
			}
		}

		/// <summary>
		/// All markers of one line, kept in column order by AddMarker; SetLine is how ShiftMarks
		/// moves the whole group.
		/// </summary>
		private class LineGroup
		{
			private VelneNo.Common.GeometryHelper markers;
			private int line;

			public LineGroup(int line)
			{
				this.markers = new VelneNo.Common.GeometryHelper();
				this.line = line;
			}

			/// <summary>
			/// Empties the marker list when the group is collected.
			/// </summary>
			~LineGroup()
			{
				this.markers.Clear();
			}

			public bool TryFindColumn(int column, out int index, IComparer comparer)
			{
				return this.markers.a(column, out index, comparer);
			}

			/// <summary>
			/// Inserts at the index the column lookup returns whether or not it reports a match, so
			/// several markers may share a column.
			/// </summary>
			public void AddMarker(LineMarkerIndex.ColumnMarker marker, IComparer comparer)
			{
				int index;
				this.markers.ftv(marker.Column, out index, comparer);
				this.markers.Insert(index, marker);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public int GetLine()
			{
				return this.line;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void SetLine(int value)
			{
				this.line = value;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public VelneNo.Common.GeometryHelper GetMarkers()
			{
				return this.markers;
			}
		}

		/// <summary>
		/// Returns 1 when the key line is less than the group's line and 0 otherwise, never a
		/// negative value.
		/// </summary>
		private class LineSearchComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				if ((int)y < ((LineMarkerIndex.LineGroup)x).GetLine())
				{
					return 1;
				}
				return 0;
			}
		}

		private class LineKeyComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((LineMarkerIndex.LineGroup)x).GetLine() - (int)y;
			}
		}

		private class ColumnKeyComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((LineMarkerIndex.ColumnMarker)x).Column - (int)y;
			}
		}

		/// <summary>
		/// IsStart tells whether the marker opens or closes a pair; Id picks the counter used by
		/// the Find methods.
		/// </summary>
		private class ColumnMarker
		{
			public int Column;
			public bool IsStart;
			public int Id;

			public ColumnMarker(int column, int id, bool isStart)
			{
				this.Column = column;
				this.Id = id;
				this.IsStart = isStart;
			}
		}

		/// <summary>
		/// Returns 1 when the key column is at or before the marker's column and 0 otherwise.
		/// </summary>
		private class ColumnBoundComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				if ((int)y <= ((LineMarkerIndex.ColumnMarker)x).Column)
				{
					return 1;
				}
				return 0;
			}
		}
	}
}
