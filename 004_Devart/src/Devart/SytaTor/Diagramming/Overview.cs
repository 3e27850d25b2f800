/*
 * Applies the skin to the overview add-in: the response pen takes the normal highlight color, and
 * the fill takes the light highlight color at alpha 0x33.
 */
using System.Drawing;
using Devart.Diagram;
using Devart.Diagram.Overview;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.Diagramming
{
  internal class Overview : OverviewAddIn, ISkinable
  {
    public void UpdateVisualStyle(IVisualStyleService visualStyle)
    {
      OverviewDiagram.ViewService.Palette.OverviewResponsePen.Color = visualStyle.GetColor(SkinColors.HighlightNormal);
      OverviewDiagram.ViewService.Palette.OverviewResponseColor = Color.FromArgb(0x33, visualStyle.GetColor(SkinColors.HighlightLight));
    }
  }
}
