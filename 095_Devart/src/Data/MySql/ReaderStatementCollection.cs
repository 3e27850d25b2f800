/*
 * Adds ReaderSqlStatement overloads over the same inner list that StatementCollection uses. The
 * getter is named GetItem2 because C# cannot overload the base GetItem(int) by return type alone.
 * It casts, so a plain SqlStatement added through the base methods makes it throw
 * InvalidCastException.
 */
using System;
using Devart.Common;

namespace Devart.Data.MySql
{
	internal class ReaderStatementCollection : StatementCollection
	{
		public ReaderSqlStatement GetItem2(int index)
		{
			return (ReaderSqlStatement) base.List[index];
		}

		public void SetItem(int index, ReaderSqlStatement value)
		{
			base.List[index] = value;
		}

		public int Add(ReaderSqlStatement value)
		{
			return base.List.Add(value);
		}

		public void Insert(int index, ReaderSqlStatement value)
		{
			base.List.Insert(index, value);
		}

		public int IndexOf(ReaderSqlStatement value)
		{
			return base.List.IndexOf(value);
		}

		public bool Contains(ReaderSqlStatement value)
		{
			return base.List.Contains(value);
		}

		public void Remove(ReaderSqlStatement value)
		{
			base.List.Remove(value);
		}

		public void CopyTo(ReaderSqlStatement[] array, int index)
		{
			base.List.CopyTo(array,index);
		}
	}
}
