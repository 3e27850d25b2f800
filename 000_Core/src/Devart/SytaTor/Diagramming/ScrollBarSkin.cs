using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor.Diagramming
{
  /// <summary>
  /// The colours of the scroll bars inside the query diagram's tables (the bar, its arrows plain, highlighted and
  /// pressed), read from the current visual style by Update.
  /// </summary>
  public class ScrollBarSkin
  {
    public Color BackColor { get; private set; }

    public Color ScrollColor { get; private set; }

    public Color ScrollColorHighlight { get; private set; }

    public Color ButtonForeColor { get; private set; }

    public Color ButtonForeColorHightlight { get; private set; }

    public Color ButtonForeColorPressed { get; private set; }

    public void Update()
    {
      IVisualStyleService service = ServiceManager.GetService<IVisualStyleService>();
      BackColor = service.GetColor(SkinColors.ToolWindowBackground);
      ScrollColor = service.GetColor(SkinColors.ControlsBorderColor);
      ScrollColorHighlight = service.GetColor(SkinColors.GlyphsHighlightColor);
      ButtonForeColor = service.GetColor(SkinColors.ToolWindowText);
      ButtonForeColorHightlight = service.GetColor(SkinColors.GlyphsHighlightColor);
      ButtonForeColorPressed = service.GetColor(SkinColors.CommonHighlightColor);
    }
  }
}
