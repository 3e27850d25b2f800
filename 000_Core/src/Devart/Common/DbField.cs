using System;
using System.Data;
using System.Globalization;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// A result column as the server sends it (PgSqlField derives from it): its values are read from the raw bytes of
  /// a row. The public getters read the kind of value they name through the provider's readers (the protected
  /// ...Value members, which know the text and binary forms of the server's types); GetValue reads the value that
  /// the column's DbType stands for.
  /// </summary>
  internal abstract class DbField
  {
    private readonly DbType dbType;
    private readonly DbType providerDbType;
    private readonly Encoding encoding;

    protected DbField(DbType dbType, DbType providerDbType, Encoding encoding)
    {
      this.dbType = dbType;
      this.providerDbType = providerDbType;
      this.encoding = encoding;
    }

    public DbType DbType
    {
      get { return dbType; }
    }

    public DbType ProviderDbType
    {
      get { return providerDbType; }
    }

    public Encoding Encoding
    {
      get { return encoding; }
    }

    /// <summary>The name of the column's type as messages show it.</summary>
    public virtual string TypeName
    {
      get { return providerDbType.ToString(); }
    }

    public virtual bool GetBoolean(byte[] value, int offset, int length)
    {
      return GetBooleanValue(value, offset, length);
    }

    public virtual DateTime GetDateTime(byte[] value, int offset, int length)
    {
      return GetDateTimeValue(value, offset, length);
    }

    public virtual TimeSpan GetTimeSpan(byte[] value, int offset, int length)
    {
      return GetTimeSpanValue(value, offset, length);
    }

    public virtual decimal GetDecimal(byte[] value, int offset, int length)
    {
      return decimal.Parse(GetRawText(value, offset, length), NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    public virtual decimal GetNumericDecimal(byte[] value, int offset, int length)
    {
      return GetDecimal(value, offset, length);
    }

    public virtual double GetDouble(byte[] value, int offset, int length)
    {
      return GetDoubleValue(value, offset, length);
    }

    public virtual float GetFloat(byte[] value, int offset, int length)
    {
      return GetFloatValue(value, offset, length);
    }

    public virtual short GetInt16(byte[] value, int offset, int length)
    {
      return GetInt16Value(value, offset, length);
    }

    public virtual int GetInt32(byte[] value, int offset, int length)
    {
      return GetInt32Value(value, offset, length);
    }

    public virtual long GetInt64(byte[] value, int offset, int length)
    {
      return GetInt64Value(value, offset, length);
    }

    public virtual string GetString(byte[] value, int offset, int length)
    {
      return GetRawString(value, offset, length);
    }

    public virtual byte[] GetBytes(byte[] bytes, int offset, int length)
    {
      return GetBytesValue(bytes, offset, length);
    }

    /// <summary>The value that the column's DbType stands for (DBNull for a null buffer or a length of -1).</summary>
    public virtual object GetValue(byte[] bytes, int offset, int length)
    {
      if (bytes == null || length == -1)
        return DBNull.Value;
      switch (dbType)
      {
        case DbType.Boolean: return GetBoolean(bytes, offset, length);
        case DbType.Byte: return GetByte(bytes, offset, length);
        case DbType.Int16: return GetInt16(bytes, offset, length);
        case DbType.Int32: return GetInt32(bytes, offset, length);
        case DbType.Int64: return GetInt64(bytes, offset, length);
        case DbType.UInt16: return GetUInt16(bytes, offset, length);
        case DbType.UInt32: return GetUInt32(bytes, offset, length);
        case DbType.UInt64: return GetUInt64(bytes, offset, length);
        case DbType.Single: return GetFloat(bytes, offset, length);
        case DbType.Double: return GetDouble(bytes, offset, length);
        case DbType.Decimal:
        case DbType.Currency:
        case DbType.VarNumeric: return GetNumericDecimal(bytes, offset, length);
        case DbType.Date:
        case DbType.DateTime:
        case DbType.DateTime2: return GetDateTime(bytes, offset, length);
        case DbType.Time: return GetTimeSpan(bytes, offset, length);
        case DbType.Guid: return GetGuid(bytes, offset, length);
        case DbType.Binary: return GetBytes(bytes, offset, length);
        case DbType.StringFixedLength:
        case DbType.AnsiStringFixedLength:
          return length == 1 ? (object)GetCharValue(bytes, offset, length) : GetString(bytes, offset, length);
        default: return GetString(bytes, offset, length);
      }
    }

    /// <summary>A one-character value.</summary>
    public char GetChar(byte[] bytes, int offset, int length)
    {
      return GetCharValue(bytes, offset, length);
    }

    /// <summary>A value read as a byte (the provider's binary reader reads its integer types and narrows them).</summary>
    public virtual byte ReadByteValue(byte[] bytes, int offset, int length)
    {
      return GetByte(bytes, offset, length);
    }

    /// <summary>A numeric value (the provider's binary reader reads the server's own numeric layout).</summary>
    protected virtual decimal ReadNumeric(byte[] bytes, int offset, int length)
    {
      return GetDecimal(bytes, offset, length);
    }

    /// <summary>A float8 in text form (with the server's Infinity, -Infinity and NaN).</summary>
    protected double PgDouble(byte[] bytes, int offset, int count)
    {
      string text = GetRawText(bytes, offset, count).Trim();
      switch (text)
      {
        case "Infinity": return double.PositiveInfinity;
        case "-Infinity": return double.NegativeInfinity;
        case "NaN": return double.NaN;
        default: return double.Parse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
      }
    }

    /// <summary>A float4 in text form.</summary>
    protected float PgSingle(byte[] bytes, int offset, int count)
    {
      return (float)PgDouble(bytes, offset, count);
    }

    /// <summary>An int4 in text form.</summary>
    protected int PgInt32(byte[] bytes, int offset, int count)
    {
      return int.Parse(GetRawText(bytes, offset, count).Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>A numeric in text form; money text drops its currency sign and group separators first.</summary>
    protected decimal ParseDecimal(byte[] bytes, int offset, int count, bool money)
    {
      string text = GetRawText(bytes, offset, count).Trim();
      if (money)
      {
        System.Text.StringBuilder digits = new System.Text.StringBuilder();
        foreach (char c in text)
          if (char.IsDigit(c) || c == '.' || c == '-')
            digits.Append(c);
        text = digits.ToString();
      }
      return decimal.Parse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
    }

    protected abstract DateTime GetDateTimeValue(byte[] bytes, int offset, int count);
    protected abstract TimeSpan GetTimeSpanValue(byte[] bytes, int offset, int count);
    protected abstract string GetRawString(byte[] bytes, int offset, int count);
    protected abstract bool GetBooleanValue(byte[] bytes, int offset, int count);
    protected abstract Guid GetGuid(byte[] bytes, int offset, int count);
    protected abstract byte[] GetBytesValue(byte[] bytes, int offset, int length);
    protected abstract byte GetByte(byte[] bytes, int offset, int count);
    protected abstract double GetDoubleValue(byte[] value, int offset, int length);
    protected abstract float GetFloatValue(byte[] value, int offset, int length);
    protected abstract ulong GetUInt64(byte[] bytes, int offset, int count);
    protected abstract long GetInt64Value(byte[] bytes, int offset, int count);
    protected abstract uint GetUInt32(byte[] bytes, int offset, int count);
    protected abstract int GetInt32Value(byte[] bytes, int offset, int count);
    protected abstract ushort GetUInt16(byte[] bytes, int offset, int count);
    protected abstract short GetInt16Value(byte[] bytes, int offset, int count);
    protected abstract char GetCharValue(byte[] bytes, int offset, int count);
    protected abstract string GetRawText(byte[] bytes, int offset, int count);
  }
}
