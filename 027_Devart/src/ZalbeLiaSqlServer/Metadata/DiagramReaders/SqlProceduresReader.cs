using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace ZalbeLiaSqlServer.Metadata.DiagramReaders
{
  internal class SqlProceduresReader : SqlSchemaObjectReader
  {
    public SqlProceduresReader(string schema, string instance)
      : base("Procedures", schema, instance)
    {
    }

    public override string GetQuery(string objectName)
    {
      var sql =
          @"SELECT
  sp.name AS routine_name,
  ssp.name AS schema_name,
  sp.crdate AS create_date,
  sp.refdate AS modify_date,
  sp.crdate AS create_date,
  RTRIM(sp.xtype) AS type,
  NULL AS routine_definition,
  sp.id AS object_id,
  OBJECTPROPERTY(sp.id, 'IsEncrypted') encrypted,
  CAST(sp.status & 1073741824 AS bit) AS uses_quoted_identifier,
  CAST(sp.status & 536870912 AS bit) AS uses_ansi_nulls,
  CAST(sp.status & 4 AS bit) AS is_recompiled,
  sp.uid AS principal_id
FROM
  dbo.sysobjects AS sp WITH(NOLOCK)
INNER JOIN
  dbo.sysusers AS ssp WITH(NOLOCK)
  ON ssp.uid = sp.uid
WHERE
  RTRIM(sp.xtype) IN ('P', 'RF') AND sp.status >= 0 AND sp.name = N{0} AND ssp.name = N{1}
ORDER BY
  schema_name,
  routine_name";
      if (IsTrueSqlServer())
      {
        {
          sql = !IsAzureDatabase()
            ? GetTemplatedQuery(@"SELECT
  p.name AS routine_name,
  s.name AS schema_name,
  p.create_date,
  p.modify_date,
  RTRIM(p.type) AS type,
  sm.is_recompiled,
  sm.uses_quoted_identifier,
  sm.uses_ansi_nulls,
  p.object_id,
#if(is_2014)#
  sm.uses_native_compilation,
  sm.is_schema_bound,
#endif#
  COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted,
  CASE WHEN p.type = 'PC' THEN a.name ELSE NULL END AS assembly_name,
  CASE WHEN p.type = 'PC' THEN am.assembly_class ELSE NULL END AS assembly_class,
  CASE WHEN p.type = 'PC' THEN am.assembly_method ELSE NULL END AS assembly_method,
  CASE WHEN p.type = 'PC' THEN am.execute_as_principal_id ELSE sm.execute_as_principal_id END AS execute_as_principal_id,
  o.principal_id AS principal_id,
  dp.name AS execute_as,
  dp1.name AS principal_name
FROM
  sys.procedures AS p WITH(NOLOCK)
LEFT JOIN
  sys.schemas AS s WITH(NOLOCK)
  ON p.schema_id = s.schema_id
LEFT JOIN
  sys.sql_modules AS sm WITH(NOLOCK)
  ON p.object_id = sm.object_id
LEFT JOIN
  sys.assembly_modules AS am WITH(NOLOCK)
  ON p.object_id = am.object_id
LEFT JOIN
  sys.assemblies AS a WITH (NOLOCK)
  ON a.assembly_id = am.assembly_id
LEFT JOIN
  sys.objects AS o WITH(NOLOCK)
  ON sm.object_id = o.object_id
LEFT JOIN
  sys.database_principals AS dp WITH(NOLOCK)
  ON sm.execute_as_principal_id = dp.principal_id OR am.execute_as_principal_id = dp.principal_id
LEFT JOIN
  sys.database_principals dp1 WITH(NOLOCK)
  ON dp1.principal_id = o.principal_id
WHERE p.name = N{0} AND s.name = N{1} AND
  (CAST(CASE  WHEN p.is_ms_shipped = 1 then 1
            WHEN (SELECT major_id FROM sys.extended_properties WITH (NOLOCK) WHERE
                  major_id = p.object_id AND minor_id = 0 AND class = 1 AND
                  name = 'microsoft_database_tools_support') IS NOT NULL THEN 1
            ELSE 0 END AS bit)=0)
ORDER BY
  schema_name,
  routine_name", new KeyValuePair<string, object>[] { GetIs2014Parameter() })
            : @"SELECT
  p.object_id AS object_id,
  p.name AS routine_name,
  s.name AS schema_name,
  p.create_date,
  p.modify_date,
  RTRIM(p.type) AS type,
  sm.is_recompiled,
  sm.uses_quoted_identifier,
  sm.uses_ansi_nulls,
  p.object_id,
  COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted,
  NULL AS assembly_name,
  NULL AS assembly_class,
  NULL AS assembly_method,
  NULL AS execute_as_principal_id,
  o.principal_id AS principal_id,
  dp.name AS execute_as,
  dp1.name AS principal_name
FROM
  sys.procedures AS p WITH(NOLOCK)
LEFT JOIN
  sys.schemas AS s WITH(NOLOCK)
  ON p.schema_id = s.schema_id
LEFT JOIN
  sys.sql_modules AS sm WITH(NOLOCK)
  ON p.object_id = sm.object_id
LEFT JOIN
  sys.objects AS o WITH(NOLOCK)
  ON sm.object_id = o.object_id
LEFT JOIN
  sys.database_principals AS dp WITH(NOLOCK)
  ON sm.execute_as_principal_id = dp.principal_id
LEFT JOIN
  sys.database_principals dp1 WITH(NOLOCK)
  ON dp1.principal_id = o.principal_id
WHERE
  p.name = N{0} AND s.name = N{1} AND
  (CAST(CASE WHEN p.is_ms_shipped = 1 then 1 ELSE 0 END AS bit)=0)
ORDER BY
  schema_name,
  routine_name";
        }
      }

      return
          string.Format(sql, QuoteString(GetName()),
              QuoteString(GetObjectOwner()));
    }

    public override void Read(IDataReader reader)
    {
      var model = new SqlProcedureModel(new ObjectModelName(Context.NameConverter), GetIdentifier2());

      var schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
      model.Name = reader.GetString(reader.GetOrdinal("routine_name"));
      model.CreateDate = reader.GetSafeType("create_date", DateTime.MinValue);
      model.ModifyDate = reader.GetSafeType("modify_date", DateTime.MinValue);
      model.AnsiQuotes = reader.GetSafeType("uses_quoted_identifier", true);
      model.AnsiNulls = reader.GetSafeType("uses_ansi_nulls", true);
      model.IsEncrypted = reader.GetSafeType("encrypted", false);

      model.Properties.SetProperty<long>(ObjectModelMetadata.ObjectId, reader.GetSafeType("object_id", -1));
      var type = reader.GetString(reader.GetOrdinal("type"));

      if (type == "P" || type == "RF")
      {
        model.Recompile = reader.GetSafeType("is_recompiled", false);
      }
      else
      {
        SetDbObjectReference(model, DbObjectType.Assembly, "Assembly", reader, "assembly_name");

        var assembblyClass = reader.GetSafeType("assembly_class", string.Empty);
        var assemblyMethod = reader.GetSafeType("assembly_method", string.Empty);

        model.EntityName = new List<string>
                               {
                                 assembblyClass,
                                 assemblyMethod,
                               };
      }

      if (IsTrueSqlServer())
        {
          var principalId = reader.GetSafeType("execute_as_principal_id", -1);
          model.ExecuteAs = principalId == -2 ? "OWNER" : reader.GetSafeType("execute_as", (string) null);

          SetDbObjectReference(model, DbObjectType.User, "ObjectOwner", reader, "principal_name");
        }

        if(IsSql11() && !IsAzureDatabase())
        {
          model.IsNativeCompilation = reader.GetSafeType("uses_native_compilation", false);
          model.IsSchemaBound = reader.GetSafeType("is_schema_bound", false);
        }

      model.ForReplication = type == "RF";
      ReadModel(model, schemaName);
    }
  }
}
