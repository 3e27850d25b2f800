/*
 * Holds the table references of a parsed query as QualifiedName items, in the same way as the
 * select-list collection. The CreateName overloads build and append names, quoting each part with
 * the parser's quote strings when asked. Each removal feeds a SpanTracker, so the source ranges of
 * deleted references can be cut from the text. The tracker casts items to SelectColumn when it
 * records a span, so each stored item must be castable to it.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Devart.Common
{
	[ListBindable(false)]
	internal sealed class ObjectRefCollection : CollectionBase
	{
		private SpanTracker _spanTracker;
		private SqlParserBase _separator;

		internal ObjectRefCollection(SqlParserBase separator, string type)
		{
			_spanTracker = new SpanTracker(this, type);
			_separator = separator;
		}

		public QualifiedName this[int index]
		{
			get { return (QualifiedName)List[index]; }

			set
			{
				// Keeping the old Start and End lets a replacement be written over the original
				// text range. MarkModified makes it format from its own contents.
				QualifiedName tmp = (QualifiedName)List[index];
				if (tmp.Start != -1)
				{
					value.Start = tmp.Start;
					value.End = tmp.End;
					value.MarkModified();
				}
				List[index] = value;
			}
		}

		public QualifiedName CreateName(string name)
		{
			QualifiedName tmpValue = new QualifiedName(name);
			AddItem(tmpValue);

			return tmpValue;
		}

		public QualifiedName CreateName(string name, bool quoted)
		{
			QualifiedName tmpValue = new QualifiedName(quoted ? Quote(name) : name);
			AddItem(tmpValue);

			return tmpValue;
		}

		public QualifiedName CreateName(string schema, string table, string alias)
		{
			QualifiedName tmpValue = new QualifiedName(schema, table, alias);
			AddItem(tmpValue);

			return tmpValue;
		}

		/// <summary>
		/// Each part is wrapped as BeginQuote + part + EndQuote. For example, with quote strings [
		/// and ], schema dbo becomes [dbo].
		/// </summary>
		public QualifiedName CreateName(string schema, string table, string alias, bool quoted)
		{
			QualifiedName tmpValue = new QualifiedName(quoted ? Quote(schema) : schema, quoted ? Quote(table) : table, quoted ? Quote(alias) : alias);
			AddItem(tmpValue);

			return tmpValue;
		}

		public QualifiedName CreateName(string catalog, string schema, string table, string alias)
		{
			QualifiedName tmpValue = new QualifiedName(catalog, schema, table, alias);
			AddItem(tmpValue);

			return tmpValue;
		}

		public QualifiedName CreateName(string catalog, string schema, string table, string alias, bool quoted)
		{
			QualifiedName tmpValue = new QualifiedName(quoted ? Quote(catalog) : catalog, quoted ? Quote(schema) : schema, quoted ? Quote(table) : table, quoted ? Quote(alias) : alias);
			AddItem(tmpValue);

			return tmpValue;
		}

		public int AddItem(QualifiedName column)
		{
			return List.Add(column);
		}

		public void InsertItem(int index, QualifiedName column)
		{
			List.Insert(index, column);
		}

		public int IndexOfItem(QualifiedName column)
		{
			return List.IndexOf(column);
		}

		public bool ContainsItem(QualifiedName column)
		{
			return List.Contains(column);
		}

		#region members
		
		public void RemoveItem(QualifiedName value)
		{
			// An item that is not in the list yields index -1, and RemoveAt throws
			// ArgumentOutOfRangeException.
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
			// Clearing item by item lets each removal record its span.
			while (Count > 0)
				RemoveAt(0);
		}

		public void CopyItemsTo(QualifiedName[] array, int index)
		{
			List.CopyTo(array, index);
		}

		internal void AddRange(ICollection value)
		{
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
