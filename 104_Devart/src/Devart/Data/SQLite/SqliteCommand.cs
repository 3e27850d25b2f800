/*
 * Drives a single statement on an InternalConnection. PrepareSql or PrepareBytes stores the
 * StatementHandle produced from command text or a byte buffer. BindParameters then matches each
 * native parameter to an entry of Parameters and binds its value according to its DbType. Step
 * advances execution and records the column count, whether a row came back and the rows-affected
 * figure, after which the getters read column values. Every native call goes through NativeApi,
 * which is fetched from the connection on each access and is given this command. Release clears
 * the handle and the command text, so reusing the command needs new text and a fresh prepare.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;
using EDI = Devart.Common.Devart.Data.SQLite189788;

namespace Devart.Data.SQLite
{
  internal class SqliteCommand : IDisposable
  {
    private StatementHandle statement;
    private string commandText;
    private int index;
    private int columnCount;
    /// <summary>
    /// Stays -1 until a Step on a statement without result columns stores a count, and goes back to
    /// -1 whenever a step sees columns.
    /// </summary>
    private int rowsAffected = -1;
    private ArrayList parameters;
    /// <summary>
    /// Parameters already resolved to native positions; BindParameters builds this list once and
    /// reuses it on later calls, and the Parameters setter does not clear it.
    /// </summary>
    private ArrayList boundParameters;
    private bool resetOnExecute = true;
    private bool hasRows;
    private InternalConnection connection;

    public SqliteCommand(InternalConnection internalConnection) : this(internalConnection, (string) null)
    {
    }

    public SqliteCommand(InternalConnection internalConnection, string commandText)
    {
      if (internalConnection == null)
        throw new ArgumentNullException("internalConnection");
      this.connection = internalConnection;
      this.commandText = commandText;
      this.boundParameters = (ArrayList) null;
    }

    public void Dispose()
    {
      this.Release(true);
    }

    public void Release(bool disposing)
    {
      // Only a live handle is passed on, and any exception from that call is swallowed so that the
      // fields below still get cleared.
      if (this.statement.a())
      {
        try
        {
          NodeFlags.a(this.statement);
        }
        catch
        {
        }
      }
      this.statement = default(StatementHandle);
      this.commandText = (string) null;
    }

    public string PrepareSql()
    {
      string tail;
      // The Index value is passed along with the text; the new handle replaces the field, and the
      // tail reported by the call is returned to the caller.
      this.statement = this.connection.t().a(this.commandText, (uint) this.Index, out tail);
      return tail;
    }

    public byte[] PrepareBytes(byte[] sql)
    {
      byte[] tail;
      this.statement = this.connection.t().a(sql, (uint) this.Index, out tail);
      return tail;
    }

    internal void BindParameters()
    {
      if (this.boundParameters == null)
        this.boundParameters = this.ResolveParameters(this.parameters);
      // Native parameter positions are 1-based, so list slot 0 binds at position 1.
      for (int index = 0; index < this.boundParameters.Count; ++index)
        this.BindValue(index + 1, (BindParameter) this.boundParameters[index]);
    }

    private ArrayList ResolveParameters(ArrayList commandParameters)
    {
      ArrayList arrayList = new ArrayList();
      // The native parameter count of the prepared statement drives the loop, so every placeholder
      // must resolve to one BindParameter or an exception is thrown.
      int count = this.NativeApi.a(this);
      for (int position = 0; position < count; ++position)
      {
        string name = this.NativeApi.a(this, position + 1);
        BindParameter parameter = (BindParameter) null;
        // Empty names, and $ or ? names whose remainder passes StringHelper.f, are positional: an
        // empty name uses its own slot, while ?3 or $3 selects commandParameters[2], and a number
        // past the end leaves parameter null.
        if (string.IsNullOrEmpty(name) || (name.StartsWith("$") || name.StartsWith("?")) && Devart.Common.StringHelper.f(name.TrimStart('?', '$')))
        {
          int parameterIndex = string.IsNullOrEmpty(name) ? position : int.Parse(name.TrimStart('?', '$')) - 1;
          if (parameterIndex < commandParameters.Count)
            parameter = (BindParameter) commandParameters[parameterIndex];
        }
        else
        {
          // Named lookup is an exact, case-sensitive ParameterName match after stripping leading
          // colons, so :id matches a parameter named id.
          name = name.TrimStart(':');
          foreach (BindParameter candidate in commandParameters)
          {
            if (candidate.ParameterName == name)
            {
              parameter = candidate;
              break;
            }
          }
          // A leading @ is stripped only after the first match fails, so @id first looks for @id
          // and then for id.
          if (parameter == null && name.StartsWith("@"))
          {
            name = name.TrimStart('@');
            foreach (BindParameter candidate in commandParameters)
            {
              if (candidate.ParameterName == name)
              {
                parameter = candidate;
                break;
              }
            }
          }
        }
        // An unresolved placeholder throws with its name after trimming, or with ? when the name
        // is empty.
        if (parameter != null)
          arrayList.Add((object) parameter);
        else
          throw new SqliteException(string.Format(EDI.Messages.a("ParameterMissing"), (object) (string.IsNullOrEmpty(name) ? "?" : name)));
      }
      return arrayList;
    }

    private void BindValue(int position, BindParameter parameter)
    {
      if (parameter == null)
        throw new ArgumentNullException("Command parameter.");
      object value = parameter.Value;
      System.Data.DbType dbType = parameter.DbType;
      // DBNull, null and any INullable reporting IsNull all bind through NativeApi.b, whatever the
      // DbType.
      if (Convert.IsDBNull(value) || value == null || value is System.Data.SqlTypes.INullable && ((System.Data.SqlTypes.INullable) value).IsNull)
      {
        this.NativeApi.b(this, position);
      }
      else
      {
        // Before the switch, DbType.Object is replaced by the type that TypeMapper.a gives for the
        // value's runtime type.
        if (dbType == DbType.Object)
          dbType = TypeMapper.a(value.GetType());
        switch (dbType)
        {
          case DbType.Byte:
          case DbType.Int16:
          case DbType.Int32:
          case DbType.SByte:
          case DbType.UInt16:
          case DbType.UInt32:
            // These types go through Convert.ToInt32, which throws OverflowException for a UInt32
            // above Int32.MaxValue.
            this.NativeApi.a(this, position, Convert.ToInt32(value, (IFormatProvider) CultureInfo.CurrentCulture));
            break;
          case DbType.Boolean:
            int flag;
            if (value is string)
            {
              // The strings true and yes map to 1 and false and no map to 0, ignoring case; any
              // other string, such as "2", and non-string values, such as true, go through
              // Convert.ToInt32.
              if (string.Compare((string) value, "true", StringComparison.CurrentCultureIgnoreCase) == 0 || string.Compare((string) value, "yes", StringComparison.CurrentCultureIgnoreCase) == 0)
                flag = 1;
              else if (string.Compare((string) value, "false", StringComparison.CurrentCultureIgnoreCase) == 0 || string.Compare((string) value, "no", StringComparison.CurrentCultureIgnoreCase) == 0)
                flag = 0;
              else
                flag = Convert.ToInt32(value, (IFormatProvider) CultureInfo.CurrentCulture);
            }
            else
              flag = Convert.ToInt32(value, (IFormatProvider) CultureInfo.CurrentCulture);
            this.NativeApi.a(this, position, flag);
            break;
          case DbType.Currency:
          case DbType.Decimal:
          case DbType.Double:
          case DbType.Single:
            this.NativeApi.a(this, position, Convert.ToDouble(value, (IFormatProvider) CultureInfo.CurrentCulture));
            break;
          case DbType.Date:
          case DbType.DateTime:
            // A JulianDateTime picks one of three cda format strings from its v() and u() results
            // and binds the formatted string.
            if (value is JulianDateTime)
            {
              string format;
              if (((JulianDateTime) value).v())
                format = JulianDateTime.cda[3];
              else if (((JulianDateTime) value).u())
                format = JulianDateTime.cda[5];
              else
                format = JulianDateTime.cda[4];
              this.NativeApi.a(this, position, ((JulianDateTime) value).b(format));
              break;
            }
            if (value is TimeSpan)
            {
              // A TimeSpan is added to DateTime.MinValue, so 01:30 binds as half past one on the
              // first day of year 1.
              this.NativeApi.a(this, position, new DateTime() + (TimeSpan) value);
              break;
            }
            if (value is DateTimeOffset)
            {
              // A DateTimeOffset is converted to local time, and its offset is dropped.
              this.NativeApi.a(this, position, ((DateTimeOffset) value).LocalDateTime);
              break;
            }
            this.NativeApi.a(this, position, Convert.ToDateTime(value, (IFormatProvider) CultureInfo.CurrentCulture));
            break;
          case DbType.Guid:
            // When connection.r() is true, strings and byte arrays are turned into a Guid and
            // bound in the 16-byte ToByteArray form, and a byte array must hold exactly 16 bytes
            // for the Guid constructor. Otherwise the value's ToString text is bound.
            if (this.connection.r())
            {
              if (value is string)
                value = (object) new Guid((string) value);
              if (value is byte[])
                value = (object) new Guid((byte[]) value);
              this.NativeApi.a(this, position, ((Guid) value).ToByteArray());
              break;
            }
            this.NativeApi.a(this, position, value.ToString());
            break;
          case DbType.Binary:
            if (value is BlobValue)
            {
              this.NativeApi.a(this, position, ((BlobValue) value).o());
              break;
            }
            // TextValue and string contents are bound as their UTF-8 bytes.
            if (value is TextValue)
            {
              this.NativeApi.a(this, position, Encoding.UTF8.GetBytes(value.ToString()));
              break;
            }
            if (value is string)
            {
              this.NativeApi.a(this, position, Encoding.UTF8.GetBytes((string) value));
              break;
            }
            if (value is Guid)
            {
              this.NativeApi.a(this, position, ((Guid) value).ToByteArray());
              break;
            }
            // Any other value must already be a byte[], or the cast throws InvalidCastException.
            this.NativeApi.a(this, position, (byte[]) value);
            break;
          case DbType.Time:
            if (value is JulianDateTime)
            {
              string format = JulianDateTime.cda[10];
              this.NativeApi.a(this, position, ((JulianDateTime) value).b(format));
              break;
            }
            TimeSpan timeSpan;
            // A string is tried with TimeSpan.TryParse first; anything else, or a string that
            // fails to parse, goes through Convert.ToDateTime and keeps only its TimeOfDay.
            if (!(value is TimeSpan))
            {
              if (!(value is string) || !TimeSpan.TryParse((string) value, out timeSpan))
                timeSpan = Convert.ToDateTime(value, (IFormatProvider) CultureInfo.CurrentCulture).TimeOfDay;
            }
            else
              timeSpan = (TimeSpan) value;
            this.NativeApi.a(this, position, timeSpan);
            break;
          case DbType.UInt64:
          case DbType.Int64:
            this.NativeApi.a(this, position, Convert.ToInt64(value, (IFormatProvider) CultureInfo.CurrentCulture));
            break;
          default:
            this.NativeApi.a(this, position, value.ToString());
            break;
        }
      }
    }

    public bool Step()
    {
      // The column count is refreshed before stepping so that ColumnCount matches this statement
      // even right after it is prepared.
      this.LoadColumnCount();
      this.hasRows = this.NativeApi.b(this);
      // A statement with result columns reports -1; otherwise the count comes from NativeApi.h().
      if (this.columnCount > 0)
        this.rowsAffected = -1;
      else
        this.rowsAffected = this.NativeApi.h();
      return this.hasRows;
    }

    public bool CanStep()
    {
      // Makes the same NativeApi.b call as Step but leaves HasRows, RowsAffected and ColumnCount
      // unchanged.
      return this.NativeApi.b(this);
    }

    internal string GetColumnName(int index, out SQLiteType type)
    {
      return this.NativeApi.a(this, index, out type);
    }

    internal SQLiteType GetColumnType(int index)
    {
      return this.NativeApi.f(this, index);
    }

    internal object GetColumnValue(int index, SQLiteType type)
    {
      return this.NativeApi.a(this, index, type);
    }

    internal string GetColumnString(int index)
    {
      return this.NativeApi.g(this, index);
    }

    internal void GetColumnMetadata(int index, out string databaseName, out string tableName, out string columnName)
    {
      this.NativeApi.a(this, index, out databaseName, out tableName, out columnName);
    }

    internal void GetColumnOriginMetadata(int index, out string databaseName, out string tableName, out string columnName)
    {
      this.NativeApi.b(this, index, out databaseName, out tableName, out columnName);
    }

    internal int GetColumnBytes(int index)
    {
      return this.NativeApi.o(this, index);
    }

    internal long GetColumnInt64(int index)
    {
      return this.NativeApi.n(this, index);
    }

    internal long GetBytes(int iIndex, int dataOffset, byte[] buffer, int bufferOffset, int length)
    {
      return this.NativeApi.a(this, iIndex, dataOffset, buffer, bufferOffset, length);
    }

    internal long GetChars(int index, int dataOffset, char[] buffer, int bufferOffset, int length)
    {
      int intLength = length;
      string text = this.NativeApi.i(this, index);
      int textLength = text.Length;
      // A null buffer turns the call into a length query that returns the whole text length.
      if (buffer == null)
        return (long) textLength;
      // The copy length is clamped first to the room in the buffer and then to the text left after
      // dataOffset: for "hello" with dataOffset 3, length 10 and a 4-char buffer at offset 0, 10
      // becomes 4 and then 2, and "lo" is copied.
      if (intLength + bufferOffset > buffer.Length)
        intLength = buffer.Length - bufferOffset;
      if (intLength + dataOffset > textLength)
        intLength = textLength - dataOffset;
      if (intLength > 0)
        text.CopyTo(dataOffset, buffer, bufferOffset, intLength);
      else
        intLength = 0;
      return (long) intLength;
    }

    internal DateTime GetDateTime(int index)
    {
      return this.NativeApi.j(this, index);
    }

    internal TimeSpan GetTimeSpan(int index)
    {
      return this.NativeApi.l(this, index);
    }

    internal double GetDouble(int index)
    {
      return this.NativeApi.m(this, index);
    }

    internal string GetString(int index)
    {
      return this.NativeApi.i(this, index);
    }

    internal int FindColumnIndex(string name)
    {
      return this.NativeApi.a(this, name);
    }

    internal bool IsNull(int index)
    {
      return this.NativeApi.h(this, index);
    }

    internal BlobValue GetBlob(int index)
    {
      // A null column returns the static BlobValue.c rather than a new object.
      if (this.NativeApi.h(this, index))
        return BlobValue.c;
      // The result of a GetBytes call with no buffer sets the array size, and a second call fills
      // the array.
      int length = (int) this.GetBytes(index, 0, (byte[]) null, 0, 0);
      byte[] buffer = new byte[length];
      this.GetBytes(index, 0, buffer, 0, length);
      return new BlobValue(buffer);
    }

    internal TextValue GetTextValue(int index)
    {
      if (this.NativeApi.h(this, index))
        return TextValue.dej;
      return new TextValue(this.GetString(index));
    }

    internal JulianDateTime GetJulianDateTime(int index)
    {
      return this.ParseJulianDateTime(this.GetString(index));
    }

    internal JulianDateTime ParseJulianDateTime(string text)
    {
      // The connection's date format decides how the stored text is read; every format other than
      // Ticks goes through JulianDateTime.a.
      switch (this.NativeApi.n())
      {
        case SQLiteDateFormats.ISO8601:
          return JulianDateTime.a(text);
        case SQLiteDateFormats.Ticks:
          // Ticks text is parsed with the invariant culture and divided by 10, so "1234567890"
          // passes 123456789 along with 1721426.
          return new JulianDateTime(1721426, Convert.ToInt64(text, (IFormatProvider) CultureInfo.InvariantCulture) / 10L);
        default:
          return JulianDateTime.a(text);
      }
    }

    public int RowsAffected
    {
      get
      {
        return this.rowsAffected;
      }
    }

    /// <summary>
    /// Only LoadColumnCount updates this value, and Step calls it first.
    /// </summary>
    public int ColumnCount
    {
      get
      {
        return this.columnCount;
      }
    }

    public bool HasRows
    {
      get
      {
        return this.hasRows;
      }
    }

    public int Index
    {
      get
      {
        return this.index;
      }
      set
      {
        this.index = value;
      }
    }

    public string CommandText
    {
      get
      {
        return this.commandText;
      }
      set
      {
        this.commandText = value;
      }
    }

    public NodeFlags NativeApi
    {
      // Fetched from connection.t() on each access, so replacing Connection redirects every later
      // native call.
      get
      {
        return this.connection.t();
      }
    }

    public int LoadColumnCount()
    {
      this.columnCount = this.connection.t().d(this);
      return this.columnCount;
    }

    public bool HasStatement
    {
      get
      {
        return this.statement.a();
      }
    }

    public StatementHandle CurrentStatement
    {
      get
      {
        return this.statement;
      }
      set
      {
        this.statement = value;
      }
    }

    public ArrayList Parameters
    {
      get
      {
        return this.parameters;
      }
      set
      {
        this.parameters = value;
      }
    }

    internal InternalConnection Connection
    {
      get
      {
        return this.connection;
      }
      set
      {
        this.connection = value;
      }
    }

    /// <summary>
    /// Only stored and returned here; nothing in this class reads it.
    /// </summary>
    public bool ResetOnExecute
    {
      get
      {
        return this.resetOnExecute;
      }
      set
      {
        this.resetOnExecute = value;
      }
    }
  }
}
