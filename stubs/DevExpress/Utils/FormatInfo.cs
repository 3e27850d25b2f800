// Stand-in for DevExpress.Utils.FormatInfo and FormatType: how an editor formats its value for display and edit.
using System;

namespace DevExpress.Utils
{
  public enum FormatType
  {
    None,
    Numeric,
    DateTime,
    Custom
  }

  public class FormatInfo
  {
    public FormatType FormatType { get; set; }

    public IFormatProvider Format { get; set; }

    public string FormatString { get; set; }

    /// <summary>
    /// The value as text: a number (Numeric) or a date (DateTime) in the format string, any other value, or
    /// one of another kind, as it writes itself.
    /// </summary>
    public string GetDisplayText(object value)
    {
      if (value == null || value is DBNull)
        return string.Empty;
      IFormattable formattable = value as IFormattable;
      bool applies = FormatType == FormatType.Numeric ? IsNumber(value) : FormatType == FormatType.DateTime ? value is DateTime : FormatType == FormatType.Custom;
      if (applies && formattable != null && !string.IsNullOrEmpty(FormatString))
        return formattable.ToString(FormatString, Format ?? System.Globalization.CultureInfo.CurrentCulture);
      return Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
    }

    private static bool IsNumber(object value)
    {
      switch (Type.GetTypeCode(value.GetType()))
      {
        case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32: case TypeCode.UInt32:
        case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
          return true;
        default:
          return false;
      }
    }
  }
}
