// Stand-in for the DevExpress.Skins element painting: an element's picture (SkinImage: one or more equal frames stacked
// top to bottom, and the margins its corners keep), the info an element is drawn with (SkinElementInfo) and the painter
// (SkinElementPainter): the picture's frame drawn nine-sliced into the bounds, or, without a picture, the element's back
// colour and border; the client rectangle is the bounds less the element's content margins.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;

namespace DevExpress.Skins
{
  public enum SkinImageStretch
  {
    Stretch,
    Tile,
    NoResize
  }

  public class SkinPaddingEdges
  {
    public SkinPaddingEdges()
    {
    }

    public SkinPaddingEdges(int all) : this(all, all, all, all)
    {
    }

    public SkinPaddingEdges(int left, int top, int right, int bottom)
    {
      Left = left;
      Top = top;
      Right = right;
      Bottom = bottom;
    }

    public int Left { get; set; }

    public int Top { get; set; }

    public int Right { get; set; }

    public int Bottom { get; set; }

    public Rectangle Deflate(Rectangle bounds)
    {
      return Rectangle.FromLTRB(bounds.Left + Left, bounds.Top + Top, Math.Max(bounds.Left + Left, bounds.Right - Right),
        Math.Max(bounds.Top + Top, bounds.Bottom - Bottom));
    }
  }

  public class SkinImage
  {
    public Image Image { get; set; }

    /// <summary>Frames stacked in the picture (normal, inactive, ...).</summary>
    public int ImageCount { get; set; } = 1;

    public SkinPaddingEdges SizingMargins { get; set; } = new SkinPaddingEdges();

    public SkinImageStretch Stretch { get; set; }

    /// <summary>Where frame index lies in the picture.</summary>
    public Rectangle GetImageBounds(int index)
    {
      if (Image == null)
        return Rectangle.Empty;
      int count = Math.Max(1, ImageCount);
      int height = Image.Height / count;
      return new Rectangle(0, Math.Max(0, Math.Min(index, count - 1)) * height, Image.Width, height);
    }
  }

  public class SkinElementInfo : ObjectInfoArgs
  {
    public SkinElementInfo(SkinElement element) : this(element, Rectangle.Empty)
    {
    }

    public SkinElementInfo(SkinElement element, Rectangle bounds)
    {
      Element = element;
      Bounds = bounds;
    }

    public SkinElement Element { get; private set; }

    public int ImageIndex { get; set; }

    /// <summary>The back colour drawn when the element has no picture (empty: BackAppearance's, else the element's own).</summary>
    public Color BackColor { get; set; }

    public DevExpress.Utils.AppearanceObject BackAppearance { get; set; }
  }

  public class SkinElementPainter : ObjectPainter
  {
    public static readonly SkinElementPainter Default = new SkinElementPainter();

    public override Rectangle GetObjectClientRectangle(ObjectInfoArgs e)
    {
      SkinElementInfo info = e as SkinElementInfo;
      if (info == null || info.Element == null)
        return e.Bounds;
      return info.Element.ContentMargins.Deflate(e.Bounds);
    }

    /// <summary>The smallest bounds the element is drawn in: a frame of its picture, without one the system's check box size.</summary>
    public override Rectangle CalcObjectMinBounds(ObjectInfoArgs e)
    {
      SkinElementInfo info = e as SkinElementInfo;
      if (info == null || info.Element == null)
        return base.CalcObjectMinBounds(e);
      SkinImage image = info.Element.Image;
      return new Rectangle(e.Bounds.Location, image.Image != null ? image.GetImageBounds(0).Size : SystemInformation.MenuCheckSize);
    }

    /// <summary>The picture's frame of a state: normal 0, hot 1, pressed 2, disabled 3 (a picture's first group of frames).</summary>
    public int CalcDefaultImageIndex(SkinImage image, ObjectState state)
    {
      if ((state & ObjectState.Disabled) != 0)
        return 3;
      if ((state & ObjectState.Pressed) != 0)
        return 2;
      return (state & ObjectState.Hot) != 0 ? 1 : 0;
    }

    public override void DrawObject(ObjectInfoArgs e)
    {
      SkinElementInfo info = e as SkinElementInfo;
      if (info == null || info.Element == null || e.Cache == null || e.Bounds.Width <= 0 || e.Bounds.Height <= 0)
        return;
      SkinImage image = info.Element.Image;
      if (image.Image != null)
      {
        DrawImageStretchTile(info, image.SizingMargins, image.Image, image.GetImageBounds(info.ImageIndex), e.Bounds, image.Stretch);
        return;
      }
      Color back = !info.BackColor.IsEmpty ? info.BackColor
        : info.BackAppearance != null && !info.BackAppearance.BackColor.IsEmpty ? info.BackAppearance.BackColor : info.Element.Color.BackColor;
      e.Cache.FillRectangle(back, e.Bounds);
      Rectangle r = e.Bounds;
      Graphics g = e.Cache.Graphics;
      g.DrawLine(e.Cache.GetPen(info.Element.Border.Top), r.Left, r.Top, r.Right - 1, r.Top);
      g.DrawLine(e.Cache.GetPen(info.Element.Border.Bottom), r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
      g.DrawLine(e.Cache.GetPen(info.Element.Border.Left), r.Left, r.Top, r.Left, r.Bottom - 1);
      g.DrawLine(e.Cache.GetPen(info.Element.Border.Right), r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
    }

    /// <summary>
    /// Draws the imageBounds part of the picture into destBounds: the corners and edges the padding marks keep their size,
    /// the middle is stretched (or tiled, or drawn once unresized).
    /// </summary>
    protected virtual void DrawImageStretchTile(SkinElementInfo info, SkinPaddingEdges paddingEdgesData, Image image, Rectangle imageBounds,
      Rectangle destBounds, SkinImageStretch stretch)
    {
      Graphics g = info.Cache.Graphics;
      SkinPaddingEdges pad = paddingEdgesData ?? new SkinPaddingEdges();
      int[] sx = { imageBounds.Left, imageBounds.Left + pad.Left, imageBounds.Right - pad.Right, imageBounds.Right };
      int[] sy = { imageBounds.Top, imageBounds.Top + pad.Top, imageBounds.Bottom - pad.Bottom, imageBounds.Bottom };
      int[] dx = { destBounds.Left, destBounds.Left + pad.Left, destBounds.Right - pad.Right, destBounds.Right };
      int[] dy = { destBounds.Top, destBounds.Top + pad.Top, destBounds.Bottom - pad.Bottom, destBounds.Bottom };
      InterpolationMode mode = g.InterpolationMode;
      g.InterpolationMode = InterpolationMode.NearestNeighbor;
      try
      {
        for (int row = 0; row < 3; row++)
        {
          for (int col = 0; col < 3; col++)
          {
            Rectangle src = Rectangle.FromLTRB(sx[col], sy[row], sx[col + 1], sy[row + 1]);
            Rectangle dest = Rectangle.FromLTRB(dx[col], dy[row], dx[col + 1], dy[row + 1]);
            if (src.Width <= 0 || src.Height <= 0 || dest.Width <= 0 || dest.Height <= 0)
              continue;
            if (row == 1 && col == 1 && stretch == SkinImageStretch.Tile)
            {
              for (int y = dest.Top; y < dest.Bottom; y += src.Height)
                for (int x = dest.Left; x < dest.Right; x += src.Width)
                {
                  Rectangle tile = Rectangle.Intersect(dest, new Rectangle(x, y, src.Width, src.Height));
                  g.DrawImage(image, tile, new Rectangle(src.X, src.Y, tile.Width, tile.Height), GraphicsUnit.Pixel);
                }
            }
            else if (row == 1 && col == 1 && stretch == SkinImageStretch.NoResize)
            {
              Rectangle once = Rectangle.Intersect(dest, new Rectangle(dest.Location, src.Size));
              g.DrawImage(image, once, new Rectangle(src.X, src.Y, once.Width, once.Height), GraphicsUnit.Pixel);
            }
            else
            {
              g.DrawImage(image, dest, src, GraphicsUnit.Pixel);
            }
          }
        }
      }
      finally
      {
        g.InterpolationMode = mode;
      }
    }
  }
}
