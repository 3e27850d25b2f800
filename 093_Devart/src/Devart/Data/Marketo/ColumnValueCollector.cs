/*
 * Sorts the column/value pairs of a DML statement into three dictionaries according to each
 * field's metadata: virtual FK columns, key columns (primary key or has a default) and columns
 * required for update. For DELETE, SELECT and UPDATE it walks the WHERE tree, descends through AND
 * nodes and keeps only "column = parameter" or "column = constant" terms. For INSERT it pairs
 * Columns with Values by index. Every constructor first chains to the one-argument constructor,
 * which creates the empty dictionaries that the collection step fills. The lookup methods then
 * search those dictionaries.
 */
using Devart.Data;
using Devart.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.Marketo
{
	class ColumnValueCollector
	{
		private MarketoObject descriptor;

		public Dictionary<SqlColumn, SqlNode> KeyColumns() { return keyColumns; }
		private void KeyColumns(Dictionary<SqlColumn, SqlNode> value) { this.keyColumns = value; }
		private Dictionary<SqlColumn, SqlNode> keyColumns;

		public Dictionary<SqlColumn, SqlNode> VirtualColumns() { return virtualColumns; }
		private void VirtualColumns(Dictionary<SqlColumn, SqlNode> value) { this.virtualColumns = value; }
		private Dictionary<SqlColumn, SqlNode> virtualColumns;

		public Dictionary<SqlColumn, SqlNode> RequiredColumns() { return requiredColumns; }
		private void RequiredColumns(Dictionary<SqlColumn, SqlNode> value) { this.requiredColumns = value; }
		private Dictionary<SqlColumn, SqlNode> requiredColumns;

		/// <summary>
		/// RequiredColumns is not included, so only key and virtual columns count here.
		/// </summary>
		public IEnumerable<KeyValuePair<SqlColumn, SqlNode>> AllColumns() { return KeyColumns().Concat(VirtualColumns()); }

		public ColumnValueCollector(MarketoObject descr, SqlDelete node) : this(descr)
		{
			// A WHERE that is missing or is not a SqlBinary gives null, and Collect then adds
			// nothing.
			SqlBinary binary = node.Where as SqlBinary;

			this.Collect(binary);
		}
		public ColumnValueCollector(MarketoObject descr, SqlSelect node) : this(descr)
		{
			SqlBinary binary = node.Where as SqlBinary;

			this.Collect(binary);
		}
		public ColumnValueCollector(MarketoObject descr, SqlUpdate node) : this(descr)
		{
			SqlBinary binary = node.Where as SqlBinary;

			this.Collect(binary);
		}
		public ColumnValueCollector(MarketoObject descr, SqlInsert node) : this(descr)
		{
			// Values is read at the same index as Columns, so it needs at least as many entries.
			// RequiredColumns is never filled for an INSERT.
			for (int i = 0; i < node.Columns.Count; i++)
			{
				SqlColumn column = node.Columns[i];
				SqlNode value = node.Values[i];
				MarketoFieldMetadata f = descr.FindField(column.Name);

				// VirtualFK is tested first, so a virtual FK that is also a primary key is stored
				// only in VirtualColumns.
				if (f.VirtualFK)
					this.VirtualColumns().Add(column, value);
				else  if (f.IsPrimaryKey || f.HasDefault)
					this.KeyColumns().Add(column, value);
			}
		}
		public ColumnValueCollector(MarketoObject descr)
		{
			this.descriptor = descr;

			this.KeyColumns(new Dictionary<SqlColumn, SqlNode>());
			this.VirtualColumns(new Dictionary<SqlColumn, SqlNode>());
			this.RequiredColumns(new Dictionary<SqlColumn, SqlNode>());
		}
		public SqlNode FindNodeIgnoreCase(Devart.Data.ColumnMetadata property)
		{
			if (property == null) return null;
			// Searches KeyColumns only, ignoring case; SingleOrDefault throws if two key columns
			// match the same name.
			return this.KeyColumns().Where(prop => string.Equals(prop.Key.Name, property.Name, StringComparison.OrdinalIgnoreCase))
				.Select(prop => prop.Value)
				.SingleOrDefault();
		}
		/// <summary>
		/// Intersect removes duplicates and compares case-sensitively. For example, columns {Id,
		/// Email} with properties {Id} intersect to {Id}, and 1 == 1 gives true; properties {Id,
		/// Id} give 1 != 2, which is false.
		/// </summary>
		public bool ContainsAllFields(IEnumerable<MarketoFieldMetadata> properties)
		{
			return this.AllColumns()
				.Select(prop => prop.Key.Name)
				.Intersect(properties.Select(prop => prop.Name))
				.Count() == properties.Count();
		}
		public SqlNode FindNodeExact(Devart.Data.ColumnMetadata property)
		{
			if (property == null) return null;
			// Searches VirtualColumns only, with an exact ordinal name match, and takes the first
			// match.
			return this.VirtualColumns().Where(prop => prop.Key.Name == property.Name)
				.Select(prop => prop.Value)
				.FirstOrDefault();
		}

		private void Collect(SqlBinary binary)
		{
			if (binary == null)
				return;

			switch (binary.Operation)
			{
				case BinaryOperation.And:
					// Only Binary children are followed, so other node kinds under an AND are
					// ignored; Or and other operations have no case and are not collected.
					if (binary.Left.Type == SqlNodeType.Binary)
						this.Collect(binary.Left as SqlBinary);
					if (binary.Right.Type == SqlNodeType.Binary)
						this.Collect(binary.Right as SqlBinary);
					break;
				case BinaryOperation.Equals:
					// The column has to be on the left: "5 = Id" is skipped.
					if (binary.Left.Type == SqlNodeType.Column)
						if (binary.Right.Type == SqlNodeType.Parameter || binary.Right.Type == SqlNodeType.Constant)
						{
							SqlColumn column = binary.Left as SqlColumn;
							MarketoFieldMetadata f = this.descriptor.FindField(column.Name);

							// The checks run in priority order: virtual FK, then key, then
							// required for update. A field that meets none of them is dropped.
							if (f.VirtualFK)
								this.VirtualColumns().Add(column, binary.Right);
							else if (f.IsPrimaryKey || f.HasDefault)
								this.KeyColumns().Add(column, binary.Right);
							else if (f.RequiredForUpdate)
								this.RequiredColumns().Add(column, binary.Right);
						}
					break;
			}
		}
	}
}
