/*
 * Design-time editor for a source component. It fills the table and column browser from ADO.NET
 * schema collections, builds SELECT statements for chosen tables or views, and builds the preview
 * adapter from the user's query text. Names returned by the schema go through the helper's
 * quoting, and only connection managers that wrap a CommonConnectionManager with the matching
 * creation name are offered.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common.Design
{
  internal class SourceDesigner : ConnectionManagerDesigner
  {
    const string SelectTableCommand = "SELECT * FROM {0}{1}";

    public SourceDesigner(System.IServiceProvider componentMetadataServiceProvider, IDTSComponentMetaData100 componentMODataSource, Variables variables, Connections connections, bool isSource)
      : base(componentMetadataServiceProvider, componentMODataSource, variables, connections, isSource)
    {
      this.Icon = DevartHelper.GetSourceIcon();
      this.cbForceSchemaName.Hide();
    }

    // Generate the actual SQL command from the GUI
    public override AdapterBase BuildPreviewSource(IDbConnection connection, bool aPreviewMode, int aPreviewRows)
    {
      // Variables are substituted first. In preview mode the query is wrapped, so "SELECT a FROM
      // t" with 100 rows becomes "SELECT * FROM (SELECT a FROM t) LIMIT 100 ".
      string safeSQLCommand = CommonQueryHelper.PrepareQuery(this.queryText, this.GetVariables());
      if (aPreviewMode)
        safeSQLCommand = String.Format("SELECT * FROM ({0}) LIMIT {1} ", safeSQLCommand, aPreviewRows);

      QueryDataAdapter adonetResult = new QueryDataAdapter(safeSQLCommand, connection);
      // Parameters are attached only when offline mode is supported, using the state of the
      // use-parameters checkbox.
      if (DevartHelper.IsOfflineSupported())
        ((ComponentHelper)(object)DevartHelper).AddParameters(adonetResult.SelectCommand, this.useParameterCheckBox.Checked);

      return adonetResult;
    }

    override protected List<ObjectNode> LoadTables(IDbConnection connection)
    {
      List<ObjectNode> list = new List<ObjectNode>();

      DbConnection dbConnection = connection as DbConnection;
      if (dbConnection != null)
      {
        string tableName;
        // Each row must carry a Name column; a Schema column is optional, and a null schema leaves
        // the node unqualified.
        using (DataTable table = dbConnection.GetSchema("Tables", null))
        {
          foreach (DataRow row in table.Rows)
          {
            tableName = DevartHelper.QuoteIdentifier((string)row["Name"]);
            TableNode tableNode = new TableNode(tableName);
            string tableSchema = null;
            if (table.Columns.Contains("Schema"))
            {
              tableSchema = row["Schema"] as string;
              if (tableSchema != null)
                tableNode.Schema = DevartHelper.QuoteIdentifier(tableSchema);
            }
            list.Add(tableNode);
          }
        }
      }

      return list;
    }
    override protected List<ColumnNode> LoadColumns(IDbConnection connection)
    {
      return this.ReadColumns(connection as DbConnection, null);
    }
    /// <summary>
    /// The schema argument is ignored: the quoted table name is unquoted and used as the only
    /// restriction. LoadColumns passes no restriction and gets the columns of every table.
    /// </summary>
    override protected List<ColumnNode> LoadColumnsForTable(IDbConnection connection, string schema, string tableName)
    {
      return this.ReadColumns(connection as DbConnection, new string[] { DevartHelper.UnquoteIdentifier(tableName) });
    }
    /// <summary>
    /// Each row must carry Name, DataType, Table and Nullable; a connection that is not a
    /// DbConnection yields an empty list.
    /// </summary>
    virtual protected List<ColumnNode> ReadColumns(DbConnection connection, string[] tableNames)
    {
      List<ColumnNode> list = new List<ColumnNode>();

      if (connection != null)
      {
        string columnName, tableName;

        using (DataTable table = connection.GetSchema("Columns", tableNames))
        {
          foreach (DataRow row in table.Rows)
          {
            columnName = DevartHelper.QuoteIdentifier((string)row["Name"]);
            string columnType = (string)row["DataType"];
            tableName = DevartHelper.QuoteIdentifier((string)row["Table"]);
            bool isNullable = (bool)row["Nullable"];

            ColumnNode columnNode = new ColumnNode(columnName, columnType);
            columnNode.Parent = tableName;
            columnNode.Nullable = isNullable;

            string columnSchema = null;
            if (table.Columns.Contains("Schema"))
            {
              columnSchema = row["Schema"] as string;
              if (columnSchema != null)
                columnNode.Schema = DevartHelper.QuoteIdentifier(columnSchema);
            }
            list.Add(columnNode);
          }
        }
      }

      return list;
    }

    /// <summary>
    /// Tells the base designer that schema qualifiers are not supported.
    /// </summary>
    override protected bool SupportsSchemaQualifier { get { return false; } }

    /// <summary>
    /// Requires a non-null manager whose inner object is a CommonConnectionManager and whose
    /// creation name equals the helper's package name.
    /// </summary>
    override protected bool IsCompatibleConnection(ConnectionManager connectionManager)
    {
      if (connectionManager == null)
        return false;
      CommonConnectionManager commonConnectionManager = connectionManager.InnerObject as CommonConnectionManager;
      if (commonConnectionManager == null)
        return false;
      return connectionManager.CreationName == DevartHelper.GetPackageName();
    }
    override protected string GetTableQuery(TableNode table)
    {
      // The schema prefix is added only when the force-schema box is checked; for example, schema
      // "s" and table "t" give "SELECT * FROM s.t".
      string schema = this.cbForceSchemaName.Checked ? table.Schema + "." : String.Empty;
      return string.Format(SelectTableCommand, schema, table.Name);
    }
    override protected string GetViewQuery(ViewNode view)
    {
      string schema = this.cbForceSchemaName.Checked ? view.Schema + "." : String.Empty;
      return string.Format(SelectTableCommand, schema, view.Name);
    }
  }
}
