using System;

namespace Devart.Shell.Common
{
  /// <summary>
  /// The scroll bar mode of a text editor (its "ScrollBars" property): which bars it shows, which
  /// it shows even when nothing is to scroll (Force*), and whether the vertical bar stands on the
  /// left (MakeLeft). The NoNca/NoFlat variants show the bar like Horz/Vert.
  /// </summary>
  [Flags]
  public enum ScrollBars
  {
    None = 0,
    Horz = 0x1,
    Vert = 0x2,
    ForceHorz = 0x4,
    ForceVert = 0x8,
    HorzNoNca = 0x10,
    HorzNoFlat = 0x20,
    VertNoFlat = 0x40,
    MakeLeft = 0x80
  }
}
