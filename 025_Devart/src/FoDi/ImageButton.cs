/*
 * Double-buffered panel used as a picture button: it paints the pushed image while the left mouse
 * button is held and the normal image otherwise, and raises its own Click on every mouse click or
 * double click. Moving or resizing it invalidates the matching area of the parent, so the old
 * position is repainted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FoDi
{
	internal class ImageButton : Panel
	{
		Image m_normal;
		Image m_pushed;
		bool m_pressed;
		/// <summary>
		/// Guards against re-entering InvalidateParent while the parent invalidation is in
		/// progress.
		/// </summary>
		bool m_invalidating;

		public ImageButton()
		{
			this.DoubleBuffered = true;
			m_invalidating = false;
		}

		public Image NormalImage
		{
			get
			{
				return m_normal;
			}
			set
			{
				m_normal = value;
				// Only the normal image sets the size; the pushed image is drawn at the origin
				// without changing it.
				if (m_normal != null)
					this.Size = m_normal.Size;
			}
		}

		public Image PushedImage
		{
			get
			{
				return m_pushed;
			}
			set
			{
				m_pushed = value;
			}
		}

		/// <summary>
		/// Hides Control.Click, so handlers attached through a base Control reference are not
		/// raised by OnClick.
		/// </summary>
		public new event EventHandler Click;
		
		void InvalidateParent()
		{
			if (this.Parent == null || !Visible || m_invalidating)
				return;

			m_invalidating = true;
			try
			{
				this.Parent.Invalidate(new Rectangle(this.Location, this.Size));
			}
			finally
			{
				m_invalidating = false;
			}
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);
			InvalidateParent();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			InvalidateParent();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			
			// Falls back to the normal image when pressed without a pushed image; nothing is drawn
			// if both are null.
			if (m_pressed && m_pushed != null)
				e.Graphics.DrawImage(m_pushed, 0, 0);
			else if (m_normal != null)
				e.Graphics.DrawImage(m_normal, 0, 0);
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Only the left button changes the pressed look, though any button's click raises
			// Click.
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				m_pressed = true;
				this.Invalidate();
			}
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				m_pressed = false;
				this.Invalidate();
			}
		}

		void OnClick()
		{
			if (Click != null)
				Click(this, EventArgs.Empty);
		}

		protected override void OnMouseClick(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseClick(e);
			OnClick();
		}

		/// <summary>
		/// A double click raises Click as well.
		/// </summary>
		protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			OnClick();
		}
	}
}
