using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Diagram;

namespace QueryBuilderSupport;

/// <summary>
/// Variant of the collapse button with an arrow glyph.
/// </summary>
internal class ArrowCollapseButtonShape : ThemedCollapseButtonShape
{
	public ArrowCollapseButtonShape(ViewService c, Controller e)
		: base(c, e)
	{
	}

	protected override void DrawGlyph(ICanvas c, PointF e, SizeF f)
	{
		// For a height of 16 the values are 8, 4, 2 and 1. Collapsed gives a right-pointing arrow
		// (5,2)-(5,14)-(11,8). Expanded gives a corner triangle (4,12)-(12,12)-(12,4).
		float num = f.Height / 2f;
		float num2 = num / 2f;
		float num3 = num2 / 2f;
		float num4 = num3 / 2f;
		Color color = ((((ShapeBase)this).HighlightState != 0) ? Skin.ForeColorHightlight : Skin.ForeColor);
		GraphicsState state = c.UsedGraphics.Save();
		try
		{
			c.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
			using GraphicsPath graphicsPath = new GraphicsPath();
			if (((ShapeBase)this).IsCollapsed)
			{
				graphicsPath.AddLines(new PointF[3]
				{
					new PointF(num2 + num4, num3),
					new PointF(num2 + num4, f.Height - num3),
					new PointF(num + num3 + num4, num)
				});
			}
			else
			{
				graphicsPath.AddLines(new PointF[3]
				{
					new PointF(num2, f.Height - num2),
					new PointF(f.Height - num2, f.Height - num2),
					new PointF(f.Height - num2, num2)
				});
			}
			graphicsPath.CloseFigure();
			c.UsedGraphics.TranslateTransform(e.X, e.Y);
			c.UsedGraphics.FillPath(viewService.Palette.GetSolidBrush(color), graphicsPath);
		}
		finally
		{
			c.UsedGraphics.Restore(state);
		}
	}
}
