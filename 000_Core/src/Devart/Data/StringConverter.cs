using System;
using System.Data;
using System.Globalization;

namespace Devart.Data
{
  /// <summary>
  /// Converter of text columns (ConverterRegistry: String and StringFixedLength): the value
  /// stays text, and each typed getter parses the text with the invariant culture.
  /// </summary>
  internal class StringConverter : ValueConverter
  {
    internal StringConverter()
      : base(DbType.String)
    {
    }

    internal override bool ToBoolean(object value)
    {
      string text = ToText(value).Trim();
      // "1" and "0" read as true and false besides the words.
      if (text == "1")
        return true;
      if (text == "0")
        return false;
      return bool.Parse(text);
    }

    internal override byte ToByte(object value)
    {
      return byte.Parse(ToText(value), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    internal override char ToChar(object value)
    {
      string text = ToText(value);
      if (text.Length == 0)
        throw new FormatException();
      return text[0];
    }

    internal override DateTime ToDateTime(object value)
    {
      return DateTime.Parse(ToText(value), CultureInfo.InvariantCulture);
    }

    internal override decimal ToDecimal(object value)
    {
      return decimal.Parse(ToText(value), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
    }

    internal override double ToDouble(object value)
    {
      return double.Parse(ToText(value), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
    }

    internal override float ToSingle(object value)
    {
      return float.Parse(ToText(value), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
    }

    internal override Guid ToGuid(object value)
    {
      return new Guid(ToText(value));
    }

    internal override short ToInt16(object value)
    {
      return short.Parse(ToText(value), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    internal override int ToInt32(object value)
    {
      return int.Parse(ToText(value), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    internal override long ToInt64(object value)
    {
      return long.Parse(ToText(value), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    internal override string ToText(object value)
    {
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    protected override object ParseValue(object value)
    {
      return ToText(value);
    }
  }
}
