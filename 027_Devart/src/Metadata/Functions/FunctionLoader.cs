namespace Metadata.Functions
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.SqlServer;

    internal class FunctionLoader : clRBOsqhlpjiLABc77D.ObjectLoaderBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FunctionLoader(string objectName, string schemaName)
            : base("Functions", objectName, schemaName)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string parameter)
        {
            string query = @"SELECT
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

            if (IsServer2005OrLater())
            {
                query = IsAzure()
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
  INNER JOIN sys.schemas AS schemas ON schemas.schema_id = o.schema_id
  LEFT JOIN sys.sql_modules AS sm WITH(NOLOCK) ON o.object_id = sm.object_id
  LEFT JOIN sys.database_principals p1 WITH(NOLOCK) ON p1.principal_id = o.principal_id
  LEFT JOIN sys.database_principals p3 WITH(NOLOCK) ON p3.principal_id=sm.execute_as_principal_id
WHERE o.type IN ('FN','IF','TF','AF','FS','FT') AND o.name = N{0} AND schemas.name = N{1}
ORDER BY schema_name, routine_name"
                    : ApplyQueryConditions(@"SELECT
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
  INNER JOIN sys.schemas AS schemas ON schemas.schema_id = o.schema_id
  LEFT JOIN sys.sql_modules AS sm WITH(NOLOCK) ON o.object_id = sm.object_id
  LEFT JOIN sys.assembly_modules AS am WITH(NOLOCK) ON o.object_id = am.object_id
  LEFT JOIN sys.database_principals p1 WITH(NOLOCK) ON p1.principal_id = o.principal_id
  LEFT JOIN sys.database_principals p2 WITH(NOLOCK) ON p2.principal_id=am.execute_as_principal_id
  LEFT JOIN sys.database_principals p3 WITH(NOLOCK) ON p3.principal_id=sm.execute_as_principal_id
  LEFT JOIN sys.assemblies AS ass WITH(NOLOCK) ON ass.assembly_id = am.assembly_id
WHERE o.type IN ('FN','IF','TF','AF','FS','FT') AND o.name = N{0} AND schemas.name = N{1}
ORDER BY schema_name, routine_name;", new KeyValuePair<string, object>[] { Get2014Condition() });
            }

            return string.Format(query, QuoteString(GetObjectName()), QuoteString(GetSchemaName()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            DbObjectType type = inrNc9y4MVf3h4Hjd8y.ObjectLoaderBase.ParseObjectType(reader.GetString(reader.GetOrdinal("type")), true);
            var model = new SqlFunctionModel(new ObjectModelName(Context.NameConverter), type, GetLocation());
            string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
            model.Name = reader.GetString(reader.GetOrdinal("routine_name"));
            model.FunctionType = SqlFunctionModel.GetTypeFromString(reader.GetString(reader.GetOrdinal("function_type")));
            model.CreateDate = ReadValue<DateTime>(reader, "create_date", DateTime.MinValue);
            model.ModifyDate = ReadValue<DateTime>(reader, "modify_date", DateTime.MinValue);
            model.IsEncrypted = ReadValue<bool>(reader, "encrypted", false);
            model.IsSystem = reader.GetBoolean(reader.GetOrdinal("isSystem"));
            model.Properties.SetProperty<long>(255, ReadValue<int>(reader, "object_id", -1));

            if (IsServer2014OrLater())
                model.IsNativeCompilation = ReadValue<bool>(reader, "uses_native_compilation", false);

            string assemblyName = ReadValue<string>(reader, "assembly_name", string.Empty);
            if (!string.IsNullOrEmpty(assemblyName))
            {
                AddReference(model, assemblyName, DbObjectType.Assembly, "Assembly");
                string assemblyClass = ReadValue<string>(reader, "assembly_class", string.Empty);
                string assemblyMethod = ReadValue<string>(reader, "assembly_method", string.Empty);
                model.EntityName = new List<string> { assemblyClass, assemblyMethod };
            }

            model.IsSchemaBound = reader.GetBoolean(reader.GetOrdinal("schema_bound"));
            model.AnsiQuotes = ReadValue<bool>(reader, "uses_quoted_identifier", model.AnsiQuotes);
            model.AnsiNulls = ReadValue<bool>(reader, "uses_ansi_nulls", model.AnsiNulls);
            model.ReturnsNullOnNullInput = ReadValue<bool>(reader, "null_on_null_input", false);
            model.ExecuteAs = ReadValue(reader, "execute_as", string.Empty);
            string definition = ReadValue<string>(reader, "routine_definition", null);
            model.SetCachedString(2, definition, GetPropertiesCache());
            AddSchemaObject(model, schemaName, null);

            if (model.Type == DbObjectType.TableValuedFunction)
                AddReturnTable(model, schemaName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddReturnTable(IDbObjectModel function, string schemaName)
        {
            var tableType = new SqlTableTypeModel(new ObjectModelName(Context.NameConverter), GetLocation()) { Name = "TABLE", ParentUID = function.UID, RootUID = function.RootUID };
            tableType.Parent = CreateReference(schemaName, function.Name, DbObjectType.TableValuedFunction, null);
            tableType.Parent.Object = function;
            AddModel(tableType, null);
            var parameter = new SqlParameterModel(GetLocation()) { Direction = ParameterDirection.Output, Parent = tableType.Parent };
            IDbObjectReference dataType = CreateLocalReference(tableType.Name, tableType.Type, "DataType");
            dataType.Object = tableType;
            parameter.DataType = dataType;
            function.Members.Add(parameter);
        }
    }
}
