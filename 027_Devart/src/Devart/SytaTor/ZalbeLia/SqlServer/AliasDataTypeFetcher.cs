/*
 * Loads one SQL Server user-defined alias data type, chosen by name and schema, into a
 * SqlAliasDataTypeModel. GetQuery builds a catalog query over sys.types. The query joins each type
 * to its base type and its schema, and to any bound rule or default object. The name and schema go
 * into the query as Unicode literals. Read then turns one result row into the model: the base
 * type, nullability and any rule or default references come first, and ReadSchemaObject attaches
 * the schema last. The column aliases in GetQuery and the column names read in Read must stay in
 * step.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class AliasDataTypeFetcher : SchemaObjectFetcher
  {
    public AliasDataTypeFetcher(string name, string schema)
      : base("AliasDataType", name, schema)
    {
    }

    public override string GetQuery(string schema)
    {
      // When IsSupported is false, no query is built and NotSupportedException is thrown.
      // type_length halves max_length for nchar and nvarchar, which store two bytes per character:
      // a max_length of 40 becomes 20, while -1 for a (max) type is kept as is.
      if (IsSupported())
        return string.Format("SELECT\r\n  t.name AS name,\r\n  s.name AS type_schema_name,\r\n  b.name AS type_name,\r\n  defaults.name as default_name,\r\n  SCHEMA_NAME(defaults.schema_id) as default_schema,\r\n  r.name as rule_name,\r\n  SCHEMA_NAME(r.schema_id) as rule_schema,\r\n  t.precision as type_precision,\r\n  t.scale as type_scale,\r\n  CAST(CASE WHEN TYPE_NAME(t.system_type_id) IN ('nchar', 'nvarchar') AND t.max_length <> -1 THEN t.max_length/2 ELSE t.max_length END AS int) AS type_length,\r\n  t.is_nullable,\r\n  b.is_user_defined\r\nFROM\r\n  sys.types t WITH(NOLOCK)\r\nINNER JOIN\r\n  sys.types b WITH(NOLOCK)\r\n  ON t.system_type_id = b.user_type_id\r\nINNER JOIN\r\n  sys.schemas s WITH(NOLOCK)\r\n  ON t.schema_id = s.schema_id\r\nLEFT JOIN sys.objects AS r WITH(NOLOCK)\r\n    ON r.object_id = t.rule_object_id\r\nLEFT JOIN sys.objects AS defaults WITH(NOLOCK)\r\n    ON t.default_object_id = defaults.object_id\r\nWHERE\r\n  t.is_user_defined = 1 AND\r\n  t.name = N{0} AND\r\n  s.name = N{1}\r\nORDER BY\r\n  type_schema_name,\r\n  name", (object) ToUnicodeLiteral(GetObjectName()), (object) ToUnicodeLiteral(GetSchemaName()));
      throw new NotSupportedException();
    }

    public override void Read(IDataReader reader)
    {
      SqlAliasDataTypeModel aliasDataTypeModel = new SqlAliasDataTypeModel(new ObjectModelName(Context.NameConverter), GetServerVersion());
      ((DbObjectModel) aliasDataTypeModel).Name = reader.GetString(reader.GetOrdinal("name"));
      ((DataTypeModel) aliasDataTypeModel).BaseType = ParseDataType(reader, (string) null, reader.GetString(reader.GetOrdinal("type_name")), false);
      aliasDataTypeModel.Nullable = reader.GetBoolean(reader.GetOrdinal("is_nullable"));
      // The rule and default columns come from LEFT JOINs, so they are null when no rule or
      // default is bound. IsDBNull is checked before GetString because reading a null column with
      // GetString throws.
      string ruleName = reader.IsDBNull(reader.GetOrdinal("rule_name")) ? null : reader.GetString(reader.GetOrdinal("rule_name"));
      string ruleSchema = reader.IsDBNull(reader.GetOrdinal("rule_schema")) ? null : reader.GetString(reader.GetOrdinal("rule_schema"));
      string defaultName = reader.IsDBNull(reader.GetOrdinal("default_name")) ? null : reader.GetString(reader.GetOrdinal("default_name"));
      string defaultSchema = reader.IsDBNull(reader.GetOrdinal("default_schema")) ? null : reader.GetString(reader.GetOrdinal("default_schema"));
      // A reference is added only for a non-empty name, and its schema may still be null.
      if (!string.IsNullOrEmpty(ruleName))
        ((DbObjectModel) aliasDataTypeModel).AddReference(CreateReference(ruleSchema, ruleName, DbObjectType.Rule, "Rule"));
      if (!string.IsNullOrEmpty(defaultName))
        ((DbObjectModel) aliasDataTypeModel).AddReference(CreateReference(defaultSchema, defaultName, DbObjectType.Default, "DefaultObject"));
      ReadSchemaObject(aliasDataTypeModel, reader.GetString(reader.GetOrdinal("type_schema_name")), null);
    }
  }
}
