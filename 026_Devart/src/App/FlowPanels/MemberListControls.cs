/*
 * Provides double-buffered WinForms containers and an image button panel. The two layout panels
 * only turn on double buffering, which reduces flicker while their children are laid out.
 * PressableImagePanel paints its normal image, or its pressed image while the left mouse button is
 * held down, and raises Activated on single and double clicks. When it moves or resizes, it asks
 * its parent to repaint the rectangle it now covers, with a guard against re-entry.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace App.FlowPanels
{
	internal class BufferedFlowPanel : FlowLayoutPanel
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BufferedFlowPanel()
		{
			base.DoubleBuffered = true;
		}
	}
}

namespace App.TablePanels
{
	internal class BufferedTablePanel : TableLayoutPanel
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BufferedTablePanel()
		{
			base.DoubleBuffered = true;
		}
	}
}

namespace App.ImagePanels
{
	internal class PressableImagePanel : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Drawn at the top-left corner when the panel is not pressed or has no pressed image, and
		/// its size sets the panel's size.
		/// </summary>
		private Image image;

		private Image pressedImage;

		/// <summary>
		/// True from a left-button press until the matching left-button release, and it picks which
		/// image OnPaint draws.
		/// </summary>
		private bool isPressed;

		/// <summary>
		/// Re-entry guard, so that invalidating the parent cannot start a second invalidation from
		/// inside this control.
		/// </summary>
		private bool isInvalidatingParent;

		public event EventHandler Activated;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PressableImagePanel()
		{
			base.DoubleBuffered = true;
			this.isInvalidatingParent = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Image GetImage()
		{
			return this.image;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetImage(Image value)
		{
			// Null keeps the current size and paints nothing. For example, a 24x16 image makes the
			// panel 24x16, which goes through OnSizeChanged and repaints that part of the parent.
			this.image = value;
			if (this.image != null)
			{
				base.Size = this.image.Size;
			}
			base.Invalidate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Image GetPressedImage()
		{
			return this.pressedImage;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPressedImage(Image value)
		{
			// Neither resizes nor repaints the panel, so this image is drawn at the origin and
			// clipped to the size set by SetImage.
			this.pressedImage = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InvalidateParentArea()
		{
			if (base.Parent == null || !base.Visible || this.isInvalidatingParent)
			{
				return;
			}
			this.isInvalidatingParent = true;
			try
			{
				// Location and Size already hold the new values here, so this covers the area the
				// panel now occupies.
				base.Parent.Invalidate(new Rectangle(base.Location, base.Size));
			}
			finally
			{
				this.isInvalidatingParent = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);
			this.InvalidateParentArea();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			this.InvalidateParentArea();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint(e);
			// The pressed image is used only when both pressed and set, and otherwise drawing
			// falls back to the normal image.
			if (this.isPressed && this.pressedImage != null)
			{
				e.Graphics.DrawImage(this.pressedImage, 0, 0);
				return;
			}
			if (this.image != null)
			{
				e.Graphics.DrawImage(this.image, 0, 0);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Other buttons leave the pressed state alone, so only a left press swaps the picture.
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				this.isPressed = true;
				base.Invalidate();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				this.isPressed = false;
				base.Invalidate();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RaiseActivated()
		{
			if (this.Activated != null)
			{
				this.Activated(this, EventArgs.Empty);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseClick(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// Fires for a click of any mouse button, since no button check is made here.
			this.RaiseActivated();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			this.RaiseActivated();
		}
	}
}
