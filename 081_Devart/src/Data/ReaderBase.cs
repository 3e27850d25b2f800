/*
 * Shared data reader over a single result set. Typed getters first check that the reader is open,
 * that the ordinal is below the field count and that a row is current. Date-time values outside
 * Date columns are adjusted with the utcMode flag read from the connection when the reader is
 * built. Schema rows come from the result set's column list, and closing disposes the result set
 * and notifies the connection. NextResult always returns false.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
using System.Linq;

namespace Devart.Data
{
  internal abstract class ReaderBase : z, IDisposable
  {
    protected IConnection connection;
    private w resultSet;
    private int recordsAffected;
    private bool utcMode;
    protected string commandText;
    internal ReaderBase(Devart.Common.r command, w resultSet, CommandBehavior behavior)
      : 
      base(behavior)
    {
      // RecordsAffected and utcMode are read once here, so later connection changes do not reach
      // an open reader. With TableDirect the text is a table name and becomes "SELECT * FROM
      // name".
      if (resultSet == null) throw new ArgumentNullException("resultSet");
      this.resultSet = resultSet;
      connection = (IConnection)command.Connection;
      dly = false;
      recordsAffected = resultSet.bl5();
      utcMode = ((s)connection.j()).t();
      commandText = (command.CommandType == CommandType.TableDirect) ? "SELECT * FROM " + command.CommandText: command.CommandText;
    }
    protected virtual Type MapDbTypeToClrType(DbType dbType)
    {
      return TypeMapper.b(dbType);
    }
    protected virtual int ToProviderType(DbType dbType)
    {
      return (int)dbType;
    }
    /// <summary>
    /// CloseReader calls GC.SuppressFinalize, so a closed reader is not finalized.
    /// </summary>
    ~ReaderBase()
    {
      Dispose(false);
    }
    void IDisposable.Dispose()
    {
      Dispose(true);
    }
    /// <summary>
    /// A closed reader always counts as exhausted.
    /// </summary>
    public override bool IsExhausted()
    {
      if (!IsClosed)
      {
        return resultSet.IsEndOfData();
      }
      return true;
    }
    public override int RecordsAffected
    {
      get
      {
        return recordsAffected;
      }
    }
    protected override bool SupportsNestedReads()
    {
      return true;
    }
    public override void Close()
    {
      CloseReader(true);
    }
    public override bool NextResult()
    {
      return false;
    }
    /// <summary>
    /// base.Read runs first. Once the result set reports end of data, Read returns false without
    /// advancing. Errors are passed to j.a with the connection's adapter and rethrown unchanged.
    /// </summary>
    public override bool Read()
    {
      try
      {
        base.Read();

        if (resultSet.IsEndOfData()) return false;
        return resultSet.ReadNext();
      }
      catch (Exception ex)
      {
        j.a(connection.i().h8(), ex, connection.e());
        throw;
      }
    }
    public override bool HasRows
    {
      get
      {
        if (!IsClosed)
        {
          return resultSet.HasRows();
        }
        return false;
      }
    }
    public override int FieldCount
    {
      get
      {
        f("FieldCount");
        return resultSet.bl6().Count;
      }
    }
    public override string GetDataTypeName(int ordinal)
    {
      return TypeMapper.c(resultSet.bl6()[ordinal].DbType);
    }
    public override bool IsDBNull(int ordinal)
    {
      CheckReadable(ordinal, "IsDBNull");
      return resultSet.IsDBNull(ordinal);
    }
    public override string GetString(int ordinal)
    {
      CheckReadable(ordinal, "GetString");
      return resultSet.GetString(ordinal);
    }
    public override short GetInt16(int ordinal)
    {
      CheckReadable(ordinal, "GetInt16");
      return resultSet.GetInt16(ordinal);
    }
    public override int GetInt32(int ordinal)
    {
      CheckReadable(ordinal, "GetInt32");
      return resultSet.GetInt32(ordinal);
    }
    public override long GetInt64(int ordinal)
    {
      CheckReadable(ordinal, "GetInt64");
      return resultSet.GetInt64(ordinal);
    }
    public override float GetFloat(int ordinal)
    {
      CheckReadable(ordinal, "GetFloat");
      return resultSet.GetFloat(ordinal);
    }
    public override double GetDouble(int ordinal)
    {
      CheckReadable(ordinal, "GetDouble");
      return resultSet.GetDouble(ordinal);
    }
    public override decimal GetDecimal(int ordinal)
    {
      CheckReadable(ordinal, "GetDecimal");
      return resultSet.GetDecimal(ordinal);
    }
    public override Guid GetGuid(int ordinal)
    {
      CheckReadable(ordinal, "GetGuid");
      return resultSet.GetGuid(ordinal);
    }
    /// <summary>
    /// Date columns are returned as stored. Other columns go through AdjustDateTime, treated as
    /// cached when the result set is a CachedDataReader.
    /// </summary>
    public override DateTime GetDateTime(int ordinal)
    {
      CheckReadable(ordinal, "GetDateTime");
      DateTime value = resultSet.GetDateTime(ordinal);
      if (resultSet.bl6()[ordinal].DbType == DbType.Date)
      {
        return value; 
      }
      return AdjustDateTime(value, resultSet is Cache.CachedDataReader);
    }
    public override char GetChar(int ordinal)
    {
      CheckReadable(ordinal, "GetChar");
      return resultSet.GetChar(ordinal);
    }
    public override byte GetByte(int ordinal)
    {
      CheckReadable(ordinal, "GetByte");
      return resultSet.GetByte(ordinal);
    }
    public override bool GetBoolean(int ordinal)
    {
      CheckReadable(ordinal, "GetBoolean");
      return resultSet.GetBoolean(ordinal);
    }
    public override object GetValue(int ordinal)
    {
      // IsDBNull also performs the readability checks; after it, the same date-time rule as in
      // GetDateTime applies.
      if (IsDBNull(ordinal))
      {
        return DBNull.Value;
      }
      object value = resultSet.GetValue(ordinal);
      if (value is DateTime && resultSet.bl6()[ordinal].DbType != DbType.Date)
      {
        return AdjustDateTime((DateTime)value, resultSet is Cache.CachedDataReader);
      }
      return value;
    }
    /// <summary>
    /// Returns the raw value without the date-time adjustment that GetValue applies.
    /// </summary>
    public override object GetProviderSpecificValue(int ordinal)
    {
      CheckReadable(ordinal, "GetProviderSpecificValue");
      return resultSet.GetValue(ordinal);
    }
    public override int GetProviderSpecificValues(Object[] values)
    {
      return base.GetValues(values);
    }
    public override Type GetFieldType(int ordinal)
    {
      CheckFieldIndex(ordinal, "GetFieldType");
      return resultSet.GetFieldType(ordinal);
    }
    public override Type GetProviderSpecificFieldType(int ordinal)
    {
      CheckFieldIndex(ordinal, "GetProviderSpecificFieldType");
      return resultSet.GetFieldType(ordinal);
    }
    /// <summary>
    /// A non-empty alias takes priority over the column name.
    /// </summary>
    public override string GetName(int ordinal)
    {
      CheckFieldIndex(ordinal, "GetName");
      if (string.IsNullOrEmpty(resultSet.bl6()[ordinal].Alias))
      {
        return resultSet.bl6()[ordinal].Name;
      }
      else
      {
        return resultSet.bl6()[ordinal].Alias;
      }
    }
    /// <summary>
    /// The string column is inserted just before the BaseCatalogName column, and the read-only and
    /// auto-increment columns are appended. One row is then added per result column, with ordinals
    /// counted from 0.
    /// </summary>
    protected override void PopulateSchemaTable(DataTable table)
    {
      DataColumn readOnlyColumn = new DataColumn(cm.l, typeof(Boolean));
      DataColumn insertedColumn = new DataColumn(cm.c, typeof(string));
      DataColumn autoIncrementColumn = new DataColumn(cm.j, typeof(Boolean));
      List<DataColumn> columns = new List<DataColumn>(table.Columns.OfType<DataColumn>());
      DataColumn baseCatalogColumn = columns.First(IsBaseCatalogNameColumn);
      columns.Insert(columns.IndexOf(baseCatalogColumn), insertedColumn);
      columns.Add(readOnlyColumn);
      columns.Add(autoIncrementColumn);
      table.Columns.Clear();
      table.Columns.AddRange(columns.ToArray());
      table.BeginLoadData();
      int ordinal = 0;
      foreach (x column in resultSet.bl6())
      {
        Type clrType = MapDbTypeToClrType(column.DbType);
        int providerType = ToProviderType(column.DbType);
        DataRow row = table.NewRow();
        row[cl.e] = !string.IsNullOrEmpty(column.Alias) ? column.Alias : column.Name;
        row[cl.f] = ordinal++;
        row[cl.g] = column.Size;
        row[cl.n] = column.NumericPrecision;
        row[cl.o] = column.NumericScale;
        row[cl.h] = clrType;
        row[cm.n] = clrType;
        row[cl.p] = providerType;
        // IsLong
        row[cl.l] = column.Size > 20000;
        //AllowDBNull
        row[cl.a] = column.AllowDBNull;
        // IsAliased
        row[cl.i] = !string.IsNullOrEmpty(column.Alias) && (column.Name != column.Alias);
        //IsExpression
        row[cl.j] = column.IsExpression;
        //IsKeyColumn
        row[cl.k] = column.IsKey;
        //IsUnique
        row[cl.m] = column.IsUnique;
        //BaseCatalogName
        row[cl.c] = DBNull.Value;
        // Expression columns have no base table or base column. Other columns report the source
        // table and the column's own name, not its alias.
        if (column.IsExpression)
        {
          row[cl.d] = DBNull.Value;
          row[cl.b] = DBNull.Value;
        }
        else
        {
          row[cl.d] = column.Table;
          row[cl.b] = column.Name;
        }

        //IsReadOnly
        row[cm.l] = column.IsReadOnly;
        //IsAutoIncrement
        row[cm.j] = false;
        table.Rows.Add(row);
      }

      table.EndLoadData();
      table.AcceptChanges(); 
    }
    /// <summary>
    /// Metadata access needs an open reader and an ordinal below the column count, but unlike
    /// CheckReadable it does not need a current row.
    /// </summary>
    private void CheckFieldIndex(int ordinal, string memberName)
    {
      if (dly) throw new InvalidOperationException(string.Format(g.a("DataReaderClosed"), memberName));
      if (ordinal >= resultSet.bl6().Count) throw new IndexOutOfRangeException("Result set index too big.");
    }
    private void CheckReadable(int ordinal, string memberName)
    {
      if (dly) throw new InvalidOperationException(string.Format(g.a("DataReaderClosed"), memberName));
      if (ordinal >= resultSet.bl6().Count) throw new IndexOutOfRangeException("Result set index too big.");
      if (resultSet.IsEndOfData()) throw new InvalidOperationException(g.a("DataReaderNoData"));
    }
    /// <summary>
    /// dly guards the body, so a second close does nothing. The result set is disposed and the
    /// connection receives b(this). When a(CommandBehavior.CloseConnection) is true the connection
    /// is closed as well, and the connection reference is always cleared.
    /// </summary>
    private void CloseReader(bool disposing)
    {
      if (!dly)
      {
        dly = true;
        GC.SuppressFinalize(this);
        if (resultSet != null)
        {
          resultSet.Dispose();
          resultSet = null;
        }

        if (connection != null)
        {
          connection.b(this);
          if (a(CommandBehavior.CloseConnection))
          {
            connection.Close();
          }
        }
        connection = null;
      }
    }
    /// <summary>
    /// Cached values keep their ticks and only get a Kind: Utc when utcMode is true, Local
    /// otherwise. Other values go through ToLocalTime when utcMode is false, so a Utc 08:00 read at
    /// UTC+2 becomes 10:00 Local, and are returned unchanged otherwise.
    /// </summary>
    private DateTime AdjustDateTime(DateTime value, bool fromCache)
    {
      if (fromCache)
      {
        if (!utcMode)
        {
          return new DateTime(value.Ticks, DateTimeKind.Local);
        }
        else
        {
          return new DateTime(value.Ticks, DateTimeKind.Utc);
        }
      }
      else
      {
        if (!utcMode)
        {
          return value.ToLocalTime();
        }
        else
        {
          return value;
        }
      }
    }
    private static bool IsBaseCatalogNameColumn(DataColumn column)
    {
      return column.ColumnName == cl.c;
    }
  }
}
