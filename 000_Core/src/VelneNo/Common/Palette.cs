using System.Drawing;

namespace VelneNo.Common
{
  /// <summary>
  /// The editor's default colours, taken from the system scheme: i (and WindowTextColor,
  /// DefaultForeColor) is the text colour that styles and printers start from, h the window
  /// background (suggestion form, printer background), HighlightColor the selection.
  /// </summary>
  internal static class Palette
  {
    public static Color i
    {
      get { return SystemColors.WindowText; }
    }

    public static Color h
    {
      get { return SystemColors.Window; }
    }

    public static Color WindowTextColor
    {
      get { return SystemColors.WindowText; }
    }

    public static Color DefaultForeColor
    {
      get { return SystemColors.WindowText; }
    }

    public static Color HighlightColor
    {
      get { return SystemColors.Highlight; }
    }
  }
}
