/*
 * Panel that works as an image button. It paints its normal image, or its pressed image while the
 * left mouse button is held down. It raises ImageClick on both single and double clicks. Setting
 * Image resizes the panel to match the image. Moving or resizing the panel invalidates the
 * parent's area under the panel's current bounds, and a flag stops a nested call from invalidating
 * again.
 */
namespace ysxA
{
    internal class ImageButtonPanel : System.Windows.Forms.Panel
    {
        private System.Drawing.Image image;
        private System.Drawing.Image pressedImage;
        private bool isPressed;
        /// <summary>
        /// True only while InvalidateParentArea is calling into the parent, so a nested call made
        /// during that call returns at once.
        /// </summary>
        private bool isInvalidatingParent;

        public event System.EventHandler ImageClick;

        public ImageButtonPanel()
        {
            this.DoubleBuffered = true;
            this.isInvalidatingParent = false;
        }

        public System.Drawing.Image Image
        {
            get
            {
                return this.image;
            }
            set
            {
                this.image = value;
                if (this.image != null)
                {
                    // Resizing here raises OnSizeChanged, which repaints the parent area. A null
                    // image leaves the current size unchanged.
                    this.Size = this.image.Size;
                }
            }
        }

        public System.Drawing.Image PressedImage
        {
            get
            {
                return this.pressedImage;
            }
            set
            {
                this.pressedImage = value;
            }
        }

        private void InvalidateParentArea()
        {
            // Skips the work when there is no parent to repaint or the panel is hidden.
            if (this.Parent == null || !this.Visible || this.isInvalidatingParent)
            {
                return;
            }

            this.isInvalidatingParent = true;
            try
            {
                // Location is in parent coordinates, so this rectangle is exactly the panel's
                // bounds as the parent sees them.
                this.Parent.Invalidate(new System.Drawing.Rectangle(this.Location, this.Size));
            }
            finally
            {
                this.isInvalidatingParent = false;
            }
        }

        protected override void OnLocationChanged(System.EventArgs e)
        {
            base.OnLocationChanged(e);
            this.InvalidateParentArea();
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            this.InvalidateParentArea();
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            // The pressed image is used only while pressed and only if one is set; otherwise the
            // normal image is used. With no image at all, only the base background is painted.
            // Both images are drawn at their natural size from the top-left corner.
            if (this.isPressed && this.pressedImage != null)
            {
                e.Graphics.DrawImage(this.pressedImage, 0, 0);
            }
            else
            {
                if (this.image != null)
                {
                    e.Graphics.DrawImage(this.image, 0, 0);
                }
            }
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the left button changes the pressed look; Invalidate repaints the panel with
            // the other image.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this.isPressed = true;
                this.Invalidate();
            }
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this.isPressed = false;
                this.Invalidate();
            }
        }

        private void RaiseImageClick()
        {
            if (this.ImageClick != null)
            {
                this.ImageClick.Invoke(this, System.EventArgs.Empty);
            }
        }

        protected override void OnMouseClick(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // ImageClick is raised for any mouse button, not only the left one.
            this.RaiseImageClick();
        }

        protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // The second click of a fast double click arrives here rather than in OnMouseClick, so
            // raising the event here as well keeps it firing on each click.
            this.RaiseImageClick();
        }
    }
}
