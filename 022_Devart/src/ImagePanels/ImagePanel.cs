/*
 * A panel that draws one image and switches to a second image while the left mouse button is held
 * down. It raises ImageClicked on clicks and double clicks. It resizes itself to its normal image.
 * When it moves or resizes, it asks its parent to repaint the area it covers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ImagePanels
{
    /// <summary>
    /// This control is a simple button that appears as an Image but can execute a action.
    /// </summary>
    internal class ImagePanel : Panel
    {
        private Image _image;

        private Image _hoverImage;

        /// <summary>
        /// Set on left button down and cleared on left button up; OnPaint reads it to pick which
        /// image to draw.
        /// </summary>
        private bool _useHover;

        /// <summary>
        /// Re-entry guard for DoInvalidate, held only for the duration of the parent invalidate
        /// call.
        /// </summary>
        private bool _suspendInvalidation;

        private EventHandler _click;

        public event EventHandler ImageClicked
        {
            // The custom accessors store handlers in _click, which ExecuteAction invokes.
            add { _click = (EventHandler)Delegate.Combine(_click, value); }
            remove { _click = (EventHandler)Delegate.Remove(_click, value); }
        }

        public ImagePanel()
        {
            DoubleBuffered = true;
            _suspendInvalidation = false;
        }

        public Image GetNormalImage()
        {
            return _image;
        }

        public void SetNormalImage(Image image)
        {
            _image = image;
            if (_image != null)
            {
                // Changing Size raises OnSizeChanged, which also invalidates the parent area; a
                // null image keeps the current size.
                Size = _image.Size;
            }
            Invalidate();
        }

        public Image GetPressedImage()
        {
            return _hoverImage;
        }

        /// <summary>
        /// Unlike SetNormalImage, this neither resizes nor repaints, so the image appears at the
        /// next paint.
        /// </summary>
        public void SetPressedImage(Image image)
        {
            _hoverImage = image;
        }

        private void DoInvalidate()
        {
            if (Parent == null || !Visible || _suspendInvalidation)
                return;

            _suspendInvalidation = true;
            try
            {
                // The rectangle is built from Location and Size, so it is in the parent's
                // coordinates.
                Parent.Invalidate(new Rectangle(
                    Location, Size));
            }
            finally
            {
                _suspendInvalidation = false;
            }
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            DoInvalidate();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            DoInvalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // If no pressed image is set, the normal image is drawn even while the button is held.
            if (_useHover && _hoverImage != null)
            {
                e.Graphics.DrawImage(_hoverImage, 0, 0);
            }
            else if (_image != null)
            {
                e.Graphics.DrawImage(_image, 0, 0);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                _useHover = true;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                _useHover = false;
                Invalidate();
            }
        }

        private void ExecuteAction()
        {
            if (_click != null)
            {
                _click(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Neither click override checks which button was used, so any button raises ImageClicked.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            ExecuteAction();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            ExecuteAction();
        }
    }
}
