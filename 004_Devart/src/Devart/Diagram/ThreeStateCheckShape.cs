using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Diagram;

namespace Devart.Diagram
{
	/// <summary>
	/// Represents a <see cref="CheckBoxShape"/> with three <see cref="System.Windows.Forms.CheckState"/> values.
	/// </summary>
	public class ThreeStateCheckShape : CheckBoxShape
	{
		private CheckState checkState;
		private Color color;
		private Color hightlightedColor;

		/// <summary>
		/// Creates a new instance of the <see cref="ThreeStateCheckShape"/> type.
		/// </summary>
		/// <param name="viewService">The parent <see cref="ViewService"/> object.</param>
		/// <param name="controller">The associated <see cref="Controller"/> object.</param>
		public ThreeStateCheckShape(ViewService viewService, Controller controller) 
			: base(viewService, controller)
		{
		}

		/// <summary>
		/// Gets or sets the current state of the shape.
		/// </summary>
		public CheckState CheckState
		{
			get { return this.checkState; }
			set
			{
				if (checkState != value)
				{
					BeginUpdate();

					this.checkState = value;
					// Indeterminate clears Checked just like Unchecked.
					if (this.checkState == CheckState.Checked)
						Checked = true;
					else
						Checked = false;

					EndUpdate();
				}
			}
		}
		public override void Paint(GdiCanvas canvas)
		{
			base.Paint(canvas);
			if (checkState != CheckState.Indeterminate) return;
			PointF location = this.Location.ToPointF(this.MeasureConverter);
			SizeF size = this.Size.ToSizeF(MeasureConverter);
			if(canvas.Scale <= 1.5001f)
			{
				float offsetX = 1.25f / canvas.PixelScale;
				size.Width -= offsetX;
				size.Height -= offsetX;
			}
			// The highlighted colour is recomputed only when the theme's checkmark colour changes,
			// so repaints with an unchanged palette reuse it.
			if (color != viewService.Palette.CheckmarkColor)
			{
				color = viewService.Palette.CheckmarkColor;
				hightlightedColor = DiagramPalette.GetModifiedColor(color, 0.367f, 1.0812f);
			}
			float smallSize = size.Height / 2;
			float offset = smallSize / 2;
			Color c = HighlightState == HighlightState.Highlighted ? hightlightedColor : color;
			// Each channel rises by 50, clamped at 255, at fixed alpha 225; R 100 becomes 150, R
			// 230 becomes 255.
			c = Color.FromArgb(225, Math.Min(c.R + 50, 255), Math.Min(c.G + 50, 255), Math.Min(c.B + 50, 255));
			SolidBrush sb = DiagramPalette.GetSolidBrush(c);
			canvas.UsedGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			// Inset is a quarter of the height per side; a 16x16 shape gives an 8x8 square at
			// offset 4.
			canvas.UsedGraphics.FillRectangle(sb, location.X + offset, location.Y + offset, size.Width - smallSize, size.Height - smallSize);
			// Restores smoothing on the shared Graphics for later drawing.
			canvas.UsedGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
		}
	}
}
