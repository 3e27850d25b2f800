using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using VelneNo.Syntax;
using Microsoft.SqlServer.Dts.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.Data.MySql;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;

namespace Devart.SSIS.MySql.Design
{
  /// <summary>
  /// Represents MySql Source Component Design-Time UI.
  /// </summary>
  internal class MySqlDesigner : DesignerBase
  {
    /// <summary>
    /// {0} is a schema prefix that ends with a dot, or an empty string; {1} is the object name. For
    /// example, schema shop and table orders give "SELECT * FROM shop.orders", and with no prefix
    /// the result is "SELECT * FROM orders".
    /// </summary>
    private const string selectQuery = "SELECT * FROM {0}{1}";

    /// <summary>
    /// Creates new instance of MySqlDesigner.
    /// </summary>
    /// <param name="serviceProvider">Service provider.</param>
    /// <param name="metadata">DtsDesigntimeMetadata.</param>
    /// <param name="variables">Variables collection.</param>
    /// <param name="connections">Connections collection.</param>
    /// <param name="isErrorOutputSupportAvailable">IsErrorOutputSupportAvailable.</param>
    public MySqlDesigner(IServiceProvider serviceProvider, IDTSComponentMetaData100 metadata, Variables variables, Connections connections, bool isErrorOutputSupportAvailable)
      : base(serviceProvider, metadata, variables, connections, isErrorOutputSupportAvailable)
    {
      Icon = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.MySql.Images.mysqlsource.ico"));
      // The parser is configured before it is assigned to QueryParser, so the designer never sees
      // a partly set-up parser.
      MySqlQueryParser parser = new MySqlQueryParser();
      // The dot is the only delimiter, so a qualified name such as shop.orders splits into its
      // schema part and its object part.
      parser.SetDelimiters(new char[] { '.' });
      parser.SetCommentMode(0);
      // Identifiers, strings, comments and variables are each read as a single literal, so a dot
      // inside them does not split a name.
      parser.SetLiteralTypes(LiteralType.Identifier | LiteralType.String | LiteralType.Comment | LiteralType.Variable);
      parser.SetStopSymbols(QueryParser.GetStopSymbols());
      QueryParser = parser;
    }

    /// <summary>
    /// Creates a new data adapter based on the IDbConnection obtained from the connection manager.
    /// </summary>
    /// <param name="connection">DbConnection to create adapter for.</param>
    /// <returns>Data adapter.</returns>
    public override Devart.Common.DbDataAdapter CreateDataConnection(IDbConnection connection)
    {
      // The adapter runs the query stored in the component metadata. The cast throws
      // InvalidCastException unless the connection is a MySqlConnection.
      return new MySqlDataAdapter(DesignConnectionHelper.GetSelectQuery(metaData, GetConnectionManager()), (MySqlConnection)connection);
    }

    /// <summary>
    /// Returns list of <see cref="TableNode"/> and/or <see cref="ViewNode"/> for selected connection.
    /// </summary>
    /// <param name="connection">Connection from which get list.</param>
    /// <returns>List of <see cref="TableNode"/> and/or <see cref="ViewNode"/>.</returns>
    protected override List<SourceNode> GetTables(IDbConnection connection)
    {
      List<SourceNode> items = new List<SourceNode>();
      if (connection != null)
      {
        // When defaultSchema is checked, "%" lets LIKE match every schema. Otherwise only the
        // current database is listed, and an empty database name falls back to "MySql".
        string database = defaultSchema.Checked ? "%" : (connection.Database == string.Empty ? "MySql" : connection.Database);
        // The schema is bound as the :schema parameter rather than being written into the SQL
        // text.
        MySqlCommand command = new MySqlCommand(@"SELECT TABLE_SCHEMA, TABLE_NAME,TABLE_TYPE FROM information_schema.TABLES WHERE TABLE_SCHEMA LIKE :schema", (MySqlConnection)connection);
        command.Parameters.AddWithValue("schema", database);
        using (MySqlDataReader item = command.ExecuteReaderDefault())
        {
          while (item.Read())
          {
            // The table type is compared without regard to case. Any type other than a view
            // becomes a TableNode.
            if (string.Equals(item.GetStringValue("TABLE_TYPE"), "View", StringComparison.InvariantCultureIgnoreCase))
            {
              // Names are quoted only when needed, so they can go straight into the generated
              // SELECT text.
              ViewNode view = new ViewNode(MySqlUtils.QuoteIfNeed(item.GetStringValue("TABLE_NAME")))
              {
                Schema = MySqlUtils.QuoteIfNeed(item.GetStringValue("TABLE_SCHEMA"))
              };
              items.Add(view);
            }
            else
            {
              TableNode node = new TableNode(MySqlUtils.QuoteIfNeed(item.GetStringValue("TABLE_NAME")))
              {
                Schema = MySqlUtils.QuoteIfNeed(item.GetStringValue("TABLE_SCHEMA"))
              };
              items.Add(node);
            }
          }
        }
      }
      return items;
    }

    /// <summary>
    /// Returns list of <see cref="ColumnNode"/> for selected connection.
    /// </summary>
    /// <param name="connection">Connection from which get list.</param>
    /// <returns>List of <see cref="ColumnNode"/>.</returns>
    protected override List<ColumnNode> GetColumns(IDbConnection connection)
    {
      List<ColumnNode> items = new List<ColumnNode>();
      if (connection != null)
      {
        // This uses the same schema rule as GetTables, so the columns listed belong to the tables
        // listed there.
        string database = defaultSchema.Checked ? "%" : (connection.Database == string.Empty ? "MySql" : connection.Database);
        MySqlCommand command = new MySqlCommand(
            @"SELECT TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, IS_NULLABLE, DATA_TYPE
FROM information_schema.COLUMNS
WHERE TABLE_SCHEMA LIKE :schema AND TABLE_NAME LIKE '%'", (MySqlConnection)connection);
        command.Parameters.AddWithValue("schema", database);
        using (MySqlDataReader item = command.ExecuteReaderDefault())
        {
          while (item.Read())
          {
            // DATA_TYPE is kept unquoted. Parent holds the quoted table name, which links each
            // column to its table node.
            ColumnNode node = new ColumnNode(MySqlUtils.QuoteIfNeed(item.GetStringValue("COLUMN_NAME")), item.GetStringValue("DATA_TYPE"))
            {
              Schema = MySqlUtils.QuoteIfNeed(item.GetStringValue("TABLE_SCHEMA")),
              Parent = MySqlUtils.QuoteIfNeed(item.GetStringValue("TABLE_NAME")),
              Nullable = string.Equals(item.GetStringValue("IS_NULLABLE"), "yes", StringComparison.InvariantCultureIgnoreCase)
            };
            items.Add(node);
          }
        }
      }
      return items;
    }

    /// <summary>
    /// Checks whether the connection manager is a MySql connection manager.
    /// </summary>
    /// <param name="connMgr">Connection manager.</param>
    /// <returns>True if the connection manager is a MySql connection manager.</returns>
    protected override bool IsValidConnectionManager(ConnectionManager connMgr)
    {
      // A null manager is reported as invalid rather than causing an exception.
      if (connMgr == null)
        return false;

      // The test is on InnerObject, because the ConnectionManager wrapper is the same type for
      // every kind of connection.
      return connMgr.InnerObject is MySqlConnectionManager;
    }

    /// <summary>
    /// Returns specific query string for simple table.
    /// </summary>
    /// <param name="tableNode">Table node representing a simple table.</param>
    /// <returns>Sql query string.</returns>
    protected override string GetTableCommandText(TableNode tableNode)
    {
      // The schema prefix is added only when every schema is listed. Otherwise the name resolves
      // against the connection's current database, and Schema is already quoted.
      string schemaName = defaultSchema.Checked ? tableNode.Schema + "." : string.Empty;
      return string.Format(selectQuery, schemaName, tableNode.Name);
    }

    /// <summary>
    /// Returns specific query string for simple view.
    /// </summary>
    /// <param name="viewNode">View node representing a simple view.</param>
    /// <returns>Sql query string.</returns>
    protected override string GetViewCommandText(ViewNode viewNode)
    {
      string schemaName = defaultSchema.Checked ? viewNode.Schema + "." : string.Empty;
      return string.Format(selectQuery, schemaName, viewNode.Name);
    }
  }
}
