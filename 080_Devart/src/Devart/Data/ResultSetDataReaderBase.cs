/*
 * Adapts an IDataRecordReader to the ADO.NET data reader contract for a single result set. Each
 * typed getter first checks that the reader is open, that the ordinal is inside the schema and the
 * record state, then delegates to the record reader. Date-time values, except in columns typed
 * Date, pass through Convert according to the connection's UtcDates option and whether the source
 * is a cached reader. Schema tables are built from the record reader's column list, and Close
 * disposes the record reader and detaches from the connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
using Devart.Data;

namespace Devart.Data {
  internal abstract class ResultSetDataReaderBase : CommonDataReaderBase, IDisposable {

    protected DataConnection connection;

    /// <summary>
    /// Owned by this reader: Close disposes it and sets it to null.
    /// </summary>
    IDataRecordReader m_data;

    private int m_recordsAffected;

    /// <summary>
    /// Copy of the connection's UtcDates option taken at construction, so later option changes do
    /// not reach this reader.
    /// </summary>
    private bool m_serverTimeZone;

    protected string commandText;

    internal ResultSetDataReaderBase(CommandBase command, IDataRecordReader resultSet, CommandBehavior behavior)
      : base(behavior) {
        if (resultSet == null)
          throw new ArgumentNullException("resultSet");
        m_data = resultSet;
        connection = (DataConnection)command.Connection;
        Closed = false;

        // Fixed at construction from the record reader's FieldCount2 and not updated while
        // reading.
        m_recordsAffected = resultSet.FieldCount2;

        ConnectionOptions connectionOpenParams = (ConnectionOptions)connection.GetOptions();
        m_serverTimeZone = connectionOpenParams.UtcDates;

        // For TableDirect the command text is taken as a table name, so Orders becomes SELECT *
        // FROM Orders.
        commandText = command.CommandType == CommandType.TableDirect ?
          "SELECT * FROM " + command.CommandText :
          command.CommandText;        
    }

    protected virtual Type GetClrType(DbType type) {
      return DbTypeMapper.ToSystemType(type);
    }

    protected virtual int GetProviderTypeCode(DbType type) {
      return (int)type;
    }

    /// <summary>
    /// Close calls GC.SuppressFinalize, so this runs only for readers that were never closed.
    /// </summary>
    ~ResultSetDataReaderBase() {
      Dispose(false);
    }

    void IDisposable.Dispose() {
      Dispose(true);
    }

    protected override bool IsResultReady() {
      return !IsExhausted();
    }

    /// <summary>
    /// A closed reader always counts as exhausted; otherwise the record reader's HasRows decides,
    /// and IsResultReady returns the negation.
    /// </summary>
    public override bool IsExhausted() {
      if (!IsClosed)
        return m_data.HasRows;
      return true;
    }

    public override int RecordsAffected {
      get { return m_recordsAffected; }
    }

    protected virtual bool SupportsRowState() {
      return true;
    }

    public override void Close() {
      Close(true);
    }

    public override bool NextResult() {
      return false;
    }

    /// <summary>
    /// Calls the base Read first. It returns false without advancing while the record reader's
    /// HasRows is true; otherwise the record reader's NextResult decides. Any exception is traced
    /// on the connection's monitor context and rethrown unchanged.
    /// </summary>
    public override bool Read() {
      try {
        base.Read();
        if (m_data.HasRows)
          return false;
        return m_data.NextResult();
      }
      catch (Exception e) {
        PoolTracer.Trace(connection.GetMonitor().GetContext(), e, connection);
        throw;
      }
    }

    /// <summary>
    /// Reports the record reader's IsClosed while this reader is open, and false once it is closed.
    /// </summary>
    public override bool HasRows {
      get {
        if (!IsClosed)
          return m_data.IsClosed;
        return false;
      }
    }

    public override int FieldCount {
      get {
        CheckDisposed("FieldCount");
        return m_data.Schema.Count;
      }
    }

    public override string GetDataTypeName(int ordinal) {
      return DbTypeMapper.ToString(m_data.Schema[ordinal].DbType);
    }

    public override bool IsDBNull(int ordinal) {
      CheckRecord(ordinal, "IsDBNull");
      return m_data.IsDBNull(ordinal);
    }

    public override string GetString(int ordinal) {
      CheckRecord(ordinal, "GetString");
      return m_data.GetString(ordinal);
    }

    public override short GetInt16(int ordinal) {
      CheckRecord(ordinal, "GetInt16");
      return m_data.GetInt16(ordinal);
    }

    public override int GetInt32(int ordinal) {
      CheckRecord(ordinal, "GetInt32");
      return m_data.GetInt32(ordinal);
    }

    public override long GetInt64(int ordinal) {
      CheckRecord(ordinal, "GetInt64");
      return m_data.GetInt64(ordinal);
    }

    public override float GetFloat(int ordinal) {
      CheckRecord(ordinal, "GetFloat");
      return m_data.GetFloat(ordinal);
    }

    public override double GetDouble(int ordinal) {
      CheckRecord(ordinal, "GetDouble");
      return m_data.GetDouble(ordinal);
    }

    public override decimal GetDecimal(int ordinal) {
      CheckRecord(ordinal, "GetDecimal");
      return m_data.GetDecimal(ordinal);
    }

    public override Guid GetGuid(int ordinal) {
      CheckRecord(ordinal, "GetGuid");
      return m_data.GetGuid(ordinal);
    }

    /// <summary>
    /// Columns typed Date skip Convert and keep their ticks and kind.
    /// </summary>
    public override DateTime GetDateTime(int ordinal) {
      CheckRecord(ordinal, "GetDateTime");
      DateTime result = m_data.GetDateTime(ordinal);
      if (m_data.Schema[ordinal].DbType == DbType.Date)
        return result;
      return Convert(result, m_data is Devart.Data.Cache.CachedDataReader);
    }

    public override char GetChar(int ordinal) {
      CheckRecord(ordinal, "GetChar");
      return m_data.GetChar(ordinal);
    }

    public override byte GetByte(int ordinal) {
      CheckRecord(ordinal, "GetByte");
      return m_data.GetByte(ordinal);
    }

    public override bool GetBoolean(int ordinal) {
      CheckRecord(ordinal, "GetBoolean");
      return m_data.GetBoolean(ordinal);
    }

    /// <summary>
    /// IsDBNull runs first and performs CheckRecord, so DBNull is returned before any value is
    /// read. DateTime results get the same Convert treatment as in GetDateTime.
    /// </summary>
    public override object GetValue(int ordinal) {
      if (IsDBNull(ordinal))
        return DBNull.Value;
      object result = m_data.GetValue(ordinal);
      if (result is DateTime && m_data.Schema[ordinal].DbType != DbType.Date)
        return Convert((DateTime)result, m_data is Devart.Data.Cache.CachedDataReader);
      return result;
    }

    public override object GetProviderSpecificValue(int ordinal) {
      CheckRecord(ordinal, "GetProviderSpecificValue");
      return m_data.GetValue(ordinal);
    }

    public override int GetProviderSpecificValues(object[] values) {
      return GetValues(values);
    }

    public override Type GetFieldType(int ordinal) {
      CheckShortRecord(ordinal, "GetFieldType");
      return m_data.GetFieldType(ordinal);
    }

    public override Type GetProviderSpecificFieldType(int ordinal) {
      CheckShortRecord(ordinal, "GetProviderSpecificFieldType");
      return m_data.GetFieldType(ordinal);
    }

    /// <summary>
    /// A non-empty alias wins; otherwise the column name is returned.
    /// </summary>
    public override string GetName(int ordinal) {
      CheckShortRecord(ordinal, "GetName");
      if (String.IsNullOrEmpty(m_data.Schema[ordinal].Alias))
        return m_data.Schema[ordinal].Name;
      else
        return m_data.Schema[ordinal].Alias;
    }

    /// <summary>
    /// Adds the standard schema columns by type group; FillSchemaTable then adds the extra columns
    /// and one row per result column.
    /// </summary>
    public override DataTable GetSchemaTable() {
      CheckDisposed("GetSchemaTable");
      DataTable dataTable = new DataTable("SchemaTable");
      foreach (string name in new[] { ColumnNames.ColumnName, ExtraColumnNames.BaseCatalogName, ColumnNames.BaseSchemaName, ColumnNames.BaseTableName })
        dataTable.Columns.Add(name, typeof(string));
      foreach (string name in new[] { ColumnNames.ColumnOrdinal, ColumnNames.ColumnSize, ColumnNames.NumericPrecision, ColumnNames.NumericScale, ColumnNames.ProviderType })
        dataTable.Columns.Add(name, typeof(int));
      foreach (string name in new[] { ColumnNames.DataType, ExtraColumnNames.ProviderSpecificDataType })
        dataTable.Columns.Add(name, typeof(Type));
      foreach (string name in new[] { ColumnNames.IsLong, ColumnNames.AllowDBNull, ColumnNames.IsAliased, ColumnNames.IsExpression, ColumnNames.IsKey, ColumnNames.IsUnique })
        dataTable.Columns.Add(name, typeof(bool));
      FillSchemaTable(dataTable);
      return dataTable;
    }

    /// <summary>
    /// Copies at most the smaller of the array length and FieldCount. For example, an array of 3
    /// against 5 columns fills indexes 0 to 2 and returns 3.
    /// </summary>
    public override int GetValues(object[] values) {
      int count = Math.Min(values.Length, FieldCount);
      for (int i = 0; i < count; i++)
        values[i] = GetValue(i);
      return count;
    }

    /// <summary>
    /// After Close the record reader is null, so every lookup throws IndexOutOfRangeException, the
    /// same as for an unknown name.
    /// </summary>
    public override int GetOrdinal(string name) {
      int ordinal;
      if (m_data == null || !m_data.TryGetOrdinal(name, out ordinal))
        throw new IndexOutOfRangeException(name);
      return ordinal;
    }

    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) {
      CheckRecord(ordinal, "GetBytes");
      return m_data.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
    }

    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) {
      CheckRecord(ordinal, "GetChars");
      return m_data.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
    }

    public override System.Collections.IEnumerator GetEnumerator() {
      return new DbEnumerator(this);
    }

    /// <summary>
    /// Rebuilds the column order so that BaseServerName sits just before BaseCatalogName and
    /// IsReadOnly and IsHidden come last. First throws if BaseCatalogName is missing, so overrides
    /// must keep that column.
    /// </summary>
    protected virtual void FillSchemaTable(DataTable dataTable) {
      DataColumn isReadOnlyColumn = new DataColumn(ExtraColumnNames.IsReadOnly, typeof(bool));
      DataColumn baseServerNameColumn = new DataColumn(ExtraColumnNames.BaseServerName, typeof(string));
      DataColumn isHiddenColumn = new DataColumn(ExtraColumnNames.IsHidden, typeof(bool));

      List<DataColumn> columns = dataTable.Columns.OfType<DataColumn>().ToList();
      DataColumn firstColumn = columns.First(IsBaseCatalogName);
      columns.Insert(columns.IndexOf(firstColumn), baseServerNameColumn);
      columns.Add(isReadOnlyColumn);
      columns.Add(isHiddenColumn);

      // Clearing and re-adding applies the new order, since the column collection has no Insert
      // method.
      dataTable.Columns.Clear();
      dataTable.Columns.AddRange(columns.ToArray());

      dataTable.BeginLoadData();
      int ordinal = 0;
      foreach (ColumnInfo column in m_data.Schema) {
        Type fieldType = GetClrType(column.DbType);
        int providerType = GetProviderTypeCode(column.DbType);

        DataRow row = dataTable.NewRow();

        // ColumnName uses the alias when present, and ordinals count up from zero in schema order.
        // IsAliased is true only when the alias is non-empty and differs from the name.
        row[ColumnNames.ColumnName] = !String.IsNullOrEmpty(column.Alias) ? column.Alias : column.Name;
        row[ColumnNames.ColumnOrdinal] = ordinal++;
        row[ColumnNames.ColumnSize] = column.Size;
        row[ColumnNames.NumericPrecision] = column.NumericPrecision;
        row[ColumnNames.NumericScale] = column.NumericScale;
        row[ColumnNames.DataType] = fieldType;
        row[ExtraColumnNames.ProviderSpecificDataType] = fieldType;
        row[ColumnNames.ProviderType] = providerType;
        // A column counts as long only above 20000, so a size of 20001 is long and 20000 is not.
        row[ColumnNames.IsLong] = column.Size > 20000;
        row[ColumnNames.AllowDBNull] = column.AllowDBNull;
        row[ColumnNames.IsAliased] = !String.IsNullOrEmpty(column.Alias) && column.Name != column.Alias;
        row[ColumnNames.IsExpression] = column.IsExpression;
        row[ColumnNames.IsKey] = column.IsKey;
        row[ColumnNames.IsUnique] = column.IsUnique;
        row[ExtraColumnNames.BaseCatalogName] = DBNull.Value;
        // Expression columns get DBNull base schema and table names. Other columns take the
        // column's table as the schema name and the column's own name as the base table name.
        if (column.IsExpression) {
          row[ColumnNames.BaseSchemaName] = DBNull.Value;
          row[ColumnNames.BaseTableName] = DBNull.Value;
        }
        else {
          row[ColumnNames.BaseSchemaName] = column.Table;
          row[ColumnNames.BaseTableName] = column.Name;
        }
        row[ExtraColumnNames.IsReadOnly] = column.IsReadOnly;
        row[ExtraColumnNames.IsHidden] = false;

        dataTable.Rows.Add(row);
      }
      dataTable.EndLoadData();
      dataTable.AcceptChanges();
    }

    /// <summary>
    /// Throws on a closed reader or on an ordinal at or past the column count. Negative ordinals
    /// are passed through to the record reader.
    /// </summary>
    private void CheckShortRecord(int ordinal, string method) {
      if (Closed)
        throw new InvalidOperationException(String.Format(ResourceMessages.GetString("DataReaderClosed"), method));
      if (ordinal >= m_data.Schema.Count)
        throw new IndexOutOfRangeException("Result set index too big.");
    }

    private void CheckRecord(int ordinal, string method) {
      if (Closed)
        throw new InvalidOperationException(String.Format(ResourceMessages.GetString("DataReaderClosed"), method));
      if (ordinal >= m_data.Schema.Count)
        throw new IndexOutOfRangeException("Result set index too big.");
      // Unlike CheckShortRecord, this also throws DataReaderNoData while the record reader's
      // HasRows is true.
      if (m_data.HasRows)
        throw new InvalidOperationException(ResourceMessages.GetString("DataReaderNoData"));
    }

    /// <summary>
    /// The Closed flag makes repeated calls do nothing. Otherwise it disposes and drops the record
    /// reader, unregisters from the connection, closes the connection when CloseConnection was
    /// requested, and drops the connection reference.
    /// </summary>
    private void Close(bool closing) {
      if (!Closed) {
        Closed = true;
        GC.SuppressFinalize(this);

        if (m_data != null) {
          m_data.Dispose();
          m_data = null;
        }

        if (connection != null) {
          connection.RemoveDataReader(this);
          if (IsBehavior(CommandBehavior.CloseConnection))
            connection.Close();
        }
        connection = null;
      }
    }

    /// <summary>
    /// For a cached reader the ticks are kept and only the kind is set, Local or Utc depending on
    /// UtcDates. For other readers, without UtcDates the value goes through ToLocalTime; with
    /// UtcDates it is returned as is. For example, 10:00 from a live reader is shifted to local
    /// time, while a cached 10:00 is relabelled Local with no shift.
    /// </summary>
    private DateTime Convert(DateTime value, bool isCache) {
      if (isCache) {
        if (!m_serverTimeZone)
          return new DateTime(value.Ticks, DateTimeKind.Local);
        return new DateTime(value.Ticks, DateTimeKind.Utc);
      }
      if (!m_serverTimeZone)
        return value.ToLocalTime();
      return value;
    }
    private static bool IsBaseCatalogName(DataColumn value) {
      return value.ColumnName == ExtraColumnNames.BaseCatalogName;
    }
  }
}
