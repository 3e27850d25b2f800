/*
 * Keeps tagged text spans ordered by start line, then column, and moves, removes and navigates
 * them by position. Sort and the FindSorted lookups, which compare a span's start with a Point
 * key, use that same order. Navigation treats a span as active when it is enabled with non-empty
 * text, and skips later spans that repeat an earlier text.
 */
using System;
using System.Collections;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	internal class TagSpan : MutableTextSpan
	{
		private string FText;
		private string FLabel;
		private bool FEnabled;

		public TagSpan(Point start, Point end, string text, string label, bool enabled) : base(start, end)
		{
			FText = text;
			FLabel = label;
			FEnabled = enabled;
		}

		public string Text
		{
			get { return FText; }
			set { FText = value; }
		}

		public string Label
		{
			get { return FLabel; }
			set { FLabel = value; }
		}

		public bool Enabled
		{
			get { return FEnabled; }
			set { FEnabled = value; }
		}
	}

	internal class SpanCollection : GeometryHelper
	{
		private IComparer FCompare1;
		private IComparer FCompare2;

		public SpanCollection()
		{
			FCompare1 = new SpanPositionComparer();
			FCompare2 = new PointKeyComparer();
		}

		public bool CoversLine(int row)
		{
			if (base.Count != 0)
			{
				if (((CellRange)this[0]).Start.Y <= row)
				{
					return ((CellRange)this[base.Count - 1]).End.Y < row;
				}
				return true;
			}
			return false;
		}

		public bool CoversRectangle(Rectangle rect)
		{
			if (!CoversLine(rect.Top))
			{
				return CoversLine(rect.Bottom);
			}
			return true;
		}

		/// <summary>
		/// Walks from the span at or just before (X1, Y1), moving starts and ends through
		/// GeometryHelper.UpdatePosition, and returns true if any point changed. When Y2 is 0 it
		/// stops at the first span starting on a later line than Y1.
		/// </summary>
		public virtual bool UpdateInRange(int X1, int Y1, int X2, int Y2, bool exclusive)
		{
			bool result = false;
			Point point = new Point(X1, Y1);
			if (!FindSorted(point, out var index, FCompare2))
			{
				index--;
			}
			for (int i = Math.Max(index, 0); i < Count; i++)
			{
				TagSpan obj = (TagSpan)this[i];
				point = obj.Start;
				Point p = obj.End;
				if (Y2 == 0 && point.Y > Y1)
				{
					break;
				}
				Point b = obj.Start;
				// An empty span moves as one point: its end follows the new start and is not
				// updated again.
				bool flag = b.Equals(obj.End);
				if (GeometryHelper.UpdatePosition(X1, Y1, X2, Y2, ref point, !exclusive && obj.Text != "" && obj.Enabled))
				{
					obj.Start = point;
					if (flag)
					{
						obj.End = point;
					}
					result = true;
				}
				if (flag)
				{
					continue;
				}
				// This flag is the exact negation of the start's flag: exclusive, empty text or
				// disabled.
				if (GeometryHelper.UpdatePosition(X1, Y1, X2, Y2, ref p, !(!exclusive && !(obj.Text == "")) || !obj.Enabled))
				{
					obj.End = p;
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Removes spans that start in rect and whose end lies in it or equals its bottom-right
		/// corner; returns true if any was removed.
		/// </summary>
		public virtual bool RemoveCovered(Rectangle rect)
		{
			bool result = false;
			if (FindSorted(new Point(rect.Right, rect.Bottom), out var index, FCompare2))
			{
				index++;
			}
			// Going backwards keeps RemoveAt from shifting unvisited spans; the walk ends at a
			// span starting above rect.Top.
			for (int num = Math.Min(index, Count - 1); num >= 0; num--)
			{
				CellRange a = (CellRange)this[num];
				if (a.Start.Y < rect.Top)
				{
					break;
				}
				if (GeometryHelper.InsideRect(a.Start, rect))
				{
					if (!GeometryHelper.InsideRect(a.End, rect, true) && !a.End.Equals(new Point(rect.Right, rect.Bottom)))
					{
						continue;
					}
					RemoveAt(num);
					result = true;
				}
			}
			return result;
		}

		public int FindFirstActive()
		{
			for (int i = 0; i < Count; i++)
			{
				TagSpan obj = (TagSpan)this[i];
				if (obj.Text != "" && obj.Enabled)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Searches forward, then wraps from 0, for an active span whose text differs from span i
		/// and appears there first; returns i if there is none. For texts [a, b, a, c] and i = 1,
		/// index 2 repeats a, so 3 is returned.
		/// </summary>
		public int FindNextMatch(int i)
		{
			TagSpan tagSpan = (TagSpan)this[i];
			for (int j = i + 1; j < Count; j++)
			{
				TagSpan tagSpan2 = (TagSpan)this[j];
				if (tagSpan2.Text != "" && tagSpan2.Text != tagSpan.Text && tagSpan2.Enabled && IsFirstOfText(j))
				{
					return j;
				}
			}
			for (int k = 0; k < i; k++)
			{
				TagSpan tagSpan3 = (TagSpan)this[k];
				if (tagSpan3.Text != "" && tagSpan3.Enabled && tagSpan3.Text != tagSpan.Text && IsFirstOfText(k))
				{
					return k;
				}
			}
			return i;
		}

		/// <summary>
		/// Mirror of FindNextMatch, searching backward and then wrapping down from the end.
		/// </summary>
		public int FindPreviousMatch(int i)
		{
			TagSpan tagSpan = (TagSpan)this[i];
			for (int num = i - 1; num >= 0; num--)
			{
				TagSpan tagSpan2 = (TagSpan)this[num];
				if (tagSpan2.Text != "" && tagSpan2.Text != tagSpan.Text && tagSpan2.Enabled && IsFirstOfText(num))
				{
					return num;
				}
			}
			int num2 = Count - 1;
			while (num2 > i)
			{
				TagSpan tagSpan3 = (TagSpan)this[num2];
				if (tagSpan3.Text != "" && tagSpan3.Enabled && tagSpan3.Text != tagSpan.Text && IsFirstOfText(num2))
				{
					return num2;
				}
				num2--;
			}
			return i;
		}

		public bool ContainsSpan(CellRange item)
		{
			int num = IndexOf(item);
			if (num >= 0)
			{
				return IsFirstOfText(num);
			}
			return false;
		}

		public bool IsFirstOfText(int i)
		{
			TagSpan tagSpan = (TagSpan)this[i];
			for (int num = i - 1; num >= 0; num--)
			{
				if (((TagSpan)this[num]).Text == tagSpan.Text)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// An exact start match returns true. Otherwise, unless exclusive, index steps back one and
		/// true is returned if the point lies within that span, ends included; a false result still
		/// leaves index lowered.
		/// </summary>
		public bool LocateAt(Point point, bool exclusive, out int index)
		{
			bool result = FindSorted(point, out index, FCompare2);
			if (!exclusive && !result)
			{
				index--;
				if (index >= 0 && index < Count)
				{
					CellRange a = this[index] as CellRange;
					if ((a.Start.Y < point.Y || (a.Start.Y == point.Y && a.Start.X <= point.X)) && (a.End.Y > point.Y || (a.End.Y == point.Y && a.End.X >= point.X)))
					{
						return true;
					}
				}
			}
			return result;
		}

		public override void Sort()
		{
			Sort(FCompare1);
		}

		private class PointKeyComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				Point point = ((CellRange)x).Start;
				Point point2 = (Point)y;
				int num = point.Y - point2.Y;
				if (num == 0)
				{
					num = point.X - point2.X;
				}
				return num;
			}
		}

		private class SpanPositionComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				Point point = ((CellRange)x).Start;
				Point point2 = ((CellRange)y).Start;
				int num = point.Y - point2.Y;
				if (num == 0)
				{
					num = point.X - point2.X;
				}
				return num;
			}
		}
	}
}
