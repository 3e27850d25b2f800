using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Common
{
  /// <summary>
  /// The small control of a scroll-bar pane or splitter bar (EditorSnippet, SplitterBar): a
  /// raised button face with the pane's text or image, laid out by RichTextScrollManager.
  /// </summary>
  internal class r : Control
  {
    private ImageList images;
    private int imageIndex = -1;

    public r()
    {
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
      SetStyle(ControlStyles.Selectable, false);
      Visible = false;
    }

    public ImageList Images
    {
      get { return images; }
      set
      {
        images = value;
        Invalidate();
      }
    }

    public int ImageIndex
    {
      get { return imageIndex; }
      set
      {
        imageIndex = value;
        Invalidate();
      }
    }

    protected override void OnTextChanged(System.EventArgs e)
    {
      base.OnTextChanged(e);
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      Rectangle bounds = ClientRectangle;
      e.Graphics.FillRectangle(SystemBrushes.Control, bounds);
      ControlPaint.DrawBorder3D(e.Graphics, bounds, Border3DStyle.Raised);
      if (images != null && imageIndex >= 0 && imageIndex < images.Images.Count)
      {
        Size size = images.ImageSize;
        images.Draw(e.Graphics, bounds.Left + (bounds.Width - size.Width) / 2, bounds.Top + (bounds.Height - size.Height) / 2, imageIndex);
      }
      else if (Text.Length > 0)
        TextRenderer.DrawText(e.Graphics, Text, Font, bounds, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
      base.OnPaint(e);
    }
  }
}
