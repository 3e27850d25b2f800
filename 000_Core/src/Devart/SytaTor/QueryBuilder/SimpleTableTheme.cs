using System.Drawing;
using Devart.Diagram;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// The theme of a table's box on the query diagram (no file held it; written from SimpleTableController, which reads
  /// it by the table's source type from the diagram's IDiagramTheme): the header in the colours of the column skins
  /// (QueryBuilderDiagramSkin), a caption line under the name, the columns' panel a shade lighter.
  /// </summary>
  internal class SimpleTableTheme : DiagramThemeElement
  {
    public bool UseCaption => true;
    public Dimension RoundRadius => new Dimension(4.0);
    public Font HeaderFont => Font;
    public Font CaptionFont => TitleFont;
    public Font ColumnFont => VisualStyleConstants.FontUI;
    public Color HeaderColor => TableBackColor;
    public Color BorderColor => TableBorderColor;
    public float BorderWidth => TableBorderWidth;

    public override void UpdateVisualStyle(IVisualStyleService visualStyleService)
    {
      var hsl = new HslColor(visualStyleService.GetColor(SkinColors.TabButtonSelectedBackColor));
      BackColor = hsl.ToColor();
      hsl.Luminosity = hsl.Luminosity * (visualStyleService.IsDark ? 1.10f : 1.05f);
      TableBackColor = hsl.ToColor();
      TableForeColor = ForeColor = visualStyleService.GetColor(SkinColors.ControlNoFocusForecolor);
      TableBorderColor = visualStyleService.GetColor(SkinColors.AccentBorder);
      TableBorderWidth = 2f;
    }
  }
}
