using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Globalization;

using Microsoft.SqlServer.Dts.Runtime.Wrapper;

using Devart.Data.PostgreSql;
#if SSIS_DESIGNER // the Redshift editors are left out, as 095's and 098's designers are
using Devart.SSIS.Redshift.Design;
#endif
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;

namespace Devart.SSIS.Redshift
{
  internal class RedshiftComponent : ComponentHelper
  {
    public const string ProviderName = "Redshift";
    public const string SourceDescription = "Extracts data from the Redshift database.";
    public const string SourceIconPath = "Devart.SSIS.Redshift.Images.source.ico";
    public const string DestinationDescription = "Loads or modifies data into an object of the Redshift database.";
    public const string DestinationIconPath = "Devart.SSIS.Redshift.Images.destination.ico";
    public const string ConnectionManagerEditorCaption = "Devart Redshift Connection Manager Editor";
    public const string ConnectionManagerType = "RedshiftConnectionManager";
    public const string ConnectionTypeName = "DevartRedshift";
    public const string ConnectionManagerCaption = "Devart Redshift Connection Manager";
    public const string ConnectionManagerIconPath = "Devart.SSIS.Redshift.Images.connectionmanager.ico";
    public const string DisplayName = "Devart Redshift";
    public const string ConnectionManagerTitle = "Devart Redshift Connection Manager";
    private const string cLoginFailedState = "08006";
    private const string cInvalidDatabaseState = "3D000";
    private const string cObjectInUse = "53300";
    public static RedshiftComponent Instance = new RedshiftComponent();

    public override string GetComponentName()
    {
      return RedshiftComponent.ProviderName;
    }

    public override string GetDisplayName()
    {
      return RedshiftComponent.DisplayName;
    }

    public override string GetConnectionTypeName()
    {
      return RedshiftComponent.ConnectionTypeName;
    }

    public override string GetConnectionManagerTitle()
    {
      return RedshiftComponent.ConnectionManagerTitle;
    }

    public override int GetDefaultTimeoutSeconds()
    {
      return 30;
    }

    public override DbCommand CreateConfiguredCommand(DbConnection connection)
    {
      PgSqlCommand command = (PgSqlCommand) connection.CreateCommand();
      // Commands built here do not keep the connection open and fetch 100 rows per round trip.
      command.SetKeepConnectionOpen(false);
      command.SetFetchSize(100);
      return (DbCommand) command;
    }

    public override DataTable GetSourceSchemaTable(string sqlOrTableName, IDbConnection connection, bool isTableName)
    {
      DataTable dataTable = (DataTable) null;
      using PgSqlCommand pgSqlCommand = new PgSqlCommand(sqlOrTableName, (PgSqlConnection) connection);
      // TableDirect treats the text as a table name rather than a query.
      pgSqlCommand.CommandType = isTableName ? CommandType.TableDirect : CommandType.Text;
      // SchemaOnly with KeyInfo returns column metadata and key flags without fetching rows; the
      // reader is disposed before the table is returned.
      using (PgSqlDataReader pgSqlDataReader = pgSqlCommand.ExecuteDataReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
        dataTable = pgSqlDataReader.GetSchemaTable();
      return dataTable;
    }

    /// <summary>
    /// Every out value except type is reset to 0 first, so each branch only sets the fields that
    /// matter for its type.
    /// </summary>
    public override void MapColumnMetadata(out string columnName, out DataType type, out int len, out int scale, out int precision, out int codepage, DataRow dtRow)
    {
      columnName = (string) dtRow[SchemaTableColumn.ColumnName];
      len = 0;
      scale = 0;
      precision = 0;
      codepage = 0;
      switch ((PgSqlType) dtRow[SchemaTableColumn.ProviderType])
      {
        case PgSqlType.ByteA:
          bool isLongBinary = (bool) dtRow[SchemaTableColumn.IsLong];
          len = (int) dtRow[SchemaTableColumn.ColumnSize];
          // Variable-length binary fits DT_BYTES only when the reported size is positive, at most
          // 8000 and the column is not flagged long; anything else, including a size of zero,
          // becomes DT_IMAGE with length reset to 0.
          if (!isLongBinary && len <= 8000 && len > 0)
          {
            type = DataType.DT_BYTES;
            break;
          }
          type = DataType.DT_IMAGE;
          len = 0;
          break;
        case PgSqlType.Boolean:
          type = DataType.DT_BOOL;
          break;
        case PgSqlType.SmallInt:
          type = DataType.DT_I2;
          break;
        case PgSqlType.Int:
          type = DataType.DT_I4;
          break;
        case PgSqlType.BigInt:
          type = DataType.DT_I8;
          break;
        case PgSqlType.Real:
          type = DataType.DT_R4;
          break;
        case PgSqlType.Double:
          type = DataType.DT_R8;
          break;
        case PgSqlType.Money:
          type = DataType.DT_CY;
          break;
        case PgSqlType.Text:
          type = DataType.DT_NTEXT;
          break;
        case PgSqlType.Xml:
          type = DataType.DT_NTEXT;
          break;
        case PgSqlType.Uuid:
          type = DataType.DT_GUID;
          break;
        case PgSqlType.CIdr:
        case PgSqlType.MacAddr:
        case PgSqlType.Inet:
        case PgSqlType.Char:
          bool isLongChar = (bool) dtRow[SchemaTableColumn.IsLong];
          len = (int) dtRow[SchemaTableColumn.ColumnSize];
          // 0x0fa0 is 4000 characters, the DT_WSTR ceiling used here; a column flagged long, sized
          // above 4000 or reporting no positive size falls back to DT_NTEXT with length 0.
          if (!isLongChar && len <= 0x0fa0 && len > 0)
          {
            type = DataType.DT_WSTR;
            break;
          }
          type = DataType.DT_NTEXT;
          len = 0;
          break;
        case PgSqlType.VarChar:
        case PgSqlType.Bit:
        case PgSqlType.VarBit:
          bool isLongVarChar = (bool) dtRow[SchemaTableColumn.IsLong];
          len = (int) dtRow[SchemaTableColumn.ColumnSize];
          // Same 4000-character rule as the fixed-length branch, so bit strings and network types
          // are carried as Unicode text too.
          if (!isLongVarChar && len <= 0x0fa0 && len > 0)
          {
            type = DataType.DT_WSTR;
            break;
          }
          type = DataType.DT_NTEXT;
          len = 0;
          break;
        case PgSqlType.Numeric:
          // Precision and scale are parsed with the invariant culture so the conversion does not
          // depend on the machine's regional settings.
          precision = Convert.ToInt16(dtRow[SchemaTableColumn.NumericPrecision], (IFormatProvider) CultureInfo.InvariantCulture);
          scale = Convert.ToInt16(dtRow[SchemaTableColumn.NumericScale], (IFormatProvider) CultureInfo.InvariantCulture);
          type = DataType.DT_NUMERIC;
          break;
        case PgSqlType.Time:
          type = DataType.DT_DBTIME;
          break;
        case PgSqlType.Date:
          type = DataType.DT_DBDATE;
          break;
        case PgSqlType.TimeStamp:
        // Intervals are mapped to DT_DBTIMESTAMP like plain timestamps.
        case PgSqlType.Interval:
          type = DataType.DT_DBTIMESTAMP;
          break;
        case PgSqlType.TimeStampTZ:
        case PgSqlType.TimeTZ:
          // The time-zone types take their fractional-second scale from NumericPrecision, and a
          // reported 0 is replaced by 6, so an explicit zero scale cannot be kept.
          scale = Convert.ToInt16(dtRow[SchemaTableColumn.NumericPrecision], (IFormatProvider) CultureInfo.InvariantCulture);
          if (scale == 0)
            scale = 6;
          type = DataType.DT_DBTIMESTAMPOFFSET;
          break;
        case PgSqlType.Point:
        case PgSqlType.LSeg:
        case PgSqlType.Path:
        case PgSqlType.Box:
        case PgSqlType.Polygon:
        case PgSqlType.Line:
        case PgSqlType.Circle:
        case PgSqlType.Row:
        case PgSqlType.Array:
        case PgSqlType.LargeObject:
        case PgSqlType.IntRange:
        case PgSqlType.NumericRange:
        case PgSqlType.TimeStampRange:
        case PgSqlType.TimeStampTZRange:
        case PgSqlType.DateRange:
        case PgSqlType.BigIntRange:
          // Geometric, composite, array, large-object and range types are passed through as
          // DT_NTEXT, which takes no length.
          type = DataType.DT_NTEXT;
          break;
        default:
          // Any provider type not listed above stops the mapping with an exception naming the type
          // and the column.
          throw new Exception(ComponentHelper.FormatString(UnknownTypeMessage, ((PgSqlType) dtRow[SchemaTableColumn.ProviderType]).ToString(), columnName));
      }
    }

    public override string QuoteIdentifierIfNeeded(string identifier)
    {
      return PgSqlUtils.QuoteIfNeed(identifier);
    }

    public override string UnquoteIdentifier(string name)
    {
      return PgSqlUtils.UnQuoteName(name);
    }

    public override string[] GetTableNames(IDbConnection conn)
    {
      List<string> list = new List<string>();
      // Only ordinary tables (relkind 'r') are listed, ordered by schema and then name, so views
      // are left out.
      string commandText = "SELECT n.nspname as Schema, c.relname AS Name FROM pg_class c INNER JOIN pg_namespace n on (c.relnamespace = n.oid) WHERE c.relkind = 'r' ORDER BY 1,2";
      try
      {
        PgSqlDataReader pgSqlDataReader = new PgSqlCommand(commandText, (PgSqlConnection) conn).ExecuteDataReader();
        try
        {
          while (pgSqlDataReader.Read())
            list.Add(string.Format("{0}.{1}", (object) PgSqlUtils.QuoteIfNeed(pgSqlDataReader.GetString("Schema")), (object) PgSqlUtils.QuoteIfNeed(pgSqlDataReader.GetString("Name"))));
        }
        finally
        {
          if (pgSqlDataReader != null)
            ((IDisposable) pgSqlDataReader).Dispose();
        }
      }
      catch
      {
        // Any failure while querying or reading discards partial results, so callers get an empty
        // array rather than an exception.
        list = new List<string>();
      }
      return list.ToArray();
    }

    /// <summary>
    /// True only for the login-failed, invalid-database and object-in-use SQL states held in the
    /// constants above.
    /// </summary>
    public static bool IsConnectionSqlState(PgSqlException exc)
    {
      if (exc.ErrorCode == cLoginFailedState || exc.ErrorCode == cInvalidDatabaseState || exc.ErrorCode == cObjectInUse)
        return true;
      return false;
    }

    /// <summary>
    /// The base rules are checked first; a PostgreSQL error is retried only for the
    /// connection-related SQL states, and every other exception is not.
    /// </summary>
    public override bool IsRetryable(Exception exc)
    {
      if (base.IsRetryable(exc))
        return true;
      if (exc is PgSqlException)
        return IsConnectionSqlState((PgSqlException) exc);
      return false;
    }

    public override string GetComponentPrefix()
    {
      return "SSISRedshift";
    }

    public override string GetComponentClassId()
    {
      return "{2A8B0232-3493-4054-AC34-E03C281E7364}";
    }

    public override string GetComponentGroupName()
    {
      return "Devart SSIS Data Flow Components";
    }

    public override string GetComponentVersion()
    {
      return "1.9.810.0";
    }

    public override bool GetIsDeprecated()
    {
      return false;
    }

    public override string GetProviderName()
    {
      return RedshiftComponent.ProviderName;
    }

    public override Icon GetLookupIcon()
    {
      // The resource name must match the embedded icon exactly, otherwise no stream is found and
      // the icon cannot be built.
      return new Icon(this.GetType().Assembly.GetManifestResourceStream("Devart.SSIS.Redshift.Images.lookup.ico"));
    }

    public override Icon GetConnectionManagerIcon()
    {
      return new Icon(this.GetType().Assembly.GetManifestResourceStream(RedshiftComponent.ConnectionManagerIconPath));
    }

#if SSIS_DESIGNER // its editor and ComponentDesignBase are left out
    public override ComponentDesignBase CreateDesignComponent(IServiceProvider serviceProvider, Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 metadata, Microsoft.SqlServer.Dts.Runtime.Variables variables, Microsoft.SqlServer.Dts.Runtime.Connections connections, bool forSource)
    {
      // The same editor type serves both source and destination; forSource tells it which one it
      // is editing.
      return (ComponentDesignBase) new RedshiftSourceEditor(serviceProvider, metadata, variables, connections, forSource);
    }
#endif
  }
}
