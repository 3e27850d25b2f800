/*
 * Double-buffered panel that draws an image at its top-left corner and switches to an alternate
 * image while the left mouse button is held down. Setting the image resizes the panel to the image
 * size. Moves and resizes repaint the region the panel covers in its parent, and both single and
 * double clicks raise PanelClick.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Panel that supports showing image.
    /// </summary>
    internal class ImagePanel : Panel
    {
        #region Events

        public event EventHandler PanelClick;

        #endregion

        private Image _image;
        private Image _mouseDownImage;
        private bool _mouseDown;
        /// <summary>
        /// Set while the parent is being invalidated, so a nested call made during that
        /// invalidation returns at once instead of recursing.
        /// </summary>
        private bool insideUpdate;
        #region Constructors

        /// <summary>
        /// Initializes new instance of the ImagePanel class.
        /// </summary>
        public ImagePanel()
        {          
            DoubleBuffered = true;

            insideUpdate = false;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets image to display.
        /// </summary>
        public Image Image
        {
            get { return _image; }
            set
            {
                _image = value;
                if (_image != null)
                {
                    // A null image keeps the current size, but the panel is still repainted so the
                    // old image disappears.
                    Size = _image.Size;
                }
                Invalidate();
            }
        }

        public Image MouseDownImage
        {
            get { return _mouseDownImage; }
            set { _mouseDownImage = value; }
        }

        #endregion

        #region Private Methods

        private void InvalidateParent()
        {
            // There is nothing to repaint when there is no parent or the panel is hidden, or when
            // an invalidation is already running.
            if (Parent == null || !Visible || insideUpdate)
                return;

            insideUpdate = true;
            try
            {
                // Location and Size are in parent coordinates, so this rectangle is exactly the
                // region the panel now covers in its parent.
                Parent.Invalidate(new Rectangle(Location, Size));
            }
            finally
            {
                insideUpdate = false;
            }
        }

        #endregion

        #region Protected Methods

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
            // The pressed image is used only when one is set; otherwise the normal image is shown
            // even while the button is held.
            if (_mouseDown && _mouseDownImage != null)
            {
                e.Graphics.DrawImage(_mouseDownImage, 0, 0);
                return;
            }
            if (_image != null)
            {
                e.Graphics.DrawImage(_image, 0, 0);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the left button changes the pressed look; other buttons leave it as it is.
            if (e.Button == MouseButtons.Left)
            {
                _mouseDown = true;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                _mouseDown = false;
                Invalidate();
            }
        }

        private void DoPanelClick()
        {
            // Skipped when no handler is subscribed.
            if (PanelClick != null)
            {
                PanelClick(this, EventArgs.Empty);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            DoPanelClick();
        }

        /// <summary>
        /// A double click raises PanelClick as well, so a handler may run more than once for one
        /// double click.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            DoPanelClick();
        }

        #endregion
    }
}
