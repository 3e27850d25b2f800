/*
 * Small button shape skinned with the diagram's CollapseButtonSkin. DrawBackground paints a
 * bordered rectangle and DrawGlyph paints three dots, and both switch to the highlight colors
 * whenever HighlightState is not None. Each method saves and restores the Graphics state around
 * its drawing.
 */
using Devart.Diagram;
using Devart.SytaTor.Diagramming;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace Devart.SytaTor.QueryBuilder
{
	internal class OrderButtonShape : ButtonShapeBase
	{
		public OrderButtonShape(ViewService viewService, Controller controller)
			: base(viewService, controller)
		{
		}

		private CollapseButtonSkin Skin
		{
			get { return this.viewService.GetService<IDiagramSkin>().CollapseButtonSkin; }
		}

		protected override void DrawBackground(ICanvas canvas, PointF point, SizeF sizeF)
		{
			// One pixel converted to shape units. Insetting by half of it keeps the centered
			// 1-pixel border inside the bounds.
			SizeF border = new SizeD(1, 1, MeasurementUnits.PixelUnit).ToSizeF(MeasureConverter);
			RectangleF rectF = new RectangleF(
				point.X + border.Width / 2,
				point.Y + border.Width / 2,
				sizeF.Width - border.Width,
				sizeF.Height - border.Height);
			Color backColor = Skin.BackColor;
			Color borderColor = Skin.BorderColor;
			Color glyphColor = Skin.ForeColor;
			if (this.HighlightState != Devart.Diagram.HighlightState.None)
			{
				backColor = Skin.BackColorHighlight;
				borderColor = Skin.BorderColorHightLight;
				glyphColor = Skin.ForeColorHightlight;
			}
			GraphicsState state = canvas.UsedGraphics.Save();
			canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
			try
			{
				canvas.UsedGraphics.FillRectangle(viewService.Palette.GetSolidBrush(backColor), rectF);
				canvas.UsedGraphics.DrawRectangle(viewService.Palette.GetCenterPenPx(borderColor, 1), rectF.X, rectF.Y, rectF.Width, rectF.Height);
			}
			finally
			{
				canvas.UsedGraphics.Restore(state);
			}
		}

		protected override void DrawGlyph(ICanvas canvas, PointF point, SizeF sizeF)
		{
			SizeF border = new SizeD(1, 1, MeasurementUnits.PixelUnit).ToSizeF(MeasureConverter);
			float borderWidth = border.Height;
			// All glyph metrics come from the height. At 16, plusSize is 8, lineWidth 4 and
			// lineSize 2, so the three 2x2 squares start at x+3, x+7 and x+11, with their tops at
			// y+10.
			float plusSize = sizeF.Height / 2;
			float lineWidth = plusSize / 2;
			float lineSize = lineWidth / 2;
			float lineHalfSize = lineSize / 2;
			GraphicsState state = canvas.UsedGraphics.Save();
			try
			{
				canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
				Color glyphColor = HighlightState != Devart.Diagram.HighlightState.None ? Skin.ForeColorHightlight : Skin.ForeColor;

				RectangleF rec = new RectangleF(-lineHalfSize, 0, lineSize, lineSize);
				canvas.UsedGraphics.TranslateTransform(point.X + plusSize, point.Y + plusSize + lineSize);
				// Unlike the palette brushes, this brush is created for each paint and disposed
				// here.
				using (SolidBrush glyphBrush = new SolidBrush(glyphColor))
				{
					canvas.UsedGraphics.FillRectangle(glyphBrush, rec);
					canvas.UsedGraphics.TranslateTransform(-lineWidth, 0f);
					canvas.UsedGraphics.FillRectangle(glyphBrush, rec);
					canvas.UsedGraphics.TranslateTransform(plusSize, 0f);
					canvas.UsedGraphics.FillRectangle(glyphBrush, rec);
				}
			}
			finally
			{
				canvas.UsedGraphics.Restore(state);
			}
		}
	}
}
