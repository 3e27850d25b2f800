/*
 * List of LineEntry tokens ordered by start point, row first and then column, with comparers for
 * sorting and for lookups by Point. EditRange and RemoveInside adjust or drop tokens around an
 * edit, starting at the lookup index and walking only as far as that ordering allows, and
 * TryFindToken finds a token by exact start or by containment. The list must be kept in this
 * order, for example through Sort, for those walks to be correct.
 */
using System;
using System.Collections;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	internal class TokenList : GeometryHelper
	{
		private class TokenStartComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				Point pt = ((LineEntry)x).GetStart();
				Point point = ((LineEntry)y).GetStart();
				int num = pt.Y - point.Y;
				if (num == 0)
				{
					num = pt.X - point.X;
				}
				return num;
			}
		}
		private class PointTokenComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				Point pt = ((LineEntry)x).GetStart();
				Point point = (Point)y;
				int num = pt.Y - point.Y;
				if (num == 0)
				{
					num = pt.X - point.X;
				}
				return num;
			}
		}
		
		private IComparer startComparer;
		
		private IComparer pointComparer;
		public TokenList() : base() {
			this.startComparer = new TokenStartComparer();
			this.pointComparer = new PointTokenComparer();
		}

		/// <summary>
		/// If no token starts exactly at the edit point, the index steps back one so a token
		/// starting earlier is also adjusted. Start and end each pass through GeometryHelper.a, and
		/// a change to either makes the result true. With lineDelta 0 the walk stops at the first
		/// token starting on a later line.
		/// </summary>
		public virtual bool EditRange(int column, int line, int columnDelta, int lineDelta)
		{
			bool result = false;
			Point point = new Point(column, line);
			int num;
			if (!base.ftv(point, out num, this.pointComparer))
			{
				num--;
			}
			for (int i = Math.Max(num, 0); i < this.Count; i++)
			{
				LineEntry entry = (LineEntry)this[i];
				point = entry.GetStart();
				Point pt = entry.GetSpan().bv();
				if (lineDelta == 0 && point.Y > line)
				{
					break;
				}
				if (GeometryHelper.a(column, line, columnDelta, lineDelta, ref point, false))
				{
					entry.SetStart(point);
					result = true;
				}
				if (GeometryHelper.a(column, line, columnDelta, lineDelta, ref pt, true))
				{
					entry.GetSpan().bw(pt);
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Starts at the lookup index for the bottom-right corner, one past it when a token starts
		/// exactly there, clamped to the last token, and walks back until a token starts above
		/// bounds.Top; a token is removed when both its start and end pass the GeometryHelper.a
		/// tests.
		/// </summary>
		public virtual bool RemoveInside(Rectangle bounds)
		{
			bool result = false;
			int num;
			if (base.ftv(new Point(bounds.Right, bounds.Bottom), out num, this.pointComparer))
			{
				num++;
			}
			for (int i = Math.Min(num, this.Count - 1); i >= 0; i--)
			{
				LineEntry entry = (LineEntry)this[i];
				if (entry.GetStart().Y < bounds.Top)
				{
					break;
				}
				if (GeometryHelper.a(entry.GetStart(), bounds) && GeometryHelper.a(entry.GetSpan().bv(), bounds, true))
				{
					this.RemoveAt(i);
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Sorts by start row and then column, the order every lookup here assumes.
		/// </summary>
		public override void Sort()
		{
			base.Sort(this.startComparer);
		}
		/// <summary>
		/// With exact false and no token starting at position, the preceding token is accepted if
		/// position lies between its start and end, inclusive. Example: a token from (2, 5) to (9,
		/// 5) matches (4, 5). On a miss index keeps the decremented value.
		/// </summary>
		public bool TryFindToken(Point position, bool exact, out int index)
		{
			bool result = base.ftv(position, out index, this.pointComparer);
			if (!exact && !result)
			{
				index -= 1;
				if (index >= 0 && index < this.Count)
				{
					LineEntry entry = this[index] as LineEntry;
					if (entry.GetStart().Y < position.Y || (entry.GetStart().Y == position.Y && entry.GetStart().X <= position.X))
					{
						if (entry.GetSpan().bv().Y > position.Y || (entry.GetSpan().bv().Y == position.Y && entry.GetSpan().bv().X >= position.X))
						{
							return true;
						}
					}
				}
			}
			return result;
		}
	}
}
