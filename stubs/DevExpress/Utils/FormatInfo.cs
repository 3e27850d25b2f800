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
  }
}
