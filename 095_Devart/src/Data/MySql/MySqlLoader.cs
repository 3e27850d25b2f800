/*
 * Loads rows into a MySQL table in one of two ways. The LoadData and LoadXml methods send a LOAD
 * DATA or LOAD XML LOCAL INFILE command built from LoadDataOptions and then pass the caller's
 * stream to the session, opening and closing the loader around the call when it was not already
 * open. For row-by-row loading, SetColumnValue or SetDefaultValue render each value into the
 * values array as SQL text or escaped bytes. WriteRow appends them as a parenthesised tuple to the
 * shared data buffer, sending it through FlushBuffer once it reaches MaxPacketSize. Close flushes
 * leftover rows, commits when UseTransaction is set and issues unlock tables when Lock applies,
 * while OnError rolls back on send failures.
 */
namespace Devart.Data.MySql
{
  using System;
  using System.Collections;
  using System.Data;
  using System.Data.Common;
  using System.Data.SqlTypes;
  using System.Text;
  using System.ComponentModel;
  using global::Devart.Common;
  using System.IO;
  using System.ComponentModel.Design.Serialization;
  using System.Data.OleDb;
  using System.Threading;
  using DbColumn = global::Devart.Common.DbColumn;
  using global::Devart.Data.MySql.Devart.Data.MySql98838;

  [Designer("Devart.Data.MySql.Design.MySqlLoaderDesigner, Devart.Data.MySql.Design")]
  [ResourceDescription("DbLoader_Description")]
  [DesignerSerializer("Devart.Data.MySql.Design.MySqlLoaderSerializer, Devart.Data.MySql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  internal sealed partial class MySqlLoader : BulkLoaderBase
  {
    #region Constructors
    public MySqlLoader() : this(string.Empty) { }
    public MySqlLoader(string tableName)
      : this(tableName, null) { }
    public MySqlLoader(string tableName, MySqlConnection connection)
    {
      TableName = tableName;
      Connection = connection;
    }
    #endregion

    #region Fields

    /// <summary>
    /// Invariant formats used by SetColumnValue; every value rendered with them is wrapped in
    /// single quotes.
    /// </summary>
    internal const string DateFormat = "yyyy-MM-dd";
    internal const string TimeFormat = "HH:mm:ss";
    internal const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
    internal const string TimeStampFormat = "yyyyMMddHHmmss";

    /// <summary>
    /// The packet being built: bytes before valuesBeginPosition are kept when ResetBuffer rewinds,
    /// and rows are appended after them.
    /// </summary>
    private MemoryStream data = null;
    /// <summary>
    /// One slot per column for the current row: a string is written verbatim, a byte array is
    /// written inside quotes, and null is written as NULL.
    /// </summary>
    private object[] values = null;
    private Encoding encodingObj = null;
    private int valuesBeginPosition = 0;
    private bool lockTable = false;
    /// <summary>
    /// Rows written since the last reset; it decides whether WriteRow needs a leading comma and
    /// whether FlushBuffer has anything to send.
    /// </summary>
    private int packetRowsCount = 0;
    private bool delayed = true;
    private bool useTransaction = false;
    private bool commitedOrRolledBack = false;
    private bool localTransaction = false;

    #endregion

    private bool IsTableInfoInitialized()
    {
      return localTransaction || Connection != null;
    }

    #region Public Methods
    public override void EndLoad() { this.SetActive(false); }
    public void LoadDataFile(string file)
    {
      LoadDataOptions options = new LoadDataOptions();
      this.LoadDataFileWithOptions(file, options);
    }
    /// <summary>
    /// The stream is closed here and again inside LoadDataStreamWithOptions; a second Close on a
    /// FileStream has no effect.
    /// </summary>
    public void LoadDataFileWithOptions(string file, LoadDataOptions options)
    {
      FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read);
      try
      {
        this.LoadDataStreamWithOptions(stream, options);
      }
      finally
      {
        stream.Close();
      }
    }
    public void LoadDataStream(Stream stream)
    {
      LoadDataOptions options = new LoadDataOptions();
      this.LoadDataStreamWithOptions(stream, options);
    }
    /// <summary>
    /// The caller's stream is closed on return whether or not loading succeeds.
    /// </summary>
    public void LoadDataStreamWithOptions(Stream stream, LoadDataOptions options)
    {
      if (stream == null)
        throw new ArgumentNullException("file");

      if (options == null)
        throw new ArgumentNullException("options");

      // Only a loader opened here is closed here, so a loader already open for row-by-row loading
      // stays open afterwards.
      bool openByMe = !IsOpen;
      if (openByMe)
        SetActive(true);

      try
      {
        Load(stream, options, false);
      }
      finally
      {
        if (openByMe)
          Close();
        stream.Close();
      }
    }
    public void LoadXmlFile(string file)
    {
      LoadDataOptions options = new LoadDataOptions();
      this.LoadXmlFileWithOptions(file, options);
    }
    /// <summary>
    /// Closing is left to LoadXmlStreamWithOptions, which closes the stream in its finally block.
    /// </summary>
    public void LoadXmlFileWithOptions(string file, LoadDataOptions options)
    {
      FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read);
      this.LoadXmlStreamWithOptions(stream, options);
    }
    public void LoadXmlStream(Stream stream)
    {
      LoadDataOptions options = new LoadDataOptions();
      this.LoadXmlStreamWithOptions(stream, options);
    }
    public void LoadXmlStreamWithOptions(Stream stream, LoadDataOptions options)
    {
      if (stream == null)
        throw new ArgumentNullException("file");

      if (options == null)
        throw new ArgumentNullException("options");

      bool openByMe = !IsOpen;
      if (openByMe)
        SetActive(true);

      try
      {
        Load(stream, options, true);
      }
      finally
      {
        if (openByMe)
          Close();
        stream.Close();
      }
    }

    /// <summary>
    /// Sends the command text encoded with encodingObj, hands the stream to the session's LoadData,
    /// and then reads the server's update result; the return value is always 0. On any failure,
    /// tables locked by this loader are unlocked before the exception is rethrown.
    /// </summary>
    private int Load(Stream stream, LoadDataOptions options, bool xml)
    {
      try
      {
        ProtocolSession internalConn = (ProtocolSession)Connection.GetRequiredSession().Session;

        string cmdTxt = GetLoaderCommand(options, xml);

        byte[] cmdBuf = encodingObj.GetBytes(cmdTxt);
        internalConn.SendData(cmdBuf, cmdBuf.Length);
        internalConn.LoadData(stream);
        internalConn.ExecuteEmptyUpdate();

        return 0;
      }
      catch (Exception)
      {
        if (PerformLockTables)
          new MySqlCommand("unlock tables ", Connection).ExecuteNonQuery();
        throw;
      }
    }
    public override void Close()
    {
      Dispose(true);
    }
    /// <summary>
    /// Rebuilds Columns from the table schema by running a zero-row select with
    /// CommandBehavior.SchemaOnly. It may only run while the loader is closed, and existing columns
    /// are cleared first.
    /// </summary>
    public override void DiscoverColumns()
    {
      EnsureClosed();
      EnsureColumnCollection();

      MySqlColumnCollection columnCollection = Columns;
      columnCollection.Clear();

      using (MySqlCommand cmdSchema = new MySqlCommand())
      {
        string schema;
        string name;
        CollationHelper.parse_table_name(TableName, out schema, out name);
        // With a schema, both parts go through norm_name and are joined with a dot; without one,
        // only the name is normalized.
        string tableName = SqlStringHelper.IsNullOrEmpty(schema) ? CollationHelper.norm_name(name) : CollationHelper.norm_name(schema) + "." + CollationHelper.norm_name(name);

        cmdSchema.CommandText = "select * from " + tableName + " limit 0";
        cmdSchema.SetConnection(Connection);
        MySqlDataReader reader = cmdSchema.ExecuteReaderBehavior(CommandBehavior.SchemaOnly);

        try
        {
          DataTable schemaTable = reader.GetSchemaTable();

          for (int i = 0; i < schemaTable.Rows.Count; i++)
          {
            MySqlColumn curColumn = new MySqlColumn();
            // ColumnType is set before Size because MySqlColumn's Size setter stores the value
            // only for Char, VarChar, Binary and VarBinary; precision and scale come back as short
            // in the schema table.
            curColumn.ColumnType = (MySqlType)schemaTable.Rows[i]["ProviderType"];
            curColumn.Name = (string)schemaTable.Rows[i]["ColumnName"];
            curColumn.Size = (int)schemaTable.Rows[i]["ColumnSize"];
            curColumn.Precision = (short)schemaTable.Rows[i]["NumericPrecision"];
            curColumn.Scale = (short)schemaTable.Rows[i]["NumericScale"];
            columnCollection.Add(curColumn);
          }

          return;
        }
        finally
        {
          // The reader is closed even when converting a schema row fails.
          reader.Close();
        }

      }
    }
    /// <summary>
    /// Renders one value of the current row for the given column and stores it in values; nothing
    /// reaches the buffer until WriteRow. The result is either SQL text, kept as a string and
    /// emitted verbatim, or escaped bytes that WriteRow wraps in single quotes.
    /// </summary>
    public override void SetColumnValue(int index, object value)
    {
      EnsureOpen();

      if (index < 0 || index >= Columns.Count)
        throw new IndexOutOfRangeException(string.Format(ErrorMessages.GetString("DbLoader_ColunmWithIndexDoesNotExist"), index.ToString()));

      MySqlColumn column = Columns[index] as MySqlColumn;
      string tempStr = null;
      byte[] binaryData = null;

      // Values that SqlStringHelper.IsNull accepts become the bare keyword NULL for every column
      // type.
      if (SqlStringHelper.IsNull(value))
        tempStr = "NULL";
      else
      {
        MySqlType dataType = column.ColumnType;
        switch (dataType)
        {
          case MySqlType.Char:
          case MySqlType.Text:
          case MySqlType.VarChar:
            // A MySqlString is first bound to the connection encoding so its byte buffer matches
            // it. Other values are converted with ToString and encoded with the connection
            // encoding, or escaped through the string overload when that encoding is the default
            // one.
            if (value is MySqlString)
            {
              MySqlString mysqlBinaryValue = (MySqlString)value;
              mysqlBinaryValue.SetEncoding(Connection.GetEncoding());
              binaryData = CollationHelper.escape_string_as_bytes(mysqlBinaryValue.ByteBuffer, (int)mysqlBinaryValue.Length);
            }
            else
            {
              if (Connection.GetEncoding() != EncodingHelper.DefaultEncoding)
              {
                byte[] strBytes = Connection.GetEncoding().GetBytes(value.ToString());
                binaryData = CollationHelper.escape_string_as_bytes(strBytes, strBytes.Length);
              }
              else
              {
                binaryData = CollationHelper.escape_string_as_bytes(value.ToString());
              }
            }
            break;
          case MySqlType.Binary:
          case MySqlType.VarBinary:
            if (value is MySqlBinary)
            {
              // A null MySqlBinary becomes NULL instead of an empty quoted value.
              if (((INullable)value).IsNull)
                tempStr = "NULL";
              else
              {
                byte[] data = ((MySqlBinary)value).Value;
                binaryData = CollationHelper.escape_string_as_bytes(data, data.Length);
              }
            }
            else
            {
              if (Connection.GetEncoding() != EncodingHelper.DefaultEncoding)
              {
                byte[] valBytes = Connection.GetEncoding().GetBytes(value.ToString());
                binaryData = CollationHelper.escape_string_as_bytes(valBytes, valBytes.Length);
              }
              else
              {
                binaryData = CollationHelper.escape_string_as_bytes(value.ToString());
              }
            }
            break;
          case MySqlType.Blob:
            // A MySqlBlob is unwrapped to its byte buffer; any other value must already be a byte
            // array, or the cast throws InvalidCastException.
            if (value is MySqlBlob)
            {
              value = ((MySqlBlob)value).ByteBuffer;
            }
            binaryData = CollationHelper.escape_string_as_bytes((byte[])value, ((byte[])value).Length);
            break;
          // Numbers use the invariant culture so the decimal separator is always a dot, whatever
          // the thread culture.
          case MySqlType.Float:
            tempStr = Convert.ToSingle(value).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            break;
          case MySqlType.Double:
            tempStr = Convert.ToDouble(value).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            break;
          case MySqlType.Decimal:
            tempStr = Convert.ToDecimal(value).ToString("", System.Globalization.NumberFormatInfo.InvariantInfo);
            break;
          case MySqlType.Date:
            tempStr = '\'' + Convert.ToDateTime(value).ToString(DateFormat, System.Globalization.DateTimeFormatInfo.InvariantInfo) + '\'';
            break;
          case MySqlType.DateTime:
            tempStr = '\'' + Convert.ToDateTime(value).ToString(DateTimeFormat, System.Globalization.DateTimeFormatInfo.InvariantInfo) + '\'';
            break;
          // A TimeSpan of 1 day, 2 h, 3 min, 4 s and 5 ms is written as '1 2:3:4.005'. The parts are
          // not zero-padded, except milliseconds, which are always written with three digits.
          case MySqlType.Time:
            {
              TimeSpan span;
              // A string is parsed with TimeSpan.Parse; any other value that is not a TimeSpan
              // fails the cast.
              if (value is string)
                span = TimeSpan.Parse((string)value);
              else
                span = (TimeSpan)value;

              tempStr = '\'' + span.Days.ToString() + ' '
                    + span.Hours.ToString() + ':'
                    + span.Minutes.ToString() + ':'
                    + span.Seconds.ToString() + '.'
                    + span.Milliseconds.ToString("000") + '\'';
              break;
            }
          case MySqlType.TimeStamp:
            // TimeStamp values are written as 14 digits with no separators, year first, inside
            // quotes.
            tempStr = '\'' + Convert.ToDateTime(value).ToString(TimeStampFormat, System.Globalization.DateTimeFormatInfo.InvariantInfo) + '\'';
            break;
          case MySqlType.Guid:
            // A Guid takes one of three forms. When strings can be sent as UTF-8, the 16 bytes
            // from ToByteArray are escaped. Otherwise, when CanWriteSqlGuid5x holds, the
            // hyphenated D-format text is quoted. In every other case, and for values that are
            // neither MySqlGuid nor Guid, the ToString text is escaped.
            if (CanEncodeStringsAsUTF8())
            {
              if (value is MySqlGuid)
              {
                if (((INullable)value).IsNull)
                {
                  tempStr = "NULL";
                  binaryData = null;
                }
                else
                {
                  byte[] guidBytes = ((MySqlGuid)value).ToByteArray();
                  binaryData = CollationHelper.escape_string_as_bytes(guidBytes, guidBytes.Length);
                }
              }
              else if (value is Guid)
              {
                byte[] guidBytes = ((Guid)value).ToByteArray();
                binaryData = CollationHelper.escape_string_as_bytes(guidBytes, guidBytes.Length);
              }
              else
                binaryData = EscapeGuidText(value);
            }
            else
              if (CanWriteSqlGuid5x())
              {
                binaryData = null;
                if (value is MySqlGuid)
                {
                  if (((INullable)value).IsNull)
                  {
                    tempStr = "NULL";
                  }
                  else
                  {
                    tempStr = '\'' + (((MySqlGuid)value).Guid).ToString("D") + '\'';
                  }
                }
                else if (value is Guid)
                  tempStr = '\'' + ((Guid)value).ToString("D") + '\'';
                else
                  binaryData = EscapeGuidText(value);
              }
              else
              {
                binaryData = EscapeGuidText(value);
                break;
              }
            break;
          default:
            // Booleans are quoted only for servers whose version number is below 40100; strings
            // are escaped as bytes; every other value is written with ToString and no quotes.
            if (value is bool && ((MySqlConnectionImpl)Connection.GetInnerConnection()).ServerVersionNumber < 40100)
              tempStr = '\'' + value.ToString() + '\'';
            else if (value is string)
              binaryData = CollationHelper.escape_string_as_bytes((string)value);
            else
              tempStr = value.ToString();
            break;
        }
      }

      // Stores whichever form was produced; WriteRow tells the forms apart by type.
      values[index] = tempStr ?? (binaryData as object);
    }
    /// <summary>
    /// Appends the current row as (v1,v2,...) to data, preceded by a comma when the packet already
    /// holds rows, so a packet carries a comma-separated list of tuples after its prefix. The
    /// values array is not cleared, so a slot not set again keeps the previous row's value.
    /// </summary>
    public override void WriteRow()
    {
        if (packetRowsCount > 0)
            data.WriteByte((byte)',');

        data.WriteByte((byte)'(');
        for (int i = 0, count = Columns.Count; i < count; i++)
        {
            if (i > 0)
                data.WriteByte((byte)',');

            object val = values[i];
            if (val == null)
            {
            byte[] buf = encodingObj.GetBytes("NULL");
            data.Write(buf, 0, buf.Length);
            }
            else if (val is string)
            {
            // Strings are encoded straight into the MemoryStream's buffer: SetLength reserves two
            // bytes per character so GetBuffer has room, the encoder writes at Position, and
            // Position moves to the end of the encoded bytes. Length may stay beyond Position, but
            // later writes overwrite from Position and FlushBuffer sends only up to Position.
            data.SetLength(data.Position + ((string)val).Length * 2);
            byte[] buf = data.GetBuffer();
            int pos = (int)data.Position;
            pos += encodingObj.GetBytes((string)val, 0, ((string)val).Length, buf, pos);
            data.Position = pos;
            }
            else
            {
                // Byte values were already escaped in SetColumnValue, so only the surrounding
                // quotes are added here.
                data.WriteByte((byte)'\'');
                data.Write((byte[])val, 0, ((byte[])val).Length);
                data.WriteByte((byte)'\'');
            }
        }
        data.WriteByte((byte)')');

        packetRowsCount++;

        // The check runs after the row is written, so a packet can exceed MaxPacketSize by up to
        // one row: with a limit of 1000 and 990 bytes written, a 50-byte row is still appended and
        // the 1040-byte packet is then sent.
        if (data.Position >= MaxPacketSize)
        {
            FlushBuffer();
            ResetBuffer();
        }
    }
    /// <summary>
    /// Resolves the name through GetColumnIndex, then applies the same range check as
    /// SetDefaultValue.
    /// </summary>
    public void SetDefaultValueByName(string name)
    {
      SetDefaultValue(GetColumnIndex(name));
    }
    public void SetDefaultValue(int index)
    {
      EnsureOpen();

      if (index < 0 || index >= Columns.Count)
        throw new IndexOutOfRangeException(string.Format(ErrorMessages.GetString("DbLoader_ColunmWithIndexDoesNotExist"), index.ToString()));

      // DEFAULT is stored as text, so WriteRow emits the keyword unquoted and the server fills in
      // the column default.
      values[index] = "DEFAULT";
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Encodes with the loader's encodingObj, not with the connection encoding used for character
    /// columns.
    /// </summary>
    private byte[] EscapeGuidText(object value)
    {
      byte[] textBytes = encodingObj.GetBytes(value.ToString());
      return CollationHelper.escape_string_as_bytes(textBytes, textBytes.Length);
    }

    /// <summary>
    /// Builds the statement in the order LOAD DATA or LOAD XML, priority, LOCAL INFILE, duplicate
    /// handling, INTO TABLE, character set, field and line clauses (or ROWS IDENTIFIED BY for XML),
    /// IGNORE n LINES, column list and SET. Each optional clause appears only when its option
    /// differs from the default, so default options on table t give LOAD DATA LOCAL INFILE
    /// 'FakeFile' INTO TABLE t with a trailing space.
    /// </summary>
    private string GetLoaderCommand(LoadDataOptions options, bool isxml)
    {
      StringBuilder commandText = new StringBuilder();
      if (!isxml)
        commandText.Append("LOAD DATA ");
      else
        commandText.Append("LOAD XML ");

      if (options.Priority == MySqlLoadPriority.LowPriority)
        commandText.Append("LOW_PRIORITY ");
      else if (options.Priority == MySqlLoadPriority.Concurrent)
        commandText.Append("CONCURRENT ");

      commandText.Append("LOCAL ");
      commandText.Append("INFILE ");
      commandText.AppendFormat("'FakeFile' ");

      if (options.Duplicates == MySqlDuplicateAction.Ignore)
        commandText.Append("IGNORE ");
      else if (options.Duplicates == MySqlDuplicateAction.Replace)
        commandText.Append("REPLACE ");

      // TableName is inserted as given, without the norm_name step that DiscoverColumns applies.
      commandText.AppendFormat("INTO TABLE {0} ", TableName);

      if (!string.IsNullOrEmpty(options.CharacterSet))
        commandText.AppendFormat("CHARACTER SET {0} ", options.CharacterSet);

      if (!isxml)
      {
        StringBuilder fieldTermination = new StringBuilder(string.Empty);
        // Terminators are emitted only when they differ from tab and newline. The escape is
        // emitted only when it is neither backslash nor '\0', and LoadDataOptions starts it at
        // '\0'.
        if (options.FieldTerminator != LoadDataOptions.DefaultFieldTerminator)
          fieldTermination.AppendFormat("TERMINATED BY '{0}' ", options.FieldTerminator);
        // A FieldEnclose of '\0' means no ENCLOSED BY clause; OptionallyEnclosed only adds the
        // OPTIONALLY keyword in front of it.
        if (options.FieldEnclose != '\0')
          fieldTermination.AppendFormat("{0} ENCLOSED BY '{1}' ",
            options.OptionallyEnclosed ? "OPTIONALLY" : "", options.FieldEnclose);
        if (options.FieldEscape != LoadDataOptions.DefaultEscape && options.FieldEscape != '\0')
          fieldTermination.AppendFormat("ESCAPED BY '{0}' ", options.FieldEscape);
        if (fieldTermination.Length > 0)
          commandText.AppendFormat("FIELDS {0}", fieldTermination.ToString());

        fieldTermination = new StringBuilder(string.Empty);
        if (!string.IsNullOrEmpty(options.LinePrefix))
          fieldTermination.AppendFormat("STARTING BY '{0}' ", options.LinePrefix);
        if (options.LineTerminator != LoadDataOptions.DefaultLineTerminator)
          fieldTermination.AppendFormat("TERMINATED BY '{0}' ", options.LineTerminator);
        if (fieldTermination.Length > 0)
          commandText.AppendFormat("LINES {0}", fieldTermination.ToString());
      }
      else
      {
        if (!string.IsNullOrEmpty(options.RowIdentifier))
          commandText.AppendFormat("ROWS IDENTIFIED BY '{0}'", options.RowIdentifier);
      }

      if (options.IgnoreLines > 0)
        commandText.AppendFormat("IGNORE {0} LINES ", options.IgnoreLines);

      // Columns section
      if (!string.IsNullOrEmpty(options.ColumnList))
      {
        commandText.Append("(");

        // Entries are separated by semicolons and empty entries are skipped, so a;b;;c becomes
        // (a,b,c).
        string[] columnArr = options.ColumnList.Split(';');
        if (columnArr.Length > 0)
        {
          if (!string.IsNullOrEmpty(columnArr[0]))
            commandText.Append(columnArr[0]);

          for (int i = 1; i < columnArr.Length; i++)
          {
            if (!string.IsNullOrEmpty(columnArr[i]))
              commandText.AppendFormat(",{0}", columnArr[i]);
          }
        }

        commandText.Append(") ");
      }

      // Each SET entry is written through its ToString, and the entries are joined with commas.
      if (options.SetExpressions.Count > 0)
      {
        commandText.Append("SET ");
        commandText.Append(options.SetExpressions[0].ToString());

        for (int i = 1; i < options.SetExpressions.Count; i++)
          commandText.AppendFormat(",{0}", options.SetExpressions[i].ToString());
      }

      return commandText.ToString();
    }

    /// <summary>
    /// Detaches from the connection first. For an explicit dispose of an open loader, it then sends
    /// the rows still buffered and commits the loader's transaction if one is in use and not yet
    /// ended. The unlock runs in finally, so a failed flush or commit still releases table locks.
    /// The buffer and values are dropped on every path.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      UnsubscribeFromConnectionEvents();

      if (disposing && IsOpen)
        try
        {
          IsOpen = false;
          FlushBuffer();

          if (useTransaction && !commitedOrRolledBack)
            Connection.CommitTransaction();
        }
        finally
        {
          if (PerformLockTables)
            new MySqlCommand("unlock tables", Connection).ExecuteNonQuery();
        }

      IsOpen = false;

      if (data != null)
        data.Close();
      data = null;
      values = null;
      base.Dispose(disposing);
    }

    protected override DbColumnCollection CreateColumnCollection()
    {
      return new MySqlColumnCollection();
    }
    /// <summary>
    /// The name is normalized with norm_name and the CLR type is mapped to a MySqlType.
    /// </summary>
    protected override DbColumn CreateColumn(string name, Type type)
    {
      return new MySqlColumn(CollationHelper.norm_name(name), CollationHelper.TypeToMySqlType(type));
    }

    protected override string QuoteName(string identifier)
    {
      return CollationHelper.norm_name(identifier);
    }

    protected override string EscapeName(string identifier)
    {
      return CollationHelper.get_path(identifier);
    }

    private void SubscribeToConnectionEvents()
    {
      if (Connection != null)
        ((LoaderHost)Connection).AddLoader(this);
    }

    private void UnsubscribeFromConnectionEvents()
    {
      if (Connection != null)
        Connection.RemoveLoader(this);
    }

    /// <summary>
    /// Rewinds to just after the packet prefix so the next rows overwrite the ones already sent
    /// while the prefix bytes are reused.
    /// </summary>
    internal void ResetBuffer()
    {
      data.Position = valuesBeginPosition;
      packetRowsCount = 0;
    }

    /// <summary>
    /// Sends pending rows only when at least one row is buffered. A zero byte is appended at
    /// Position, and the buffer up to and including it goes to ExecuteQuery. Position is not
    /// rewound here; WriteRow follows with ResetBuffer.
    /// </summary>
    internal void FlushBuffer()
    {
      if (data != null && packetRowsCount > 0)
      {
        data.WriteByte((byte)'\0');
        try
        {
          Connection.GetProtocolHandler().ExecuteQuery(data.GetBuffer(), (int)data.Position, false, null);
        }
        catch (Exception e)
        {
          OnError(e);
          MySqlConnectionImpl mysqlCommand = Connection.GetRequiredSession();
          mysqlCommand.HandleSessionError(e);
          CollectionFactory.TraceStack(e, mysqlCommand);
          Connection.RaiseErrorEvent(e);
          throw;
        }
      }
    }

    private void FakeOpen()
    {
      if (Columns != null)
        Columns.Clear();
    }

    private bool ColumnsExist()
    {
      return Columns != null && Columns.Count > 0;
    }

    /// <summary>
    /// Guards property setters: while the loader is open, settings are fixed and any change throws
    /// InvalidOperationException naming the property.
    /// </summary>
    private void CheckIfOpen(string propertyName)
    {
      if (IsOpen)
        throw new InvalidOperationException(ErrorMessages.GetString("MySqlLoader_ChangingProperty", propertyName));
    }

    /// <summary>
    /// Rolls back only when the loader runs in a transaction that has not ended; a MySqlError
    /// classed as a warning leaves the transaction intact. A failing rollback is swallowed so the
    /// caller still sees the original error.
    /// </summary>
    private void OnError(Exception ex)
    {
      if (useTransaction && !commitedOrRolledBack)
      {
        MySqlError mySqlEx = ex as MySqlError;
        if (mySqlEx != null && ErrorClassifier.IsWarning(mySqlEx))
          return;

        try { Connection.RollbackTransaction(); }
        catch
        {
        }
      }
    }

    /// <summary>
    /// Any failure to reach the protocol handler counts as false, which sends Guid values down the
    /// text paths in SetColumnValue.
    /// </summary>
    private bool CanEncodeStringsAsUTF8()
    {
      try
      {
        return Connection.GetProtocolHandler().CanEncodeStringsAsUTF8();
      }
      catch { return false; }
    }

    /// <summary>
    /// Same fallback: on error a Guid is written as quoted text or escaped ToString text, never as
    /// raw bytes.
    /// </summary>
    private bool CanWriteSqlGuid5x()
    {
      try
      {
        return Connection.GetProtocolHandler().CanWriteSqlGuid5x();
      }
      catch { return false; }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Typed view of the base loader's column collection; the cast depends on
    /// CreateColumnCollection having produced a MySqlColumnCollection.
    /// </summary>
    public MySqlColumnCollection Columns
    {
      get { return (MySqlColumnCollection)base.LoaderColumns; }
    }
    public MySqlConnection Connection
    {
      get { return (MySqlConnection)base.Connection; }
      set
      {
        CheckIfOpen("Connection");
        base.Connection = value;
      }
    }
    public bool Lock
    {
      get { return lockTable; }
      set
      {
        CheckIfOpen("Lock");
        lockTable = value;
      }
    }
    public bool Delayed
    {
      get { return delayed; }
      set
      {
        CheckIfOpen("Delayed");
        delayed = value;
      }
    }
    public string TableName
    {
      get { return base.TableName; }
      set
      {
        CheckIfOpen("TableName");
        base.TableName = value;
      }
    }
    public bool UseTransaction
    {
      get { return useTransaction; }
      set
      {
        CheckIfOpen("UseTransaction");
        useTransaction = value;
      }
    }
    /// <summary>
    /// True only when Lock is set, no transaction is used and the transaction has not been ended;
    /// Load and Dispose issue unlock tables only in this case.
    /// </summary>
    private bool PerformLockTables
    {
      get
      {
        return lockTable && !UseTransaction && !commitedOrRolledBack;
      }
    }
    #endregion
  }

  /// <summary>
  /// Narrows the base indexers to MySqlColumn; the casts throw if a plain DbColumn was stored
  /// through the base class. AddColumn goes through Add, so an empty name still gets a generated
  /// ColumnN.
  /// </summary>
  [ListBindable(false)]
  internal class MySqlColumnCollection : DbColumnCollection
  {
    public new MySqlColumn this[int index]
    {
      get { return (MySqlColumn)base[index]; }
      set { base[index] = value; }
    }
    public new MySqlColumn this[string name]
    {
      get { return (MySqlColumn)base[name]; }
      set { base[name] = value; }
    }
    public int AddColumn(string name, MySqlType type, int size, int precision, int scale)
    {
      MySqlColumn column = new MySqlColumn(name, type, size, precision, scale);
      return Add(column);
    }
  }

  /// <summary>
  /// Adds a MySQL column type, VarChar unless set otherwise, to DbColumn; the type converter lets
  /// designers serialize the column as a constructor call.
  /// </summary>
  [TypeConverter(typeof(MySqlColumnConverter))]
  internal class MySqlColumn : DbColumn
  {
    public MySqlColumn() { }

    public MySqlColumn(string name, MySqlType type)
      : this(name, type, 0) { }

    public MySqlColumn(string name, MySqlType type, int size)
      : this(name, type, size, 0, 0) { }

    /// <summary>
    /// The size goes to DbColumn's constructor, which sets the field directly, so it is stored even
    /// for types whose Size getter reports 0.
    /// </summary>
    public MySqlColumn(string name, MySqlType type, int size, int precision, int scale)
      : base(name, size, precision, scale)
    {
      this.dataType = type;
    }

    private MySqlType dataType = MySqlType.VarChar;
    public MySqlType ColumnType
    {
      get { return dataType; }
      set { dataType = value; }
    }

    /// <summary>
    /// Size applies only to Char, VarChar, Binary and VarBinary: for other types, reads return 0
    /// and writes are ignored. For example, a Double column set to size 11 reports 0, while the
    /// same value set after switching the type to VarChar is kept.
    /// </summary>
    public override int Size
    {
      get
      {
        if (ColumnType == MySqlType.Char || ColumnType == MySqlType.VarChar ||
          ColumnType == MySqlType.Binary || ColumnType == MySqlType.VarBinary)
          return base.Size;

        return 0;
      }

      set
      {
        if (ColumnType == MySqlType.Char || ColumnType == MySqlType.VarChar ||
          ColumnType == MySqlType.Binary || ColumnType == MySqlType.VarBinary)
          base.Size = value;
      }
    }
  }

  /// <summary>
  /// Settings for the LOAD DATA or LOAD XML command. The defaults (tab, newline, no enclosing,
  /// escape '\0', default priority and duplicate handling, no character set, empty column list and
  /// no SET entries) make GetLoaderCommand emit no optional clauses.
  /// </summary>
  internal class LoadDataOptions
  {
    private MySqlLoadPriority priority;
    private MySqlDuplicateAction duplicate;
    private string charset;
    private string fieldTerminatorStr;
    private string lineTerminatorStr;
    private string lineStarting;
    private char escapeChar;
    private char fieldQuotationChar;
    private bool fieldQuotationOptional;
    private string rowIdentifier;
    private int ignoreLines;

    private string columns;
    private ArrayList columnAssignment;

    internal const string DefaultFieldTerminator = "\t";
    internal const string DefaultLineTerminator = "\n";
    internal const char DefaultEscape = '\\';

    public LoadDataOptions()
    {
      fieldTerminatorStr = DefaultFieldTerminator;
      lineTerminatorStr = DefaultLineTerminator;
      fieldQuotationChar = '\0';
      duplicate = MySqlDuplicateAction.Default;
      priority = MySqlLoadPriority.Default;
      columnAssignment = new ArrayList();
      columns = string.Empty;
    }

    public MySqlLoadPriority Priority
    {
      get { return priority; }
      set { priority = value; }
    }
    public MySqlDuplicateAction Duplicates
    {
      get { return duplicate; }
      set { duplicate = value; }
    }
    public string CharacterSet
    {
      get { return charset; }
      set { charset = value; }
    }
    public string FieldTerminator
    {
      get { return fieldTerminatorStr; }
      set { fieldTerminatorStr = value; }
    }
    public string LineTerminator
    {
      get { return lineTerminatorStr; }
      set { lineTerminatorStr = value; }
    }
    public char FieldEscape
    {
      get { return escapeChar; }
      set { escapeChar = value; }
    }
    public char FieldEnclose
    {
      get { return fieldQuotationChar; }
      set { fieldQuotationChar = value; }
    }
    public bool OptionallyEnclosed
    {
      get { return fieldQuotationOptional; }
      set { fieldQuotationOptional = value; }
    }
    public string LinePrefix
    {
      get { return lineStarting; }
      set { lineStarting = value; }
    }
    public int IgnoreLines
    {
      get { return ignoreLines; }
      set { ignoreLines = value; }
    }

    public string RowIdentifier
    {
      get { return rowIdentifier; }
      set { rowIdentifier = value; }
    }

    public string ColumnList
    {
      get { return columns; }
      set { columns = value; }
    }

    /// <summary>
    /// Only a getter exists: callers add items to this list, and GetLoaderCommand writes each one
    /// with ToString.
    /// </summary>
    public ArrayList SetExpressions
    {
      get { return columnAssignment; }
    }
  }
}
