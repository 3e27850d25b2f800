using Devart.Diagram;
using Devart.SytaTor.Diagram.Theme;
using System.Drawing;
using System.Windows.Forms;

namespace QueryBuilderSupport
{
	internal class CheckBoxShape : InteractionShape
	{
		private bool isChecked;

		private CheckState checkState;

		private HighlightState highlightState;

		public CheckBoxShape(ViewService service, Controller controller)
			: base(service, controller)
		{
		}

		public CheckState CheckState
		{
			get
			{
				return checkState;
			}
			set
			{
				// Checked follows CheckState: Indeterminate and Unchecked both clear it.
				if (checkState != value)
				{
					// Wrapping the change in one update lets the change to Checked repaint only
					// once.
					BeginUpdate();
					checkState = value;
					if (checkState == CheckState.Checked)
					{
						Checked = true;
					}
					else
					{
						Checked = false;
					}
					EndUpdate();
				}
			}
		}

		public bool Checked
		{
			get
			{
				return isChecked;
			}
			set
			{
				if (isChecked != value)
				{
					BeginUpdate();
					isChecked = value;
					EndUpdate();
				}
			}
		}

		private CheckBoxSkin Skin => viewService.GetService<IDiagramTheme>().GetElement(nrc.zrt) as CheckBoxSkin;

		public override void Paint(ICanvas canvas)
		{
			// Draw changes the smoothing mode, so the graphics state is saved and restored even if
			// drawing throws.
			System.Drawing.Drawing2D.GraphicsState gstate = canvas.UsedGraphics.Save();
			try
			{
				Draw(canvas);
			}
			finally
			{
				canvas.UsedGraphics.Restore(gstate);
			}
		}

		private void Draw(ICanvas canvas)
		{
			PointF pointF = base.Location.ToPointF(base.MeasureConverter);
			SizeF size = base.Size.ToSizeF(base.MeasureConverter);
			canvas.UsedGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			// A translucent form of the back color is used as a halo drawn under the tick.
			SolidBrush solidBrush = viewService.Palette.GetSolidBrush(Color.FromArgb(110, Skin.BackColor));
			Color backColor = Skin.BackColor;
			Color foreColor = Skin.ForeColor;
			Color borderColor = Skin.BorderColor;
			highlightState = base.HighlightState;
			if (highlightState == HighlightState.Hover || highlightState == HighlightState.Called)
			{
				backColor = Skin.BackColorHighlight;
				foreColor = Skin.ForeColorHightlight;
				borderColor = Skin.BorderColorHightLight;
			}
			// For height 16: half 8, quarter 4 and unit 1, which puts the tick points at (-5,0),
			// (-1,4) and (5,-5) around the center, raised by one unit.
			float half = size.Height / 2f;
			float quarter = half / 2f;
			float unit = quarter / 2f / 2f;
			SolidBrush solidBrush2 = viewService.Palette.GetSolidBrush(backColor);
			canvas.UsedGraphics.FillRectangle(solidBrush2, pointF.X, pointF.Y, size.Width, size.Height);
			// Indeterminate draws a filled inner square inset by a quarter on each side, taking
			// the place of the tick.
			if (checkState != CheckState.Indeterminate)
			{
				if (isChecked)
				{
					System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
					graphicsPath.AddLines(new PointF[3]
					{
						new PointF(-5f * unit, 0f),
						new PointF(-1f * unit, quarter),
						new PointF(5f * unit, -5f * unit)
					});
					using (System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix(1f, 0f, 0f, 1f, pointF.X + half, pointF.Y + half - unit))
					{
						graphicsPath.Transform(matrix);
					}
					Pen centerPenPx = viewService.Palette.GetCenterPenPx(foreColor, 1.8f);
					// A wide halo pen is drawn first, then the thinner tick over it, so the tick
					// stands out against the fill.
					DrawHelper.SafeDrawPath(canvas, viewService.Palette.GetCenterPenPx(solidBrush.Color, 3f), graphicsPath);
					DrawHelper.SafeDrawPath(canvas, centerPenPx, graphicsPath);
					graphicsPath.Dispose();
				}
			}
			else
			{
				Brush brush = viewService.Palette.GetSolidBrush(foreColor);
				canvas.UsedGraphics.FillRectangle(brush, pointF.X + quarter, pointF.Y + quarter, size.Width - half, size.Height - half);
			}
			Pen centerPenPx2 = viewService.Palette.GetCenterPenPx(borderColor, 1f);
			DrawHelper.SafeDrawRectangle(canvas, centerPenPx2, pointF.X, pointF.Y, size.Width, size.Height);
		}
	}
}
