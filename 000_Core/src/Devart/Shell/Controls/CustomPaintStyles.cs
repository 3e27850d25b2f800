using System;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// Names of the shell's own paint styles for tab controls and tabbed views: tabs drawn without
  /// borders, or with the top border only. Views given one of these names draw without a skin.
  /// </summary>
  public static class CustomPaintStyles
  {
    public const string NoBordersTabPaintStyle = "NoBordersTabPaintStyle";
    public const string TopBorderTabPaintStyle = "TopBorderTabPaintStyle";

    public static bool IsCustomPaintStyle(string paintStyleName)
    {
      return string.Equals(paintStyleName, NoBordersTabPaintStyle, StringComparison.Ordinal)
        || string.Equals(paintStyleName, TopBorderTabPaintStyle, StringComparison.Ordinal);
    }
  }
}
