using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// The shell's visual style: the skin in use, whether it is dark, and its colors.
  /// </summary>
  [Guid("26EE3C38-E4A2-4084-B83B-C89C283679D8")]
  public interface IVisualStyleService
  {
    VisualStyle Style { get; }

    bool IsDark { get; }

    Color GetColor(SkinColors color);

    event EventHandler StyleChanged;
  }
}
