/*
 * Design-time helper for the PostgreSQL source editor. It lists tables, views and columns from the
 * server catalog, builds preview queries and data adapters, and accepts only PostgreSQL connection
 * managers. The Use Schema Name checkbox drives every listing and query here: when checked, tables
 * of all schemas are listed and names are schema-qualified; when unchecked, only the current
 * schema is read and bare names are used. Names are quoted by QuoteIfNeed as they are read, so
 * later query text reuses them as they are.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using Devart.Common;
using Devart.Data.PostgreSql;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.PostgreSql.Design
{
  internal class PostgreSqlComponentDesigner: IComponentDesigner
  {
    private const String PREVIEW_COMMAND_TEXT_TEMPLATE = @"SELECT * FROM {0}{1}";

    public PostgreSqlComponentDesigner(IServiceProvider serviceProvider, IDTSComponentMetaData100 metadata, Variables variables,
      Connections connections, bool runDesignTime)
      : base(serviceProvider, metadata, variables, connections, runDesignTime)
    {
      Icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.PostgreSql.Images.pgsqlsource.ico"));
    }

    public override DbDataAdapter CreateDataSource(IDbConnection connection)
    {
      // The connection must be a PgSqlConnection; any other type throws on the cast.
      return new PgSqlDataAdapter(QueryBuilder.GetTablePreviewCommandText(dbo, GetPreviewCommandTemplate()), (PgSqlConnection) connection);
    }

    protected override List<DbObjectNode> GetTableNodes(IDbConnection connection)
    {
      List<DbObjectNode> result = new List<DbObjectNode>();

      if (connection != null)
      {
        // When checked, the filter becomes n.nspname = n.nspname, which holds for every row, so
        // tables of all schemas come back. Otherwise only the session's current schema matches.
        string schemaAlias = chkUseSchemaName.Checked ? "n.nspname" : "current_schema()";

        // relkind 'r' selects ordinary tables and 'v' selects views. Rows come sorted by schema,
        // then by name.
        PgSqlCommand cmd = new PgSqlCommand(string.Format(@"SELECT n.nspname as TableSchema, c.relname AS TableName, c.relkind as TableType
          FROM pg_class c INNER JOIN pg_namespace n on (c.relnamespace = n.oid)
          WHERE (c.relkind = 'r' OR c.relkind = 'v') AND n.nspname = {0}
          ORDER BY 1,2", schemaAlias), (PgSqlConnection) connection);
        using (PgSqlDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read())
          {
            DbObjectNode tableNode;
            if (string.Equals(reader.GetString("TableType"), "v", StringComparison.InvariantCultureIgnoreCase))
            {
              tableNode = new ViewNode(PgSqlUtils.QuoteIfNeed(reader.GetString("TableName"))) { Schema = PgSqlUtils.QuoteIfNeed(reader.GetString("TableSchema")) };
            }
            else
            {
              tableNode = new TableNode(PgSqlUtils.QuoteIfNeed(reader.GetString("TableName"))) { Schema = PgSqlUtils.QuoteIfNeed(reader.GetString("TableSchema")) };
            }

            result.Add(tableNode);
          }
        }
      }

      return result;
    }

    protected override List<ColumnNode> GetColumnNodes(IDbConnection connection)
    {
      List<ColumnNode> result = new List<ColumnNode>();
      PgSqlConnection pgSqlConnection = connection as PgSqlConnection;
      if (pgSqlConnection != null)
      {
        // The restriction array goes to the provider's GetSchema unchanged: one % entry when
        // schema names are in use, null otherwise.
        string[] restrictions = chkUseSchemaName.Checked ? new[] {"%"} : null;
        DataTable columnsSchema = pgSqlConnection.GetSchema("columns", restrictions);
        foreach (DataRow row in columnsSchema.Rows)
        {
          ColumnNode newCol = new ColumnNode(PgSqlUtils.QuoteIfNeed((string) row["Name"]), (string) row["TypeName"]);
          newCol.Schema = PgSqlUtils.QuoteIfNeed((string) row["Schema"]);
          newCol.Parent = PgSqlUtils.QuoteIfNeed((string) row["Table"]);
          // Only a Nullable value of true, in any letter case, marks the column nullable; any
          // other text gives false.
          newCol.Nullable = string.Equals((string) row["Nullable"], "true", StringComparison.InvariantCultureIgnoreCase);
          result.Add(newCol);
        }
      }
      return result;
    }

    protected override bool IsValidConnectionManager(ConnectionManager managerToTest)
    {
      if (managerToTest == null)
      {
        return false;
      }

      // Null managers, and managers wrapping any other connection type, are rejected.
      return (managerToTest.InnerObject as PgSqlConnectionManager) != null;
    }

    protected override string GetTableQuery(TableNode node)
    {
      // For example, schema public and table orders give SELECT * FROM public.orders when checked,
      // and SELECT * FROM orders when not.
      string schema = chkUseSchemaName.Checked ? node.Schema + "." : string.Empty;
      return string.Format(PREVIEW_COMMAND_TEXT_TEMPLATE, schema, node.Name);
    }

    protected override string GetViewQuery(ViewNode node)
    {
      string schema = chkUseSchemaName.Checked ? node.Schema + "." : string.Empty;
      return string.Format(PREVIEW_COMMAND_TEXT_TEMPLATE, schema, node.Name);
    }
  }
}
