/*
 * Reads MySQL result columns for an SSIS source pipeline by overriding per-column setup and value
 * reading. InitializeColumnInfo tags certain columns with a flag, and ReadValue later checks that
 * flag to pick the reader method.
 */
using System.Data.Common;
using System.Globalization;
using Devart.Data.MySql;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.MySql
{
  /// <summary>
  /// Represents source component to RDBMS.
  /// </summary>
  [DtsPipelineComponent(
    DisplayName = "Devart MySql Source",
    ComponentType = ComponentType.SourceAdapter,
    Description = "Extracts data from the MySql database.",
    LocalizationType = typeof(MySqlSource),
    UITypeName = "Devart.SSIS.MySql.Design.MySqlSourceComponentUI,Devart.SSIS.MySql.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
    IconResource = "Devart.SSIS.MySql.Images.mysqlsource.ico",
    CurrentVersion = 0)]
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public class MySqlSource : SourceComponentBase
  {
    /// <summary>
    /// Flag values stored in ColumnInfo.Flags; a column that matches neither case keeps whatever
    /// value the base setup left.
    /// </summary>
    private const int readDecimalAsString = 1;
    private const int readTimeAsString = 2;

    internal override ComponentHelperBase Helper
    {
      get { return MySqlHelper.Instance; }
    }

    protected override void InitializeColumnInfo(DbDataReader reader, ColumnInfo column)
    {
      base.InitializeColumnInfo(reader, column);

      string typeName = reader.GetDataTypeName(column.Ordinal);
      // Only DECIMAL and TIME columns whose record type is string are tagged; the two type names
      // cannot both match, so at most one flag is set.
      if (typeName == "DECIMAL" && column.RecordType == typeof(string))
        column.Flags = readDecimalAsString;
      if (typeName == "TIME" && column.RecordType == typeof(string))
        column.Flags = readTimeAsString;
    }

    protected override object ReadValue(DbDataReader reader, ColumnInfo column)
    {
      MySqlDataReader dataReader = ((MySqlDataReader)reader);

      if (column.Flags == readDecimalAsString)
      {
        // Invariant culture keeps the decimal separator a dot on any locale, so 12.5 becomes
        // "12.5" rather than "12,5".
        return dataReader.GetMySqlDecimal(column.Ordinal).ToString(CultureInfo.InvariantCulture);
      }
      if (column.Flags == readTimeAsString)
      {
        // A TIME of 1 hour 30 minutes is read as a TimeSpan and written as "01:30:00".
        return dataReader.GetTimeSpan(column.Ordinal).ToString();
      }
      if (column.DtsDataType == DataType.DT_GUID)
      {
        return dataReader.GetGuid(column.Ordinal);
      }
      return base.ReadValue(reader, column);
    }
  }
}
