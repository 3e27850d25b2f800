/*
 * Holds a composite type's PgSqlColumn entries in insertion order and finds them by position or by
 * name, ignoring case.
 */
using System;
using System.Collections;

namespace Devart.Data.PostgreSql
{
	internal sealed class ColumnCollection : CollectionBase
	{
		internal ColumnCollection()
		{
		}

		/// <summary>
		/// Throws InvalidOperationException when neither the name nor its upper-case form matches,
		/// where FindColumn returns null.
		/// </summary>
		public PgSqlColumn this[string name]
		{
			get
			{
				PgSqlColumn column = this.FindColumn(name);
				if (column == null)
				{
					column = this.FindColumn(name.ToUpper());
				}
				if (column == null)
				{
					throw new InvalidOperationException();
				}
				return column;
			}
		}

		/// <summary>
		/// Linear scan in which the first column whose name matches under current-culture,
		/// case-insensitive comparison wins.
		/// </summary>
		internal PgSqlColumn FindColumn(string name)
		{
			PgSqlColumn result;
			foreach (PgSqlColumn column in base.InnerList)
			{
				if (string.Compare(column.ColumnName, name, StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					result = column;
					return result;
				}
			}
			result = null;
			return result;
		}

		internal void Add(PgSqlColumn column)
		{
			base.InnerList.Add(column);
		}

		public PgSqlColumn this[int index]
		{
			get
			{
				return (PgSqlColumn)base.InnerList[index];
			}
		}
	}
}
