/*
 * Panel that paints one image at its top-left corner, shows an alternate image while the left
 * mouse button is held, and raises PanelClick for both clicks and double clicks. Assigning Image
 * resizes the panel to that image. Moving or resizing the panel asks its parent to repaint the
 * rectangle the panel now covers.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
  internal class ImagePanel : Panel
  {
    private Image image;
    private Image mouseDownImage;
    private bool isMouseButtonDown = false;
    /// <summary>
    /// Re-entry guard for InvalidateParent. It is cleared in a finally block so an exception from
    /// the parent cannot leave it stuck on.
    /// </summary>
    private bool invalidating = false;

    public ImagePanel()
    {
      DoubleBuffered = true;
      invalidating = false;
    }

    public Image Image
    {
      get
      {
        return image;
      }
      set
      {
        image = value;
        if (image != null)
        {
          // Assigning null keeps the current size, and the panel then paints nothing beyond its
          // base background.
          Size = image.Size;
        }
        Invalidate();
      }
    }

    public Image MouseDownImage
    {
      get
      {
        return mouseDownImage;
      }
      set
      {
        mouseDownImage = value;
      }
    }

    private void InvalidateParent()
    {
      if (Parent == null || !Visible || invalidating)
      {
        return;
      }
      
      invalidating = true;
      try
      {
        Parent.Invalidate(new Rectangle(Location, Size));
      }
      finally
      {
        invalidating = false;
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

      // The pressed image is used only when one is set. Otherwise the normal image is drawn even
      // while the button is down.
      if (isMouseButtonDown && mouseDownImage != null)
      {
        e.Graphics.DrawImage(mouseDownImage, 0, 0);
      }
      else if (image != null)
      {
        e.Graphics.DrawImage(image, 0, 0);
      }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      // Only the left button changes the pressed look; other buttons neither set nor clear the
      // flag.
      if (e.Button == MouseButtons.Left)
      {
        isMouseButtonDown = true;
        Invalidate();
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);

      if (e.Button == MouseButtons.Left)
      {
        isMouseButtonDown = false;
        Invalidate();
      }
    }

    public event EventHandler PanelClick;

    private void OnPanelClick()
    {
      if (PanelClick != null)
      {
        PanelClick(this, EventArgs.Empty);
      }
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
      base.OnMouseClick(e);
      OnPanelClick();
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      OnPanelClick();
    }
  }
}
