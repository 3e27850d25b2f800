/*
 * Holds side data for a list of positioned parts: a caption, a bounds clause and a list of text
 * spans. AppendSpan works out the span that one item occupies, including the gap to a neighbour,
 * and adds it to the ranges, so it must run while the item is still in the list.
 */
using System.Collections;

namespace Devart.Common
{
	internal sealed class PartList
	{
		private string caption;

		private readonly IList items;

		private readonly ArrayList ranges = new ArrayList();

		private readonly PositionedClause bounds = new PositionedClause();

		public PartList(IList items, string caption)
		{
			this.items = items;
			this.caption = caption;
		}

		public IList Items()
		{
			return this.items;
		}

		public PositionedClause Bounds()
		{
			return this.bounds;
		}

		public IList Ranges()
		{
			return this.ranges;
		}

		public string Caption()
		{
			return this.caption;
		}

		public void ClearCaption()
		{
			this.caption = string.Empty;
		}

		/// <summary>
		/// Unpositioned items add nothing. If a later item is positioned, the span runs from this
		/// start to that item's start; otherwise it runs from just past the previous positioned end
		/// to one past this end, or from this start to one past this end if there is no such
		/// neighbour. Example: previous at 0–4 and this item at 6–10 gives 5–11.
		/// </summary>
		public void AppendSpan(int index)
		{
			if (!((PositionedClause)this.items[index]).IsPositioned())
			{
				return;
			}
			PositionedClause span = new PositionedClause();
			int next = -1;
			int previous = -1;
			for (int i = index + 1; i < this.items.Count; i++)
			{
				if (((PositionedClause)this.items[i]).IsPositioned())
				{
					next = i;
					break;
				}
			}
			for (int i = index - 1; i > -1; i--)
			{
				if (((PositionedClause)this.items[i]).IsPositioned())
				{
					previous = i;
					break;
				}
			}
			if (next != -1)
			{
				span.StartIndex = ((PositionedClause)this.items[index]).StartIndex;
				span.EndIndex = ((PositionedClause)this.items[next]).StartIndex;
			}
			else if (previous != -1)
			{
				span.StartIndex = ((PositionedClause)this.items[previous]).EndIndex + 1;
				span.EndIndex = ((PositionedClause)this.items[index]).EndIndex + 1;
			}
			else
			{
				span.StartIndex = ((PositionedClause)this.items[index]).StartIndex;
				span.EndIndex = ((PositionedClause)this.items[index]).EndIndex + 1;
			}
			this.ranges.Add(span);
		}
	}
}
