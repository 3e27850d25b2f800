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

    public string FormatString { get; set; } = string.Empty;

    public IFormatProvider Format { get; set; }

    /// <summary>The value as this format shows it.</summary>
    public string GetDisplayText(object value)
    {
      if (value == null)
        return string.Empty;
      if (FormatType == FormatType.None)
        return value.ToString();
      return string.Format(Format, "{0:" + FormatString + "}", value);
    }
  }
}
