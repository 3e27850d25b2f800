/*
 * Draws a skinned collapse button. Skin reads colors from the view's IDiagramSkin service.
 * DrawBackground fills and outlines a rectangle inset by one pixel, and DrawGlyph fills a triangle
 * whose direction follows IsCollapsed. Both use the highlight colors whenever HighlightState is
 * not None. Both save and restore the Graphics state, so their antialiasing and transforms do not
 * carry over to later drawing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Diagram;
using System.Windows.Forms;

namespace Devart.SytaTor.Diagramming
{
  internal class CollapseButtonShape : Devart.Diagram.CollapseButtonShape
  {
    public CollapseButtonShape(ViewService viewService, Controller controller)
      : base(viewService, controller)
    {
    }

    /// <summary>
    /// Looked up on every access, so nothing is cached between paints.
    /// </summary>
    protected CollapseButtonSkin Skin
    {
      get
      {
        return viewService.GetService<IDiagramSkin>().CollapseButtonSkin;
      }
    }

    protected override void DrawBackground(GdiCanvas canvas, PointF drawLocation, SizeF drawSize)
    {
      // One pixel expressed in drawing units through MeasureConverter.
      var borderThick = new SizeD(1.0, 1.0, MeasurementUnits.PixelUnit).ToSizeF(MeasureConverter);
      // Inset by half a border on the top and left and shrunk by a full border, so a one-unit
      // stroke along it stays inside drawSize; at (0,0) with size 15x15 this gives (0.5,0.5) with
      // size 14x14.
      var fillBorderRect = new RectangleF(
        drawLocation.X + borderThick.Width / 2.0f,
        drawLocation.Y + borderThick.Width / 2.0f,
        drawSize.Width - borderThick.Width,
        drawSize.Height - borderThick.Height);

      var backColor = Skin.BackColor;
      var borderColor = Skin.BorderColor;
      var foreColor = Skin.ForeColor;

      if (HighlightState != HighlightState.None)
      {
        backColor = Skin.BackColorHighlight;
        borderColor = Skin.BorderColorHightLight;
        foreColor = Skin.ForeColorHightlight;
      }
      // The state is saved before SmoothingMode changes so that finally reverts it even if a fill
      // or draw throws.
      var state = canvas.UsedGraphics.Save();
      canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
      try
      {
        canvas.UsedGraphics.FillRectangle(
          DiagramPalette.GetSolidBrush(backColor),
          fillBorderRect);
        canvas.UsedGraphics.DrawRectangle(viewService.Palette.GetCenterPenPx(borderColor), fillBorderRect.X, fillBorderRect.Y, fillBorderRect.Width, fillBorderRect.Height);

      }
      finally
      {
        canvas.UsedGraphics.Restore(state);
      }
    }

    protected override void DrawGlyph(GdiCanvas canvas, PointF drawLocation, SizeF drawSize)
    {
      var borderThick = new SizeD(1.0, 1.0, MeasurementUnits.PixelUnit).ToSizeF(MeasureConverter);
      var borderThickness = borderThick.Height;
      // Triangle height is a quarter of the button height plus a quarter of that: at height 15
      // these are 3.75, 0.9375 and 4.6875, so the triangle is 9.375 wide.
      var glyphSize = drawSize.Height / 2.0f / 2.0f;
      var glyphMiddleSize = glyphSize / 2.0f / 2.0f;
      var glyphDrawSize = glyphSize + glyphMiddleSize;

      var path = new GraphicsPath();
      var glyphColor = HighlightState != HighlightState.None ? Skin.ForeColorHightlight : Skin.ForeColor;

      var state = canvas.UsedGraphics.Save();
      try
      {
        canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
        // These offsets center the triangle in drawSize; for 15x15, x = 2.8125 and y = 5.15625.
        var x = (drawSize.Width - 2.0f * glyphDrawSize) / 2.0f;
        var y = (drawSize.Height - glyphDrawSize) / 2.0f;
        path.StartFigure();
        if (IsCollapsed == false)
        {
          // Expanded case: a triangle pointing up, with its base on the bottom edge of drawSize
          // and its apex glyphDrawSize above it.
          path.AddLines(new PointF[]
                        {
                          new PointF(0, drawSize.Height), new PointF(glyphDrawSize, drawSize.Height - glyphDrawSize),
                          new PointF(2.0f * glyphDrawSize, drawSize.Height)
                        });
          // This triangle spans y 10.3125 to 15 at height 15, so shifting by -5.15625 moves it to
          // 5.15625 to 9.84375, which is centered.
          y = -y;
        }
        else
        {
          // Collapsed case: a triangle pointing down from the top edge; the positive y moves it
          // into the same centered band.
          path.AddLines(new PointF[]
                        {
                          new PointF(0, 0), new PointF(glyphDrawSize, glyphDrawSize),
                          new PointF(2.0f * glyphDrawSize, 0)
                        });
        }
        path.CloseFigure();
        canvas.UsedGraphics.TranslateTransform(drawLocation.X + x, drawLocation.Y + y);
        var glyphBrush = DiagramPalette.GetSolidBrush(glyphColor);
        canvas.UsedGraphics.FillPath(glyphBrush, path);
      }
      finally
      {
        canvas.UsedGraphics.Restore(state);
        path.Dispose();
      }
    }
  }
}
