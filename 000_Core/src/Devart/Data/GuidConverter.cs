using System;
using System.Data;

namespace Devart.Data
{
  /// <summary>
  /// Converter of Guid columns (ConverterRegistry): a Guid stays as it is, 16 bytes and text
  /// become a Guid; the text form is the Guid's default form.
  /// </summary>
  internal class GuidConverter : ValueConverter
  {
    internal GuidConverter()
      : base(DbType.Guid)
    {
    }

    internal override Guid ToGuid(object value)
    {
      if (value is Guid)
        return (Guid)value;
      byte[] bytes = value as byte[];
      if (bytes != null)
        return new Guid(bytes);
      return new Guid(Convert.ToString(value).Trim());
    }

    internal override string ToText(object value)
    {
      return ToGuid(value).ToString();
    }

    protected override object ParseValue(object value)
    {
      return ToGuid(value);
    }
  }
}
