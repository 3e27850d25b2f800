// Stand-in for the DevExpress XtraBars link painters (BarLinkPainter, BarStaticLinkPainter): they belong to a paint style
// and draw a link's caption in the bounds given; the links here are drawn by their tool strip items.
using System.Drawing;
using DevExpress.XtraBars.Styles;

namespace DevExpress.XtraBars.Painters
{
  public class BarLinkPainter
  {
    public BarLinkPainter(BarManagerPaintStyle paintStyle)
    {
      PaintStyle = paintStyle;
    }

    public BarManagerPaintStyle PaintStyle { get; private set; }

    /// <summary>Draws the link's caption, trimmed to the bounds.</summary>
    public virtual void DrawCaption(Graphics g, BarItemLink link, Font font, Color color, Rectangle bounds)
    {
      using (SolidBrush brush = new SolidBrush(color))
      using (StringFormat format = (StringFormat)PaintStyle.DrawParameters.LinkCaptionStringFormat.Clone())
      {
        format.Trimming = StringTrimming.EllipsisCharacter;
        g.DrawString(link.Caption ?? string.Empty, font, brush, bounds, format);
      }
    }
  }

  public class BarStaticLinkPainter : BarLinkPainter
  {
    public BarStaticLinkPainter(BarManagerPaintStyle paintStyle) : base(paintStyle)
    {
    }
  }
}
