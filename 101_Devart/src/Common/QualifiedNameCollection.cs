/*
 * Keeps an ordered list of QualifiedName items, together with a PartList helper built over the
 * same collection and text. The Add methods build a name, optionally wrap its parts in the quote
 * characters from QuoteOptions, and append it through AddItem. Removals, including Clear, go
 * through OnRemove so the helper is told the index of each removed item. Replacing an item by
 * index carries its text position over to the new item.
 */
namespace Devart.Common
{
	#region ЛЙБЫ

	using System;
	using System.Collections;
	using System.ComponentModel;

	using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
	using Microsoft.SqlServer.Dts.Design;
	using Microsoft.SqlServer.Dts.Runtime;
	using Microsoft.SqlServer.Dts.Runtime.Wrapper;
	using Microsoft.SqlServer.Dts;
	using Microsoft.SqlServer.Dts.Pipeline;

	#endregion


	/// <summary>
	/// ListBindable(false) keeps designers from offering this list as a data-binding source.
	/// </summary>
	[ListBindable(false)]
	internal sealed class QualifiedNameCollection : CollectionBase, IList, ICollection, IEnumerable
	{
		// Поля
		private PartList helper;
		private QuoteOptions quoteOptions;

		// Методы
		internal QualifiedNameCollection(QuoteOptions options, string text)
		{
			helper = new PartList(this, text);
			quoteOptions = options;
		}

		#region this[int index]
		public QualifiedName this[int index]
		{
			get
			{
				return (QualifiedName)List[index];
			}
			set
			{
				QualifiedName qualifiedName = (QualifiedName)List[index];
				int num = qualifiedName.StartIndex;
				if (num != -1)
				{
					// A replaced item with a start index other than -1 has a place in the text, so
					// the new item takes over its start and end and is invalidated; an item at -1
					// hands on nothing.
					value.StartIndex = num;
					value.EndIndex = qualifiedName.EndIndex;
					value.Invalidate();
				}
				List[index] = value;
			}
		}
		#endregion

		#region AddName(string name)
		public QualifiedName AddName(string name)
		{
			QualifiedName qualifiedName = new QualifiedName(name);
			this.AddItem(qualifiedName);
			return qualifiedName;
		}

		#endregion
		#region AddNameQuoted(string name, bool quote)

		public QualifiedName AddNameQuoted(string name, bool quote)
		{
			// Quoting wraps the whole string, so a dotted "dbo.t" with quotes [ and ] becomes
			// "[dbo.t]", not "[dbo].[t]".
			QualifiedName qualifiedName = new QualifiedName((quote ? this.Quote(name) : name));
			this.AddItem(qualifiedName);
			return qualifiedName;
		}

		#endregion
		#region AddDatabaseName(string database, string name, string alias)

		public QualifiedName AddDatabaseName(string database, string name, string alias)
		{
			QualifiedName qualifiedName = new QualifiedName(database, name, alias);
			this.AddItem(qualifiedName);
			return qualifiedName;
		}

		#endregion
		#region AddDatabaseNameQuoted(string database, string name, string alias, bool quote)

		public QualifiedName AddDatabaseNameQuoted(string database, string name, string alias, bool quote)
		{
			// With quote set, the name and every other part that is not null or empty are wrapped.
			QualifiedName qualifiedName = new QualifiedName((quote && !string.IsNullOrEmpty(database) ? this.Quote(database) : database), (quote ? this.Quote(name) : name), (quote && !string.IsNullOrEmpty(alias) ? this.Quote(alias) : alias));
			this.AddItem(qualifiedName);
			return qualifiedName;
		}

		#endregion
		#region AddFullName(string server, string database, string name, string alias)

		public QualifiedName AddFullName(string server, string database, string name, string alias)
		{
			QualifiedName qualifiedName = new QualifiedName(server, database, name, alias);
			this.AddItem(qualifiedName);
			return qualifiedName;
		}

		#endregion
		#region AddFullNameQuoted(string server, string database, string name, string alias, bool quote)

		public QualifiedName AddFullNameQuoted(string server, string database, string name, string alias, bool quote)
		{
			// With quotes [ and ], server "" stays empty while name "n" becomes "[n]". A null name
			// still becomes "[]", since string concatenation treats null as empty.
			QualifiedName qualifiedName = new QualifiedName((quote && !string.IsNullOrEmpty(server) ? this.Quote(server) : server), (quote && !string.IsNullOrEmpty(database) ? this.Quote(database) : database), (quote ? this.Quote(name) : name), (quote && !string.IsNullOrEmpty(alias) ? this.Quote(alias) : alias));
			this.AddItem(qualifiedName);
			return qualifiedName;
		}

		#endregion

		#region AddItem(QualifiedName item)
		public int AddItem(QualifiedName item)
		{
			return List.Add(item);
		}
		#endregion
		#region InsertAt(int index, QualifiedName item)
		public void InsertAt(int index, QualifiedName item)
		{
			List.Insert(index, item);
		}
		#endregion
		#region IndexOf(QualifiedName item)
		public int IndexOf(QualifiedName item)
		{
			return List.IndexOf(item);
		}
		#endregion
		#region ContainsItem(QualifiedName item)
		public bool ContainsItem(QualifiedName item)
		{
			return List.Contains(item);
		}
		#endregion
		#region RemoveItem(QualifiedName item)
		public void RemoveItem(QualifiedName item)
		{
			// IndexOf gives -1 for an item that is not in the list, and RemoveAt then throws
			// ArgumentOutOfRangeException.
			RemoveAt(this.IndexOf(item));
		}
		#endregion

		#region OnRemove(int index, object value)
		protected override void OnRemove(int index, object value)
		{
			// CollectionBase calls this before the item leaves the list, so Count 1 means the last
			// item is being removed and the helper's bounds are invalidated too.
			if (Count == 1)
			{
				Helper.Bounds().Invalidate();
			}
			Helper.AppendSpan(index);
		}
		#endregion
		#region OnClear()
		protected override void OnClear()
		{
			// Removing items one at a time runs OnRemove for each of them, so the helper sees
			// every index, always 0 here; the base Clear then finds an empty list.
			while (Count > 0)
			{
				RemoveAt(0);
			}
		}
		#endregion

		public void CopyItemsTo(QualifiedName[] array, int index)
		{
			List.CopyTo(array, index);
		}

		internal void AppendRange(ICollection items)
		{
			// Adding to InnerList skips the OnInsert and OnValidate hooks of CollectionBase, and
			// the items are not cast or checked here.
			InnerList.AddRange(items);
		}

		#region Quote(string name)
		private string Quote(string name)
		{
			return (quoteOptions.LeftQuote + name) + quoteOptions.RightQuote;
		}
		#endregion

		#region Helper
		internal PartList Helper
		{
			get
			{
				return helper;
			}
		}

		#endregion
	}
}
