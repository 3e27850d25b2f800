using System.Drawing;

namespace Devart.SytaTor
{
  /// <summary>
  /// Converts the colours of the option groups to and from their saved text: a colour's name
  /// ("LightYellow", "ControlText") or its components, as the framework's colour converter reads them.
  /// </summary>
  public class ColorDataConvertor : ColorConverter
  {
  }
}
