/*
 * Draws a small edit button. Its background is a rectangle filled and bordered with the
 * collapse-button skin colours, which switch to the highlight colours whenever the shape is not
 * unhighlighted. Its glyph is three dots in a row. Both draw methods save the graphics state first
 * and restore it in a finally block, so their smoothing and transform changes never leak into
 * later drawing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Devart.Diagram;
using Devart.SytaTor.Diagramming;

namespace Devart.SytaTor.QueryBuilder
{
    internal class SQEditButtonShape : ButtonShapeBase
    {
        public SQEditButtonShape(ViewService viewService, Controller controller)
            : base(viewService, controller)
		{
		}

		private CollapseButtonSkin Skin
		{
            get { return ((IDiagramSkin)viewService.GetService<IDiagramSkin>()).CollapseButtonSkin; }
		}

		protected override void DrawBackground(GdiCanvas canvas, PointF drawLocation, SizeF drawSize)
		{
			// One pixel is converted to drawing units, and the rectangle is inset by half of it.
			// This keeps the 1 px centred border stroke inside the drawn area instead of clipping
			// it at the edges.
			SizeF pixelSize = new SizeD(1, 1, MeasurementUnits.PixelUnit).ToSizeF(MeasureConverter);

			RectangleF bounds = new RectangleF(drawLocation.X + pixelSize.Width / 2, drawLocation.Y + pixelSize.Width / 2,
			                                   drawSize.Width - pixelSize.Width, drawSize.Height - pixelSize.Height);

            Color fillColor = Skin.BackColor;
			Color borderColor = Skin.BorderColor;

			if (HighlightState != HighlightState.Unhighlight)
			{
				fillColor = Skin.BackColorHighlight;
				borderColor = Skin.BorderColorHightLight;
			}

			GraphicsState saveState = canvas.UsedGraphics.Save();
			canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;

			try
			{
				canvas.UsedGraphics.FillRectangle(DiagramPalette.GetSolidBrush(fillColor), bounds);
				canvas.UsedGraphics.DrawRectangle(this.viewService.Palette.GetCenterPenPx(borderColor, 1f), bounds.X, bounds.Y, bounds.Width, bounds.Height);
			}
			finally
			{
				canvas.UsedGraphics.Restore(saveState);
				canvas.UsedGraphics.SmoothingMode = SmoothingMode.None;
			}
		}

		protected override void DrawGlyph(GdiCanvas canvas, PointF drawLocation, SizeF drawSize)
		{
			// Everything scales from the height. For a height of 16, shapeHeight is 8, lineLength
			// is 4, dotHeight is 2 and delta is 1, so each dot is a 2×2 square centred on the
			// current origin.
			float shapeHeight = drawSize.Height / 2;
            float lineLength = shapeHeight / 2;
            float dotHeight = lineLength / 2;
            float delta = dotHeight / 2;

			GraphicsState saveState = canvas.UsedGraphics.Save();

			try
			{
				canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;

                var curColor = HighlightState != HighlightState.Unhighlight ? this.Skin.ForeColorHightlight : this.Skin.ForeColor;

                RectangleF pt = new RectangleF(-delta, 0f, dotHeight, dotHeight);

				// The origin moves to the horizontal centre for a square button, just below the
				// vertical middle. The first dot is drawn there.
				canvas.UsedGraphics.TranslateTransform(drawLocation.X + shapeHeight, drawLocation.Y + shapeHeight + dotHeight);

                using (SolidBrush br = new SolidBrush(curColor))
				{
					canvas.UsedGraphics.FillRectangle(br, pt);

                    // Translations add up: moving by -lineLength and then by +shapeHeight puts the
                    // third dot lineLength to the right of the centre, mirroring the second dot.
                    canvas.UsedGraphics.TranslateTransform(-lineLength, 0f);
					canvas.UsedGraphics.FillRectangle(br, pt);

                    canvas.UsedGraphics.TranslateTransform(shapeHeight, 0f);
					canvas.UsedGraphics.FillRectangle(br, pt);
				}
			}
			finally
			{
				canvas.UsedGraphics.Restore(saveState);
			}
		}
    }
}
