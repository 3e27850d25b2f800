/*
 * A three-state checkbox shape. Setting CheckState also sets Checked, which is true only for
 * Checked. Both setters skip unchanged values and wrap the change in BeginUpdate/EndUpdate. Paint
 * saves and restores the graphics state around Paint2. Paint2 fills the background, then draws
 * either a check-mark path (a thin stroke over a wider translucent one) when checked or a filled
 * inner square when Indeterminate, and finally the border. Highlight and HighlightContext both
 * switch to the skin's highlight colours.
 */
using Devart.Diagram;
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.SytaTor.Diagramming;
using System.Windows.Forms;

namespace Devart.SytaTor.QueryBuilder
{
	internal class ThreeStateCheckShape : InteractionShape
	{
		private bool isChecked;
	    private CheckState checkState;
		private HighlightState highlightState;
		public ThreeStateCheckShape(ViewService viewService, Controller controller)
			: base(viewService, controller)
		{
		}


		public CheckState CheckState
		{
		    get { return checkState; }
		    set
		    {
                if (this.checkState != value)
                {
                    this.BeginUpdate();
                    this.checkState = value;

                    // Setting Checked directly does not change checkState, so the two can
                    // disagree.
                    if (this.checkState == CheckState.Checked)
                        this.Checked = true;
                    else
                        this.Checked = false;
                    this.EndUpdate();
                }
		    }
		}

		public bool Checked
		{
			get { return isChecked; }
			set
			{
				if (isChecked != value)
				{
					this.BeginUpdate();
					isChecked = value;
					this.EndUpdate();
				}
			}
		}

		public override void Paint(GdiCanvas canvas)
		{
			GraphicsState saveState = canvas.UsedGraphics.Save();
			try
			{
				this.Paint2(canvas);
			}
			finally
			{
				canvas.UsedGraphics.Restore(saveState);
			}
		}

		private void Paint2(GdiCanvas canvas)
		{
			PointF location = base.Location.ToPointF(base.MeasureConverter);
			SizeF size = base.Size.ToSizeF(base.MeasureConverter);
			canvas.UsedGraphics.SmoothingMode = SmoothingMode.HighQuality;
			// The skin back colour at alpha 110 is used as a 3 px halo under the 1.8 px mark,
			// keeping the mark readable against the border.
			SolidBrush solidBrush = DiagramPalette.GetSolidBrush(Color.FromArgb(110, this.Skin.BackColor));
			Color fillColor = this.Skin.BackColor;
			Color foreColor = this.Skin.ForeColor;
			Color borderColor = this.Skin.BorderColor;

			this.highlightState = base.HighlightState;
			switch (this.highlightState)
			{
				case HighlightState.HighlightContext:
				case HighlightState.Highlight:
					{
						fillColor = this.Skin.BackColorHighlight;
						foreColor = this.Skin.ForeColorHightlight;
						borderColor = this.Skin.BorderColorHightLight;
						break;
					}
				default:
					{
					    break;
					}
			}

			// For a height of 16, delta is 8, delta1 is 4 and step is 1. The mark runs
			// (-5,0)→(-1,4)→(5,-5) around the point (x+8, y+7). The indeterminate square starts at
			// (x+4, y+4) and is 8×8 for a 16×16 box.
			float delta = size.Height / 2;
			float delta1 = delta / 2;

			float step = delta1 / 2 / 2;

			SolidBrush brush = DiagramPalette.GetSolidBrush(fillColor);
			canvas.UsedGraphics.FillRectangle(brush, location.X, location.Y, size.Width, size.Height);

			// Indeterminate always draws the square, whatever isChecked holds.
			if (this.checkState != CheckState.Indeterminate)
			{
				if (this.isChecked)
				{
					GraphicsPath path = new GraphicsPath();
					path.AddLines(new PointF[] { new PointF(-5 * step, 0), new PointF(-1 * step, delta1), new PointF(5 * step, -5 * step) });

					using (Matrix matrix = new Matrix(1, 0, 0, 1, location.X + delta, location.Y + delta - step))
						path.Transform(matrix);

					Pen pen2 = this.viewService.Palette.GetCenterPenPx(foreColor, 1.8f);
					DrawHelper.SafeDrawPath(canvas, this.viewService.Palette.GetCenterPenPx(solidBrush.Color, 3f), path);
					DrawHelper.SafeDrawPath(canvas, pen2, path);

					path.Dispose();
				}
			}
			else
			{
				SolidBrush brush1 = DiagramPalette.GetSolidBrush(foreColor);

				canvas.UsedGraphics.FillRectangle(brush1, location.X + delta1, location.Y + delta1, size.Width - delta, size.Height - delta);
			}

			Pen pen = this.viewService.Palette.GetCenterPenPx(borderColor, 1f);

			// The border is drawn last so that it stays on top of the fills.
			DrawHelper.SafeDrawRectangle(canvas, pen, location.X, location.Y, size.Width, size.Height);
		}

		private CheckBoxSkin Skin
		{
			get { return ((IDiagramSkin)viewService.GetService<IDiagramSkin>()).CheckBoxSkin; }
		}
	}
}
