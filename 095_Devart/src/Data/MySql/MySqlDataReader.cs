using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

using Devart.Common;
using Devart.Data.MySql.Devart.Data.MySql98838;

namespace Devart.Data.MySql
{
#if MYSQL_NATIVE_CLIENT // native client library classes (NativeBindings, held by no file); nothing creates them
  #region NativeStatementV1

  /// <summary>
  /// Runs a prepared statement through the LegacyApi native bindings. OnComplete closes the handle
  /// at most once and leaves the object Pending.
  /// </summary>
  internal class NativeStatementV1 : StatementResultBase
  {
    public NativeStatementV1(IntPtr statementHandle, ResultHelper command)
      : base(command, statementHandle)
    {
    }

    protected override void OnComplete()
    {
      // Pending also means "already closed", so a second call does not close the handle again.
      if (state != ResultSetBase.FetchState.Pending)
      {
        // The buffer is freed before the handle is closed, even when the close then reports an
        // error.
        StatementResultBase.FreeBuffer(ref allocatedBuffer, ref allocatedSize);

        int closeResult = NativeBindings.LegacyApi.mysql_stmt_close(handle);
        state = ResultSetBase.FetchState.Pending;

        if (closeResult != 0)
          ResultHelper.RaiseError(bufferPointer);
      }
    }

    public override ResultSetBaseType OpenReader(bool buffered)
    {
      // These checks run before any bind or execute. The statement must be prepared, and no
      // earlier result may still be unread on the connection.
      if (state != ResultSetBase.FetchState.Ready)
        throw new MySqlError(2029);

      if (connection.HasMoreResults())
        throw new MySqlError(2014);

      connection.CheckReady();
      byte[] array = BuildFieldBuffer();

      // A null field buffer means there is nothing to bind, so execution goes ahead without a bind
      // call.
      if (array != null && NativeBindings.LegacyApi.BindParameters(handle, array, isLegacyProtocol) != 0)
        ResultHelper.RaiseError(bufferPointer);

      if (NativeBindings.LegacyApi.Execute(handle, isLegacyProtocol) != 0)
        ResultHelper.RaiseError(bufferPointer);

      position = NativeBindings.LegacyApi.mysql_stmt_affected_rows(handle);
      // Zero becomes -1 when IsQuery holds for StatusText. Any other count passes through
      // unchanged.
      position = (position == 0 && CollationHelper.IsQuery(StatusText)) ? -1 : position;

      // Buffered mode stores the whole result client-side, so size holds the row count. Unbuffered
      // mode leaves size at 0.
      if (buffered)
      {
        if (NativeBindings.LegacyApi.mysql_stmt_store_result(handle) != 0)
          ResultHelper.RaiseError(bufferPointer);
        size = NativeBindings.LegacyApi.mysql_stmt_num_rows(handle);
      }
      else
      {
        size = 0;
      }
      try
      {
        return new PreparedResult(NativeBindings.LegacyApi.GetResultFields(handle, isLegacyProtocol), (ConnectionBase)connection, handle, ((ConnectionBase)connection).FieldStride());
      }
      catch (NotSupportedException ex)
      {
        // Only the geometry failure closes the statement before rethrowing. Other
        // NotSupportedExceptions leave the handle open.
        if (ex.Message == ErrorMessages.GetString("GeometryException"))
        {
          OnComplete();
        }
        throw;
      }
    }

    /// <summary>
    /// Seeking needs rows stored by mysql_stmt_store_result, so it applies only after
    /// OpenReader(true).
    /// </summary>
    public override void Seek(long position)
    {
      NativeBindings.LegacyApi.mysql_stmt_data_seek(handle, position);
    }

    public override int RowIndex()
    {
      return NativeBindings.LegacyApi.GetColumnCount(handle, isLegacyProtocol);
    }

    public override object Current()
    {
      return NativeBindings.LegacyApi.FetchValue(handle, isLegacyProtocol);
    }
  }

  #endregion

  #region NativeStatementV2

  /// <summary>
  /// Follows the same flow as NativeStatementV1, but goes through NativeApi and returns
  /// PreparedResultSet. Keep the two in step when changing either.
  /// </summary>
  internal class NativeStatementV2 : StatementResultBase
  {
    public NativeStatementV2(IntPtr hPreparedStatement, ErrorReporter owner)
      : base(owner, hPreparedStatement)
    {
    }

    protected override void OnComplete()
    {
      if (state != ResultSetBase.FetchState.Pending)
      {
        StatementResultBase.FreeBuffer(ref allocatedBuffer, ref allocatedSize);

        if (NativeBindings.NativeApi.mysql_stmt_close(handle) != 0)
          ErrorReporter.RaiseError(bufferPointer);

        state = ResultSetBase.FetchState.Pending;
      }
    }

    public override ResultSetBaseType OpenReader(bool buffered)
    {
      if (state != ResultSetBase.FetchState.Ready)
        throw new MySqlError(2029);

      if (connection.HasMoreResults())
        throw new MySqlError(2014);

      connection.CheckReady();
      byte[] array = BuildFieldBuffer();

      if (array != null && NativeBindings.NativeApi.BindParameters(handle, array, isLegacyProtocol) != 0)
        ErrorReporter.RaiseError(bufferPointer);

      if (NativeBindings.NativeApi.Execute(handle, isLegacyProtocol) != 0)
        ErrorReporter.RaiseError(bufferPointer);

      position = NativeBindings.NativeApi.mysql_stmt_affected_rows(handle);
      position = (position == 0 && CollationHelper.IsQuery(StatusText)) ? -1 : position;

      if (buffered)
      {
        if (NativeBindings.NativeApi.mysql_stmt_store_result(handle) != 0)
          ErrorReporter.RaiseError(bufferPointer);
        size = NativeBindings.NativeApi.mysql_stmt_num_rows(handle);
      }
      else
      {
        size = 0;
      }

      try
      {
        return new PreparedResultSet(NativeBindings.NativeApi.GetResultFields(handle, isLegacyProtocol), (ConnectionBase)connection, handle, ((ConnectionBase)connection).FieldStride());
      }
      catch (NotSupportedException ex)
      {
        if (ex.Message == ErrorMessages.GetString("GeometryException"))
        {
          OnComplete();
        }
        throw;
      }
    }

    public override void Seek(long position)
    {
      NativeBindings.NativeApi.mysql_stmt_data_seek(handle, position);
    }

    public override int RowIndex()
    {
      return NativeBindings.NativeApi.GetColumnCount(handle, isLegacyProtocol);
    }

    public override object Current()
    {
      return NativeBindings.NativeApi.FetchValue(handle, isLegacyProtocol);
    }
  }

  #endregion

#endif
  #region ParamResultReader

  /// <summary>
  /// A prepared statement driven over the wire protocol. statementId is -1 when nothing is prepared
  /// on the server, and state stays Pending until SendCommand succeeds.
  /// </summary>
  internal class ParamResultReader : ResultSetBase
  {
    private BufferedDataReader reader;
    private int statementId;
    private int parameterCount;
    private int columnCount;
    private ColumnMetadata[] columns;
    private bool parametersBound;

    internal ParamResultReader(ProtocolSession command)
      : base(command)
    {
      state = ResultSetBase.FetchState.Pending;
    }

    protected override void OnComplete()
    {
      ProtocolSession command = (ProtocolSession)connection;
      // Returns early when the connection is closed, another result is pending, or the statement
      // was already released. The -1 id makes repeated calls harmless.
      if (command.GetRowStatus() == RowStatus.Closed || command.GetRowStatus() == RowStatus.MoreResults || statementId == -1)
        return;

      // Unread rows are drained first, so the close packet is never sent while result data is
      // still in flight.
      command.DrainResults(true);

      if (state != ResultSetBase.FetchState.Pending)
      {
        command.SendCommand(CommandType2.StmtClose);
        PacketStream dataPacket = command.PacketStream;
        dataPacket.WriteInt32(statementId);
        dataPacket.SendPacket();
        state = ResultSetBase.FetchState.Pending;
        // Resetting the id makes a later OnComplete return at the check above.
        ResetStatementId();
      }

      columnCount = 0;
      parameterCount = 0;

      if (reader != null)
      {
        reader.Dispose();
        reader = null;
      }

      columns = null;
      fieldDescriptors = null;

      command.SetRowStatus(RowStatus.Ready);
    }

    public void ResetStatementId()
    {
      statementId = -1;
    }

    public void SendCommand(byte[] packet, int headerSize)
    {
      ProtocolSession command = (ProtocolSession)connection;

      command.CheckReady();
      command.SendCommandPayload(CommandType2.StmtPrepare, packet, headerSize, true);

      PacketStream dataPacket = command.PacketStream;
      dataPacket.ReadPacket();
      // A leading 255 in the prepare reply ends the call with an error before any field is read.
      if (dataPacket.ReadUInt8() == 255)
        throw new MySqlError(2013);

      // The reply is read in this order: a 32-bit statement id, a 16-bit column count, then a
      // 16-bit parameter count.
      statementId = dataPacket.ReadInt32();
      columnCount = dataPacket.ReadInt16();
      parameterCount = dataPacket.ReadInt16();
      reader = null;

      // NormalizeVersion output is compared as a string, so both sides need the same zero-padded
      // width for the order to follow versions, e.g. "05.00.96" >= "04.01.02". Parameter
      // definitions from such servers are read and discarded here.
      if (parameterCount != 0 && (string.Compare(CollationHelper.NormalizeVersion(command.ServerVersion), "04.01.02") >= 0))
      {
        DrainResult();
      }

      if (columnCount != 0)
      {
        // Without autocommit, a statement that yields columns is treated as opening a transaction.
        if ((command.Status & ServerStatusFlags.AutoCommit) == 0)
          command.Status |= ServerStatusFlags.InTransaction;

        // The trailing 16-bit value is optional and is read only when the packet still has bytes
        // left.
        if (dataPacket.GetLength() > dataPacket.GetPosition())
          command.PendingRows = dataPacket.ReadUInt16();

        // Column definitions are buffered in full and parsed before the row reader is created, so
        // the reader gets the final metadata.
        BufferedDataReader definitionReader = new BufferedDataReader(command, null, 7, false);
        definitionReader.BufferRows();
        columns = command.ReadColumnDefinitions(definitionReader, columnCount);
        reader = new BufferedDataReader(command, columns, columnCount, false);
      }

      command.SetRowStatus(RowStatus.Ready);
      state = ResultSetBase.FetchState.Ready;
    }

    public void DrainResult()
    {
      BufferedDataReader definitionReader = new BufferedDataReader((ProtocolSession)connection, null, 5, false);
      definitionReader.BufferRows();
    }

    public override void Bind(ColumnMetadata[] param, byte[] data, int[] offsets, int[] lengths)
    {
      // Binding needs a prepared statement with at least one placeholder.
      if (state == ResultSetBase.FetchState.Pending)
        throw new MySqlError(2029);

      if (parameterCount == 0)
        throw new MySqlError(2032);

      // Marks that the next execute must send the parameter type list.
      parametersBound = true;
      base.Bind(param, data, offsets, lengths);
    }

    private void ExecuteStatement()
    {
      ProtocolSession command = (ProtocolSession)connection;
      // While results from the previous execute remain, nothing is sent and the next result header
      // is read instead.
      if (!command.HasMoreResults())
      {
        command.SendCommand(CommandType2.StmtExecute);

        PacketStream dataPacket = command.PacketStream;
        dataPacket.WriteInt32(statementId);

        // Newer servers expect a zero flags byte and an iteration count of 1 after the statement
        // id.
        if (string.Compare(CollationHelper.NormalizeVersion(command.ServerVersion), "04.01.02") >= 0)
        {
          dataPacket.WriteByte(0);
          dataPacket.WriteInt32(1);
        }

        // Remembered so null bits can be set later in the bitmap already written.
        int positionBeforeParams = dataPacket.GetPosition();
        // The null bitmap has one bit per parameter, rounded up to whole bytes: 10 parameters give
        // (10+7)/8 = 2 bytes.
        dataPacket.WriteRepeated(0, (parameterCount + 7)/8);
        dataPacket.WriteBoolean(parametersBound);

        if (parameterCount != 0)
        {
          // The type list goes out only on the first execute after Bind. Later executes send no
          // type list.
          if (parametersBound)
          {
            for (int i = 0; i < parameterCount; i++)
            {
              // Decimal, binary and text types are sent under substitute codes. All other types go
              // as their own code.
              switch (fieldDescriptors[i].FieldType)
              {
                case MySqlFieldType.Decimal:
                case MySqlFieldType.NewDecimal:
                case MySqlFieldType.Binary:
                  dataPacket.WriteInt16(254);
                  break;
                case MySqlFieldType.VarBinary:
                  dataPacket.WriteInt16(254);
                  break;
                case MySqlFieldType.Text:
                  dataPacket.WriteInt16(252);
                  break;
                default:
                  dataPacket.WriteInt16((int)fieldDescriptors[i].FieldType);
                  break;
              }
            }
          }

          for (int i = 0; i < parameterCount; i++)
          {
            // An offset of -1 marks a null. Parameter i sets bit i%8 of bitmap byte i/8, so
            // parameter 9 sets bit 1 of the second byte, and no value bytes follow.
            if (dataOffsets[i] == -1)
            {
              dataPacket.GetBuffer()[positionBeforeParams + i / 8] |= (byte)(1 << (i & 7));
            }
            else
            {
              byte[] bytes = rowData;
              int offset = dataOffsets[i];
              int length = dataLengths[i];

              switch (fieldDescriptors[i].FieldType)
              {
                // Rewrites the value in place, gathering fields stored at wider spacing into
                // consecutive bytes. Afterwards the row buffer no longer holds its original
                // layout.
                case MySqlFieldType.Time:
                  bytes[offset + 1] = bytes[offset + 8];
                  bytes[offset + 2] = bytes[offset + 9];
                  bytes[offset + 3] = bytes[offset + 10];
                  bytes[offset + 4] = bytes[offset + 11];
                  bytes[offset + 5] = bytes[offset + 12];
                  bytes[offset + 6] = bytes[offset + 16];
                  bytes[offset + 7] = bytes[offset + 20];
                  length = 8;
                  dataPacket.WriteLength(length);
                  break;
                case MySqlFieldType.Date:
                case MySqlFieldType.DateTime:
                case MySqlFieldType.TimeStamp:
                  bytes[offset + 2] = bytes[offset + 4];
                  bytes[offset + 3] = bytes[offset + 8];
                  bytes[offset + 4] = bytes[offset + 12];
                  bytes[offset + 5] = bytes[offset + 16];
                  bytes[offset + 6] = bytes[offset + 20];
                  // Four bytes are sent when the last three compacted bytes are all zero;
                  // otherwise seven are sent.
                  length = (bytes[offset + 4] == 0 && bytes[offset + 5] == 0 && bytes[offset + 6] == 0) ? 4 : 7;
                  dataPacket.WriteLength(length);
                  break;
                // Fixed-width types carry no length prefix, and their length comes from
                // dataLengths as given.
                case MySqlFieldType.Tiny:
                case MySqlFieldType.Short:
                case MySqlFieldType.Long:
                case MySqlFieldType.Float:
                case MySqlFieldType.Double:
                case MySqlFieldType.LongLong:
                case MySqlFieldType.Year:
                case MySqlFieldType.UTiny:
                case MySqlFieldType.UShort:
                case MySqlFieldType.ULong:
                case MySqlFieldType.ULongLong:
                  break;
                default:
                  dataPacket.WriteLength(length);
                  break;
              }

              dataPacket.WriteBytes(bytes, offset, length);
            }
          }
        }
        
        dataPacket.SendPacket();
        // Cleared after sending, so later executes omit the type list until the next Bind.
        parametersBound = false;
      }

      ColumnMetadata[] paramsDesc;
      int paramCount;
      try
      {
        command.ReadResultHeader(out paramsDesc, out paramCount, CollationHelper.IsQuery(StatusText));
      }
      catch (NotSupportedException ex)
      {
        if (ex.Message == ErrorMessages.GetString("GeometryException"))
        {
          OnComplete();
        }
        throw;
      }

      columns = paramsDesc;
      columnCount = paramCount;

      // A null descriptor array means the statement produced no result set.
      if (paramsDesc == null)
        reader = null;
      else if (paramCount != 0)
        reader = new BufferedDataReader(command, paramsDesc, paramCount, true);

      if (paramCount > 0)
        command.SetRowStatus(RowStatus.FetchingRows);
    }

    private void FetchAllRows()
    {
      ProtocolSession command = (ProtocolSession)connection;

      // Rows can be buffered only while the connection is in the row-fetching state set by
      // ExecuteStatement.
      if (command.GetRowStatus() != RowStatus.FetchingRows)
        throw new MySqlError(2014);

      reader.BufferRows();
      // After all rows are buffered, size takes reader.RowCount(), and both counters go to the
      // connection.
      command.SetRowCounters(position, size = reader.RowCount());
    }

    /// <summary>
    /// Returns null when the statement yields no result set, and the connection is then marked
    /// Ready.
    /// </summary>
    public override ResultSetBaseType OpenReader(bool buffered)
    {
      if (state != ResultSetBase.FetchState.Ready)
        throw new MySqlError(2029);

      connection.CheckReady();

      ExecuteStatement();

      position = connection.GetAffectedRows();

      if (buffered && reader != null)
      {
        FetchAllRows();
        // After buffering, the connection is marked MoreResults if further results follow,
        // otherwise Ready.
        connection.SetRowStatus(connection.HasMoreResults() ? RowStatus.MoreResults : RowStatus.Ready);
      }
      else
      {
        size = 0;
      }

      if (reader == null)
        connection.SetRowStatus(RowStatus.Ready);

      return reader;
    }

    public override void Seek(long position)
    {
      throw new NotSupportedException("Seek() not supported.");
    }

    /// <summary>
    /// Returns the parameter count, not a row position.
    /// </summary>
    public override int RowIndex()
    {
      return parameterCount;
    }

    public override object Current()
    {
      throw new NotSupportedException("ParamResult not supported.");
    }

    public int GetStatementId()
    {
      return statementId;
    }
  }

  #endregion

  internal class TextColumnType : MySqlTypeConverter
  {
    public TextColumnType()
      : base(MySqlType.Text)
    {
    }
  }

  /// <summary>
  /// Lets the designer serialize SshOptions as a constructor call through InstanceDescriptor.
  /// </summary>
  internal class SshSettingsConverter : ExpandableObjectConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
      {
        return true;
      }

      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == null)
      {
        throw new ArgumentException("Invalid destination type");
      }

      if ((destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) && (value is SshOptions))
      {
        SshOptions item = ((SshOptions)value);
        // This must match a public SshOptions constructor exactly. If none matches, conversion
        // falls back to the base converter.
        System.Type[] ctorParams =
                     new Type[] { typeof(String), typeof(Int32), typeof(String), typeof(String), typeof(String),
                     typeof(String), typeof(String), typeof(SshAuthenticationType), typeof(String), typeof(bool)
                    };
        System.Reflection.ConstructorInfo ctor = typeof(SshOptions).GetConstructor(ctorParams);
        if (ctor != null)
        {
          // The values must stay in the same order as ctorParams above.
          object[] ctorValues = new object[] { item.GetHost(), item.GetPort(), item.GetUser(), item.GetPassword(),
          item.GetPrivateKey(), item.GetPassphrase(), item.GetHostKey(), item.GetAuthenticationType(),
          item.GetCipherList(), item.GetCompression()};

          return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ctor, ctorValues);
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }

  /// <summary>
  /// Serializes SslSettings values through InstanceDescriptor. Other values go to the base
  /// converter.
  /// </summary>
  internal class SshProxySettingsConverter : ExpandableObjectConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
      {
        return true;
      }

      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == null)
      {
        throw new ArgumentException("Invalid destination type");
      }

      if ((destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) && (value is SslSettings))
      {
        SslSettings item = ((SslSettings)value);
        System.Type[] ctorParams =
                     new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(String) };
        System.Reflection.ConstructorInfo ctor = typeof(SslSettings).GetConstructor(ctorParams);
        if (ctor != null)
        {
          // The value order must match the five-string constructor signature above.
          object[] ctorValues = new object[] { item.GetMode(), item.GetCaCertificate(), item.GetCertificate(), item.GetKey(), item.GetCipherList()};

          return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ctor, ctorValues);
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }

  internal class DateTimeColumnType : MySqlTypeConverter
  {
    public DateTimeColumnType()
      : base(MySqlType.DateTime)
    {
    }
  }
}
