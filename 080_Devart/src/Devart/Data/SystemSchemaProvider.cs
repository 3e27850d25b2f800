/*
 * Defines five read-only system tables: SYS_TABLES, SYS_COLUMNS, SYS_TABLE_CONSTRAINTS,
 * SYS_REFERENTIAL_CONSTRAINTS and SYS_KEY_COLUMN_USAGE. Their columns follow the SQL-standard
 * INFORMATION_SCHEMA views, with extra fields such as API_NAME and ALLOWED_OPERATIONS.
 * PopulateObjects registers every table together with its columns through AddObject and AddColumn.
 * CreateDefinition marks each definition as selectable only. Nothing here produces rows; only the
 * shape of each table is declared.
 */
namespace Devart.Data
{
	using System;
	using System.Data;
	using System.Data.Common;
	using Devart.Common;

	internal sealed class SystemSchemaProvider : SchemaObjectCache
	{
		internal SystemSchemaProvider() : base(null)
		{
		}
		
		/// <summary>
		/// Each definition starts from the base definition and is then restricted to reads:
		/// selectable, but not updatable, insertable or deletable.
		/// </summary>
		protected override EntityDefinition CreateDefinition()
		{
			EntityDefinition table = base.CreateDefinition();
			table.IsSelectable(true);
			table.IsUpdatable(false);
			table.IsInsertable(false);
			table.IsDeletable(false);
			return table;
		}

		/// <summary>
		/// Each helper creates its table and all of its columns in one step, so every table is
		/// complete once this method returns.
		/// </summary>
		protected override void PopulateObjects()
		{
			this.AddTablesObject();
			this.AddColumnsObject();
			this.AddTableConstraintsObject();
			this.AddReferentialConstraintsObject();
			this.AddKeyColumnUsageObject();
		}

		/// <summary>
		/// Does nothing, because the columns are already added in PopulateObjects.
		/// </summary>
		protected override void PopulateObject(EntityDefinition definition)
		{
		}

		private void AddTablesObject()
		{
			// TABLE_NAME and TABLE_TYPE pass true as the key flag. The boolean and integer columns
			// also pass 128, but that size is applied only if bpy() reports String.
			EntityDefinition table = this.AddObject("SYS_TABLES");
			this.AddColumn(table, "TABLE_CATALOG", DbType.String, 128);
			this.AddColumn(table, "TABLE_SCHEMA", DbType.String, 128);
			this.AddColumn(table, "TABLE_NAME", DbType.String, 128, true);
			this.AddColumn(table, "TABLE_TYPE", DbType.String, 10, true);
			this.AddColumn(table, "CUSTOM", DbType.Boolean, 128);
			this.AddColumn(table, "CAN_QUERY", DbType.Boolean, 128);
			this.AddColumn(table, "ALLOWED_OPERATIONS", DbType.Int32, 128);
			this.AddColumn(table, "API_NAME", DbType.String, 128);
		}

		private void AddColumnsObject()
		{
			// IS_NULLABLE and IS_REQUIRED get size 3 and every other string column gets 128;
			// TABLE_NAME and COLUMN_NAME carry the key flag.
			EntityDefinition table = this.AddObject("SYS_COLUMNS");
			this.AddColumn(table, "TABLE_CATALOG", DbType.String, 128);
			this.AddColumn(table, "TABLE_SCHEMA", DbType.String, 128);
			this.AddColumn(table, "TABLE_NAME", DbType.String, 128, true);
			this.AddColumn(table, "COLUMN_NAME", DbType.String, 128, true);
			this.AddColumn(table, "ORDINAL_POSITION", DbType.Int32, 128);
			this.AddColumn(table, "IS_NULLABLE", DbType.String, 3);
			this.AddColumn(table, "COLUMN_DEFAULT", DbType.String, 128);
			this.AddColumn(table, "DATA_TYPE", DbType.String, 128);
			this.AddColumn(table, "CHARACTER_MAXIMUM_LENGTH", DbType.Int32, 128);
			this.AddColumn(table, "CHARACTER_OCTET_LENGTH", DbType.Int32, 128);
			this.AddColumn(table, "NUMERIC_PRECISION", DbType.Int32, 128);
			this.AddColumn(table, "NUMERIC_PRECISION_RADIX", DbType.Int32, 128);
			this.AddColumn(table, "NUMERIC_SCALE", DbType.Int32, 128);
			this.AddColumn(table, "DATETIME_PRECISION", DbType.Int32, 128);
			this.AddColumn(table, "CHARACTER_SET_CATALOG", DbType.String, 128);
			this.AddColumn(table, "CHARACTER_SET_SCHEMA", DbType.String, 128);
			this.AddColumn(table, "CHARACTER_SET_NAME", DbType.String, 128);
			this.AddColumn(table, "COLLATION_CATALOG", DbType.String, 128);
			this.AddColumn(table, "COLLATION_SCHEMA", DbType.String, 128);
			this.AddColumn(table, "COLLATION_NAME", DbType.String, 128);
			this.AddColumn(table, "DOMAIN_CATALOG", DbType.String, 128);
			this.AddColumn(table, "DOMAIN_SCHEMA", DbType.String, 128);
			this.AddColumn(table, "DOMAIN_NAME", DbType.String, 128);
			this.AddColumn(table, "ALLOWED_OPERATIONS", DbType.Int32, 128);
			this.AddColumn(table, "HAS_DEFAULT", DbType.Boolean, 128);
			this.AddColumn(table, "IS_COMPUTED", DbType.Boolean, 128);
			this.AddColumn(table, "IS_UNIQUE", DbType.Boolean, 128);
			this.AddColumn(table, "DB_TYPE", DbType.Int32, 128);
			this.AddColumn(table, "NATIVE_TYPE", DbType.Int32, 128);
			this.AddColumn(table, "API_NAME", DbType.String, 128);
			this.AddColumn(table, "IS_REQUIRED", DbType.String, 3);
		}

		private void AddTableConstraintsObject()
		{
			// CONSTRAINT_NAME and TABLE_NAME carry the key flag. CONSTRAINT_TYPE is sized 11 and
			// the two deferral columns are sized 3.
			EntityDefinition table = this.AddObject("SYS_TABLE_CONSTRAINTS");
			this.AddColumn(table, "CONSTRAINT_CATALOG", DbType.String, 128);
			this.AddColumn(table, "CONSTRAINT_SCHEMA", DbType.String, 128);
			this.AddColumn(table, "CONSTRAINT_NAME", DbType.String, 128, true);
			this.AddColumn(table, "TABLE_CATALOG", DbType.String, 128);
			this.AddColumn(table, "TABLE_SCHEMA", DbType.String, 128);
			this.AddColumn(table, "TABLE_NAME", DbType.String, 128, true);
			this.AddColumn(table, "CONSTRAINT_TYPE", DbType.String, 11, true);
			this.AddColumn(table, "IS_DEFERRABLE", DbType.String, 3);
			this.AddColumn(table, "INITIALLY_DEFERRED", DbType.String, 3);
		}

		private void AddReferentialConstraintsObject()
		{
			// Besides the standard columns, OBJECT, FIELD, RELATED_OBJECT and RELATED_FIELD are
			// added. Both constraint names and both object columns carry the key flag.
			EntityDefinition table = this.AddObject("SYS_REFERENTIAL_CONSTRAINTS");
			this.AddColumn(table, "CONSTRAINT_CATALOG", DbType.String, 128);
			this.AddColumn(table, "CONSTRAINT_SCHEMA", DbType.String, 128);
			this.AddColumn(table, "CONSTRAINT_NAME", DbType.String, 128, true);
			this.AddColumn(table, "UNIQUE_CONSTRAINT_CATALOG", DbType.String, 128);
			this.AddColumn(table, "UNIQUE_CONSTRAINT_SCHEMA", DbType.String, 128);
			this.AddColumn(table, "UNIQUE_CONSTRAINT_NAME", DbType.String, 128, true);
			this.AddColumn(table, "MATCH_OPTION", DbType.String, 7);
			this.AddColumn(table, "UPDATE_RULE", DbType.String, 9);
			this.AddColumn(table, "DELETE_RULE", DbType.String, 9);
			this.AddColumn(table, "OBJECT", DbType.String, 128, true);
			this.AddColumn(table, "FIELD", DbType.String, 128);
			this.AddColumn(table, "RELATED_OBJECT", DbType.String, 128, true);
			this.AddColumn(table, "RELATED_FIELD", DbType.String, 128);
		}

		private void AddKeyColumnUsageObject()
		{
			// The key flag is set on CONSTRAINT_NAME and TABLE_NAME only; COLUMN_NAME is left
			// unflagged here, unlike in SYS_COLUMNS.
			EntityDefinition table = this.AddObject("SYS_KEY_COLUMN_USAGE");
			this.AddColumn(table, "CONSTRAINT_CATALOG", DbType.String, 128);
			this.AddColumn(table, "CONSTRAINT_SCHEMA", DbType.String, 128);
			this.AddColumn(table, "CONSTRAINT_NAME", DbType.String, 128, true);
			this.AddColumn(table, "TABLE_CATALOG", DbType.String, 128);
			this.AddColumn(table, "TABLE_SCHEMA", DbType.String, 128);
			this.AddColumn(table, "TABLE_NAME", DbType.String, 128, true);
			this.AddColumn(table, "COLUMN_NAME", DbType.String, 128);
			this.AddColumn(table, "ORDINAL_POSITION", DbType.Int32, 128);
		}

		/// <summary>
		/// Adds a field to the definition, then calls i(true), a(dbType) and n(isKey) on it. The
		/// size goes to a only when bpy() returns DbType.String; for example, TABLE_TYPE passes
		/// String with 10, so 10 is applied if bpy() reports String. Parameter defaults are size
		/// 128 and isKey false.
		/// </summary>
		private ColumnDefinition AddColumn(EntityDefinition table, string name, DbType dbType, int size = 128, bool isKey = false)
		{
			ColumnDefinition column = table.AddField(name);
			column.i(true);
			column.a(dbType);
			if (column.bpy() == DbType.String)
				column.a(size);
			column.n(isKey);
			return column;
		}
	}
}
