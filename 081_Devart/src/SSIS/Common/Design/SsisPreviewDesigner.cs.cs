/*
 * Design-time data source page for an SSIS component connected to BigQuery. It lists tables and
 * columns from the ADO.NET schema collections "Tables" and "Columns". It builds SELECT statements
 * for a chosen table or view. It can also produce a row-limited data adapter, although
 * SupportsPreview reports false. IsCompatibleConnection decides which connection managers the page
 * accepts.
 */
#nullable disable

using System;
using Devart.Common;
using Devart.Data.BigQuery;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using System.Collections.Generic;
using System.Data;
using System.Resources;
using System.Data.Common;

namespace Devart.SSIS.Common.Design
{
  internal class SsisPreviewDesigner : DataSourceDesignerBase
  {
    private const string SelectTemplate = "SELECT * FROM {0}{1}";

    public SsisPreviewDesigner(
      IServiceProvider serviceProvider,
      IDTSComponentMetaData100 component,
      Variables variables,
      Connections connections,
      bool option)
      : base(serviceProvider, component, variables, connections, option)
    {
      Icon = csw.fx();
      az.Visible = false;
    }

    public override Devart.Common.y CreateDataAdapter(IDbConnection dbConnection, bool limitRows, int rowCount)
    {
      // With limitRows the query is wrapped as a subquery. For example, rowCount 100 turns query q
      // into "SELECT * FROM (q) LIMIT 100 ".
      string query = Devart.SSIS.Common.c.a(csv, g());
      if (limitRows)
        query = string.Format("SELECT * FROM ({0}) LIMIT {1} ", (object)query, (object)rowCount);
      PreviewDataAdapter adapter = new PreviewDataAdapter(query, dbConnection);
      if (csw.a())
        ((Devart.SSIS.Common.b) csw).a(adapter.SelectCommand, a0.Checked);
      return adapter;
    }

    protected override List<DbObjectNode> LoadTables(IDbConnection dbConnection)
    {
      List<DbObjectNode> xList = new List<DbObjectNode>();

      // A connection that is not a DbConnection produces an empty list instead of an exception.
      var connection = dbConnection as DbConnection;
      if (connection != null)
      {
        using (DataTable t = connection.GetSchema("Tables", null))
        { 
          foreach (DataRow row in t.Rows)
          {
            // The explicit cast to string throws InvalidCastException if a row's Name is DBNull.
            string sTableName = csw.a((string) row["Name"]);
            TableNode xTableNode = new TableNode(sTableName);

            string table_schema = null;
            // The Schema column is optional. A missing column, or a DBNull value (which becomes
            // null through "as"), leaves the node without a schema.
            if (t.Columns.Contains("Schema"))
            {
              table_schema = row["Schema"] as string;
              if (table_schema != null)
                xTableNode.a(csw.a(table_schema));
            }

            xList.Add(xTableNode);
          }
        }
      }

      return xList;
    }

    /// <summary>
    /// Passing null restrictions requests columns for every table.
    /// </summary>
    protected override List<ColumnNode> LoadColumns(IDbConnection dbConnection) => ReadColumns(dbConnection as DbConnection, null);

    protected override List<ColumnNode> LoadColumnsForTable(
      IDbConnection dbConnection,
      string schemaName,
      string tableName)
    {
      DbConnection connection = dbConnection as DbConnection;
      // schemaName is not used; only the table name, passed through csw.b, restricts the column
      // query.
      string[] restrictionValues = new string[1]
      {
        csw.b(tableName)
      };
      return ReadColumns(connection, restrictionValues);
    }

    protected virtual List<ColumnNode> ReadColumns(DbConnection connection, string[] restrictions)
    {
      List<ColumnNode> columnNodeList = new List<ColumnNode>();
      if (connection != null)
      {
        using (DataTable t = connection.GetSchema("Columns", restrictions))
        {
          foreach (DataRow row in t.Rows)
          {
            string name = csw.a((string) row["Name"]);
            // DataType is stored as returned, unlike the names, which go through csw.a. The
            // Nullable cast requires a non-null boolean in every row.
            string dataType = (string) row["DataType"];
            string parentName = csw.a((string) row["Table"]);
            bool nullable = (bool) row["Nullable"];

            ColumnNode columnNode = new ColumnNode(name, dataType);
            columnNode.Parent = parentName;
            columnNode.Nullable = nullable;

            string schema = null;
            if (t.Columns.Contains("Schema"))
            {
              schema = row["Schema"] as string;
              if (schema != null)
                columnNode.Schema = csw.a(schema);
            }

            columnNodeList.Add(columnNode);
          }
        }
      }
      return columnNodeList;
    }

    protected override bool SupportsPreview() => false;

    protected override bool IsCompatibleConnection(ConnectionManager connectionManager)
    {
      // Acceptance needs three things: a non-null manager, an inner object of type
      // CommonConnectionManager, and a CreationName equal to csw.fk().
      if (connectionManager == null)
        return false;
      CommonConnectionManager innerManager = connectionManager.InnerObject as CommonConnectionManager;
      if (innerManager == null)
        return false;
      return connectionManager.CreationName == csw.fk();
    }

    protected override string FormatTableName(TableNode table)
    {
      // When az is checked, the value of table.a() plus a dot prefixes the name. For example,
      // "sales" and "orders" give "SELECT * FROM sales.orders". Otherwise the query is just
      // "SELECT * FROM orders".
      string str = az.Checked ? table.a() + "." : string.Empty;
      return string.Format("SELECT * FROM {0}{1}", (object) str, (object) table.Name);
    }

    protected override string FormatViewName(ViewNode view)
    {
      // Built the same way as FormatTableName, using the view's a() value as the optional prefix.
      string str = az.Checked ? view.a() + "." : string.Empty;
      return string.Format("SELECT * FROM {0}{1}", (object) str, (object) view.Name);
    }
  }
}
