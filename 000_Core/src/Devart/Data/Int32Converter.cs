using System;
using System.Data;
using System.Globalization;

namespace Devart.Data
{
  /// <summary>
  /// Converter of Int32 columns (ConverterRegistry): converts to a int first (text with the
  /// invariant culture), and every other numeric target converts from that int.
  /// </summary>
  internal class Int32Converter : ValueConverter
  {
    internal Int32Converter()
      : base(DbType.Int32)
    {
    }

    internal override bool ToBoolean(object value)
    {
      return ToInt32(value) != 0;
    }

    internal override byte ToByte(object value)
    {
      return Convert.ToByte(ToInt32(value));
    }

    internal override decimal ToDecimal(object value)
    {
      return Convert.ToDecimal(ToInt32(value));
    }

    internal override double ToDouble(object value)
    {
      return Convert.ToDouble(ToInt32(value));
    }

    internal override float ToSingle(object value)
    {
      return Convert.ToSingle(ToInt32(value));
    }

    internal override short ToInt16(object value)
    {
      return Convert.ToInt16(ToInt32(value));
    }

    internal override int ToInt32(object value)
    {
      return Convert.ToInt32(value, CultureInfo.InvariantCulture);
    }

    internal override long ToInt64(object value)
    {
      return Convert.ToInt64(ToInt32(value));
    }

    protected override object ParseValue(object value)
    {
      return ToInt32(value);
    }
  }
}
