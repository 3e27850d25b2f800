/*
 * Check box drawn on the diagram canvas. CheckState and Checked hold its state, and Paint draws
 * the background, then a checkmark or an indeterminate square, then the border, using colors from
 * the diagram skin's CheckBoxSkin. Each state change is wrapped in BeginUpdate/EndUpdate.
 */
using Devart.Diagram;
using Devart.SytaTor.Diagramming;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Devart.SytaTor.QueryBuilder
{
	internal class CheckShape : InteractionShape
	{
		private bool fChecked;
		private System.Windows.Forms.CheckState fCheckState;
		private HighlightState fHighlighting = HighlightState.None;

		public CheckShape(ViewService viewService, Controller controller)
			: base(viewService, controller)
		{
		}

		public CheckState CheckState
		{
			get
			{
				return fCheckState;
			}
			set
			{
				// Setting CheckState also sets Checked, which is true only for Checked, so
				// Indeterminate and Unchecked both clear it. Setting Checked directly leaves
				// CheckState unchanged.
				if (fCheckState == value)
					return;
				BeginUpdate();
				fCheckState = value;
				if (fCheckState == CheckState.Checked)
					Checked = true;
				else
					Checked = false;
				EndUpdate();
			}
		}

		public bool Checked
		{
			get
			{
				return fChecked;
			}
			set
			{
				if (fChecked != value)
				{
					BeginUpdate();
					fChecked = value;
					EndUpdate();
				}
			}
		}

		private CheckBoxSkin Skin
		{
			get { return this.viewService.GetService<IDiagramSkin>().CheckBoxSkin; }
		}

		public override void Paint(ICanvas canvas)
		{
			// Saving and restoring the Graphics state stops the HighQuality smoothing mode from
			// carrying into later painting, even if drawing throws.
			GraphicsState state = canvas.UsedGraphics.Save();
			try
			{
				InternalPaint(canvas);
			}
			finally
			{
				canvas.UsedGraphics.Restore(state);
			}
		}

		private void InternalPaint(ICanvas canvas)
		{
			PointF ptPx = this.Location.ToPointF(this.MeasureConverter);
			SizeF sf = this.Size.ToSizeF(this.MeasureConverter);
			canvas.UsedGraphics.SmoothingMode = SmoothingMode.HighQuality;

			SolidBrush glyphsBrush = viewService.Palette.GetSolidBrush(Color.FromArgb(110, Skin.BackColor));
			Color backGround = Skin.BackColor;
			Color foreGround = Skin.ForeColor;
			Color checkBorder = Skin.BorderColor;

			fHighlighting = HighlightState;
			if (fHighlighting == HighlightState.Control || fHighlighting == HighlightState.Handle)
			{
				backGround = Skin.BackColorHighlight;
				foreGround = Skin.ForeColorHightlight;
				checkBorder = Skin.BorderColorHightLight;
			}

			// All sizes derive from the height. At 16 pixels, boxSize is 8, indicatorSize 4 and
			// indicatorPointSize 1, so the checkmark runs through (x+3, y+7), (x+7, y+11) and
			// (x+13, y+2).
			float boxSize = sf.Height / 2;
			float indicatorSize = boxSize / 2;
			float indicatorPointSize = indicatorSize / 2 / 2;
			SolidBrush brush = viewService.Palette.GetSolidBrush(backGround);
			canvas.UsedGraphics.FillRectangle(brush, ptPx.X, ptPx.Y, sf.Width, sf.Height);

			Pen borderPen;
			if (fCheckState != System.Windows.Forms.CheckState.Indeterminate)
			{
				// Drawing checkmark
				if (Checked)
				{
					GraphicsPath path = new GraphicsPath();
					path.AddLines(new PointF[] {
						new PointF(-5 * indicatorPointSize, 	0),
						new PointF(-1 * indicatorPointSize, 	indicatorSize),
						new PointF( 5 * indicatorPointSize, 	-5 * indicatorPointSize)});
					using (Matrix matrix = new Matrix(1, 0, 0, 1, ptPx.X + boxSize, ptPx.Y + boxSize - indicatorPointSize))
						path.Transform(matrix);

					Pen pen = viewService.Palette.GetCenterPenPx(foreGround, 1.8f);
					// A 3-pixel stroke in the translucent background color is drawn under the
					// 1.8-pixel foreground stroke to outline the mark.
					DrawHelper.SafeDrawPath(canvas, viewService.Palette.GetCenterPenPx(glyphsBrush.Color, 3), path);
					DrawHelper.SafeDrawPath(canvas, pen, path);
					path.Dispose();
				}
			}
			else // indeterminate state
			{
				// The indeterminate state fills a square inset by indicatorSize: a 16x16 box gets
				// an 8x8 block at (x+4, y+4).
				canvas.UsedGraphics.FillRectangle(viewService.Palette.GetSolidBrush(foreGround), ptPx.X + indicatorSize, ptPx.Y + indicatorSize, sf.Width - boxSize, sf.Height - boxSize);
			}

			// Drawing border
			borderPen = viewService.Palette.GetCenterPenPx(checkBorder, 1f);
			DrawHelper.SafeDrawRectangle(canvas, borderPen, ptPx.X, ptPx.Y, sf.Width, sf.Height);
		}
	}
}
