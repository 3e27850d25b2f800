using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace ZalbeLiaSqlServer.Metadata.DiagramReaders
{
  internal class SqlProcedureParametersReader : SqlSubObjectReader
  {
    public SqlProcedureParametersReader(string schema, string instance)
      : base(Devart.SytaTor.DbObjectType.Procedure, "ProcedureParameters", schema, instance)
    {
    }

    public override string GetQuery(string objectName)
    {
      string sql =
              @"SELECT
  ssp.name AS schema_name,
  sp.name as procedure_name,
  com.number AS procedure_number,
  pm.name AS name,
  u.name AS type_name,
  pm.isoutparam AS is_output,
  u.prec AS type_precision,
  u.scale AS type_scale,
  0 AS is_readonly,
  null AS default_value,
  s.name AS type_schema_name,
  u.length as type_length,
  CAST((CASE WHEN u.xusertype > 256 THEN 1 ELSE 0 END) AS bit) AS is_user_defined,
  NULL AS xml_schema_collection,
  NULL xml_schema_collection_schema,
  0 AS is_xml_document
FROM
  dbo.syscolumns pm WITH(NOLOCK)
LEFT JOIN
  dbo.sysobjects sp WITH(NOLOCK)
  ON pm.id = sp.id
LEFT JOIN
  dbo.syscomments com WITH(NOLOCK)
  ON com.id = pm.id
LEFT JOIN
  dbo.sysusers AS ssp WITH(NOLOCK)
  ON ssp.uid = sp.uid
LEFT JOIN
  dbo.systypes AS u WITH(NOLOCK)
  ON u.xusertype = pm.xusertype
INNER JOIN
  dbo.sysusers AS s WITH(NOLOCK)
  ON s.uid = u.uid
WHERE sp.name = N{0} AND ssp.name = N{1} AND
  RTRIM(sp.xtype) IN ('P', 'RF')
    AND sp.status > 0
    AND com.colid = 1
ORDER BY
  schema_name,
  procedure_name,
  procedure_number,
  pm.colid;";
      if (IsTrueSqlServer())
      {
        {
          sql = GetTemplatedQuery(IsAzureDatabase()
            ? @"SELECT
  SCHEMA_NAME(p.schema_id) AS schema_name,
  p.name as procedure_name,
  1 AS procedure_number,
  pm.name AS name,
  pm.is_output AS is_output,
  t.name AS type_name,
#if(is_2008)#
  pm.is_readonly,
#else#
  0 AS is_readonly,
#endif#
  CAST(pm.default_value AS varchar) AS default_value,
  t.precision AS type_precision,
  pm.scale AS type_scale,
  t.is_user_defined AS is_user_defined,
  CASE WHEN t.name IN (N'nchar', N'nvarchar') AND pm.max_length <> -1 THEN pm.max_length / 2 ELSE pm.max_length END AS type_length,
  ss.name AS type_schema_name,
  CASE WHEN pm.xml_collection_id <> 0 THEN x.name ELSE null END AS xml_schema_collection,
  CASE WHEN pm.xml_collection_id <> 0 THEN sss.name ELSE null END AS xml_schema_collection_schema,
  pm.is_xml_document AS is_xml_document,
  pm.parameter_id as param_id
FROM sys.procedures AS p WITH(NOLOCK)
  LEFT JOIN sys.parameters AS pm WITH(NOLOCK) ON p.object_id = pm.object_id
  LEFT JOIN sys.types AS t WITH(NOLOCK) ON pm.user_type_id = t.user_type_id
  LEFT JOIN sys.schemas AS ss WITH(NOLOCK) ON ss.schema_id = t.schema_id
  LEFT JOIN sys.xml_schema_collections AS x WITH (NOLOCK) ON x.xml_collection_id = pm.xml_collection_id
  LEFT JOIN sys.schemas AS sss WITH (NOLOCK) ON sss.schema_id = x.schema_id
WHERE pm.object_id IS NOT NULL AND p.name = N{0} AND SCHEMA_NAME(p.schema_id) = N{1} AND
(CAST(CASE  WHEN p.is_ms_shipped = 1 then 1
            ELSE 0 END AS bit) = 0)

UNION

SELECT
  SCHEMA_NAME(p.schema_id) AS schema_name,
  p.name as procedure_name,
  n.procedure_number,
  npm.name,
  npm.is_output,
  t.name AS type_name,
  0 AS is_readonly,
  NULL AS default_value,
  t.precision AS type_precision,
  t.scale AS type_scale,
  t.is_user_defined,
  CASE WHEN t.name IN (N'nchar', N'nvarchar') THEN t.max_length / 2 ELSE t.max_length END AS type_length,
  ss.name AS type_schema_name,
  NULL AS xml,
  NULL AS xml_schema_name,
  NULL AS isdocument,
  npm.parameter_id as param_id
FROM sys.numbered_procedures AS n WITH(NOLOCK)
  LEFT JOIN sys.numbered_procedure_parameters AS npm WITH(NOLOCK) ON n.object_id = npm.object_id
  LEFT JOIN sys.types AS t WITH(NOLOCK) ON npm.user_type_id = t.user_type_id
  LEFT JOIN sys.procedures AS p WITH(NOLOCK) ON n.object_id = p.object_id
  INNER JOIN sys.schemas AS ss WITH(NOLOCK) ON ss.schema_id = t.schema_id
WHERE p.name = N{0} AND SCHEMA_NAME(p.schema_id) = N{1}
ORDER BY schema_name, procedure_name, param_id"
            : @"SELECT
  SCHEMA_NAME(p.schema_id) AS schema_name,
  p.name as procedure_name,
  1 as procedure_number,
  pm.name AS name,
  pm.is_output AS is_output,
  t.name AS type_name,
#if(is_2008)#
  pm.is_readonly,
#else#
  0 AS is_readonly,
#endif#
  CAST(pm.default_value AS varchar) AS default_value,
  t.precision AS type_precision,
  pm.scale AS type_scale,
  t.is_user_defined AS is_user_defined,
  CASE WHEN t.name IN (N'nchar', N'nvarchar') AND pm.max_length <> -1 THEN pm.max_length / 2 ELSE pm.max_length END AS type_length,
  ss.name AS type_schema_name,
  CASE WHEN pm.xml_collection_id <> 0 THEN x.name ELSE null END AS xml_schema_collection,
  CASE WHEN pm.xml_collection_id <> 0 THEN sss.name ELSE null END AS xml_schema_collection_schema,
  pm.is_xml_document AS is_xml_document,
  pm.parameter_id as param_id
FROM sys.procedures AS p WITH(NOLOCK)
  LEFT JOIN sys.parameters AS pm WITH(NOLOCK) ON p.object_id = pm.object_id
  LEFT JOIN sys.types AS t WITH(NOLOCK) ON pm.user_type_id = t.user_type_id
  LEFT JOIN sys.schemas AS ss WITH(NOLOCK) ON ss.schema_id = t.schema_id
  LEFT JOIN sys.xml_schema_collections AS x WITH (NOLOCK) ON x.xml_collection_id = pm.xml_collection_id
  LEFT JOIN sys.schemas AS sss WITH (NOLOCK) ON sss.schema_id = x.schema_id
WHERE pm.object_id IS NOT NULL AND p.name = N{0} AND SCHEMA_NAME(p.schema_id) = N{1} AND
(CAST(CASE  WHEN p.is_ms_shipped = 1 then 1
            WHEN (SELECT major_id FROM sys.extended_properties WITH (NOLOCK) WHERE
                  major_id = p.object_id AND minor_id = 0 AND class = 1 AND
                  name = 'microsoft_database_tools_support') IS NOT NULL THEN 1
            ELSE 0 END AS bit) = 0)

UNION

SELECT
  SCHEMA_NAME(p.schema_id) AS schema_name,
  p.name as procedure_name,
  n.procedure_number,
  npm.name,
  npm.is_output,
  t.name AS type_name,
  0 AS is_readonly,
  NULL AS default_value,
  t.precision AS type_precision,
  t.scale AS type_scale,
  t.is_user_defined,
  CASE WHEN t.name IN (N'nchar', N'nvarchar') THEN t.max_length / 2 ELSE t.max_length END AS type_length,
  ss.name AS type_schema_name,
  NULL AS xml,
  NULL AS xml_schema_name,
  NULL AS isdocument,
  npm.parameter_id as param_id
FROM sys.numbered_procedures AS n WITH(NOLOCK)
  LEFT JOIN sys.numbered_procedure_parameters AS npm WITH(NOLOCK) ON n.object_id = npm.object_id
  LEFT JOIN sys.types AS t WITH(NOLOCK) ON npm.user_type_id = t.user_type_id
  LEFT JOIN sys.procedures AS p WITH(NOLOCK) ON n.object_id = p.object_id
  INNER JOIN sys.schemas AS ss WITH(NOLOCK) ON ss.schema_id = t.schema_id
WHERE p.name = N{0} AND SCHEMA_NAME(p.schema_id) = N{1}
ORDER BY schema_name, procedure_name, param_id", new KeyValuePair<string, object>[] { GetIs2008Parameter() });
        }
      }

      return
          string.Format(sql, QuoteString(GetObjectName()), QuoteString(GetInstance()));
    }

    public override void Read(IDataReader reader)
    {
      var param = new SqlParameterModel(GetIdentifier2());

      var schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
      var procedureName = reader.GetString(reader.GetOrdinal("procedure_name"));
      param.Name = reader.GetString(reader.GetOrdinal("name"));
      var isOutput = System.Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("is_output")));
      param.Direction = isOutput ? ParameterDirection.Output : ParameterDirection.Input;
      param.Default = reader.GetSafeType("default_value", (string) null);
      param.IsReadOnly = System.Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("is_readonly")));

      param.AddReference(GetTypeReference(reader, "type_name", true));

      var procedureNumber = reader.GetSafeType("procedure_number", 1);
      if (procedureNumber != 1)
      {
        var procedure = CreateReference(schemaName, procedureName, DbObjectType.Procedure);
        param.Parent = CreateInternalEmbeddedObjectReference(procedureName, DbObjectType.Procedure);
        param.Parent.Data = procedureNumber;
        param.Parent.Parent = procedure;
      }
      else
      {
        param.Parent = CreateReference(schemaName, procedureName, DbObjectType.Procedure);
      }

      OnModelReady(param);
    }
  }
}
