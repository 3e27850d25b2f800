using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;

namespace Devart.Data.MySql
{
  /// <summary>
  /// Reads the results of a MySQL command (MySqlCommand.ExecuteReaderCore): the rows of the
  /// current result set, one at a time. The text protocol gives each value as text, which is read
  /// through the String converter (MySqlValueReader) and turned into its column's type; results
  /// that carry no rows only add to the count of changed rows. Closed, it drops the results not
  /// read and lets the command's connection go.
  /// </summary>
  internal class MySqlDataReader : DbDataReader
  {
    private readonly MySqlCommand command;
    private readonly CommandExecutor executor;
    private readonly CommandBehavior behavior;
    private ResultSetBaseType rows;
    private MySqlValueReader[] converters;
    private MySqlValueReader text;
    private bool prepared;
    private bool onRow;
    private bool closed;
    private int recordsAffected = -1;

    public MySqlDataReader(MySqlCommand command, CommandExecutor executor, CommandBehavior behavior)
    {
      this.command = command;
      this.executor = executor;
      this.behavior = behavior;
    }

    /// <summary>Takes the executor's current result, passing over results without rows.</summary>
    public void Prepare()
    {
      if (prepared)
        return;
      prepared = true;
      TakeResult(executor.GetCurrent());
    }

    private bool TakeResult(ExecutionResult result)
    {
      while (result != null && result.GetRows() == null)
      {
        Count(result.GetRecordsAffected());
        result = executor.NextResult() ? executor.GetCurrent() : null;
      }
      SetRows(result == null ? null : result.GetRows());
      return rows != null;
    }

    private void Count(long affected)
    {
      if (affected < 0)
        return;
      recordsAffected = (recordsAffected < 0 ? 0 : recordsAffected) + (int)affected;
    }

    private void SetRows(ResultSetBaseType value)
    {
      rows = value;
      onRow = false;
      converters = null;
      if (rows == null || rows.Columns == null)
        return;
      Encoding encoding = command.GetEncoding();
      text = MySqlValueReader.GetInstance(MySqlFieldType.String, false, encoding);
      converters = new MySqlValueReader[rows.ColumnCount];
      for (int i = 0; i < converters.Length; i++)
        converters[i] = MySqlValueReader.GetInstance(rows.Columns[i].FieldType, !rows.Columns[i].IsUnsigned(), encoding);
    }

    public ColumnMetadata[] GetColumnMetadata()
    {
      Prepare();
      return rows == null ? null : rows.Columns;
    }

    public override int FieldCount
    {
      get
      {
        Prepare();
        return rows == null || rows.Columns == null ? 0 : rows.ColumnCount;
      }
    }

    public int GetColumnCount()
    {
      return FieldCount;
    }

    public override bool HasRows
    {
      get
      {
        Prepare();
        return rows != null && rows.RowCount() > 0;
      }
    }

    public override int RecordsAffected
    {
      get { return recordsAffected; }
    }

    public override bool IsClosed
    {
      get { return closed; }
    }

    public override int Depth
    {
      get { return 0; }
    }

    public override bool Read()
    {
      Prepare();
      if (closed || rows == null || (behavior & CommandBehavior.SchemaOnly) != 0)
        return false;
      onRow = !rows.MoveNext();
      return onRow;
    }

    /// <summary>Moves to the next result that has rows.</summary>
    public override bool NextResult()
    {
      Prepare();
      if (closed || (behavior & CommandBehavior.SingleResult) != 0)
        return false;
      return executor.NextResult() && TakeResult(executor.GetCurrent());
    }

    /// <summary>Reads the rest of the current result set, so that the results after it can be reached.</summary>
    public void LoadAll()
    {
      while (Read())
      {
      }
    }

    /// <summary>Moves on to the result at the given place after the current one.</summary>
    public void Load(int index)
    {
      for (int i = 0; i < index && NextResult(); i++)
      {
      }
    }

    /// <summary>Drops the results not read yet.</summary>
    public void CloseResult()
    {
      executor.SkipResults(true);
    }

    public override void Close()
    {
      if (closed)
        return;
      closed = true;
      try
      {
        executor.Dispose();
      }
      finally
      {
        rows = null;
        command.OnReaderClosed(this);
        if ((behavior & CommandBehavior.CloseConnection) != 0 && command.GetConnection() != null)
          command.GetConnection().Close();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        Close();
      base.Dispose(disposing);
    }

    private void CheckRow(int ordinal)
    {
      if (closed)
        throw new InvalidOperationException(ErrorMessages.GetString("DataReaderClosed"));
      if (rows == null || !onRow)
        throw new InvalidOperationException(ErrorMessages.GetString("NoDataRow"));
      if (ordinal < 0 || ordinal >= rows.ColumnCount)
        throw new IndexOutOfRangeException(ordinal.ToString(CultureInfo.InvariantCulture));
    }

    private byte[] Buffer(int ordinal, out int offset, out int length)
    {
      CheckRow(ordinal);
      return rows.GetBuffer(ordinal, out offset, out length);
    }

    public override string GetName(int ordinal)
    {
      return GetColumnMetadata()[ordinal].ColumnName;
    }

    /// <summary>The place of the column with the name (case ignored when no column has it exactly); -1 when none has it.</summary>
    public override int GetOrdinal(string name)
    {
      ColumnMetadata[] columns = GetColumnMetadata();
      if (columns == null)
        return -1;
      for (int i = 0; i < columns.Length; i++)
        if (columns[i].ColumnName == name)
          return i;
      for (int i = 0; i < columns.Length; i++)
        if (string.Compare(columns[i].ColumnName, name, StringComparison.OrdinalIgnoreCase) == 0)
          return i;
      return -1;
    }

    public override string GetDataTypeName(int ordinal)
    {
      return GetColumnMetadata()[ordinal].DbType.ToString().ToUpperInvariant();
    }

    public override Type GetFieldType(int ordinal)
    {
      return GetColumnMetadata()[ordinal].GetClrType();
    }

    public override Type GetProviderSpecificFieldType(int ordinal)
    {
      Prepare();
      return converters[ordinal].GetClrType();
    }

    public override bool IsDBNull(int ordinal)
    {
      CheckRow(ordinal);
      return rows.IsNull(ordinal);
    }

    /// <summary>The value as the provider's type of its column (MySqlDecimal, MySqlDateTime, MySqlString, MySqlBinary, MySqlGuid), else as GetValue gives it.</summary>
    public override object GetProviderSpecificValue(int ordinal)
    {
      Type type = GetProviderSpecificFieldType(ordinal);
      bool isNull = IsDBNull(ordinal);
      if (type == typeof(MySqlDecimal))
        return isNull ? MySqlDecimal.Null : GetMySqlDecimal(ordinal);
      if (type == typeof(MySqlString))
        return isNull ? MySqlString.Null : new MySqlString(GetString(ordinal));
      if (type == typeof(MySqlBinary))
        return GetMySqlBinary(ordinal);
      if (type == typeof(MySqlBlob))
        return isNull ? MySqlBlob.Null : new MySqlBlob(GetBytesValue(ordinal));
      if (type == typeof(MySqlGuid))
        return isNull ? MySqlGuid.Null : new MySqlGuid(GetGuid(ordinal));
      if (type == typeof(MySqlDateTime) && !isNull)
        return GetMySqlDateTime(ordinal);
      return GetValue(ordinal);
    }

    public override int GetProviderSpecificValues(object[] values)
    {
      int count = Math.Min(values.Length, FieldCount);
      for (int i = 0; i < count; i++)
        values[i] = GetProviderSpecificValue(i);
      return count;
    }

    /// <summary>The value as the type of its column (GetFieldType; DBNull for NULL).</summary>
    public override object GetValue(int ordinal)
    {
      if (IsDBNull(ordinal))
        return DBNull.Value;
      Type type = GetFieldType(ordinal);
      if (type == typeof(string))
        return GetString(ordinal);
      if (type == typeof(byte[]))
        return GetBytesValue(ordinal);
      if (type == typeof(bool))
        return GetBoolean(ordinal);
      if (type == typeof(DateTime))
        return GetDateTime(ordinal);
      if (type == typeof(TimeSpan))
        return GetTimeSpan(ordinal);
      if (type == typeof(Guid))
        return GetGuid(ordinal);
      if (type == typeof(decimal))
        return GetDecimal(ordinal);
      if (type == typeof(MySqlDateTime))
        return GetMySqlDateTime(ordinal);
      if (type == typeof(MySqlDecimal))
        return GetMySqlDecimal(ordinal);
      if (type == typeof(MySqlString))
        return new MySqlString(GetString(ordinal));
      if (type == typeof(MySqlBinary))
        return GetMySqlBinary(ordinal);
      if (type == typeof(MySqlBlob))
        return new MySqlBlob(GetBytesValue(ordinal));
      if (type == typeof(MySqlGuid))
        return new MySqlGuid(GetGuid(ordinal));
      return Convert.ChangeType(GetString(ordinal), type, CultureInfo.InvariantCulture);
    }

    public override int GetValues(object[] values)
    {
      int count = Math.Min(values.Length, FieldCount);
      for (int i = 0; i < count; i++)
        values[i] = GetValue(i);
      return count;
    }

    public override object this[int ordinal]
    {
      get { return GetValue(ordinal); }
    }

    public override object this[string name]
    {
      get { return GetValue(GetOrdinal(name)); }
    }

    public override string GetString(int ordinal)
    {
      int offset, length;
      byte[] buffer = Buffer(ordinal, out offset, out length);
      return text.GetString(buffer, offset, length);
    }

    public string GetStringValue(int ordinal)
    {
      return IsDBNull(ordinal) ? null : GetString(ordinal);
    }

    public override bool GetBoolean(int ordinal)
    {
      int offset, length;
      byte[] buffer = Buffer(ordinal, out offset, out length);
      return text.GetBoolean(buffer, offset, length);
    }

    public override byte GetByte(int ordinal)
    {
      return (byte)GetInt16(ordinal);
    }

    public override char GetChar(int ordinal)
    {
      string value = GetString(ordinal);
      return value.Length > 0 ? value[0] : '\0';
    }

    public override short GetInt16(int ordinal)
    {
      int offset, length;
      byte[] buffer = Buffer(ordinal, out offset, out length);
      return short.Parse(text.GetString(buffer, offset, length), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    public override int GetInt32(int ordinal)
    {
      int offset, length;
      byte[] buffer = Buffer(ordinal, out offset, out length);
      return int.Parse(text.GetString(buffer, offset, length), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    public override long GetInt64(int ordinal)
    {
      int offset, length;
      byte[] buffer = Buffer(ordinal, out offset, out length);
      return long.Parse(text.GetString(buffer, offset, length), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    public override float GetFloat(int ordinal)
    {
      return (float)GetDouble(ordinal);
    }

    public override double GetDouble(int ordinal)
    {
      return double.Parse(GetString(ordinal), NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    public MySqlDateTime GetMySqlDateTime(int ordinal)
    {
      int offset, length;
      byte[] buffer = Buffer(ordinal, out offset, out length);
      return text.ParseDateTimeValue(buffer, offset, length);
    }

    public MySqlDecimal GetMySqlDecimal(int ordinal)
    {
      return IsDBNull(ordinal) ? MySqlDecimal.Null : MySqlDecimal.ParseInvariant(GetString(ordinal));
    }

    public override decimal GetDecimal(int ordinal)
    {
      return GetMySqlDecimal(ordinal).ToDecimalValue();
    }

    public override DateTime GetDateTime(int ordinal)
    {
      int offset, length;
      byte[] buffer = Buffer(ordinal, out offset, out length);
      return text.GetDateTime(buffer, offset, length);
    }

    public TimeSpan GetTimeSpan(int ordinal)
    {
      int offset, length;
      byte[] buffer = Buffer(ordinal, out offset, out length);
      return text.GetTimeSpan(buffer, offset, length);
    }

    public override Guid GetGuid(int ordinal)
    {
      int offset, length;
      byte[] buffer = Buffer(ordinal, out offset, out length);
      return text.GetGuidValue(buffer, offset, length).Guid;
    }

    private byte[] GetBytesValue(int ordinal)
    {
      int offset, length;
      byte[] buffer = Buffer(ordinal, out offset, out length);
      return text.GetBytes(buffer, offset, length);
    }

    public byte[] GetBinaryBytes(int ordinal)
    {
      return IsDBNull(ordinal) ? null : GetBytesValue(ordinal);
    }

    public MySqlBinary GetMySqlBinary(int ordinal)
    {
      return IsDBNull(ordinal) ? MySqlBinary.Null : new MySqlBinary(GetBytesValue(ordinal));
    }

    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
    {
      CheckRow(ordinal);
      return rows.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
    }

    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
    {
      string value = GetString(ordinal);
      if (buffer == null)
        return value.Length;
      int count = (int)Math.Max(0, Math.Min(length, value.Length - dataOffset));
      value.CopyTo((int)dataOffset, buffer, bufferOffset, count);
      return count;
    }

    public override IEnumerator GetEnumerator()
    {
      return new DbEnumerator(this, (behavior & CommandBehavior.CloseConnection) != 0);
    }

    /// <summary>The columns of the current result set in the framework's schema table form.</summary>
    public override DataTable GetSchemaTable()
    {
      ColumnMetadata[] columns = GetColumnMetadata();
      if (columns == null)
        return null;
      DataTable table = new DataTable("SchemaTable");
      table.Columns.Add(SchemaTableColumn.ColumnName, typeof(string));
      table.Columns.Add(SchemaTableColumn.ColumnOrdinal, typeof(int));
      table.Columns.Add(SchemaTableColumn.ColumnSize, typeof(int));
      table.Columns.Add(SchemaTableColumn.NumericPrecision, typeof(short));
      table.Columns.Add(SchemaTableColumn.NumericScale, typeof(short));
      table.Columns.Add(SchemaTableColumn.DataType, typeof(Type));
      table.Columns.Add(SchemaTableColumn.ProviderType, typeof(int));
      table.Columns.Add(SchemaTableColumn.IsLong, typeof(bool));
      table.Columns.Add(SchemaTableColumn.AllowDBNull, typeof(bool));
      table.Columns.Add(SchemaTableColumn.IsUnique, typeof(bool));
      table.Columns.Add(SchemaTableColumn.IsKey, typeof(bool));
      table.Columns.Add(SchemaTableColumn.BaseSchemaName, typeof(string));
      table.Columns.Add(SchemaTableColumn.BaseTableName, typeof(string));
      table.Columns.Add(SchemaTableColumn.BaseColumnName, typeof(string));
      table.Columns.Add(SchemaTableOptionalColumn.IsAutoIncrement, typeof(bool));
      table.Columns.Add(SchemaTableOptionalColumn.IsReadOnly, typeof(bool));
      table.Columns.Add(SchemaTableOptionalColumn.IsRowVersion, typeof(bool));
      table.Columns.Add(SchemaTableColumn.IsExpression, typeof(bool));
      table.Columns.Add(SchemaTableColumn.IsAliased, typeof(bool));
      table.Columns.Add("DataTypeName", typeof(string));
      for (int i = 0; i < columns.Length; i++)
      {
        ColumnMetadata column = columns[i];
        DataRow row = table.NewRow();
        row[SchemaTableColumn.ColumnName] = column.ColumnName;
        row[SchemaTableColumn.ColumnOrdinal] = i;
        row[SchemaTableColumn.ColumnSize] = column.DisplayLength / Math.Max(column.CharacterSize, 1);
        row[SchemaTableColumn.NumericPrecision] = (short)Math.Min(column.DbType == MySqlType.Decimal ? column.DisplayLength - (column.Decimals > 0 ? 1 : 0) - (column.IsUnsigned() ? 0 : 1) : column.DisplayLength, short.MaxValue);
        row[SchemaTableColumn.NumericScale] = (short)column.Decimals;
        row[SchemaTableColumn.DataType] = column.GetClrType();
        row[SchemaTableColumn.ProviderType] = (int)column.DbType;
        row[SchemaTableColumn.IsLong] = column.DisplayLength > 65535;
        row[SchemaTableColumn.AllowDBNull] = !column.IsNotNull();
        row[SchemaTableColumn.IsUnique] = column.IsUniqueKey();
        row[SchemaTableColumn.IsKey] = column.IsPrimaryKey();
        row[SchemaTableColumn.BaseSchemaName] = column.SchemaName;
        row[SchemaTableColumn.BaseTableName] = column.OriginalTableName;
        row[SchemaTableColumn.BaseColumnName] = column.OriginalName;
        row[SchemaTableOptionalColumn.IsAutoIncrement] = column.IsAutoIncrement();
        row[SchemaTableOptionalColumn.IsReadOnly] = !column.IsUpdatable;
        row[SchemaTableOptionalColumn.IsRowVersion] = false;
        row[SchemaTableColumn.IsExpression] = string.IsNullOrEmpty(column.OriginalTableName);
        row[SchemaTableColumn.IsAliased] = column.ColumnName != column.OriginalName;
        row["DataTypeName"] = GetDataTypeName(i);
        table.Rows.Add(row);
      }
      return table;
    }
  }
}
