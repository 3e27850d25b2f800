using Devart.Diagram;
using Devart.SytaTor.Diagram.Theme;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QueryBuilderSupport
{
	internal class CollapseButtonShape : ButtonShapeBase
	{
		/// <summary>
		/// Three small squares drawn on a bordered box.
		/// </summary>
		private CollapseButtonSkin Skin => viewService.GetService<IDiagramTheme>().GetElement(nrc.Tr1) as CollapseButtonSkin;

		public CollapseButtonShape(ViewService service, Controller controller)
			: base(service, controller)
		{
		}

		protected override void DrawBackground(ICanvas canvas, PointF location, SizeF size)
		{
			// The rectangle is inset by half a pixel, so the 1 px border falls on whole pixels
			// rather than being blurred.
			SizeF sizeF = new SizeD(1.0, 1.0, MeasurementUnits.PixelUnit).ToSizeF(base.MeasureConverter);
			RectangleF rectangleF = new RectangleF(location.X + sizeF.Width / 2f, location.Y + sizeF.Width / 2f, size.Width - sizeF.Width, size.Height - sizeF.Height);
			Color backColor = Skin.BackColor;
			Color borderColor = Skin.BorderColor;
			if (base.HighlightState != HighlightState.None)
			{
				backColor = Skin.BackColorHighlight;
				borderColor = Skin.BorderColorHightLight;
			}
			SmoothingMode callerSmoothingMode = canvas.UsedGraphics.SmoothingMode;
			GraphicsState gstate = canvas.UsedGraphics.Save();
			canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
			try
			{
				Brush brush = viewService.Palette.GetSolidBrush(backColor);
				canvas.UsedGraphics.FillRectangle(brush, rectangleF);
				Pen centerPenPx = viewService.Palette.GetCenterPenPx(borderColor, 1f);
				canvas.UsedGraphics.DrawRectangle(centerPenPx, rectangleF.X, rectangleF.Y, rectangleF.Width, rectangleF.Height);
			}
			finally
			{
				canvas.UsedGraphics.Restore(gstate);
				// The smoothing mode is also reset explicitly to the caller's mode after the restore.
				canvas.UsedGraphics.SmoothingMode = callerSmoothingMode;
			}
		}

		protected override void DrawGlyph(ICanvas canvas, PointF location, SizeF size)
		{
			// For height 16: squares 2 px wide, centered at x 8 and offset 4 to either side, at y
			// 10.
			float half = size.Height / 2f;
			float quarter = half / 2f;
			float eighth = quarter / 2f;
			float sixteenth = eighth / 2f;
			GraphicsState gstate = canvas.UsedGraphics.Save();
			try
			{
				canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
				Color color = (base.HighlightState != HighlightState.None) ? Skin.ForeColorHightlight : Skin.ForeColor;
				// A square of width eighth starting at minus sixteenth is centered on the current
				// origin.
				RectangleF rect = new RectangleF(0f - sixteenth, 0f, eighth, eighth);
				canvas.UsedGraphics.TranslateTransform(location.X + half, location.Y + half + eighth);
				using (SolidBrush solidBrush = new SolidBrush(color))
				{
					canvas.UsedGraphics.FillRectangle(solidBrush, rect);
					canvas.UsedGraphics.TranslateTransform(0f - quarter, 0f);
					canvas.UsedGraphics.FillRectangle(solidBrush, rect);
					// The transforms add up: the origin moves -quarter, then +half, which is
					// +quarter from the center.
					canvas.UsedGraphics.TranslateTransform(half, 0f);
					canvas.UsedGraphics.FillRectangle(solidBrush, rect);
				}
			}
			finally
			{
				canvas.UsedGraphics.Restore(gstate);
			}
		}
	}
}
