using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// The unit a ruler's scale is divided in (RulerControl.GetUnit/SetUnit; the page list's
  /// BorderStyle, which it calls RulerUnits): Standard divides by the ruler's default spacing,
  /// Inche and Centimeter by the display's resolution.
  /// </summary>
  internal enum ValueSplit
  {
    Standard,
    Inche,
    Centimeter
  }
}
