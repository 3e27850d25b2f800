using System;
using System.Data;
using System.Globalization;

namespace Devart.Data
{
  /// <summary>
  /// Converter of Int64 columns (ConverterRegistry): converts to a long first (text with the
  /// invariant culture), and every other numeric target converts from that long.
  /// </summary>
  internal class Int64Converter : ValueConverter
  {
    internal Int64Converter()
      : base(DbType.Int64)
    {
    }

    internal override bool ToBoolean(object value)
    {
      return ToInt64(value) != 0;
    }

    internal override byte ToByte(object value)
    {
      return Convert.ToByte(ToInt64(value));
    }

    internal override decimal ToDecimal(object value)
    {
      return Convert.ToDecimal(ToInt64(value));
    }

    internal override double ToDouble(object value)
    {
      return Convert.ToDouble(ToInt64(value));
    }

    internal override float ToSingle(object value)
    {
      return Convert.ToSingle(ToInt64(value));
    }

    internal override short ToInt16(object value)
    {
      return Convert.ToInt16(ToInt64(value));
    }

    internal override int ToInt32(object value)
    {
      return Convert.ToInt32(ToInt64(value));
    }

    internal override long ToInt64(object value)
    {
      return Convert.ToInt64(value, CultureInfo.InvariantCulture);
    }

    protected override object ParseValue(object value)
    {
      return ToInt64(value);
    }
  }
}
