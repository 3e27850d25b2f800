/*
 * Column collection for the loader. It adds typed indexers and AddColumn shortcuts that build a
 * ColumnDefinition and add it. It also holds an optional expression string whose type description
 * is resolved lazily and cached until the expression changes.
 */
using System;
using Devart.Data.Oracle;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Devart.Common;

namespace Devart.Data.Oracle
{
	[ListBindable(false)]
	internal class LoaderColumnCollection : ColumnCollectionBase
	{
		internal IntPtr handle;
		internal int count;
		internal int flags;
		internal HandleRef handleRef;
		private string expression;
		private OracleTypeInfo typeInfo;

		/// <summary>
		/// Assigning a different value drops the cached type info, so the next ResolveExpression
		/// call resolves it again; assigning the same value keeps the cache.
		/// </summary>
		internal string Expression
		{
			get
			{
				return this.expression;
			}
			set
			{
				if (this.expression != value)
				{
					this.expression = value;
					this.typeInfo = null;
				}
			}
		}
		/// <summary>
		/// Returns the cached type info when present. Otherwise it resolves a non-empty expression
		/// through OracleTypeInfo.a with the connection's session and caches the result. With a
		/// null or empty expression and nothing cached, it returns null and resolves nothing.
		/// </summary>
		internal OracleTypeInfo ResolveExpression(OracleConnection connection)
		{
			if (this.typeInfo != null)
			{
				return this.typeInfo;
			}
			if (this.expression != null && this.expression != "")
			{
				this.typeInfo = OracleTypeInfo.a(this.expression, connection.GetSession());
			}
			return this.typeInfo;
		}
		public ColumnDefinition this[int index]
		{
			get
			{
				return (ColumnDefinition)this.List[index];
			}
			set
			{
				this.List[index] = value;
			}
		}
		public ColumnDefinition this[string name]
		{
			get
			{
				return (ColumnDefinition)this.GetItem(name);
			}
			set
			{
				base.SetItem(name, value);
			}
		}
		/// <summary>
		/// The shorter overloads fill size, precision and scale with 0 and the date format with an
		/// empty string; every overload returns what Add returns for the new column.
		/// </summary>
		public int AddColumn(string name, OracleDbType dbType)
		{
			return this.AddColumn(name, dbType, 0, 0, 0, "");
		}
		public int AddColumn(string name, OracleDbType dbType, int size)
		{
			return this.AddColumn(name, dbType, size, 0, 0, "");
		}
		public int AddColumn(string name, OracleDbType dbType, int precision, int scale)
		{
			return this.AddColumn(name, dbType, 0, precision, scale, "");
		}
		public int AddColumn(string name, OracleDbType dbType, int size, int precision, int scale, string dateFormat)
		{
			ColumnDefinition column = new ColumnDefinition(name, dbType, size, precision, scale, dateFormat);
			return this.Add(column);
		}
	}
}
