using System.IO;

namespace Devart.Shell
{
  /// <summary>
  /// Supplies the XML of a built-in shortcut scheme; the scheme names the implementing type and
  /// creates it to read its default bindings.
  /// </summary>
  public interface IShortcutSchemeComponent
  {
    Stream GetScheme();
  }
}
