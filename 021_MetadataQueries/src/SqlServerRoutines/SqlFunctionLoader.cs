/*
 * Builds SqlFunctionModel objects for user and CLR functions from a catalog query. GetQuery
 * returns one of three queries chosen by server version checks, and all three return the column
 * names Read uses. Where a query has no source for a column, it returns NULL or a constant. Read
 * maps one row to a model, links its assembly when a name is present, caches the definition text
 * and sets permissions. For table-valued functions it also adds an output parameter that describes
 * the returned table.
 */
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;

namespace SqlServerRoutines {
  internal class SqlFunctionLoader : ObjectReaderBase {
    /// <summary>
    /// Key under which Read caches the function's definition text on the model through
    /// SetCachedString.
    /// </summary>
    private const byte OwnerCreateScriptContent = 2;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlFunctionLoader(): base("Functions") {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string schemaName) {
      // When IsVersion9OrLater is false, the query on sysobjects and sysusers is used. It lists
      // only FN, TF and IF and returns no definition text. Otherwise IsVersion11OrLater chooses
      // between the two sys.objects queries.
      if (IsVersion9OrLater()) {
        // This query joins sys.assembly_modules and sys.assemblies so that AF, FS and FT rows
        // carry assembly name, class and method. execute_as takes whichever of the assembly-module
        // or SQL-module principal names is present. uses_native_compilation is selected only under
        // the is_2014 directive.
        if (!IsVersion11OrLater())
          return this.PrepareQuery("SELECT\r\n  o.name AS routine_name,\r\n  schemas.name AS schema_name,\r\n  o.type AS function_type,\r\n  o.create_date,\r\n  o.modify_date,\r\n  RTRIM(o.type) AS type,\r\n  COALESCE(p2.name,p3.name) AS execute_as,\r\n  sm.uses_quoted_identifier,\r\n  sm.uses_ansi_nulls,\r\n  CASE WHEN sm.is_schema_bound IS NULL THEN CAST(0 AS bit) ELSE sm.is_schema_bound END AS schema_bound,\r\n  CASE WHEN o.type IN ('FN','IF','TF') THEN sm.definition ELSE NULL END AS routine_definition,\r\n  COALESCE(OBJECTPROPERTY(o.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted,\r\n  CASE WHEN o.type IN ('FN','IF','TF') THEN sm.null_on_null_input ELSE am.null_on_null_input END AS null_on_null_input,\r\n  CASE WHEN o.type IN ('AF','FS','FT') THEN ass.name ELSE NULL END AS assembly_name,\r\n  CASE WHEN o.type IN ('AF','FS','FT') THEN am.assembly_class ELSE NULL END AS assembly_class,\r\n  CASE WHEN o.type IN ('AF','FS','FT') THEN am.assembly_method ELSE NULL END AS assembly_method,\r\n  CASE WHEN o.type IN ('AF','FS','FT') THEN am.execute_as_principal_id ELSE sm.execute_as_principal_id END AS execute_as_principal_id,\r\n  o.principal_id AS principal_id,\r\n  isnull(p1.name, N'') AS principal_name,\r\n#if(is_2014)#\r\n  sm.uses_native_compilation,\r\n#endif#\r\n  o.is_ms_shipped AS isSystem\r\nFROM sys.objects AS o WITH(NOLOCK)\r\n  INNER JOIN sys.schemas AS schemas ON schemas.schema_id = o.schema_id\r\n  LEFT JOIN sys.sql_modules AS sm WITH(NOLOCK) ON o.object_id = sm.object_id\r\n  LEFT JOIN sys.assembly_modules AS am WITH(NOLOCK) ON o.object_id = am.object_id\r\n  LEFT JOIN sys.database_principals p1 WITH(NOLOCK) ON p1.principal_id = o.principal_id\r\n  LEFT JOIN sys.database_principals p2 WITH(NOLOCK) ON p2.principal_id=am.execute_as_principal_id\r\n  LEFT JOIN sys.database_principals p3 WITH(NOLOCK) ON p3.principal_id=sm.execute_as_principal_id\r\n  LEFT JOIN sys.assemblies AS ass WITH(NOLOCK) ON ass.assembly_id = am.assembly_id\r\nWHERE o.type IN ('FN','IF','TF','AF','FS','FT')\r\nORDER BY schema_name, routine_name;", new KeyValuePair<string, object>[] { this.GetIs2014Directive() });
        // Here the assembly columns are constant NULL and execute_as comes only from
        // sys.sql_modules, so CLR functions are still listed but Read adds no assembly reference
        // for them. uses_native_compilation is always selected.
        return "SELECT\r\n  o.name AS routine_name,\r\n  schemas.name AS schema_name,\r\n  o.type AS function_type,\r\n  o.create_date,\r\n  o.modify_date,\r\n  RTRIM(o.type) AS type,\r\n  p3.name AS execute_as,\r\n  sm.uses_quoted_identifier,\r\n  sm.uses_ansi_nulls,\r\n  CASE WHEN sm.is_schema_bound IS NULL THEN CAST(0 AS bit) ELSE sm.is_schema_bound END AS schema_bound,\r\n  CASE WHEN o.type IN ('FN','IF','TF') THEN sm.definition ELSE NULL END AS routine_definition,\r\n  COALESCE(OBJECTPROPERTY(o.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted,\r\n  CASE WHEN o.type IN ('FN','IF','TF') THEN sm.null_on_null_input ELSE NULL END AS null_on_null_input,\r\n  NULL AS assembly_name,\r\n  NULL AS assembly_class,\r\n  NULL AS assembly_method,\r\n  sm.execute_as_principal_id AS execute_as_principal_id,\r\n  o.principal_id AS principal_id,\r\n  isnull(p1.name, N'') AS principal_name,\r\n  o.is_ms_shipped AS isSystem,\r\n  sm.uses_native_compilation\r\nFROM sys.objects AS o WITH(NOLOCK)\r\n  INNER JOIN sys.schemas AS schemas ON schemas.schema_id = o.schema_id\r\n  LEFT JOIN sys.sql_modules AS sm WITH(NOLOCK) ON o.object_id = sm.object_id\r\n  LEFT JOIN sys.database_principals p1 WITH(NOLOCK) ON p1.principal_id = o.principal_id\r\n  LEFT JOIN sys.database_principals p3 WITH(NOLOCK) ON p3.principal_id=sm.execute_as_principal_id\r\nWHERE o.type IN ('FN','IF','TF','AF','FS','FT')\r\nORDER BY schema_name, routine_name";
      }
      // Flags come from OBJECTPROPERTY calls. null_on_null_input is the constant 0, and
      // uses_quoted_identifier becomes 1 when the property returns NULL.
      return "SELECT\r\n  o.name AS routine_name,\r\n  ssp.name AS schema_name,\r\n  o.xtype AS function_type,\r\n  o.crdate AS create_date,\r\n  o.refdate AS modify_date,\r\n  NULL AS routine_definition,\r\n  RTRIM(o.xtype) AS type,\r\n  CAST(COALESCE(OBJECTPROPERTYEX(o.id, 'IsQuotedIdentOn'),1) AS bit) AS uses_quoted_identifier,\r\n  CAST(OBJECTPROPERTY(o.id, 'ExecIsAnsiNullsOn') AS bit) AS uses_ansi_nulls,\r\n  CAST(OBJECTPROPERTY(o.id, 'IsSchemaBound') AS bit) AS schema_bound,\r\n  0 AS null_on_null_input,\r\n  NULL AS execute_as,\r\n  NULL AS assembly_class,\r\n  NULL AS assembly_method,\r\n  NULL AS assembly_name,\r\n  NULL AS execute_as_principal_id,\r\n  OBJECTPROPERTY(o.id, 'IsEncrypted') encrypted,\r\n  o.uid AS principal_id,\r\n  OBJECTPROPERTY(o.id, N'IsMSShipped') AS isSystem\r\nFROM dbo.sysobjects AS o WITH(NOLOCK)\r\nINNER JOIN dbo.sysusers AS ssp WITH(NOLOCK) ON ssp.uid = o.uid\r\nWHERE o.xtype IN ('FN', 'TF', 'IF')\r\nORDER BY schema_name, routine_name";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader dataReader) {
      // The trimmed type column sets the model's DbObjectType.
      DbObjectType type = CollectionQueryBase.GetTypeFromString(dataReader.GetString(dataReader.GetOrdinal("type")), true);
      SqlFunctionModel function = new SqlFunctionModel(new ObjectModelName(this.Context.NameConverter), type, this.GetObjectAccessor());
      string schemaName = dataReader.GetString(dataReader.GetOrdinal("schema_name"));
      function.Name = dataReader.GetString(dataReader.GetOrdinal("routine_name"));
      // FunctionType comes from function_type, which the query does not trim, unlike the type
      // column above.
      function.FunctionType = SqlFunctionModel.GetTypeFromString(dataReader.GetString(dataReader.GetOrdinal("function_type")));
      function.CreateDate = DataReaderHelper.GetValue<DateTime>(dataReader, "create_date", DateTime.MinValue);
      function.ModifyDate = DataReaderHelper.GetValue<DateTime>(dataReader, "modify_date", DateTime.MinValue);
      function.IsEncrypted = DataReaderHelper.GetValue<bool>(dataReader, "encrypted", false);
      // isSystem is read with GetBoolean and no default; the oldest query takes it from
      // OBJECTPROPERTY IsMSShipped.
      function.IsSystem = dataReader.GetBoolean(dataReader.GetOrdinal("isSystem"));
      // The column is read only when IsVersion12OrLater. The version 9 to 10 query selects it only
      // under the is_2014 directive, and the oldest query never selects it.
      if (this.IsVersion12OrLater())
        function.IsNativeCompilation = DataReaderHelper.GetValue<bool>(dataReader, "uses_native_compilation", false);
      string assemblyName = DataReaderHelper.GetValue<string>(dataReader, "assembly_name", string.Empty);
      // A row gets an Assembly reference, and an EntityName list of class then method, only when
      // assembly_name is non-empty. Only the version 9 to 10 query can return a name, and only for
      // AF, FS and FT.
      if (!string.IsNullOrEmpty(assemblyName)) {
        this.AddReference(function, assemblyName, DbObjectType.Assembly, "Assembly");
        string assemblyClass = DataReaderHelper.GetValue<string>(dataReader, "assembly_class", string.Empty);
        string assemblyMethod = DataReaderHelper.GetValue<string>(dataReader, "assembly_method", string.Empty);
        function.EntityName = (IList<string>)new List<string>()
        {
          assemblyClass,
          assemblyMethod
        };
      }
      function.IsSchemaBound = dataReader.GetBoolean(dataReader.GetOrdinal("schema_bound"));
      // The defaults passed to GetValue here are the model's current AnsiQuotes and AnsiNulls
      // values, not fixed constants.
      function.AnsiQuotes = DataReaderHelper.GetValue<bool>(dataReader, "uses_quoted_identifier", function.AnsiQuotes);
      function.AnsiNulls = DataReaderHelper.GetValue<bool>(dataReader, "uses_ansi_nulls", function.AnsiNulls);
      function.ReturnsNullOnNullInput = DataReaderHelper.GetValue<bool>(dataReader, "null_on_null_input", false);
      function.ExecuteAs = DataReaderHelper.GetValue<string>(dataReader, "execute_as", string.Empty);
      // routine_definition is NULL for CLR functions and in the oldest query; it is then read as
      // null.
      string definition = DataReaderHelper.GetValue<string>(dataReader, "routine_definition", null);
      ((IDbObjectModel) function).SetCachedString(OwnerCreateScriptContent, definition, IsNewVersion());
      this.SetPermission((IDbObjectModel) function, schemaName, (string) null);
      // Only TableValuedFunction models get the return-table member; other types stop here.
      if (function.Type != DbObjectType.TableValuedFunction)
        return;
      this.AddNewColumnCommentModel((IDbObjectModel) function, schemaName);
    }

    /// <summary>
    /// Describes the table returned by a table-valued function as an output parameter whose
    /// DataType reference points to a new SqlTableTypeModel named TABLE. The table type takes the
    /// function's UID as ParentUID and copies its RootUID. Its Parent reference is bound directly
    /// to the function object, and the parameter shares that same reference instance. The parameter
    /// is added to function.Members, not to the table type.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddNewColumnCommentModel(IDbObjectModel function, string schemaName) {
      SqlTableTypeModel sqlTableTypeModel = new SqlTableTypeModel(new ObjectModelName(this.Context.NameConverter), this.GetObjectAccessor());
      sqlTableTypeModel.Name = "TABLE";
      sqlTableTypeModel.ParentUID = function.UID;
      sqlTableTypeModel.RootUID = function.RootUID;
      sqlTableTypeModel.Parent = this.CreateObjectReference(schemaName, function.Name, DbObjectType.TableValuedFunction, (string) null);
      sqlTableTypeModel.Parent.Object = function;
      this.SetPermission((IDbObjectModel) sqlTableTypeModel, (string) null);
      SqlParameterModel sqlParameterModel = new SqlParameterModel(this.GetObjectAccessor());
      sqlParameterModel.Direction = ParameterDirection.Output;
      sqlParameterModel.Parent = sqlTableTypeModel.Parent;
      // Setting Object on the reference ties the parameter's DataType to the table type instance
      // created above.
      IDbObjectReference usedTypeReference = this.CreateUsedTypeReference(sqlTableTypeModel.Name, sqlTableTypeModel.Type, "DataType");
      usedTypeReference.Object = (IDbObjectModel) sqlTableTypeModel;
      sqlParameterModel.DataType = usedTypeReference;
      function.Members.Add((IDbObjectModel) sqlParameterModel);
    }
  }
}
