using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// The shell's visual style: the skin in use, whether it is dark, and its colors.
  /// </summary>
  public interface IVisualStyleService
  {
    VisualStyle Style { get; }

    bool IsDark { get; }

    Color GetColor(SkinColors color);

    event EventHandler StyleChanged;
  }
}
