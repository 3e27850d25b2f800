/*
 * Defines a fixed catalogue of five system tables whose columns mirror the SQL INFORMATION_SCHEMA
 * views for tables, columns, table constraints, referential constraints and key column usage. A
 * few extra columns such as API_NAME and ALLOWED_OPERATIONS are added. LoadTables builds all five
 * in one pass from hard-coded names, types and sizes, with no remote call, so LoadColumns has
 * nothing left to do. Every column is created through AddField.
 */
namespace Devart.Data
{
  using System;
  using System.Data;
  using System.Data.Common;
  using System.Runtime.Serialization.Json;

  using Internal.PartnerService;
  using Devart.Data.Salesforce;

  internal sealed class SystemSchemaLoader : DatabaseSchema
  {
    internal SystemSchemaLoader()
      : base(null)
    { }

    /// <summary>
    /// System tables get the same capability flags as each other: only SetQueryable is true.
    /// </summary>
    protected override TableSchema CreateSystemTable()
    {
      // The base table is built first and the four flags are set afterwards, so these values
      // replace any defaults the base applies.
      TableSchema result = base.CreateSystemTable();
      result.SetCreatable(false);
      result.SetUpdatable(false);
      result.SetDeletable(false);
      result.SetQueryable(true);
      return result;
    }

    /// <summary>
    /// Each step adds one complete table with all its columns, so every instance ends up with the
    /// same set of system tables.
    /// </summary>
    protected override void LoadTables()
    {
      MapTableTables();
      MapTableColumns();
      MapConstraints();
      MapReferenceConstraints();
      MapKeyColumns();
    }

    /// <summary>
    /// This is empty because every system table already receives all its columns while LoadTables
    /// runs.
    /// </summary>
    protected override void LoadColumns(TableSchema dbTable)
    {
    }

    private void MapTableTables()
    {
      // SYS_TABLES keeps identity columns in the style of INFORMATION_SCHEMA.TABLES and adds
      // per-object columns: CUSTOM, CAN_QUERY, ALLOWED_OPERATIONS and API_NAME.
      TableSchema dbTableTables = AddObject("SYS_TABLES");

      AddField(dbTableTables, "TABLE_CATALOG", DbType.String, 128, false);
      AddField(dbTableTables, "TABLE_SCHEMA", DbType.String, 128, false);
      AddField(dbTableTables, "TABLE_NAME", DbType.String, 128, true);
      AddField(dbTableTables, "TABLE_TYPE", DbType.String, 10, true);
      // The 128 passed for Boolean and Int32 columns has no effect, because AddField applies a
      // size to String columns only.
      AddField(dbTableTables, "CUSTOM", DbType.Boolean, 128, false);
      AddField(dbTableTables, "CAN_QUERY", DbType.Boolean, 128, false);
      AddField(dbTableTables, "ALLOWED_OPERATIONS", DbType.Int32, 128, false);
      AddField(dbTableTables, "API_NAME", DbType.String, 128, false);
    }

    private void MapTableColumns()
    {
      // SYS_COLUMNS follows the INFORMATION_SCHEMA.COLUMNS column set and appends
      // ALLOWED_OPERATIONS, HAS_DEFAULT, IS_COMPUTED, IS_UNIQUE, DB_TYPE, NATIVE_TYPE, API_NAME
      // and IS_REQUIRED.
      TableSchema dbTableColumns = AddObject("SYS_COLUMNS");

      AddField(dbTableColumns, "TABLE_CATALOG", DbType.String, 128, false);
      AddField(dbTableColumns, "TABLE_SCHEMA", DbType.String, 128, false);
      AddField(dbTableColumns, "TABLE_NAME", DbType.String, 128, true);
      AddField(dbTableColumns, "COLUMN_NAME", DbType.String, 128, true);
      AddField(dbTableColumns, "ORDINAL_POSITION", DbType.Int32, 128, false);
      // IS_NULLABLE and IS_REQUIRED are three-character String columns rather than Boolean, unlike
      // HAS_DEFAULT, IS_COMPUTED and IS_UNIQUE.
      AddField(dbTableColumns, "IS_NULLABLE", DbType.String, 3, false);
      AddField(dbTableColumns, "COLUMN_DEFAULT", DbType.String, 128, false);
      AddField(dbTableColumns, "DATA_TYPE", DbType.String, 128, false);
      AddField(dbTableColumns, "CHARACTER_MAXIMUM_LENGTH", DbType.Int32, 128, false);
      AddField(dbTableColumns, "CHARACTER_OCTET_LENGTH", DbType.Int32, 128, false);
      AddField(dbTableColumns, "NUMERIC_PRECISION", DbType.Int32, 128, false);
      AddField(dbTableColumns, "NUMERIC_PRECISION_RADIX", DbType.Int32, 128, false);
      AddField(dbTableColumns, "NUMERIC_SCALE", DbType.Int32, 128, false);
      AddField(dbTableColumns, "DATETIME_PRECISION", DbType.Int32, 128, false);
      AddField(dbTableColumns, "CHARACTER_SET_CATALOG", DbType.String, 128, false);
      AddField(dbTableColumns, "CHARACTER_SET_SCHEMA", DbType.String, 128, false);
      AddField(dbTableColumns, "CHARACTER_SET_NAME", DbType.String, 128, false);
      AddField(dbTableColumns, "COLLATION_CATALOG", DbType.String, 128, false);
      AddField(dbTableColumns, "COLLATION_SCHEMA", DbType.String, 128, false);
      AddField(dbTableColumns, "COLLATION_NAME", DbType.String, 128, false);
      AddField(dbTableColumns, "DOMAIN_CATALOG", DbType.String, 128, false);
      AddField(dbTableColumns, "DOMAIN_SCHEMA", DbType.String, 128, false);
      AddField(dbTableColumns, "DOMAIN_NAME", DbType.String, 128, false);
      AddField(dbTableColumns, "ALLOWED_OPERATIONS", DbType.Int32, 128, false);
      AddField(dbTableColumns, "HAS_DEFAULT", DbType.Boolean, 128, false);
      AddField(dbTableColumns, "IS_COMPUTED", DbType.Boolean, 128, false);
      AddField(dbTableColumns, "IS_UNIQUE", DbType.Boolean, 128, false);
      AddField(dbTableColumns, "DB_TYPE", DbType.Int32, 128, false);
      AddField(dbTableColumns, "NATIVE_TYPE", DbType.Int32, 128, false);
      AddField(dbTableColumns, "API_NAME", DbType.String, 128, false);
      AddField(dbTableColumns, "IS_REQUIRED", DbType.String, 3, false);
    }

    private void MapConstraints()
    {
      // SYS_TABLE_CONSTRAINTS mirrors INFORMATION_SCHEMA.TABLE_CONSTRAINTS. CONSTRAINT_TYPE and
      // the two deferrability columns are the only ones sized below 128.
      TableSchema dbTableConstraints = AddObject("SYS_TABLE_CONSTRAINTS");

      AddField(dbTableConstraints, "CONSTRAINT_CATALOG", DbType.String, 128, false);
      AddField(dbTableConstraints, "CONSTRAINT_SCHEMA", DbType.String, 128, false);
      AddField(dbTableConstraints, "CONSTRAINT_NAME", DbType.String, 128, true);
      AddField(dbTableConstraints, "TABLE_CATALOG", DbType.String, 128, false);
      AddField(dbTableConstraints, "TABLE_SCHEMA", DbType.String, 128, false);
      AddField(dbTableConstraints, "TABLE_NAME", DbType.String, 128, true);
      AddField(dbTableConstraints, "CONSTRAINT_TYPE", DbType.String, 11, true);
      AddField(dbTableConstraints, "IS_DEFERRABLE", DbType.String, 3, false);
      AddField(dbTableConstraints, "INITIALLY_DEFERRED", DbType.String, 3, false);
    }

    private void MapReferenceConstraints()
    {
      // SYS_REFERENTIAL_CONSTRAINTS extends the INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS columns
      // with OBJECT, FIELD, RELATED_OBJECT and RELATED_FIELD, so a constraint row can name both
      // ends of the relationship directly.
      TableSchema dbTableReferentialConstraints = AddObject("SYS_REFERENTIAL_CONSTRAINTS");

      AddField(dbTableReferentialConstraints, "CONSTRAINT_CATALOG", DbType.String, 128, false);
      AddField(dbTableReferentialConstraints, "CONSTRAINT_SCHEMA", DbType.String, 128, false);
      AddField(dbTableReferentialConstraints, "CONSTRAINT_NAME", DbType.String, 128, true);
      AddField(dbTableReferentialConstraints, "UNIQUE_CONSTRAINT_CATALOG", DbType.String, 128, false);
      AddField(dbTableReferentialConstraints, "UNIQUE_CONSTRAINT_SCHEMA", DbType.String, 128, false);
      AddField(dbTableReferentialConstraints, "UNIQUE_CONSTRAINT_NAME", DbType.String, 128, true);
      // The match and rule columns use short sizes of 7 and 9 characters instead of the usual 128.
      AddField(dbTableReferentialConstraints, "MATCH_OPTION", DbType.String, 7, false);
      AddField(dbTableReferentialConstraints, "UPDATE_RULE", DbType.String, 9, false);
      AddField(dbTableReferentialConstraints, "DELETE_RULE", DbType.String, 9, false);
      AddField(dbTableReferentialConstraints, "OBJECT", DbType.String, 128, true);
      AddField(dbTableReferentialConstraints, "FIELD", DbType.String, 128, false);
      AddField(dbTableReferentialConstraints, "RELATED_OBJECT", DbType.String, 128, true);
      AddField(dbTableReferentialConstraints, "RELATED_FIELD", DbType.String, 128, false);
    }

    private void MapKeyColumns()
    {
      // SYS_KEY_COLUMN_USAGE mirrors INFORMATION_SCHEMA.KEY_COLUMN_USAGE, with ORDINAL_POSITION
      // giving a column's place within its constraint.
      TableSchema dbTableKeyColumnUsage = AddObject("SYS_KEY_COLUMN_USAGE");

      AddField(dbTableKeyColumnUsage, "CONSTRAINT_CATALOG", DbType.String, 128, false);
      AddField(dbTableKeyColumnUsage, "CONSTRAINT_SCHEMA", DbType.String, 128, false);
      AddField(dbTableKeyColumnUsage, "CONSTRAINT_NAME", DbType.String, 128, true);
      AddField(dbTableKeyColumnUsage, "TABLE_CATALOG", DbType.String, 128, false);
      AddField(dbTableKeyColumnUsage, "TABLE_SCHEMA", DbType.String, 128, false);
      AddField(dbTableKeyColumnUsage, "TABLE_NAME", DbType.String, 128, true);
      AddField(dbTableKeyColumnUsage, "COLUMN_NAME", DbType.String, 128, false);
      AddField(dbTableKeyColumnUsage, "ORDINAL_POSITION", DbType.Int32, 128, false);
    }

    /// <summary>
    /// Creates a column on the given table and flags it as foreign. The size is applied only for
    /// DbType.String, so numeric and Boolean columns ignore dbLength. The defaults of 128 and false
    /// apply when a caller omits them, though every call here passes all arguments.
    /// </summary>
    private ColumnSchema AddField(TableSchema dbTable, string columnName, DbType dbType, int dbLength = 128, bool isKey = false)
    {
      ColumnSchema dbObjectField = dbTable.CreateColumn(columnName);
      dbObjectField.SetIsForeign(true);
      dbObjectField.SetDbType(dbType);
      // This check reads the type back after SetDbType, so it must follow that call.
      if (dbObjectField.GetDbType() == DbType.String)
        dbObjectField.SetSize(dbLength);

      dbObjectField.SetIsUpdatable(isKey);

      return dbObjectField;
    }
  }
}
