/*
 * A list of SqlStatement objects built on CollectionBase, where each method forwards to the inner
 * List. GetItem casts, so an item of another type put in through the IList interface makes it
 * throw InvalidCastException.
 */
using System;

namespace Devart.Common
{
	internal class StatementCollection : System.Collections.CollectionBase
	{
		public SqlStatement GetItem(int index)
		{
			return (SqlStatement) base.List[index];
		}

		public void SetItem(int index, SqlStatement value)
		{
			base.List[index] = value;
		}

		public int Add(SqlStatement value)
		{
			return base.List.Add(value);
		}

		public void Insert(int index, SqlStatement value)
		{
			base.List.Insert(index, value);
		}

		public int IndexOf(SqlStatement value)
		{
			return base.List.IndexOf(value);
		}

		public bool Contains(SqlStatement value)
		{
			return base.List.Contains(value);
		}

		public void Remove(SqlStatement value)
		{
			base.List.Remove(value);
		}

		public void CopyTo(SqlStatement[] array, int index)
		{
			base.List.CopyTo(array,index);
		}
	}
}
