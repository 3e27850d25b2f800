/*
 * Designer for the DB2 source that supplies the DB2-specific parts to the shared designer base.
 * These are a data adapter for the component's SQL command, catalog queries that list tables and
 * views, column metadata from the connection schema, a check that the chosen manager is a DB2 one,
 * and the SELECT text for a picked table or view. The system-tables checkbox drives three choices:
 * which catalog query runs, which schema restriction the column lookup passes, and whether the
 * generated SELECT includes a schema prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;

using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

using Devart.Common;
using Devart.Data.DB2;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Devart.SSIS.DB2;

namespace Devart.SSIS.DB2.Design
{
  internal class Db2Designer : DesignerBase
  {
    /// <summary>
    /// The first slot takes an optional "schema." prefix and the second the object name; for
    /// example, schema S and table T give "SELECT * FROM S.T".
    /// </summary>
    private const string StatementToFetchData = "SELECT * FROM {0}{1}";

    public Db2Designer(IServiceProvider serviceProvider, IDTSComponentMetaData100 component,
      Variables variables, Connections connections, bool bIsClientCreator)
      : base(serviceProvider, component, variables, connections, bIsClientCreator)
    {
      Icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.DB2.Images.db2source.ico"));
    }

    /// <summary>
    /// The cast requires the connection to be a DB2Connection.
    /// </summary>
    public override BaseDataAdapter CreateDataProvider(IDbConnection conn)
    {
      return new DB2DataAdapter(BufferValueReader.GetSqlCommand(ComponentMetadata, GetVariables()), (DB2Connection)conn);
    }

    protected override List<DbNode> ReadTableNodes(IDbConnection conn)
    {
      List<DbNode> result = new List<DbNode>();

      if (conn != null)
      {
        bool showSysNodes = chSysTables.Checked;
        // The server type selects the catalog: As400 reads QSYS2.SYSTABLES, Db2Luw reads
        // SYSIBM.SYSTABLES, and any other type reads SYSCAT.TABLES.
        ServerType2 serverType = DB2Utils.ParseServerType(((DB2Connection)conn).GetServerType());
        string resultQuery;
        if (serverType == ServerType2.As400)
        {
          // With the checkbox on, each query lists tables and views from every schema outside its
          // exclusion list; with it off, only those in the current schema.
          if (showSysNodes) resultQuery = @"SELECT TABLE_SCHEMA, TABLE_NAME, TYPE
          FROM QSYS2.SYSTABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') AND SYSTEM_TABLE = 'N' AND TABLE_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')
          ORDER BY TABLE_SCHEMA, TABLE_NAME";
          else resultQuery = @"SELECT TABLE_SCHEMA, TABLE_NAME, TYPE
          FROM QSYS2.SYSTABLES
          WHERE TABLE_SCHEMA = CURRENT SCHEMA AND (TYPE = 'T' OR TYPE = 'V')
          ORDER BY TABLE_NAME";
        }
        else if (serverType == ServerType2.Db2Luw)
        {
          if (showSysNodes) resultQuery = @"SELECT CREATOR, TABNAME, TYPE
          FROM SYSIBM.SYSTABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') 
          AND CREATOR NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')
          ORDER BY CREATOR, TABNAME";
          else resultQuery = @"SELECT CREATOR, TABNAME, TYPE
          FROM SYSIBM.SYSTABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') AND CREATOR = CURRENT SCHEMA
          ORDER BY TABNAME";
        }
        else
        {
          if (showSysNodes) resultQuery = @"SELECT TABSCHEMA, TABNAME, TYPE
          FROM SYSCAT.TABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') 
          AND TABSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')
          ORDER BY TABSCHEMA, TABNAME";
          else resultQuery = @"SELECT TABSCHEMA, TABNAME, TYPE
          FROM SYSCAT.TABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') AND TABSCHEMA = CURRENT SCHEMA
          ORDER BY TABNAME";
        }

        // Each query returns schema, name and type in that column order, which the reads below
        // depend on. Type "V", in any case, becomes a ViewNode and every other type becomes a
        // TableNode, with names passed through QuoteIfNeed.
        using (DB2DataReader reader = new Db2Command(resultQuery, (DB2Connection)conn).ExecuteDataReader())
        {
          while (reader.Read())
          {
            if (string.Equals(reader.GetString(2), "V", StringComparison.InvariantCultureIgnoreCase))
              result.Add(new ViewNode(DB2Utils.QuoteIfNeed(reader.GetString(1))) { Schema = DB2Utils.QuoteIfNeed(reader.GetString(0)) });
            else
              result.Add(new TableNode(DB2Utils.QuoteIfNeed(reader.GetString(1))) { Schema = DB2Utils.QuoteIfNeed(reader.GetString(0)) });
          }
        }
      }
      return result;
    }

    protected override List<ColumnNode> ReadColumnNodes(IDbConnection conn)
    {
      List<ColumnNode> result = new List<ColumnNode>();

      if (conn != null)
      {
        // With the checkbox on, "%" is passed as the schema restriction; with it off, an empty
        // string is passed.
        string schema = chSysTables.Checked ? "%" : string.Empty;

        DataTable columnsTable = ((DB2Connection)conn).GetSchema("Columns", new string[] { conn.Database, schema });
        foreach (DataRow dr in columnsTable.Rows)
        {
          string tableSchema = dr["TABLE_SCHEMA"] as string;
          string tableName = dr["TABLE_NAME"] as string;
          string colName = dr["COLUMN_NAME"] as string;
          string dataType = dr["DATA_TYPE_NAME"] as string;
          string isNullable = dr["IS_NULLABLE"] as string;

          var n = new ColumnNode(DB2Utils.QuoteIfNeed(colName), dataType)
          {
            Schema = DB2Utils.QuoteIfNeed(string.IsNullOrEmpty(tableSchema) ? schema : tableSchema),
            Parent = DB2Utils.QuoteIfNeed(tableName),
            Nullable = string.Equals(isNullable, "yes", StringComparison.InvariantCultureIgnoreCase)
          };

          result.Add(n);
        }
      }
      return result;
    }

    /// <summary>
    /// Accepts only a manager whose inner object is a DB2ConnectionManager; null gives false.
    /// </summary>
    protected override bool IsValidConnectionManager(ConnectionManager cm)
    {
      if (cm == null)
        return false;

      return cm.InnerObject as DB2ConnectionManager != null;
    }

    protected override string FormatTableName(TableNode table)
    {
      // The schema prefix is added only with the checkbox on; with it off, the list shows only
      // current-schema objects.
      string shema = chSysTables.Checked ? table.Schema + "." : string.Empty;
      return string.Format(StatementToFetchData, shema, table.Name);
    }

    protected override string FormatViewName(ViewNode view)
    {
      string shema = chSysTables.Checked ? view.Schema + "." : string.Empty;
      return string.Format(StatementToFetchData, shema, view.Name);
    }
  }
}
