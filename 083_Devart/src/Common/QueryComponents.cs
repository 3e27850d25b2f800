/*
 * SelectColumn gives a parsed query element its position in the source text, with -1 meaning no
 * position, plus a modified flag. A SpanTracker is owned by a collection of such elements. It
 * turns each removed element into a range of text to delete and keeps these ranges in order of
 * removal.
 */
using System.Collections;

namespace Devart.Common
{
	internal class SelectColumn
	{
		internal int Start = -1;
		internal int End = -1;
		private bool _modified = false;

		public SelectColumn()
		{
		}

		internal void MarkModified()
		{
			_modified = true;
		}

		internal void MarkUnmodified()
		{
			_modified = false;
		}

		internal void Shift(int offset)
		{
			if (Start != -1)
				Start += offset;
			if (End != -1)
				End += offset;
		}

		internal virtual string Format(string spaceStr)
		{
			return ToString();
		}

		internal int GetLength()
		{
			// End is inclusive, so Start 10 and End 14 give 5. An element with no position, or one
			// marked modified, reports the length of its formatted text instead.
			if (IsResolved())
				return End - Start + 1;
			else
				return ToString().Length;
		}

		internal bool IsResolved()
		{
			return !_modified && HasStart();
		}

		internal bool HasStart()
		{
			return Start != -1;
		}

		internal bool IsOpenEnded()
		{
			return Start != -1 && End == -1;
		}
	}

	internal sealed class SpanTracker
	{
		private string _prefix;
		private readonly IList _items;
		private readonly ArrayList _spans = new ArrayList();
		private readonly SelectColumn _pending = new SelectColumn();

		public SpanTracker(IList items, string prefix)
		{
			_items = items;
			_prefix = prefix;
		}

		public IList GetItems()
		{
			return _items;
		}

		public SelectColumn GetPending()
		{
			return _pending;
		}

		public IList GetSpans()
		{
			return _spans;
		}

		public string GetPrefix()
		{
			return _prefix;
		}

		public void ClearPrefix()
		{
			_prefix = string.Empty;
		}

		public void AddSpan(int index)
		{
			// An element added after parsing has no position and no source text, so nothing is
			// recorded for it.
			if (!((SelectColumn)_items[index]).HasStart())
				return;

			SelectColumn span = new SelectColumn();
			int next = -1;
			int prev = -1;
			for (int i = index + 1; i < _items.Count; i++)
			{
				if (((SelectColumn)_items[i]).HasStart())
				{
					next = i;
					break;
				}
			}
			for (int i = index - 1; i > -1; i--)
			{
				if (((SelectColumn)_items[i]).HasStart())
				{
					prev = i;
					break;
				}
			}
			// Take items at 0..5, 8..12 and 15..20. Removing index 1 gives 8..15. Removing index 2
			// gives 13..21, starting after the previous item's end. A lone item at 0..5 gives
			// 0..6.
			if (next != -1)
			{
				span.Start = ((SelectColumn)_items[index]).Start;
				span.End = ((SelectColumn)_items[next]).Start;
			}
			else if (prev != -1)
			{
				span.Start = ((SelectColumn)_items[prev]).End + 1;
				span.End = ((SelectColumn)_items[index]).End + 1;
			}
			else
			{
				span.Start = ((SelectColumn)_items[index]).Start;
				span.End = ((SelectColumn)_items[index]).End + 1;
			}

			_spans.Add(span);
		}
	}
}
