/*
 * Paints a rounded panel whose border is stroked separately. InternalPaint lets the base fill the
 * body without a pen. It then strokes ShapePath with the optional BorderBackPen first and the
 * given pen on top, with antialiasing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Diagram;

namespace Devart.SytaTor.Diagramming
{
  internal class DashedBorderPanelShape : RoundRectPanelShape
  {
    /// <summary>
    /// An optional pen drawn under the main border; null means there is no under-stroke. This class
    /// never disposes it.
    /// </summary>
    private Pen borderBackPen;

    public DashedBorderPanelShape(ViewService viewService, Controller controller)
      : this(viewService, Response.None, controller)
    {
    }

    public DashedBorderPanelShape(ViewService viewService, Response response, Controller controller)
      : base(viewService, response, controller)
    {
    }

    public Pen BorderBackPen
    {
      get
      {
        return borderBackPen;
      }
      set
      {
        borderBackPen = value;
      }
    }

    protected override void InternalPaint(GdiCanvas canvas, Brush paintBrush, Pen paintPen)
    {
      // The pen is withheld from the base call, and the border is drawn below only when a pen was
      // supplied.
      base.InternalPaint(canvas, paintBrush, null);
      if (paintPen != null)
      {
        // The state is saved so that the quality settings are reverted even if a draw throws.
        var state = canvas.UsedGraphics.Save();
        try
        {
          canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
          canvas.UsedGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
          canvas.UsedGraphics.CompositingQuality = CompositingQuality.HighQuality;
          if (borderBackPen != null)
          {
            DrawHelper.SafeDrawPath(canvas, borderBackPen, ShapePath);
          }
          DrawHelper.SafeDrawPath(canvas, paintPen, ShapePath);
        }
        finally
        {
          canvas.UsedGraphics.Restore(state);
        }
      }      
    }
  }
}
