/*
 * Loads the source text of one stored procedure into a model already known to the reader context.
 * GetQuery picks a catalog query by server kind, and Read runs once per row, looking the model up
 * by schema and procedure name and caching the body on it. On servers that are neither true SQL
 * Server nor Azure, the text arrives in ordered chunks that Read joins through legacyBody.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace ZalbeLiaSqlServer.Metadata.DiagramReaders
{
  internal class SqlProceduresBodyReader : SqlSubObjectReader
  {
    /// <summary>
    /// Text joined so far from the chunked legacy rows; it lasts across Read calls, so the rows of
    /// a procedure must reach one instance in order.
    /// </summary>
    private string legacyBody;
    public SqlProceduresBodyReader(string schema, string instance)
      : base(Devart.SytaTor.DbObjectType.Procedure, "ProceduresBody", schema, instance)
    {
    }

    public override string GetQuery(string objectName)
    {
      // The modern query returns the whole definition in one row and skips shipped objects and
      // objects tagged microsoft_database_tools_support; the legacy query returns syscomments
      // chunks ordered by procedure_number, then colid, so they can be appended in sequence.
      var sql =
          IsTrueSqlServer()
            ? @"SELECT
    s.name AS schema_name
  , p.name AS procedure_name
  , OBJECT_DEFINITION(p.object_id) AS definition
  , COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted
FROM sys.procedures p WITH (NOLOCK)
LEFT JOIN sys.schemas s WITH (NOLOCK) ON p.schema_id = s.schema_id
WHERE p.name = N{0} AND s.name = N{1} AND
  (CAST(CASE
            WHEN p.is_ms_shipped = 1 then 1
            WHEN (
                SELECT
                    major_id
                FROM sys.extended_properties WITH (NOLOCK)
                WHERE
                  major_id = p.object_id
                  AND minor_id = 0
                  AND class = 1
                  AND name = 'microsoft_database_tools_support') IS NOT NULL
                THEN 1
                ELSE 0
          END AS bit) = 0)
ORDER BY
  schema_name,
  procedure_name"
            : @"SELECT
  ssp.name AS schema_name,
  sp.name AS procedure_name,
  com.text AS definition,
  OBJECTPROPERTY(sp.id, 'IsEncrypted') encrypted,
  com.number AS procedure_number,
  com.colid AS colid
FROM
  dbo.sysobjects AS sp WITH(NOLOCK)
INNER JOIN
  (SELECT
    id,
    CAST(text AS varchar(4000)) AS text,
    colid, number
   FROM
    dbo.syscomments WITH(NOLOCK)) AS com
  ON com.id = sp.id
INNER JOIN
  dbo.sysusers AS ssp WITH(NOLOCK)
  ON ssp.uid = sp.uid
WHERE
  RTRIM(sp.xtype) IN ('P', 'RF') AND sp.status >= 0 AND sp.name = N{0} AND ssp.name = N{1}
ORDER BY
  ssp.name,
  sp.name,
  procedure_number,
  com.colid";
      if (IsAzureDatabase())
      {
        {
          // On Azure this query replaces whichever one was picked, and only shipped objects are
          // filtered out.
          sql = @"SELECT
    s.name AS schema_name
  , p.name AS procedure_name
  , OBJECT_DEFINITION(p.object_id) AS definition
  , COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted
FROM sys.procedures p WITH (NOLOCK)
LEFT JOIN sys.schemas s WITH (NOLOCK) ON p.schema_id = s.schema_id
WHERE p.name = N{0} AND s.name = N{1} AND (CAST(CASE WHEN p.is_ms_shipped = 1 then 1 ELSE 0 END AS bit) = 0)
ORDER BY
  schema_name,
  procedure_name";
        }
      }

      // {0} gets the quoted object name and {1} the quoted instance value, which is compared with
      // the schema name.
      return
          string.Format(sql, QuoteString(GetObjectName()),
              QuoteString(GetInstance()));
    }

    public override void Read(IDataReader reader)
    {
      var schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
      var procedureName = reader.GetString(reader.GetOrdinal("procedure_name"));

      var model = GetModel(procedureName, schemaName) as SourceObjectModel;

      // Rows with no matching SourceObjectModel are ignored.
      if (model != null)
      {
        var definitionOrdinal = reader.GetOrdinal("definition");
        // A NULL definition leaves the cached body unchanged.
        if (reader.IsDBNull(definitionOrdinal))
          return;
        var source = reader.GetString(definitionOrdinal);
        if (!IsTrueSqlServer() && !IsAzureDatabase())
        {
          // A chunk with colid above 1 is appended to the kept text, while colid 1 starts over;
          // chunks 'CREATE PROC a AS ' and 'SELECT 1' give the full text after the second row.
          if (Convert.ToInt32(reader.GetValue(reader.GetOrdinal("colid"))) > 1 && legacyBody != null)
            source = legacyBody + source;
          legacyBody = source;
        }
        // Each row replaces the cached body; with the legacy multi-row text the rows read so far
        // are joined first.
        model.SetCachedString(DbParserKind.Body, source,
          GetModelSourceFormatter());
      }
    }
  }
}
