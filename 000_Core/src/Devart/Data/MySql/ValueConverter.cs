using System;
using System.Data;
using System.Globalization;
using System.Text;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The base of the MySQL value converters (MySqlValueReader): reads a value from a row's bytes
  /// as it stands there (TargetType: text for the text protocol, AnsiString; a little-endian
  /// number of its width, a binary value, or text of the column's encoding for the binary
  /// protocol) and gives it as the type that is asked for.
  /// </summary>
  internal abstract class ValueConverter
  {
    private readonly DbType targetType;
    protected readonly Encoding _stringEncoding;

    protected ValueConverter(DbType targetType, Encoding stringEncoding)
    {
      this.targetType = targetType;
      _stringEncoding = stringEncoding ?? Encoding.UTF8;
    }

    /// <summary>How the value stands in the row's bytes.</summary>
    public DbType TargetType
    {
      get { return targetType; }
    }

    public DbType TargetVarType
    {
      get { return targetType; }
    }

    /// <summary>The framework type of a value as it stands in the row's bytes.</summary>
    public Type GetTargetType()
    {
      switch (targetType)
      {
        case DbType.Byte: return typeof(byte);
        case DbType.SByte: return typeof(sbyte);
        case DbType.Int16: return typeof(short);
        case DbType.UInt16: return typeof(ushort);
        case DbType.Int32: return typeof(int);
        case DbType.UInt32: return typeof(uint);
        case DbType.Int64: return typeof(long);
        case DbType.UInt64: return typeof(ulong);
        case DbType.Single: return typeof(float);
        case DbType.Double: return typeof(double);
        case DbType.Decimal: return typeof(decimal);
        case DbType.Date:
        case DbType.DateTime: return typeof(DateTime);
        case DbType.Time: return typeof(TimeSpan);
        case DbType.Guid: return typeof(Guid);
        case DbType.Binary: return typeof(byte[]);
        default: return typeof(string);
      }
    }

    public string GetDataTypeName()
    {
      return targetType.ToString();
    }

    private bool IsText
    {
      get
      {
        return targetType == DbType.AnsiString || targetType == DbType.String || targetType == DbType.AnsiStringFixedLength
          || targetType == DbType.StringFixedLength || targetType == DbType.Decimal;
      }
    }

    private InvalidOperationException ConvertFailed(Type type)
    {
      return new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), GetDataTypeName(), type));
    }

    /// <summary>A decimal number written in ASCII digits (a leading sign allowed).</summary>
    protected static int ParseInt32(byte[] buffer, int offset, int length)
    {
      return (int)ParseInt64(buffer, offset, length);
    }

    protected static long ParseInt64(byte[] buffer, int offset, int length)
    {
      long value = 0;
      bool negative = false;
      int end = offset + length;
      int i = offset;
      if (i < end && (buffer[i] == '-' || buffer[i] == '+'))
        negative = buffer[i++] == '-';
      if (i == end)
        throw new FormatException(ErrorMessages.GetString("IncorrectFormat"));
      for (; i < end; i++)
      {
        byte c = buffer[i];
        if (c < '0' || c > '9')
          throw new FormatException(ErrorMessages.GetString("IncorrectFormat"));
        value = value * 10 + (c - '0');
      }
      return negative ? -value : value;
    }

    protected static ulong ParseUInt64(byte[] buffer, int offset, int length)
    {
      ulong value = 0;
      int end = offset + length;
      if (length == 0)
        throw new FormatException(ErrorMessages.GetString("IncorrectFormat"));
      for (int i = offset; i < end; i++)
      {
        byte c = buffer[i];
        if (c < '0' || c > '9')
          throw new FormatException(ErrorMessages.GetString("IncorrectFormat"));
        value = checked(value * 10 + (ulong)(c - '0'));
      }
      return value;
    }

    protected string ConvertToString(byte[] buffer, int offset, int length)
    {
      return _stringEncoding.GetString(buffer, offset, length);
    }

    protected string ConvertToStringFixedLength(byte[] buffer, int offset, int length)
    {
      return ConvertToString(buffer, offset, length).TrimEnd(' ');
    }

    protected static byte[] ConvertToByteArray(byte[] buffer, int offset, int length)
    {
      byte[] result = new byte[length];
      Buffer.BlockCopy(buffer, offset, result, 0, length);
      return result;
    }

    protected byte ConvertToByte(byte[] buffer, int offset, int length) { return IsText ? byte.Parse(ConvertToString(buffer, offset, length), CultureInfo.InvariantCulture) : buffer[offset]; }
    protected short ConvertToInt16(byte[] buffer, int offset, int length) { return IsText ? (short)ParseInt64(buffer, offset, length) : ByteReader.ReadInt16(buffer, offset); }
    protected ushort ConvertToUInt16(byte[] buffer, int offset, int length) { return IsText ? (ushort)ParseInt64(buffer, offset, length) : ByteReader.ReadUInt16(buffer, offset); }
    protected int ConvertToInt32(byte[] buffer, int offset, int length) { return IsText ? (int)ParseInt64(buffer, offset, length) : ByteReader.ReadInt32(buffer, offset); }
    protected uint ConvertToUInt32(byte[] buffer, int offset, int length) { return IsText ? (uint)ParseInt64(buffer, offset, length) : ByteReader.ReadUInt32(buffer, offset); }
    protected long ConvertToInt64(byte[] buffer, int offset, int length) { return IsText ? ParseInt64(buffer, offset, length) : ByteReader.ReadInt64(buffer, offset); }
    protected ulong ConvertToUInt64(byte[] buffer, int offset, int length) { return IsText ? ulong.Parse(ConvertToString(buffer, offset, length), CultureInfo.InvariantCulture) : ByteReader.ReadUInt64(buffer, offset); }
    protected float ConvertToSingle(byte[] buffer, int offset, int length) { return IsText ? float.Parse(ConvertToString(buffer, offset, length), NumberStyles.Float, CultureInfo.InvariantCulture) : ByteReader.ReadSingle(buffer, offset); }
    protected double ConvertToDouble(byte[] buffer, int offset, int length) { return IsText ? double.Parse(ConvertToString(buffer, offset, length), NumberStyles.Float, CultureInfo.InvariantCulture) : ByteReader.ReadDouble(buffer, offset); }
    protected decimal ConvertToDecimal(byte[] buffer, int offset, int length) { return decimal.Parse(ConvertToString(buffer, offset, length), NumberStyles.Float, CultureInfo.InvariantCulture); }

    public string GetString(byte[] buffer, int offset, int length, Encoding encoding)
    {
      return encoding.GetString(buffer, offset, length);
    }

    public string GetStringFixedLength(byte[] buffer, int offset, int length, Encoding encoding)
    {
      return encoding.GetString(buffer, offset, length).TrimEnd(' ');
    }

    /// <summary>The value as text (a number in the invariant form).</summary>
    public virtual string GetString(byte[] buffer, int offset, int length)
    {
      if (IsText || targetType == DbType.Binary)
        return ConvertToString(buffer, offset, length);
      return Convert.ToString(GetUnsignedValue(buffer, offset, length), CultureInfo.InvariantCulture);
    }

    public virtual byte[] GetBytes(byte[] buffer, int offset, int length)
    {
      return ConvertToByteArray(buffer, offset, length);
    }

    private int TargetWidth()
    {
      switch (targetType)
      {
        case DbType.Byte:
        case DbType.SByte: return 1;
        case DbType.Int16:
        case DbType.UInt16: return 2;
        case DbType.Int32:
        case DbType.UInt32: return 4;
        case DbType.Int64:
        case DbType.UInt64: return 8;
        default: return 0;
      }
    }

    /// <summary>
    /// A binary integer of the value's length (1 to 8 bytes; the target's width when the length
    /// says nothing), little-endian, sign-extended for a signed target.
    /// </summary>
    private long ReadInteger(byte[] buffer, int offset, int length)
    {
      int width = length > 0 && length <= 8 ? length : TargetWidth();
      ulong value = 0;
      for (int i = 0; i < width; i++)
        value |= (ulong)buffer[offset + i] << (8 * i);
      bool signedTarget = targetType == DbType.SByte || targetType == DbType.Int16 || targetType == DbType.Int32 || targetType == DbType.Int64;
      if (signedTarget && width < 8 && (value & (1UL << (8 * width - 1))) != 0)
        value |= ulong.MaxValue << (8 * width);
      return (long)value;
    }

    public virtual long GetInt64(byte[] buffer, int offset, int length)
    {
      if (TargetWidth() > 0)
        return ReadInteger(buffer, offset, length);
      switch (targetType)
      {
        case DbType.Single: return (long)ByteReader.ReadSingle(buffer, offset);
        case DbType.Double: return (long)ByteReader.ReadDouble(buffer, offset);
        default:
          if (IsText)
            return (long)decimal.Parse(ConvertToString(buffer, offset, length), NumberStyles.Float, CultureInfo.InvariantCulture);
          throw ConvertFailed(typeof(long));
      }
    }

    /// <summary>A binary integer of the value's own length; a number of another form through GetInt64.</summary>
    public virtual int GetInt32(byte[] buffer, int offset, int length)
    {
      return TargetWidth() > 0 ? unchecked((int)ReadInteger(buffer, offset, length)) : checked((int)GetInt64(buffer, offset, length));
    }

    public virtual short GetInt16(byte[] buffer, int offset, int length)
    {
      return TargetWidth() > 0 ? unchecked((short)ReadInteger(buffer, offset, length)) : checked((short)GetInt64(buffer, offset, length));
    }

    public byte GetUInt8(byte[] buffer, int offset, int length)
    {
      return checked((byte)GetInt64(buffer, offset, length));
    }

    public decimal GetDecimal(byte[] buffer, int offset, int length)
    {
      if (IsText)
        return ConvertToDecimal(buffer, offset, length);
      if (targetType == DbType.Single || targetType == DbType.Double)
        return (decimal)ConvertToDouble(buffer, offset, length);
      return GetInt64(buffer, offset, length);
    }

    public virtual bool GetBoolean(byte[] buffer, int offset, int length)
    {
      return GetInt64(buffer, offset, length) != 0;
    }

    public virtual DateTime GetDateTime(byte[] buffer, int offset, int length)
    {
      if (IsText)
        return DateTime.Parse(ConvertToString(buffer, offset, length), CultureInfo.InvariantCulture);
      throw ConvertFailed(typeof(DateTime));
    }

    public virtual TimeSpan GetTimeSpan(byte[] buffer, int offset, int length)
    {
      if (IsText)
        return TimeSpan.Parse(ConvertToString(buffer, offset, length), CultureInfo.InvariantCulture);
      throw ConvertFailed(typeof(TimeSpan));
    }

    protected virtual Guid GetGuid(byte[] buffer, int offset, int length)
    {
      if (length == 16 && !IsText)
        return new Guid(ConvertToByteArray(buffer, offset, length));
      return new Guid(ConvertToString(buffer, offset, length));
    }

    /// <summary>The value as the framework type it stands in the row as (text for the text protocol).</summary>
    public virtual object GetUnsignedValue(byte[] buffer, int offset, int length)
    {
      switch (targetType)
      {
        case DbType.Byte: return buffer[offset];
        case DbType.SByte: return (sbyte)buffer[offset];
        case DbType.Int16: return ByteReader.ReadInt16(buffer, offset);
        case DbType.UInt16: return ByteReader.ReadUInt16(buffer, offset);
        case DbType.Int32: return ByteReader.ReadInt32(buffer, offset);
        case DbType.UInt32: return ByteReader.ReadUInt32(buffer, offset);
        case DbType.Int64: return ByteReader.ReadInt64(buffer, offset);
        case DbType.UInt64: return ByteReader.ReadUInt64(buffer, offset);
        case DbType.Single: return ByteReader.ReadSingle(buffer, offset);
        case DbType.Double: return ByteReader.ReadDouble(buffer, offset);
        case DbType.Decimal: return ConvertToDecimal(buffer, offset, length);
        case DbType.Binary: return ConvertToByteArray(buffer, offset, length);
        case DbType.Guid: return GetGuid(buffer, offset, length);
        case DbType.Date:
        case DbType.DateTime: return GetDateTime(buffer, offset, length);
        case DbType.Time: return GetTimeSpan(buffer, offset, length);
        default: return ConvertToString(buffer, offset, length);
      }
    }
  }
}
