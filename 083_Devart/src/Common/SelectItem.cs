/*
 * Describes one select-list entry, either as a dotted name made of catalog, schema, table and
 * column, or as a free expression, each with an optional alias. Every setter marks the item
 * modified, so it is later written from Format output rather than its original source range.
 * Equality and hashing cover the name parts and the alias, and leave out the expression and the
 * position.
 */
using System;

namespace Devart.Common
{
	internal sealed class SelectItem : SelectColumn
	{
		private string _catalog;
		private string _schema;
		private string _table;
		private string _column;
		private string _alias;
		private string _expression;

		public SelectItem(string column) : this(String.Empty, String.Empty, String.Empty, column, String.Empty)
		{
		}

		public SelectItem(string schema, string table, string column, string alias) :
			this(String.Empty, schema, table, column, alias, null, -1, -1)
		{
		}

		public SelectItem(string catalog, string schema, string table, string column, string alias) :
			this(catalog, schema, table, column, alias, null, -1, -1)
		{
		}

		/// <summary>
		/// Only this constructor takes an expression and a source range. The public ones pass null
		/// and -1, -1, so items built by hand have no position.
		/// </summary>
		internal SelectItem(string catalog, string schema, string table, string column, string alias,
							string expression, int start, int end)
		{
			_catalog = catalog;
			_schema = schema;
			_table = table;
			_expression = expression;
			Start = start;
			End = end;

			_column = column;
			_alias = alias;
		}

		public string GetCatalog()
		{
			return _catalog;
		}

		public void SetCatalog(string value)
		{
			_catalog = value;
			MarkModified();
		}

		public string GetSchema()
		{
			return _schema;
		}

		public void SetSchema(string value)
		{
			_schema = value;
			MarkModified();
		}

		public string GetTable()
		{
			return _table;
		}

		public void SetTable(string value)
		{
			_table = value;
			MarkModified();
		}

		public string GetColumn()
		{
			return _column;
		}

		public void SetColumn(string value)
		{
			_column = value;
			MarkModified();
		}

		public string GetAlias()
		{
			return _alias;
		}

		public void SetAlias(string value)
		{
			_alias = value;
			MarkModified();
		}

		public string GetExpression()
		{
			return _expression;
		}
		
		public void SetExpression(string value)
		{
			_expression = value;
			// A non-null expression clears the name parts to null but keeps the alias. Setting
			// null leaves the current parts as they are.
			if (_expression != null)
			{
				_catalog = null;
				_schema = null;
				_table = null;
				_column = null;
			}
			MarkModified();
		}

		#region override

		public override string ToString()
		{
			return Format(" ");
		}

		internal override string Format(string spaceStr)
		{
			// A null spaceStr drops the alias entirely. Catalog and schema appear only when a
			// table is set. With schema dbo, table t, column c and alias x, the result is dbo.t.c
			// x; with no table it is c x.
			string aliasStr = (spaceStr == null || CommonHelpers.IsNullOrEmpty(_alias)) ? null : spaceStr + _alias;

			if (CommonHelpers.IsNullOrEmpty(GetExpression()))
			{
				string str = _column + aliasStr;
				if (!CommonHelpers.IsNullOrEmpty(_table))
				{
					str = _table + "." + str;
					if (!CommonHelpers.IsNullOrEmpty(_schema))
						str = _schema + "." + str;
					if (!CommonHelpers.IsNullOrEmpty(_catalog))
						str = _catalog + "." + str;
				}

				return str;
			}
			else
				return _expression + aliasStr;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
				return false;

			SelectItem name = (SelectItem)obj;
			return
				name._alias == _alias &&
				name._column == _column &&
				name._schema == _schema &&
				name._table == _table &&
				name._catalog == _catalog;
		}

		public override int GetHashCode()
		{
			// Null parts hash like empty strings. Equals compares the same five fields, so equal
			// items hash equally.
			return (_catalog ?? String.Empty).GetHashCode() ^
				(_schema ?? String.Empty).GetHashCode() ^
				(_table ?? String.Empty).GetHashCode() ^
				(_column ?? String.Empty).GetHashCode() ^
				(_alias ?? String.Empty).GetHashCode();
		}

		#endregion
	}
}
