/*
 * SSIS source adapter for PostgreSQL that reads rows through the shared source base and changes
 * how some column types are read. When column metadata is set up, each column gets a read-mode
 * flag from its server type name. Each row value is then read according to that flag, and bit
 * strings returned by the default path are turned into text.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Text;
using Devart.Data.PostgreSql;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace Devart.SSIS.PostgreSql
{
  [DtsPipelineComponentAttribute(DisplayName = "Devart PostgreSql Source", ComponentType = ComponentType.SourceAdapter, 
    Description = "Extracts data from the PostgreSql database.", LocalizationType = typeof(PgSqlSource),
    UITypeName = "Devart.SSIS.PostgreSql.Design.PgSqlSourceComponentUI,Devart.SSIS.PostgreSql.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701", IconResource = "Devart.SSIS.PostgreSql.Images.pgsqlsource.ico", CurrentVersion = 0)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class PgSqlSource : SourceComponentBase
  {
    private const int FLAG_READMODE_TIMETZ = 1;
    private const int FLAG_READMODE_INTERVAL = 2;
    private const int FLAG_READMODE_TIMESTAMPTZ = 3;

    internal override ComponentHelperBase Helper
    {
      get
      {
        return PostgreSqlHelper.Instance;
      }
    }

    protected override void InitializeColumnInfo(DbDataReader reader, ColumnInfo column)
    {
      base.InitializeColumnInfo(reader, column);
      String dataType = reader.GetDataTypeName(column.Ordinal);
      // TIMETZ and INTERVAL get a flag only when the output type is string, while TIMESTAMPTZ is
      // flagged whatever its output type.
      if (dataType.ToUpper() == "TIMETZ" && column.RecordType == typeof(string))
      {
        column.Flags = FLAG_READMODE_TIMETZ;
      }
      else if (dataType.ToUpper() == "INTERVAL" && column.RecordType == typeof(string))
      {
        column.Flags = FLAG_READMODE_INTERVAL;
      }
      else if (dataType.ToUpper() == "TIMESTAMPTZ")
      {
        column.Flags = FLAG_READMODE_TIMESTAMPTZ;
      }
    }

    protected override object ReadValue(DbDataReader reader, ColumnInfo column)
    {
      if (column.Flags == FLAG_READMODE_TIMETZ)
      {
        PgSqlTime timeTZ = ((PgSqlDataReader) reader).GetPgSqlTime(column.Ordinal);
        return timeTZ.ToString();
      }
      else if (column.Flags == FLAG_READMODE_INTERVAL)
      {
        PgSqlInterval timeInterval = ((PgSqlDataReader) reader).GetPgSqlInterval(column.Ordinal);
        return timeInterval.ToString();
      }
      else if (column.Flags == FLAG_READMODE_TIMESTAMPTZ)
      {
        // Read as a DateTimeOffset so the time zone offset is kept.
        return ((PgSqlDataReader)reader).GetDateTimeOffset(column.Ordinal);
      }
      else
      {
        object o = base.ReadValue(reader, column);
        // A BitArray is not passed on as it is; it becomes a string of 0 and 1 characters.
        if (o is System.Collections.BitArray)
          return BitArrayToString((System.Collections.BitArray)o);
        else
          return o;
      }
    }

    private static string BitArrayToString(System.Collections.BitArray array)
    {
      StringBuilder sb = new StringBuilder(array.Length);
      // Bit 0 comes first: for example, bits true, false, true give 101, and an empty array gives
      // an empty string.
      for (int i = 0; i < array.Length; i++)
        sb.Append(array[i] ? "1" : "0");

      return sb.ToString();
    }
  }
}
