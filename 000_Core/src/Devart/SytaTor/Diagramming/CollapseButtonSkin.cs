using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor.Diagramming
{
  /// <summary>
  /// The colours of the collapse, order and subquery buttons of the query diagram's tables, plain and highlighted, read from the
  /// current visual style by Update (the diagram's skin calls it when the style changes).
  /// </summary>
  public class CollapseButtonSkin
  {
    public Color BackColor { get; private set; }

    public Color ForeColor { get; private set; }

    public Color BorderColor { get; private set; }

    public Color BackColorHighlight { get; private set; }

    public Color ForeColorHightlight { get; private set; }

    public Color BorderColorHightLight { get; private set; }

    public void Update()
    {
      IVisualStyleService service = ServiceManager.GetService<IVisualStyleService>();
      BackColor = service.GetColor(SkinColors.CommonWindowColor);
      ForeColor = service.GetColor(SkinColors.CommonWindowTextColor);
      BorderColor = service.GetColor(SkinColors.ControlsBorderColor);
      BackColorHighlight = service.GetColor(SkinColors.CommonHighlightColor);
      ForeColorHightlight = service.GetColor(SkinColors.CommonHighlightTextColor);
      BorderColorHightLight = service.GetColor(SkinColors.GlyphsHighlightColor);
    }
  }
}
