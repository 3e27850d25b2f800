// Stand-in for DevExpress.Utils.Design.ISvgPaletteProvider: maps a colour named in an SVG image to the
// colour a skin paints it with.
using System.Drawing;

namespace DevExpress.Utils.Design
{
  public interface ISvgPaletteProvider
  {
    Color GetColor(Color color);
  }
}
