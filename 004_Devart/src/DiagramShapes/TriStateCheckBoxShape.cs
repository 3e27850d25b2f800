/*
 * Adds a third, indeterminate state to a checkbox shape. Setting CheckState also sets the base
 * Checked flag, and Paint first draws the base box and then, for the indeterminate state, fills a
 * centred square over it. The fill colour comes from the palette's checkmark colour, lightened and
 * made slightly translucent. That colour and its hover variant are cached in fields and recomputed
 * only when the palette colour changes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Devart.Diagram;
using System.Runtime.CompilerServices;

namespace DiagramShapes
{
	internal class TriStateCheckBoxShape : CheckBoxShape
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TriStateCheckBoxShape(ViewService e, Controller f)
			: base(e, f)
		{
		}

		public CheckState CheckState
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.checkState;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Assigning the current value again returns at once, so no update cycle runs.
				if (this.checkState != value)
				{
					// Both assignments fall inside one BeginUpdate/EndUpdate pair.
					base.BeginUpdate();
					this.checkState = value;
					// Only Checked makes the base flag true, so Indeterminate and Unchecked look
					// alike to the base class, and the indeterminate mark comes only from Paint.
					if (this.checkState == CheckState.Checked)
					{
						base.Checked = true;
					}
					else
					{
						base.Checked = false;
					}
					base.EndUpdate();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Paint(GdiCanvas e)
		{
			base.Paint(e);
			if (this.checkState == CheckState.Indeterminate)
			{
				PointF point = base.Location.ToPointF(base.MeasureConverter);
				SizeF size = base.Size.ToSizeF(base.MeasureConverter);
				Graphics usedGraphics = e.UsedGraphics;
				// At scales up to about 1.5, the box is shrunk by 1.25 device pixels divided by
				// PixelScale; with PixelScale 1 each side loses 1.25.
				if (e.Scale <= 1.5001f)
				{
					float num = 1.25f / e.PixelScale;
					size.Width -= num;
					size.Height -= num;
				}
				// The hover colour is derived only when the palette colour differs from the cached
				// one, so it is not recomputed on every paint.
				if (this.checkmarkColor != base.viewService.Palette.CheckmarkColor)
				{
					this.checkmarkColor = base.viewService.Palette.CheckmarkColor;
					this.hoverCheckmarkColor = DiagramPalette.GetModifiedColor(this.checkmarkColor, 0.367f, 1.0812f);
				}
				// The inset is a quarter of the height on each side, so the square is half the
				// height; a 16×16 box gets a 4-unit inset and an 8×8 fill.
				float num2 = size.Height / 2f;
				float num3 = num2 / 2f;
				Color color = (base.HighlightState == HighlightState.Hover) ? this.hoverCheckmarkColor : this.checkmarkColor;
				// Each channel is raised by 50 and capped at 255, so 230 becomes 255, and alpha is
				// fixed at 225.
				color = Color.FromArgb(225, Math.Min((int)(color.R + 50), 255), Math.Min((int)(color.G + 50), 255), Math.Min((int)(color.B + 50), 255));
				SolidBrush solidBrush = DiagramPalette.GetSolidBrush(color);
				// Antialiasing is switched on only for this fill and reset to Default afterwards.
				usedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
				usedGraphics.FillRectangle(solidBrush, point.X + num3, point.Y + num3, size.Width - num2, size.Height - num2);
				usedGraphics.SmoothingMode = SmoothingMode.Default;
			}
		}

        private CheckState checkState;

        private Color checkmarkColor;

        private Color hoverCheckmarkColor;
    }
}
