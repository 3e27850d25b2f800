using System;

namespace Devart.Shell.Common
{
  /// <summary>
  /// Which settings of a font and colour element the options page lets the user change: the
  /// fore colour, the back colour and the font style (bold, italic).
  /// </summary>
  [Flags]
  public enum TextElementControls
  {
    None = 0,
    ForeColorArray = 1,
    BackColorArray = 2,
    FontStyleArray = 4,
    AllArray = ForeColorArray | BackColorArray | FontStyleArray
  }
}
