using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia.QuickInfo
{
	/// <summary>
	/// Panel, which is used like a button, but can contain any controls. Displays one picture in the default state
	/// and another - when the left mouse key is processed.
	/// </summary>
	internal class BigButton : Panel
	{
		/// <summary>
		/// The picture in the default state.
		/// </summary>
		private Image m_image = null;

		/// <summary>
		/// The picture in the depressed state.
		/// </summary>
		private Image m_depressedImage = null;

		/// <summary>
		/// Sets the field indicating whether the button was clicked or not.
		/// </summary>
		private bool m_clicked = false;

		/// <summary>
		/// Sets the field indicating whether this button is now at some moment drawing itself, to eliminate
		/// the StackOverflow exception in some cases.
		/// </summary>
		private bool m_isDrawing = false;

		/// <summary>
		/// Occurs when the button is clicked or double-clicked with the mouse.
		/// </summary>
		public new event EventHandler Click;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="BigButton"/> class.
		/// </summary>
		public BigButton()
		{
			// Double buffering prevents flicker when the image is swapped between the default and
			// depressed states.
			this.DoubleBuffered = true;
			this.m_isDrawing = false;
		}

		/// <summary>
		/// Gets the picture, displayed in the default state.
		/// </summary>
		/// <value>The default image.</value>
		public Image ImageDefault
		{
			get 
			{
				return this.m_image;
			}

			set
			{
				this.m_image = value;

				if (null != this.m_image)
				{
					// The button takes the size of the default image; setting a depressed image
					// does not resize it.
					this.Size = this.m_image.Size;
				}
			}
		}

		/// <summary>
		/// Gets the depressed-state picture.
		/// </summary>
		/// <value>The depressed image.</value>
		public Image ImageDepressed
		{
			get
			{
				return this.m_depressedImage;
			}

			set
			{
				this.m_depressedImage = value;
			}
		}

		/// <summary>
		/// Invalidates the area of the parent covered by this instance.
		/// </summary>
		private void InvalidateParent()
		{
			// The m_isDrawing guard stops reentry when invalidating the parent causes another
			// location or size change on this button.
			if (null != this.Parent && this.Visible && !this.m_isDrawing)
			{
				this.m_isDrawing = true;

				try
				{
					// The parent's area under the button is repainted so that the old image is not
					// left behind after a move or resize.
					this.Parent.Invalidate(new Rectangle(this.Location, this.Size));
				}
				finally
				{
					this.m_isDrawing = false;
				}
			}
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);
			InvalidateParent();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			InvalidateParent();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// The depressed image is shown only while the left button is held, and only if one is
			// set; otherwise the default image stays.
			if (this.m_clicked && null != this.ImageDepressed)
			{
				e.Graphics.DrawImage(this.ImageDepressed, 0, 0);
				return;
			}

			if (null != this.m_image)
			{
				e.Graphics.DrawImage(this.m_image, 0, 0);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (e.Button == MouseButtons.Left)
			{
				this.m_clicked = true;
				this.Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (e.Button == MouseButtons.Left)
			{
				this.m_clicked = false;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Executes click operation: raises the <see cref="Click"/> event.
		/// </summary>
		private void OnClick()
		{
			if (null != this.Click)
			{
				this.Click(this, EventArgs.Empty);
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// Both single and double clicks raise Click, so a double click raises it twice, once
			// for each.
			OnClick();
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			OnClick();
		}
	}

}
