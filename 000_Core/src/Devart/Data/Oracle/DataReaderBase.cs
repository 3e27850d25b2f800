using System;
using System.Collections;
using System.Data;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The value readers' base of the Oracle provider, which no file holds: one column's values read from
  /// and written to a row buffer (the define or bind slot at an offset). Written from its subclasses
  /// OciNativeValueReader, ArrayListValueReader and ObjectValueConverter (their overrides, joined under
  /// these names, and their base calls) and its callers (TypeShapeLoader, RefDereferencer,
  /// OracleLobLocator, Data: the out values table, a string, an object value). The default decoders read
  /// the server's own forms: text in the column's encoding, NUMBER in base 100, DATE in seven bytes,
  /// RAW as it stands, BINARY_FLOAT/DOUBLE in their sortable form; a kind they don't hold is refused.
  /// Inside Devart.Data.Oracle this name is the value reader, not Devart.Common's DbDataReader.
  /// </summary>
  internal abstract class DataReaderBase
  {
    private readonly ConnectionContext2 context;
    private readonly int nativeType;
    private readonly int size;
    private readonly Type type;
    private readonly OracleTypeInfo typeInfo;
    internal DbType brw;
    internal Encoding brx;
    private Hashtable outputValues;
    private OracleConnection connection;

    protected DataReaderBase(ConnectionContext2 context, int nativeType, Type type)
      : this(context, nativeType, 0, type, Encoding.UTF8, null)
    {
    }

    protected DataReaderBase(ConnectionContext2 context, int nativeType, int size, Type type, Encoding encoding, OracleTypeInfo typeInfo)
    {
      this.context = context;
      this.nativeType = nativeType;
      this.size = size;
      this.type = type;
      this.brx = encoding ?? Encoding.UTF8;
      this.typeInfo = typeInfo;
      this.brw = ToDbType(ProviderType);
      CharsetForm = 1;
    }

    public ConnectionContext2 Context { get { return context; } }
    public int NativeType { get { return nativeType; } }
    public int Size { get { return size; } }
    public Type Type { get { return type; } }
    public Encoding Encoding { get { return brx; } }
    public OracleTypeInfo TypeInfo { get { return typeInfo; } }
    public int CharsetForm { get; set; }
    /// <summary>The direct-mode readers speak the wire; the OCI reader says otherwise.</summary>
    public virtual bool IsNativeClient { get { return false; } }
    /// <summary>A TimesTen column's own type; 0 for the server's types.</summary>
    public int TimesTenType { get; set; }
    public Hashtable OutputValues { get { return outputValues; } }
    public OracleConnection Connection { get { return connection; } }

    public OracleDbType ProviderType
    {
      get
      {
        if (typeInfo != null && (nativeType == 108 || nativeType == 110 || nativeType == 58 || nativeType == 122 || nativeType == 247 || nativeType == 248))
          return typeInfo.DbType;
        switch (nativeType)
        {
          case 1: case 9: return CharsetForm == 2 ? OracleDbType.NVarChar : OracleDbType.VarChar;
          case 96: return CharsetForm == 2 ? OracleDbType.NChar : OracleDbType.Char;
          case 3: return OracleDbType.Integer;
          case 4: case 101: case 22: return OracleDbType.Double;
          case 100: case 21: return OracleDbType.Float;
          case 12: return OracleDbType.Date;
          case 180: case 187: return OracleDbType.TimeStamp;
          case 181: case 188: return OracleDbType.TimeStampTZ;
          case 231: case 232: return OracleDbType.TimeStampLTZ;
          case 183: case 190: return OracleDbType.IntervalDS;
          case 182: case 189: return OracleDbType.IntervalYM;
          case 8: return OracleDbType.Long;
          case 24: return OracleDbType.LongRaw;
          case 23: case 95: return OracleDbType.Raw;
          case 11: case 104: case 208: return OracleDbType.RowId;
          case 112: return CharsetForm == 2 ? OracleDbType.NClob : OracleDbType.Clob;
          case 113: return OracleDbType.Blob;
          case 114: case 115: return OracleDbType.BFile;
          case 252: return OracleDbType.Boolean;
          case 108: return OracleDbType.Object;
          case 110: return OracleDbType.Ref;
          default: return OracleDbType.Number;
        }
      }
    }

    private static DbType ToDbType(OracleDbType providerType)
    {
      switch (providerType)
      {
        case OracleDbType.VarChar: case OracleDbType.Long: case OracleDbType.Clob: return DbType.AnsiString;
        case OracleDbType.Char: return DbType.AnsiStringFixedLength;
        case OracleDbType.NVarChar: case OracleDbType.NClob: return DbType.String;
        case OracleDbType.NChar: return DbType.StringFixedLength;
        case OracleDbType.Integer: return DbType.Int32;
        case OracleDbType.Float: return DbType.Single;
        case OracleDbType.Double: return DbType.Double;
        case OracleDbType.Number: return DbType.Decimal;
        case OracleDbType.Date: case OracleDbType.TimeStamp: case OracleDbType.TimeStampLTZ: return DbType.DateTime;
        case OracleDbType.TimeStampTZ: return DbType.DateTimeOffset;
        case OracleDbType.IntervalDS: return DbType.Time;
        case OracleDbType.Boolean: return DbType.Boolean;
        case OracleDbType.Raw: case OracleDbType.LongRaw: case OracleDbType.Blob: case OracleDbType.BFile: return DbType.Binary;
        default: return DbType.Object;
      }
    }

    /// <summary>The out values table: text, objects and references kept beside the row buffer by offset.</summary>
    public virtual void SetOutputValues(Hashtable values)
    {
      outputValues = values;
    }

    public void SetConnection(OracleConnection connection)
    {
      this.connection = connection;
    }

    protected InvalidCastException CannotConvert(Type target)
    {
      return new InvalidCastException(string.Format("Cannot convert {0} to {1}.", GetDataTypeName(), target.Name));
    }

    public virtual string GetDataTypeName()
    {
      return typeInfo != null && (nativeType == 108 || nativeType == 110) ? typeInfo.GetFullName() : ProviderType.ToString().ToUpperInvariant();
    }

    public virtual string GetString(byte[] ba, int start, int len)
    {
      switch (nativeType)
      {
        case 1: case 5: case 8: case 9: case 96: case 97:
          return nativeType == 96 ? ReadTrimmedString(ba, start, len) : ReadString(ba, start, len);
        default:
          object value = GetValue(ba, start, len);
          return value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
      }
    }

    protected virtual string ReadString(byte[] ba, int start, int len)
    {
      return brx.GetString(ba, start, len);
    }

    protected virtual string ReadTrimmedString(byte[] ba, int start, int len)
    {
      return ReadEncodedTrimmedString(ba, start, len, brx);
    }

    protected virtual string ReadEncodedTrimmedString(byte[] ba, int start, int len, Encoding encoding)
    {
      return encoding.GetString(ba, start, len).TrimEnd(' ');
    }

    public virtual byte[] GetBytes(byte[] ba, int start, int len)
    {
      if (nativeType == 1 || nativeType == 9 || nativeType == 96)
        return brx.GetBytes(GetString(ba, start, len));
      byte[] bytes = new byte[len];
      Buffer.BlockCopy(ba, start, bytes, 0, len);
      return bytes;
    }

    protected virtual object GetRawBytes(byte[] ba, int start)
    {
      throw CannotConvert(typeof(byte[]));
    }

    public virtual OracleNumber GetOracleNumber(byte[] ba, int start, int len)
    {
      switch (nativeType)
      {
        case 2: case 6:
          byte[] number = new byte[len + 1];
          number[0] = (byte)len;
          Buffer.BlockCopy(ba, start, number, 1, len);
          return new OracleNumber(number);
        case 1: case 9: case 96:
          return OracleNumber.Parse(GetString(ba, start, len));
        case 3:
          return new OracleNumber((decimal)BitConverter.ToInt32(ba, start));
        case 4: case 22: case 101: case 21: case 100:
          return new OracleNumber((decimal)GetDouble(ba, start, len));
        default:
          throw CannotConvert(typeof(OracleNumber));
      }
    }

    public virtual decimal GetDecimal(byte[] ba, int start, int len)
    {
      return GetOracleNumber(ba, start, len).ToDecimal();
    }

    public virtual double GetDouble(byte[] ba, int start, int len)
    {
      switch (nativeType)
      {
        case 4: return len == 4 ? BitConverter.ToSingle(ba, start) : BitConverter.ToDouble(ba, start);
        case 22: case 101: return BitConverter.Int64BitsToDouble(SortableToBits(ba, start, 8));
        case 21: case 100: return BitConverter.ToSingle(BitConverter.GetBytes((int)SortableToBits(ba, start, 4)), 0);
        default: return (double)GetDecimal(ba, start, len);
      }
    }

    /// <summary>BINARY_FLOAT/DOUBLE: big-endian bits, the sign bit flipped for positives, all bits for negatives.</summary>
    private static long SortableToBits(byte[] ba, int start, int count)
    {
      long bits = 0;
      for (int i = 0; i < count; i++)
        bits = bits << 8 | ba[start + i];
      long sign = 1L << (count * 8 - 1);
      bits = (bits & sign) != 0 ? bits ^ sign : ~bits & (count == 8 ? -1L : 0xFFFFFFFFL);
      return bits;
    }

    public virtual float GetFloat(byte[] ba, int start, int len) { return (float)GetDouble(ba, start, len); }
    public virtual short GetInt16(byte[] ba, int start, int len) { return (short)GetInt64(ba, start, len); }
    public virtual int GetInt32(byte[] ba, int start, int len) { return nativeType == 3 ? BitConverter.ToInt32(ba, start) : (int)GetInt64(ba, start, len); }
    public virtual long GetInt64(byte[] ba, int start, int len) { return nativeType == 3 ? BitConverter.ToInt32(ba, start) : (long)GetDecimal(ba, start, len); }
    public virtual byte GetByte(byte[] ba, int start, int len) { return (byte)GetInt64(ba, start, len); }
    public virtual bool GetBoolean(byte[] ba, int start, int len) { return nativeType == 252 ? ba[start] != 0 : GetDecimal(ba, start, len) != 0; }

    public virtual char GetChar(byte[] ba, int start, int len)
    {
      string text = GetString(ba, start, len);
      return string.IsNullOrEmpty(text) ? '\0' : text[0];
    }

    public virtual Guid GetGuid(byte[] ba, int start, int len)
    {
      return len == 16 ? new Guid(GetBytes(ba, start, len)) : new Guid(GetString(ba, start, len));
    }

    public virtual DateTime GetDateTime(byte[] ba, int start, int len)
    {
      if (nativeType == 12 || ((nativeType == 180 || nativeType == 187 || nativeType == 231 || nativeType == 232) && len >= 7))
        return GetOracleTimeStampTz(ba, start, len).ToDateTime();
      if (nativeType == 1 || nativeType == 9 || nativeType == 96)
        return DateTime.Parse(GetString(ba, start, len), System.Globalization.CultureInfo.InvariantCulture);
      throw CannotConvert(typeof(DateTime));
    }

    public virtual TimeSpan GetTimeSpan(byte[] ba, int start, int len)
    {
      return GetOracleIntervalYm(ba, start, len).ToTimeSpan();
    }

    public virtual OracleDateValue GetOracleTimeStampTz(byte[] ba, int start, int len)
    {
      if (len < 7)
        throw CannotConvert(typeof(OracleDateValue));
      return OracleDateValue.FromBytes(ba, start);
    }

    public virtual OracleTimeStampValue GetOracleTimeStamp(byte[] ba, int start, int len)
    {
      return new OracleTimeStampValue(GetDateTime(ba, start, len));
    }

    public virtual DecimalValue GetOracleIntervalYm(byte[] ba, int start, int len)
    {
      return OracleBinaryConverter.ReadTimeSpan(ba, start);
    }

    public virtual DateTimeValue GetOracleIntervalDs(byte[] ba, int start, int len)
    {
      return OracleBinaryConverter.ReadIntervalYM(ba, start);
    }

    public virtual OracleIntervalText GetIntervalText(byte[] ba, int start, int len)
    {
      return new OracleIntervalText(GetString(ba, start, len));
    }

    public virtual OracleBinaryValue GetOracleBinary(byte[] ba, int start, int len)
    {
      return new OracleBinaryValue(GetBytes(ba, start, len));
    }

    public virtual IOciStatement GetOracleString(byte[] ba, int start, bool nochain) { throw CannotConvert(typeof(IOciStatement)); }
    public virtual ConvertedValue GetOracleLob(byte[] ba, int start, bool nochain, bool hasValue) { throw CannotConvert(typeof(ConvertedValue)); }
    public virtual IObjectValue GetOracleObject(byte[] ba, int start, bool nochain, IObjectValue previous) { throw CannotConvert(typeof(IObjectValue)); }
    public virtual NodeFlags GetOracleCollection(byte[] ba, int start, bool nochain, NodeFlags previous) { throw CannotConvert(typeof(NodeFlags)); }
    public virtual global::OracleXmlValue GetOracleXml(byte[] ba, int start, bool nochain, global::OracleXmlValue previous) { throw CannotConvert(typeof(global::OracleXmlValue)); }
    public virtual AnyDataValueBase GetOracleAnyData(byte[] ba, int start, bool nochain, AnyDataValueBase previous) { throw CannotConvert(typeof(AnyDataValueBase)); }
    public virtual LobHandle GetOracleRef(byte[] ba, int start, bool nochain, LobHandle previous) { throw CannotConvert(typeof(LobHandle)); }

    /// <summary>The column's value as the provider's own type (the complex kinds through their readers).</summary>
    public virtual object GetOracleValue(byte[] ba, int start, int len)
    {
      switch (ProviderType)
      {
        case OracleDbType.Number: case OracleDbType.Integer: return GetOracleNumber(ba, start, len);
        case OracleDbType.Date: return GetOracleTimeStampTz(ba, start, len);
        case OracleDbType.TimeStamp: case OracleDbType.TimeStampTZ: case OracleDbType.TimeStampLTZ: return GetOracleTimeStamp(ba, start, len);
        case OracleDbType.IntervalDS: return GetOracleIntervalYm(ba, start, len);
        case OracleDbType.IntervalYM: return GetOracleIntervalDs(ba, start, len);
        case OracleDbType.Raw: case OracleDbType.LongRaw: return GetOracleBinary(ba, start, len);
        case OracleDbType.VarChar: case OracleDbType.NVarChar: case OracleDbType.Char: case OracleDbType.NChar: case OracleDbType.Long: return GetIntervalText(ba, start, len);
        default: return GetComplexValue(ba, start, false);
      }
    }

    public virtual object GetComplexValue(byte[] ba, int start, bool nochain)
    {
      switch (ProviderType)
      {
        case OracleDbType.Object: return GetOracleObject(ba, start, nochain, null);
        case OracleDbType.Array: case OracleDbType.Table: return GetOracleCollection(ba, start, nochain, null);
        case OracleDbType.Xml: return GetOracleXml(ba, start, nochain, null);
        case OracleDbType.AnyData: return GetOracleAnyData(ba, start, nochain, null);
        case OracleDbType.Ref: return GetOracleRef(ba, start, nochain, null);
        case OracleDbType.Blob: case OracleDbType.Clob: case OracleDbType.NClob: case OracleDbType.BFile: return GetOracleLob(ba, start, nochain, true);
        default: return nativeType == 102 || nativeType == 116 ? (object)GetOracleString(ba, start, nochain) : GetOracleValue(ba, start, 0);
      }
    }

    /// <summary>The column's value as the .NET type the reader was made for, else as its DbType says.</summary>
    public virtual object GetValue(byte[] ba, int start, int len)
    {
      Type target = type;
      if (target == typeof(string)) return GetString(ba, start, len);
      if (target == typeof(decimal)) return GetDecimal(ba, start, len);
      if (target == typeof(int)) return GetInt32(ba, start, len);
      if (target == typeof(long)) return GetInt64(ba, start, len);
      if (target == typeof(short)) return GetInt16(ba, start, len);
      if (target == typeof(double)) return GetDouble(ba, start, len);
      if (target == typeof(float)) return GetFloat(ba, start, len);
      if (target == typeof(DateTime)) return GetDateTime(ba, start, len);
      if (target == typeof(TimeSpan)) return GetTimeSpan(ba, start, len);
      if (target == typeof(byte[])) return GetBytes(ba, start, len);
      if (target == typeof(Guid)) return GetGuid(ba, start, len);
      if (target == typeof(bool)) return GetBoolean(ba, start, len);
      switch (brw)
      {
        case DbType.AnsiString: case DbType.AnsiStringFixedLength: case DbType.String: case DbType.StringFixedLength: return GetString(ba, start, len);
        case DbType.Int32: return GetInt32(ba, start, len);
        case DbType.Single: case DbType.Double: return GetDouble(ba, start, len);
        case DbType.Decimal: return GetDecimal(ba, start, len);
        case DbType.DateTime: return GetDateTime(ba, start, len);
        case DbType.Binary: return GetBytes(ba, start, len);
        case DbType.Boolean: return GetBoolean(ba, start, len);
        default: return GetOracleValue(ba, start, len);
      }
    }

    /// <summary>A parameter's value into its bind slot: text in the column's encoding, RAW as it stands.</summary>
    public virtual void WriteValue(byte[] ba, int start, object value)
    {
      if (value == null || value == DBNull.Value)
        return;
      byte[] bytes = value as byte[] ?? (value is OracleBinaryValue ? ((OracleBinaryValue)value).GetValue() : null);
      if (bytes == null && (value is string || nativeType == 1 || nativeType == 9 || nativeType == 96))
        bytes = brx.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
      if (bytes == null)
        throw new InvalidCastException(string.Format("Cannot convert {0} to {1}.", value.GetType().Name, GetDataTypeName()));
      Buffer.BlockCopy(bytes, 0, ba, start, bytes.Length);
    }

    // The same members under the names the obfuscated callers use.
    internal int d() { return nativeType; }
    internal OracleDbType c() { return ProviderType; }
    internal ConnectionContext2 g() { return context; }
    internal OracleTypeInfo i() { return typeInfo; }
    internal OracleConnection j() { return connection; }
    internal int f() { return CharsetForm; }
    internal string ig() { return GetDataTypeName(); }
    internal void iw(Hashtable values) { SetOutputValues(values); }
    internal void a(OracleConnection connection) { SetConnection(connection); }
    internal object d(byte[] ba, int start, bool nochain) { return GetComplexValue(ba, start, nochain); }
    internal string ib(byte[] ba, int start, int len) { return GetString(ba, start, len); }
    internal void @if(byte[] ba, int start, object value) { WriteValue(ba, start, value); }
  }
}
