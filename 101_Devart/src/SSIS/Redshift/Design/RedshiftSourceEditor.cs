/*
 * Redshift source editor dialog that browses the connected database through the PostgreSQL
 * provider. It lists ordinary tables and views from pg_class and pg_namespace, lists columns
 * through the connection's columns schema collection, and turns a chosen table or view into a
 * SELECT * query. The Include Schema check box drives all three: it widens the listings beyond the
 * current schema and adds the schema prefix to the generated queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Devart.Data.PostgreSql;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Redshift.Design
{
  internal class RedshiftSourceEditor : ComponentDesignBase
  {
    /// <summary>
    /// {0} is the schema prefix including its trailing dot, or empty, and {1} is the table or view
    /// name; with schema sales and table orders it gives SELECT * FROM sales.orders.
    /// </summary>
    private const string selectExpression = "SELECT * FROM {0}{1}";

    public RedshiftSourceEditor(IServiceProvider serviceProvider, Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 metaData,
      Variables variables, Connections connections, bool isSourceDialog)
      : base(serviceProvider, metaData, variables, connections, isSourceDialog)
    {
      // The icon is read from a resource stream embedded in this assembly.
      Icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Redshift.Images.source.ico"));
    }

    public override Devart.Common.AbstractDataAdapter CreateDataAdapter(IDbConnection connection)
    {
      // The select command text is the default connection string with the assembly version added
      // by AddUtilityString. The connection is cast to PgSqlConnection, so a connection of any
      // other type throws.
      return new PgSqlDataAdapter(SsisCommonHelper.AddUtilityString(DefaultConnectionString, AssemblyVersionNumber),
        (PgSqlConnection)connection);
    }

    protected override List<DesignNode> LoadTableNodes(IDbConnection connection)
    {
      List<DesignNode> tables = new List<DesignNode>();
      if (connection != null)
      {
        // When checked, the filter compares n.nspname with itself and so matches every schema;
        // otherwise only the schema returned by current_schema() matches. Rows with relkind r
        // become TableNode and rows with v become ViewNode, sorted by schema and then name.
        string schema = checkBoxIncludeSchema.Checked ? "n.nspname" : "current_schema()";
        using (PgSqlDataReader reader = new PgSqlCommand(string.Format(@"SELECT n.nspname as TableSchema, c.relname AS TableName, c.relkind as TableType
          FROM pg_class c INNER JOIN pg_namespace n on (c.relnamespace = n.oid)
          WHERE (c.relkind = 'r' OR c.relkind = 'v') AND n.nspname = {0}
          ORDER BY 1,2", schema), (PgSqlConnection)connection).ExecuteDataReader())
        {
          while (reader.Read())
          {
            // Names are quoted by QuoteIfNeed before they are stored, so the query builders below
            // use them as they are.
            if (string.Equals((string)(reader["TableType"]), "v", StringComparison.InvariantCultureIgnoreCase))
            {
              ViewNode view = new ViewNode(PgSqlUtils.QuoteIfNeed((string)reader["TableName"]));
              view.Schema = PgSqlUtils.QuoteIfNeed((string)reader["TableSchema"]);
              tables.Add(view);
            }
            else
            {
              TableNode table = new TableNode(PgSqlUtils.QuoteIfNeed((string)reader["TableName"]));
              table.Schema = PgSqlUtils.QuoteIfNeed((string)reader["TableSchema"]);
              tables.Add(table);
            }
          }
        }
      }
      return tables;
    }

    protected override List<ColumnNode> LoadColumnNodes(IDbConnection connection)
    {
      List<ColumnNode> columns = new List<ColumnNode>();
      if (connection != null)
      {
        // When checked, a single % restriction is passed to GetSchema; when unchecked, none is
        // passed.
        string[] restrictions = checkBoxIncludeSchema.Checked ? new string[]{ "%" } : null;
        foreach (DataRow row in ((PgSqlConnection)connection).GetSchema("columns", restrictions).Rows)
        {
          ColumnNode column = new ColumnNode(
            PgSqlUtils.QuoteIfNeed((string)row["Name"]),
            (string)row["TypeName"]);
          column.Schema = PgSqlUtils.QuoteIfNeed((string)row["Schema"]);
          column.Parent = PgSqlUtils.QuoteIfNeed((string)row["Table"]);
          // Nullable is true only when the value equals true, ignoring case.
          column.Nullable = string.Equals((string)row["Nullable"], "true", StringComparison.InvariantCultureIgnoreCase);
          columns.Add(column);
        }
      }
      return columns;
    }

    protected override bool IsRedshiftConnection(ConnectionManager selectedItem)
    {
      // Returns true only for a selected manager whose inner object is a
      // RedshiftConnectionManager, and false for null.
      if (selectedItem == null)
        return false;
      return (selectedItem.InnerObject as RedshiftConnectionManager) != null;
    }

    protected override string BuildTableQuery(TableNode table)
    {
      // Example: when checked, schema public and table t give SELECT * FROM public.t; when
      // unchecked, they give SELECT * FROM t.
      string schema = checkBoxIncludeSchema.Checked ? table.Schema + "." : string.Empty;
      return string.Format(selectExpression, schema, table.Name);
    }

    protected override string BuildViewQuery(ViewNode view)
    {
      string schema = checkBoxIncludeSchema.Checked ? view.Schema + "." : string.Empty;
      return string.Format(selectExpression, schema, view.Name);
    }
  }
}
