/*
 * A double-buffered panel that acts as an image button. It draws the pressed image while the left
 * button is held down, and the normal image at other times. Setting the normal image resizes the
 * panel to fit it. A single click or a double click raises ImageClick. When the panel moves or is
 * resized, it invalidates the matching area of its parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace j6
{
  internal class ImageButtonPanel : Panel
  {
    private Image normalImage;
    private Image pressedImage;
    private bool pressed;
    private bool invalidatingParent;

    public event EventHandler ImageClick;

    public ImageButtonPanel()
    {
      this.DoubleBuffered = true;
      this.invalidatingParent = false;
    }

    public Image NormalImage
    {
      get
      {
        return this.normalImage;
      }
      set
      {
        this.normalImage = value;
        if (this.normalImage == null)
          return;
        // A null image leaves the current size as it is.
        this.Size = this.normalImage.Size;
      }
    }

    public Image PressedImage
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
      // The flag blocks re-entry while the parent is being invalidated, and a hidden panel or one
      // without a parent skips the work.
      if (this.Parent == null || !this.Visible || this.invalidatingParent)
        return;
      this.invalidatingParent = true;
      try
      {
        // The rectangle uses the panel's new location and size, in the parent's coordinates.
        this.Parent.Invalidate(new Rectangle(this.Location, this.Size));
      }
      finally
      {
        this.invalidatingParent = false;
      }
    }

    protected override void OnLocationChanged(EventArgs e)
    {
      base.OnLocationChanged(e);
      this.InvalidateParentArea();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      this.InvalidateParentArea();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      // If no pressed image is set, the normal image is drawn while pressed; with neither image
      // set, only the base background is painted.
      if (this.pressed && this.pressedImage != null)
        e.Graphics.DrawImage(this.pressedImage, 0, 0);
      else if (this.normalImage == null)
        return;
      else
        e.Graphics.DrawImage(this.normalImage, 0, 0);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      // Only the left button changes the pressed look.
      if (e.Button != MouseButtons.Left)
        return;
      this.pressed = true;
      this.Invalidate();
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (e.Button != MouseButtons.Left)
        return;
      this.pressed = false;
      this.Invalidate();
    }

    private void RaiseImageClick()
    {
      if (this.ImageClick == null)
        return;
      this.ImageClick((object) this, EventArgs.Empty);
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
      base.OnMouseClick(e);
      this.RaiseImageClick();
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      // A double click also raises ImageClick, so the second click of a pair is not lost.
      this.RaiseImageClick();
    }
  }
}
