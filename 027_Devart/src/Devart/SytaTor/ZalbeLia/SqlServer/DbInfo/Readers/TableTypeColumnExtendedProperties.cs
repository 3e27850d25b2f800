/*
 * Reads the extended properties attached to the columns of one named user-defined table type and
 * links each one to its column model. BeforeFetch must run before Read, because it loads the
 * column collection that Read searches for each row's parent. Read builds a property model from
 * each row and fills in parent details only when the matching column is found.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Diagnostics;
using Devart.SytaTor.Repository;

namespace Devart.SytaTor.ZalbeLia.SqlServer.DbInfo.Readers
{
  internal class TableTypeColumnExtendedProperties : ExtPropertiesReader
  {
    private IDescribeModelCollection _tableColumns;
    /// <summary>
    /// Search position kept across Read calls and updated through the ref argument of GetParent.
    /// </summary>
    private int _lastFoundIndex;
    private string _schema;
    private string _tableName;

    public TableTypeColumnExtendedProperties(string tableName, string schemaName)
      : base("TableTypeColumnExtendedProperties")
    {
      _tableName = tableName;
      _schema = schemaName;
    }

    public override void BeforeFetch()
    {
      base.BeforeFetch();
      // Read looks up parent columns in this collection of table-type columns, so the collection
      // must be loaded before any row is read.
      _tableColumns = Context.GetCollection((IServerReader)this, DbObjectType.UserTableType | DbObjectType.Column);
    }

    public override string GetQuery(string filter)
    {
      // The condition minor_id > 0 keeps only column-level properties, since a property on the
      // type itself has minor_id 0.
      return String.Format(
        @"SELECT
  SCHEMA_NAME(o.schema_id) AS schema_name,
  o.name AS object_name,
  c.name AS column_name,
  p.name,
  p.class,
  p.value AS property_value,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,
  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength
FROM sys.extended_properties AS p WITH(NOLOCK)
JOIN sys.table_types AS o WITH(NOLOCK) ON p.major_id = o.user_type_id
JOIN sys.columns AS c WITH(NOLOCK) ON o.type_table_object_id = c.object_id AND p.minor_id = c.column_id
WHERE p.class = 8 AND p.minor_id > 0  AND o.name = N{0} AND SCHEMA_NAME(o.schema_id) = N{1}
ORDER BY
  schema_name,
  o.name,
  p.minor_id,
  p.name",
        Unicoder(_tableName), Unicoder(_schema));
    }

    public override void Read(IDataReader reader)
    {
      SqlExtendedPropertyModel model = ReadExtendedProperties(reader);

      string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
      string tableName = reader.GetString(reader.GetOrdinal("object_name"));
      string columnName = reader.GetString(reader.GetOrdinal("column_name"));

      // If no matching column is found, the model gets no parent ids, parent stub or simple-type
      // step.
      IDbObjectModel parentModel = GetParent(_tableColumns, schemaName, tableName, columnName, ref _lastFoundIndex);

      if (parentModel != null)
      {
        model.RootUID = parentModel.RootUID;
        model.ParentUID = parentModel.UID;

        model.Parent = MakeParentStub(schemaName, tableName, columnName, DbObjectType.Column, null);

        ReadSimpleTypeExtendedProperties(model, null);
      }
    }
  }
}
