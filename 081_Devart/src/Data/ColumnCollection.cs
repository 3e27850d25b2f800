/*
 * Holds data loader columns and exposes them as Column through typed indexers, by position or by
 * name.
 */
extern alias SH;
using Devart.Common;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Data
{
	/// <summary>
	/// A collection of data loader columns.
	/// </summary>
	[ListBindable(false)]
	internal class ColumnCollection : DataLoaderColumnCollection
	{
#pragma warning disable 1591
		public new Column this[int i]
#pragma warning restore 1591
		{
			get { return (Column)GetColumn(i); }
			set { SetColumn(i, value); }
		}

#pragma warning disable 1591
		public new Column this[string columnName]
#pragma warning restore 1591
		{
			get { return (Column)GetColumn(columnName); }
			set { SetColumn(columnName, value); }
		}

		/// <summary>
		/// Builds a Column from the given type and sizes and returns the position reported by Add.
		/// </summary>
		public int AddColumn(string columnName, DbType dbType, int size, int precision, int scale)
		{
			Column column = new Column(columnName, dbType, size, precision, scale);
			return Add(column);
		}

		public ColumnCollection()
		{
		}
	}
}
