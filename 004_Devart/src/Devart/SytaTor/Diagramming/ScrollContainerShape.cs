/*
 * Paints the container's horizontal and then vertical scroll bar in a classic style: a
 * skin-colored background, an arrow button at each end and a thumb, with highlight and pressed
 * colors picked from the shape's hover and press state. One drawing routine serves both bars,
 * because the vertical bar is drawn after moving the origin and rotating the canvas 90 degrees.
 * The graphics state is saved and restored around each bar to undo those transforms.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using Devart.Diagram;

namespace Devart.SytaTor.Diagramming
{
	internal class ScrollContainerShape : Devart.Diagram.ScrollContainerShape
	{
		public ScrollContainerShape(ViewService viewService, Controller controller)
			: base(viewService, controller)
		{
		}

		private ScrollBarSkin AppearanceSkin
		{
			get
			{
				return viewService.GetService<IDiagramSkin>().ScrollBarSkin;
			}
		}

		public override void Paint(GdiCanvas canvas)
		{
			ClassicPaintLocal(canvas);
		}

		protected void ClassicPaintLocal(GdiCanvas canvas)
		{
			float scrollMaximum, scrollThumbBegin;
			float scrollBarSize = ScrollBarSize.ToFloat(MeasureConverter);
			float arrowSize = scrollBarSize / 3;
			float offsetArrowSize = scrollBarSize / 2;
			float offsetPosition = 0;
			// Runs exactly twice, horizontal first; the break at the bottom ends it after the
			// vertical pass.
			for (bool isVertical = false; ; isVertical = !isVertical)
			{
				GraphicsPath arrowPath = new GraphicsPath();
				arrowPath.StartFigure();
				// A triangle with its tip toward the bar's start, centered across the bar's
				// thickness; with a bar size of 15 the tip is at (5, 7.5) and the base runs from
				// (10, 2.5) to (10, 12.5).
				arrowPath.AddLines(new PointF[] 
				{ 
					new PointF(arrowSize + offsetPosition, offsetArrowSize),
					new PointF(arrowSize * 2 + offsetPosition, offsetArrowSize - arrowSize),
					new PointF(arrowSize * 2 + offsetPosition, offsetArrowSize + arrowSize)
				});
				arrowPath.CloseFigure();
				RectangleF shapeLocation;
				if (IsScrollbarVisible(isVertical))
				{
					GetScrollBarBounds(isVertical, out shapeLocation, out scrollThumbBegin, out scrollMaximum);
					GraphicsState state = canvas.UsedGraphics.Save();
					try
					{
						canvas.UsedGraphics.TranslateTransform(isVertical ? shapeLocation.Right : shapeLocation.Left, shapeLocation.Top);
						if (isVertical)
						{
							// After the translation to the right edge, this rotation makes local x
							// run down the bar and local y run across it, so width and height are
							// swapped next.
							canvas.UsedGraphics.RotateTransform(90);
							shapeLocation.Size = new SizeF(shapeLocation.Height, shapeLocation.Width);
						}
						shapeLocation.Location = PointF.Empty;
						shapeLocation.Size = new SizeF(shapeLocation.Size.Width, shapeLocation.Height);
						Brush mainBackgroundBrush = DiagramPalette.GetSolidBrush(AppearanceSkin.BackColor);
						canvas.UsedGraphics.FillRectangle(mainBackgroundBrush, shapeLocation.X, shapeLocation.Y, shapeLocation.Width, shapeLocation.Height);
						for (bool isRightMoveArrow = true; ; isRightMoveArrow = !isRightMoveArrow)
						{
							Brush iconBrush;
							if (HighlightedShapeVertical == isVertical
								&& (HighlightedShapeType == ScrollCommandType.MoveRightBottom && isRightMoveArrow
									|| HighlightedShapeType == ScrollCommandType.MoveLeftTop && !isRightMoveArrow))
							{
								iconBrush = DiagramPalette.GetSolidBrush(AppearanceSkin.ButtonForeColorHightlight);
								if (IsPressedShapeVertical == isVertical && PressedShapeType == HighlightedShapeType)
									iconBrush = DiagramPalette.GetSolidBrush(AppearanceSkin.ButtonForeColorPressed);
							}
							else
							{
								iconBrush = DiagramPalette.GetSolidBrush(AppearanceSkin.ButtonForeColor);
							}
							canvas.UsedGraphics.FillPath(iconBrush, arrowPath);
							// Moves to the far end and turns 180 degrees, so the same path draws
							// the mirrored arrow there on the second pass.
							canvas.UsedGraphics.TranslateTransform(shapeLocation.Width, scrollBarSize);
							canvas.UsedGraphics.RotateTransform(180);
							if (!isRightMoveArrow)
							{
								break;
							}
						}
						if (scrollMaximum > scrollThumbBegin)
						{
							Brush thumbBrush;
							if (HighlightedShapeVertical == isVertical && HighlightedShapeType == ScrollCommandType.ScrollAreaCenter)
							{
								thumbBrush = DiagramPalette.GetSolidBrush(AppearanceSkin.ScrollColorHighlight);
							}
							else
							{
								thumbBrush = DiagramPalette.GetSolidBrush(AppearanceSkin.ScrollColor);
							}
							// The thumb fills the middle half of the bar's thickness: a height of
							// 15 gives thumbHeight 7.5 and thumbTop 3.75.
							float thumbHeight = shapeLocation.Height / 2;
							float thumbTop = (shapeLocation.Height - thumbHeight) / 2;
							canvas.UsedGraphics.FillRectangle(thumbBrush, scrollThumbBegin, thumbTop, scrollMaximum - scrollThumbBegin, thumbHeight);
						}
					}
					finally
					{
						canvas.UsedGraphics.Restore(state);
					}
				}
				arrowPath.Dispose();
				if (isVertical) break;
			}
		}
	}
}
