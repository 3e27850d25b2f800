/*
 * Applies the current skin to an auto-hideable overview add-in: UpdateVisualStyle colors the
 * response frame, its translucent fill and the border, then sets the overview icon.
 */
using System.Drawing;
using Devart.Diagram;
using Devart.Diagram.Overview;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.Diagramming
{
  internal class AutoHideableOverview : AutoHideableOverviewAddIn, ISkinable
  {
    public void UpdateVisualStyle(IVisualStyleService visualStyle)
    {
      OverviewDiagram.ViewService.Palette.OverviewResponsePen.Color = visualStyle.GetColor(SkinColors.HighlightNormal);
      // Alpha 0x33 is 51 of 255, about 20% opacity, so the fill is a light tint of the highlight
      // color.
      OverviewDiagram.ViewService.Palette.OverviewResponseColor = Color.FromArgb(0x33, visualStyle.GetColor(SkinColors.HighlightLight));

      BorderColor = visualStyle.GetColor(SkinColors.HighlightNormal);

      OverviewIcon = ServiceManager.Images.GetImage(FlatShellImages.DBDiagramDiagramOverview);
    }
  }
}
