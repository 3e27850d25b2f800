/*
 * Holds the select-list items of a parsed query and records where each removed item sat in the
 * source text. The CreateName overloads build items, optionally wrapping each part in the parser's
 * quote strings, and append them. Replacing or removing an item goes through CollectionBase hooks
 * that keep track of its parsed position. The indexer carries the old Start and End over to the
 * new item. OnRemove asks the shared SpanTracker to log the range of text to delete.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Devart.Common
{
	[ListBindable(false)]
	internal sealed class ObjectNameCollection : CollectionBase
	{
		private SqlParserBase _separator;
		private SpanTracker _spanTracker;
		private readonly bool _isUnion;

		internal ObjectNameCollection(SqlParserBase separator, string type, bool isUnion)
		{
			// The type string becomes the tracker's prefix.
			_spanTracker = new SpanTracker(this, type);
			_isUnion = isUnion;
			_separator = separator;
		}

		public SelectItem this[int index]
		{
			get { return (SelectItem)List[index]; }

			set
			{
				SelectItem tmp = (SelectItem)List[index];
				// A replacement inherits the old item's text range and is marked modified. Its
				// IsResolved then turns false, and its length comes from its formatted text.
				if (tmp.Start != -1)
				{
					value.Start = tmp.Start;
					value.End = tmp.End;
					value.MarkModified();
				}
				List[index] = value;
			}
		}
		
		public SelectItem CreateName(string column)
		{
			SelectItem tmpValue = new SelectItem(column);
			AddItem(tmpValue);

			return tmpValue;
		}

		public SelectItem CreateName(string column, bool quoted)
		{
			SelectItem tmpValue = new SelectItem(quoted ? Quote(column) : column);
			AddItem(tmpValue);

			return tmpValue;
		}

		public SelectItem CreateName(string schema, string table, string column, string alias)
		{
			SelectItem tmpValue = new SelectItem(schema, table, column, alias);
			AddItem(tmpValue);

			return tmpValue;
		}

		public SelectItem CreateName(string schema, string table, string column, string alias, bool quoted)
		{
			SelectItem tmpValue = new SelectItem(quoted ? Quote(schema) : schema, quoted ? Quote(table) : table, quoted ? Quote(column) : column, quoted ? Quote(alias) : alias);
			AddItem(tmpValue);

			return tmpValue;
		}
		
		public SelectItem CreateName(string catalog, string schema, string table, string column, string alias)
		{
			SelectItem tmpValue = new SelectItem(catalog, schema, table, column, alias);
			AddItem(tmpValue);

			return tmpValue;
		}

		public SelectItem CreateName(string catalog, string schema, string table, string column, string alias, bool quoted)
		{
			SelectItem tmpValue = new SelectItem(quoted ? Quote(catalog) : catalog, quoted ? Quote(schema) : schema, quoted ? Quote(table) : table, quoted ? Quote(column) : column, quoted ? Quote(alias) : alias);
			AddItem(tmpValue);

			return tmpValue;
		}

		public int AddItem(SelectItem column)
		{
			return List.Add(column);
		}

		public void InsertItem(int index, SelectItem column)
		{
			List.Insert(index, column);
		}
		
		public int IndexOfItem(SelectItem column)
		{
			return List.IndexOf(column);
		}

		public bool ContainsItem(SelectItem column)
		{
			return List.Contains(column);
		}

		/// <summary>
		/// Works out the text range that removing the item at index would cover, and appends it to
		/// colSort. Take three parsed items at 0..5, 8..12 and 15..20. Index 0 gives 0..8, reaching
		/// up to the next item's start. Index 2 is at the last positioned item, so it gives 12..20,
		/// starting from the previous item's end.
		/// </summary>
		internal static void AppendSpan(IList owner, IList colSort, int index)
		{
			SelectColumn tmp = new SelectColumn();
			int countClause = owner.Count;
			for (int i = owner.Count - 1; i > -1; i--)
			{
				if (((SelectColumn)owner[i]).HasStart())
				{
					countClause = i;
					break;
				}
			}
			if (index < countClause && (index + 1) < owner.Count)
			{
				tmp.Start = ((SelectColumn)owner[index]).Start;
				tmp.End = ((SelectColumn)owner[index + 1]).Start;
			}
			else if (index > 0)
			{
				tmp.Start = ((SelectColumn)owner[index - 1]).End;
				tmp.End = ((SelectColumn)owner[index]).End;
			}
			else
			{
				tmp.Start = ((SelectColumn)owner[index]).Start;
				tmp.End = ((SelectColumn)owner[index]).End;
			}

			colSort.Add(tmp);
		}
		
		#region members

		public void RemoveItem(SelectItem value)
		{
			// IndexOfItem returns -1 for an item that is not in the list, and
			// CollectionBase.RemoveAt then throws ArgumentOutOfRangeException.
			RemoveAt(IndexOfItem(value));
		}

		protected override void OnRemove(int index, object value)
		{
			// Count still includes the item being removed, so 1 means the list is about to become
			// empty.
			if (Count == 1)
				GetSpans().GetPending().MarkModified();
			
			GetSpans().AddSpan(index);
		}

		protected override void OnClear()
		{
			// Removing items one at a time runs OnRemove for each of them, so every parsed range
			// gets logged.
			while (Count > 0)
				RemoveAt(0);
		}

		public void CopyItemsTo(SelectItem[] array, int index)
		{
			List.CopyTo(array, index);
		}

		internal void AddRange(ICollection value)
		{
			// Adding straight to InnerList skips the CollectionBase insert hooks.
			InnerList.AddRange(value);
		}

		private string Quote(string item)
		{
			return _separator.BeginQuote + item + _separator.EndQuote;
		}

		internal SpanTracker GetSpans()
		{
			return _spanTracker;
		}
			
		#endregion		
	}
}
