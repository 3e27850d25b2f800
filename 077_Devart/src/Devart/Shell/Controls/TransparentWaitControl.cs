using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Controls
{
	/// <summary>
	/// Control is used for displaying overlay with animation.
	/// </summary>
	internal class TransparentWaitControl : LoadingCircle
	{
		/// <summary>
		/// Host control whose client area the overlay always covers.
		/// </summary>
		private Control InnerFormInstance;
		private System.Drawing.Color FadeColor;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="hostControl">Control is used for displaying.</param>
		/// <param name="fadeColor">Color of overlay.</param>
		public TransparentWaitControl(Control hostControl, Color fadeColor)
		{
			Margin = new Padding(0);
			Padding = new Padding(0);
			BackColor = Color.Transparent;

			InnerFormInstance = hostControl;
			FadeColor = fadeColor;

			// Non-opaque and non-selectable, so the host shows through and the overlay never takes
			// keyboard focus.
			SetStyle(ControlStyles.Opaque | ControlStyles.Selectable, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);

			// Spinner sizes are scaled so they keep the same look on high-DPI screens.
			InnerCircleRadius = WinUtils.Scale(InnerCircleRadius);
			OuterCircleRadius = WinUtils.Scale(OuterCircleRadius);
			SpokeThickness = WinUtils.Scale(SpokeThickness);
			
			// The handler is removed in Dispose; without that the host would keep this overlay
			// alive.
			InnerFormInstance.SizeChanged += new System.EventHandler(InnerFormInstance_SizeChanged);
		}

		/// <summary>
		/// Instance disposal.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// The base is disposed first; the size handler is then unhooked only on explicit
			// disposal.
			base.Dispose(disposing);

			if (disposing && InnerFormInstance != null)
			{
				InnerFormInstance.SizeChanged -= new System.EventHandler(InnerFormInstance_SizeChanged);
				InnerFormInstance = null;
			}
		}

		/// <summary>
		/// Form handle has created.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnHandleCreated(System.EventArgs e)
		{
			// The overlay is sized to the host before the background bitmap is taken, so the
			// capture matches the covered area.
			InnerFormInstance_SizeChanged();
			UpdateParentBitmap();
			this.Active = true;
			base.OnHandleCreated(e);
		}

		/// <summary>
		/// Draw overlay and update host form.
		/// </summary>
		/// <param name="bitmap">Bitmap for redrawing.</param>
		protected override void DrawParentBitmap(Bitmap bitmap)
		{
			base.DrawParentBitmap(bitmap);

			// Alpha 100 of 255 tints the captured host image with FadeColor while leaving it
			// readable.
			Brush fadeBackcolorBrush = new SolidBrush(Color.FromArgb(100, FadeColor));
			Graphics g = Graphics.FromImage(bitmap);
			g.FillRectangle(fadeBackcolorBrush, new RectangleF(0, 0, bitmap.Width, bitmap.Height));
			fadeBackcolorBrush.Dispose();
			g.Dispose();
		}

		/// <summary>
		/// Form size changed.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">The event data.</param>
		private void InnerFormInstance_SizeChanged(object sender, System.EventArgs e)
		{
			InnerFormInstance_SizeChanged();
		}

		/// <summary>
		/// Form size changed.
		/// </summary>
		private void InnerFormInstance_SizeChanged()
		{
			// Pinned to the host's top-left corner and sized to its client area.
			Top = 0;
			Left = 0;
			Width = InnerFormInstance.ClientSize.Width;
			Height = InnerFormInstance.ClientSize.Height;
		}
	}
}
