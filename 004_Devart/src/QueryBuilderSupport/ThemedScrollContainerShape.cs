using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Diagram;
using Devart.SytaTor.Diagram.Theme;

namespace QueryBuilderSupport;

/// <summary>
/// Scroll bars drawn with the colors of the diagram theme.
/// </summary>
internal class ThemedScrollContainerShape : ScrollContainerShape
{
	private ScrollBarSkin Skin
	{
		get
		{
			return viewService.GetService<IDiagramTheme>().GetElement(nrc.GrD) as ScrollBarSkin;
		}
	}

	public ThemedScrollContainerShape(ViewService c, Controller e)
		: base(c, e)
	{
	}

	/// <summary>
	/// Paint draws only the scroll bars.
	/// </summary>
	public override void Paint(ICanvas c)
	{
		PaintScrollBars(c);
	}

	protected void PaintScrollBars(ICanvas c)
	{
		float num = ((ScrollContainerShape)this).ScrollBarSize.ToFloat(((Shape)this).MeasureConverter);
		float num2 = num / 3f;
		float num3 = num / 2f;
		bool flag = false;
		// The loop runs twice: first with flag false, then with flag true after the toggle.
		do
		{
			GraphicsPath graphicsPath = new GraphicsPath();
			graphicsPath.StartFigure();
			// For a bar size of 12 the triangle is (4,6)-(8,2)-(8,10), which points left.
			graphicsPath.AddLines(new PointF[3]
			{
				new PointF(num2, num3),
				new PointF(num2 * 2f, num3 - num2),
				new PointF(num2 * 2f, num3 + num2)
			});
			graphicsPath.CloseFigure();
			if (((ScrollContainerShape)this).IsScrollbarVisible(flag))
			{
				((ScrollContainerShape)this).GetScrollBarBounds(flag, out var scrollbarBounds, out var thumbStart, out var thumbEnd);
				GraphicsState state = c.UsedGraphics.Save();
				try
				{
					// For a vertical bar the canvas is rotated 90 degrees around the right edge,
					// so the drawing code below stays horizontal. The width and height are swapped
					// to match.
					c.UsedGraphics.TranslateTransform(flag ? scrollbarBounds.Right : scrollbarBounds.Left, scrollbarBounds.Top);
					if (flag)
					{
						c.UsedGraphics.RotateTransform(90f);
						scrollbarBounds.Size = new SizeF(scrollbarBounds.Height, scrollbarBounds.Width);
					}
					scrollbarBounds.Location = PointF.Empty;
					scrollbarBounds.Size = new SizeF(scrollbarBounds.Size.Width, scrollbarBounds.Height);
					SolidBrush solidBrush = viewService.Palette.GetSolidBrush(Skin.BackColor);
					c.UsedGraphics.FillRectangle(solidBrush, scrollbarBounds.X, scrollbarBounds.Y, scrollbarBounds.Width, scrollbarBounds.Height);
					bool flag2 = true;
					// The inner loop runs twice. Translating and rotating 180 degrees mirrors the
					// same arrow path to the far end of the bar.
					do
					{
						if (((ScrollContainerShape)this).HighlightedShapeVertical == flag && ((((ScrollContainerShape)this).HighlightedShapeType == ScrollCommandType.DecreaseWithCommand && flag2) || (((ScrollContainerShape)this).HighlightedShapeType == ScrollCommandType.IncreaseWithCommand && !flag2)))
						{
							solidBrush = viewService.Palette.GetSolidBrush(Skin.ButtonForeColorHightlight);
							if (((ScrollContainerShape)this).IsPressedShapeVertical == flag && ((ScrollContainerShape)this).PressedShapeType == ((ScrollContainerShape)this).HighlightedShapeType)
							{
								solidBrush = viewService.Palette.GetSolidBrush(Skin.ButtonForeColorPressed);
							}
						}
						else
						{
							solidBrush = viewService.Palette.GetSolidBrush(Skin.ButtonForeColor);
						}
						c.UsedGraphics.FillPath(solidBrush, graphicsPath);
						flag2 = !flag2;
						c.UsedGraphics.TranslateTransform(scrollbarBounds.Width, num);
						c.UsedGraphics.RotateTransform(180f);
					}
					while (!flag2);
					if (thumbEnd > thumbStart)
					{
						solidBrush = ((((ScrollContainerShape)this).HighlightedShapeVertical == flag && ((ScrollContainerShape)this).HighlightedShapeType == ScrollCommandType.ColorStrip) ? viewService.Palette.GetSolidBrush(Skin.ScrollColorHighlight) : viewService.Palette.GetSolidBrush(Skin.ScrollColor));
						// The thumb is half the bar height and centered. For a height of 12 it is
						// 6 tall starting at y = 3.
						float num4 = scrollbarBounds.Height / 2f;
						float height = (scrollbarBounds.Height - num4) / 2f;
						c.UsedGraphics.FillRectangle(solidBrush, thumbStart, height, thumbEnd - thumbStart, num4);
					}
				}
				finally
				{
					c.UsedGraphics.Restore(state);
				}
			}
			graphicsPath.Dispose();
			flag = !flag;
		}
		while (flag);
	}
}
