/*
 * Keeps the local CollapseButtonShape background and colors and replaces only the glyph. DrawGlyph
 * fills a right-pointing triangle when collapsed, and a right-angled triangle in the lower right
 * when expanded. Every glyph size comes from halving the button height again and again.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Diagram;

namespace Devart.SytaTor.Diagramming
{
  internal class CollapseCrossShape : CollapseButtonShape
  {
    public CollapseCrossShape(ViewService viewService, Controller controller)
      : base(viewService, controller)
    {
    }

    protected override void DrawGlyph(GdiCanvas canvas, PointF drawLocation, SizeF drawSize)
    {
      var borderThick = new SizeD(1.0, 1.0, MeasurementUnits.PixelUnit).ToSizeF(MeasureConverter);
      var borderThickness = borderThick.Height;
      // Each size is half of the one before: at height 11 they are 5.5, 2.75, 1.375 and 0.6875.
      var glyphSize = drawSize.Height / 2.0f;
      var glyphMiddleSize = glyphSize / 2.0f;
      var glyphInnerSize = glyphMiddleSize / 2.0f;
      var glyphInnerSmallSize = glyphInnerSize / 2.0f;
      var glyphColor = HighlightState != HighlightState.None ? Skin.ForeColorHightlight : Skin.ForeColor;

      var state = canvas.UsedGraphics.Save();
      GraphicsPath path = null;
      try
      {
        canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
        var glyphDrawSize = glyphMiddleSize + glyphInnerSmallSize;
        var x = (drawSize.Width - 2.0f * glyphDrawSize) / 2.0f;
        var y = (drawSize.Height - glyphDrawSize) / 2.0f;
        path = new GraphicsPath();
        if (IsCollapsed)
        {
          // At height 11 this is a vertical edge at x 3.4375, running from y 1.375 to 9.625, with
          // its tip at (7.5625, 5.5): a triangle pointing right on the middle row.
          path.AddLines(new PointF[]
                        {
                          new PointF(glyphMiddleSize + glyphInnerSmallSize,
                                     glyphInnerSize),
                          new PointF(glyphMiddleSize + glyphInnerSmallSize,
                                     drawSize.Height - glyphInnerSize),
                          new PointF(glyphSize + glyphInnerSize + glyphInnerSmallSize,
                                     glyphSize)
                        });
        }
        else
        {
          // The legs run along the bottom and the right, inset by glyphMiddleSize; at 11 units the
          // corners are (2.75, 8.25), (8.25, 8.25) and (8.25, 2.75). Both axes use
          // drawSize.Height, so the layout fits square buttons such as the 11 by 11 one.
          path.AddLines(new PointF[]
                        {
                          new PointF(glyphMiddleSize,
                                     drawSize.Height - glyphMiddleSize),
                          new PointF(drawSize.Height - glyphMiddleSize,
                                     drawSize.Height - glyphMiddleSize),
                          new PointF(drawSize.Height - glyphMiddleSize,
                                     glyphMiddleSize)
                        });
        }
        path.CloseFigure();
        // The points are relative to the button's corner, so translating by drawLocation alone
        // positions them.
        canvas.UsedGraphics.TranslateTransform(drawLocation.X,
                                               drawLocation.Y);
        canvas.UsedGraphics.FillPath(DiagramPalette.GetSolidBrush(glyphColor), path);
      }
      finally
      {
        canvas.UsedGraphics.Restore(state);
        // path starts out null so that finally disposes it only if it was created.
        if (path != null)
          path.Dispose();
      }
    }
  }
}
