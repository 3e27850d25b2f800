using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.ZalbeLia.MetadataProvider.SqlServer.Handlers
{
  class FunctionsHandler : ShowMetadataFromDatabaseHandlerBase
  {
    private const byte ObjectIdProperty = 255;
    private const byte SqlDefinitionCachedString = 2;

    public FunctionsHandler(string name, string schemaName)
      : base("Functions", name, schemaName)
    {
    }
    public override string GetQuery(string catalogName)
    {
      var sql = @"SELECT
  o.name AS routine_name,
  ssp.name AS schema_name,
  o.xtype AS function_type,
  o.crdate AS create_date,
  o.refdate AS modify_date,
  NULL AS routine_definition,
  RTRIM(o.xtype) AS type,
  o.id AS object_id,
  CAST(COALESCE(OBJECTPROPERTYEX(o.id, 'IsQuotedIdentOn'),1) AS bit) AS uses_quoted_identifier,
  CAST(OBJECTPROPERTY(o.id, 'ExecIsAnsiNullsOn') AS bit) AS uses_ansi_nulls,
  CAST(OBJECTPROPERTY(o.id, 'IsSchemaBound') AS bit) AS schema_bound,
  0 AS null_on_null_input,
  NULL AS execute_as,
  NULL AS assembly_class,
  NULL AS assembly_method,
  NULL AS assembly_name,
  NULL AS execute_as_principal_id,
  OBJECTPROPERTY(o.id, 'IsEncrypted') encrypted,
  o.uid AS principal_id,
  OBJECTPROPERTY(o.id, N'IsMSShipped') AS isSystem
FROM dbo.sysobjects AS o WITH(NOLOCK)
INNER JOIN dbo.sysusers AS ssp WITH(NOLOCK) ON ssp.uid = o.uid
WHERE o.xtype IN ('FN', 'TF', 'IF') AND o.name = N{0} AND ssp.name = N{1}
ORDER BY schema_name, routine_name";

      if(IsYukon())
      {
        sql =
          IsAzure()
          ? @"SELECT
  o.name AS routine_name,
  schemas.name AS schema_name,
  o.type AS function_type,
  o.create_date,
  o.modify_date,
  RTRIM(o.type) AS type,
  p3.name AS execute_as,
  sm.uses_quoted_identifier,
  sm.uses_ansi_nulls,
  o.object_id,
  CASE WHEN sm.is_schema_bound IS NULL THEN CAST(0 AS bit) ELSE sm.is_schema_bound END AS schema_bound,
  CASE WHEN o.type IN ('FN','IF','TF') THEN sm.definition ELSE NULL END AS routine_definition,
  COALESCE(OBJECTPROPERTY(o.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted,
  CASE WHEN o.type IN ('FN','IF','TF') THEN sm.null_on_null_input ELSE NULL END AS null_on_null_input,
  NULL AS assembly_name,
  NULL AS assembly_class,
  NULL AS assembly_method,
  sm.execute_as_principal_id AS execute_as_principal_id,
  o.principal_id AS principal_id,
  isnull(p1.name, N'') AS principal_name,
  o.is_ms_shipped AS isSystem,
  sm.uses_native_compilation
FROM sys.objects AS o WITH(NOLOCK)
  INNER JOIN sys.schemas AS schemas WITH (NOLOCK) ON schemas.schema_id = o.schema_id
  LEFT JOIN sys.sql_modules AS sm WITH(NOLOCK) ON o.object_id = sm.object_id
  LEFT JOIN sys.database_principals p1 WITH(NOLOCK) ON p1.principal_id = o.principal_id
  LEFT JOIN sys.database_principals p3 WITH(NOLOCK) ON p3.principal_id=sm.execute_as_principal_id
WHERE o.type IN ('FN','IF','TF','AF','FS','FT') AND o.name = N{0} AND schemas.name = N{1}
ORDER BY schema_name, routine_name"
          : ApplyConditions(@"SELECT
  o.name AS routine_name,
  schemas.name AS schema_name,
  o.type AS function_type,
  o.create_date,
  o.modify_date,
  RTRIM(o.type) AS type,
  COALESCE(p2.name,p3.name) AS execute_as,
  sm.uses_quoted_identifier,
  sm.uses_ansi_nulls,
  o.object_id,
  CASE WHEN sm.is_schema_bound IS NULL THEN CAST(0 AS bit) ELSE sm.is_schema_bound END AS schema_bound,
  CASE WHEN o.type IN ('FN','IF','TF') THEN sm.definition ELSE NULL END AS routine_definition,
  COALESCE(OBJECTPROPERTY(o.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted,
  CASE WHEN o.type IN ('FN','IF','TF') THEN sm.null_on_null_input ELSE am.null_on_null_input END AS null_on_null_input,
  CASE WHEN o.type IN ('AF','FS','FT') THEN ass.name ELSE NULL END AS assembly_name,
  CASE WHEN o.type IN ('AF','FS','FT') THEN am.assembly_class ELSE NULL END AS assembly_class,
  CASE WHEN o.type IN ('AF','FS','FT') THEN am.assembly_method ELSE NULL END AS assembly_method,
  CASE WHEN o.type IN ('AF','FS','FT') THEN am.execute_as_principal_id ELSE sm.execute_as_principal_id END AS execute_as_principal_id,
  o.principal_id AS principal_id,
  isnull(p1.name, N'') AS principal_name,
#if(is_2014)#
  sm.uses_native_compilation,
#endif#
  o.is_ms_shipped AS isSystem
FROM sys.objects AS o WITH(NOLOCK)
  INNER JOIN sys.schemas AS schemas WITH (NOLOCK) ON schemas.schema_id = o.schema_id
  LEFT JOIN sys.sql_modules AS sm WITH(NOLOCK) ON o.object_id = sm.object_id
  LEFT JOIN sys.assembly_modules AS am WITH(NOLOCK) ON o.object_id = am.object_id
  LEFT JOIN sys.database_principals p1 WITH(NOLOCK) ON p1.principal_id = o.principal_id
  LEFT JOIN sys.database_principals p2 WITH(NOLOCK) ON p2.principal_id=am.execute_as_principal_id
  LEFT JOIN sys.database_principals p3 WITH(NOLOCK) ON p3.principal_id=sm.execute_as_principal_id
  LEFT JOIN sys.assemblies AS ass WITH(NOLOCK) ON ass.assembly_id = am.assembly_id
WHERE o.type IN ('FN','IF','TF','AF','FS','FT') AND o.name = N{0} AND schemas.name = N{1}
ORDER BY schema_name, routine_name;", new KeyValuePair<string, object>[] { GetIs2014Condition() });
      }
      return string.Format(
        sql,
        QuoteString(GetName()), QuoteString(GetSchemaName()));
    }
    public override void Read(IDataReader dr)
    {
      DbObjectType objectType = ObjectTypeHelper.GetObjectTypeEx(dr.GetString(dr.GetOrdinal("type")), true);
      SqlFunctionModel function = new SqlFunctionModel(new ObjectModelName(Context.NameConverter), objectType, GetFileArgs());
      string schemaName = dr.GetString(dr.GetOrdinal("schema_name"));
      function.Name = dr.GetString(dr.GetOrdinal("routine_name"));
      function.FunctionType = SqlFunctionModel.GetTypeFromString(dr.GetString(dr.GetOrdinal("function_type")));
      function.CreateDate = dr.GetField("create_date", DateTime.MinValue);
      function.ModifyDate = dr.GetField("modify_date", DateTime.MinValue);
      function.IsEncrypted = dr.GetField("encrypted", false);
      function.IsSystem = dr.GetBoolean(dr.GetOrdinal("isSystem"));

      function.Properties.SetProperty(ObjectIdProperty, (long)dr.GetField("object_id", -1));

      if(IsSql2014())
      {
        function.IsNativeCompilation = dr.GetField("uses_native_compilation", false);
      }

      string assemblyName = dr.GetField("assembly_name", string.Empty);
      if(!string.IsNullOrEmpty(assemblyName))
      {
        CreateReference(function, assemblyName, DbObjectType.Assembly, "Assembly");
        string className = dr.GetField("assembly_class", string.Empty);
        string methodName = dr.GetField("assembly_method", string.Empty);
        function.EntityName = new List<string>() { className, methodName };
      }

      function.IsSchemaBound = dr.GetBoolean(dr.GetOrdinal("schema_bound"));
      function.AnsiQuotes = dr.GetField("uses_quoted_identifier", function.AnsiQuotes);
      function.AnsiNulls = dr.GetField("uses_ansi_nulls", function.AnsiNulls);

      function.ReturnsNullOnNullInput = dr.GetField("null_on_null_input", false);
      function.ExecuteAs = dr.GetField("execute_as", string.Empty);

      string routineDefiniton = dr.GetField("routine_definition", (string)null);
      function.SetCachedString(SqlDefinitionCachedString, routineDefiniton, GetContextParams());
      AddMember(function, schemaName, null);

      if(function.Type == DbObjectType.TableValuedFunction)
      {
        // Creating table-model as a member of the function.

        SqlTableTypeModel table = new SqlTableTypeModel(new ObjectModelName(Context.NameConverter), GetFileArgs());
        table.Name = "TABLE";
        table.ParentUID = function.UID;
        table.RootUID = function.RootUID;
        table.Parent = CreateObjectReference(schemaName, function.Name, DbObjectType.TableValuedFunction, null);
        table.Parent.Object = function;

        InitializeModel(table, null);

        SqlParameterModel result = new SqlParameterModel(GetFileArgs());
        result.Direction = System.Data.ParameterDirection.Output;
        result.Parent = table.Parent;

        var sqlDatatypeReference = Create(table.Name, table.Type, "DataType");
        sqlDatatypeReference.Object = table;

        result.DataType = sqlDatatypeReference;
        function.Members.Add(result);
      }
    }
  }
}
