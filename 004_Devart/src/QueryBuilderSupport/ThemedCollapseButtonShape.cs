using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Diagram;
using Devart.SytaTor.Diagram.Theme;

namespace QueryBuilderSupport;

/// <summary>
/// Collapse button drawn with the colors of the current diagram theme.
/// </summary>
internal class ThemedCollapseButtonShape : CollapseButtonShape
{
	protected CollapseButtonSkin Skin
	{
		get
		{
			return viewService.GetService<IDiagramTheme>().GetElement(nrc.Tr1) as CollapseButtonSkin;
		}
	}

	public ThemedCollapseButtonShape(ViewService c, Controller e)
		: base(c, e)
	{
	}

	protected override void DrawBackground(ICanvas c, PointF e, SizeF f)
	{
		// One pixel in model units. The rectangle is inset by half of it so the 1-pixel centered
		// border stays inside the button.
		SizeF sizeF = new SizeD(1.0, 1.0, MeasurementUnits.PixelUnit).ToSizeF(((Shape)this).MeasureConverter);
		RectangleF rectangleF = new RectangleF(e.X + sizeF.Width / 2f, e.Y + sizeF.Width / 2f, f.Width - sizeF.Width, f.Height - sizeF.Height);
		Color backColor = Skin.BackColor;
		Color color = Skin.BorderColor;
		if (((ShapeBase)this).HighlightState != 0)
		{
			backColor = Skin.BackColorHighlight;
			color = Skin.BorderColorHightLight;
		}
		GraphicsState state = c.UsedGraphics.Save();
		c.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
		try
		{
			c.UsedGraphics.FillRectangle(viewService.Palette.GetSolidBrush(backColor), rectangleF);
			c.UsedGraphics.DrawRectangle(viewService.Palette.GetCenterPenPx(color, 1f), rectangleF.X, rectangleF.Y, rectangleF.Width, rectangleF.Height);
		}
		finally
		{
			c.UsedGraphics.Restore(state);
		}
	}

	protected override void DrawGlyph(ICanvas c, PointF e, SizeF f)
	{
		// For a height of 16: num is 4, num2 is 1 and num3 is 5, giving a triangle 10 wide and 5
		// tall.
		float num = f.Height / 2f / 2f;
		float num2 = num / 2f / 2f;
		float num3 = num + num2;
		GraphicsPath graphicsPath = new GraphicsPath();
		Color color = ((((ShapeBase)this).HighlightState != 0) ? Skin.ForeColorHightlight : Skin.ForeColor);
		GraphicsState state = c.UsedGraphics.Save();
		try
		{
			c.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
			// These offsets center the triangle horizontally and vertically.
			float num4 = (f.Width - 2f * num3) / 2f;
			float num5 = (f.Height - num3) / 2f;
			graphicsPath.StartFigure();
			if (!((ShapeBase)this).IsCollapsed)
			{
				graphicsPath.AddLines(new PointF[3]
				{
					new PointF(0f, f.Height),
					new PointF(num3, f.Height - num3),
					new PointF(2f * num3, f.Height)
				});
				// When expanded the triangle is built at the bottom edge, so the vertical offset
				// is negated to pull it back up.
				num5 *= -1f;
			}
			else
			{
				graphicsPath.AddLines(new PointF[3]
				{
					new PointF(0f, 0f),
					new PointF(num3, num3),
					new PointF(2f * num3, 0f)
				});
			}
			graphicsPath.CloseFigure();
			c.UsedGraphics.TranslateTransform(e.X + num4, e.Y + num5);
			SolidBrush solidBrush = viewService.Palette.GetSolidBrush(color);
			c.UsedGraphics.FillPath(solidBrush, graphicsPath);
		}
		finally
		{
			c.UsedGraphics.Restore(state);
			// The path is disposed here because it is created for each paint.
			graphicsPath.Dispose();
		}
	}
}
