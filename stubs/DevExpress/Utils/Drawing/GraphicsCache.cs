// Stand-in for the DevExpress.Utils.Drawing GraphicsCache, ObjectState and ObjectPainter: a Graphics with cached pens and brushes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace DevExpress.Utils.Drawing
{
  [Flags]
  public enum ObjectState
  {
    Normal = 0,
    Hot = 1,
    Pressed = 2,
    Disabled = 4,
    Selected = 8
  }

  public class GraphicsCache : IDisposable
  {
    private readonly Dictionary<Color, SolidBrush> brushes = new Dictionary<Color, SolidBrush>();
    private readonly Dictionary<KeyValuePair<Color, float>, Pen> pens = new Dictionary<KeyValuePair<Color, float>, Pen>();

    public GraphicsCache(Graphics graphics)
    {
      Graphics = graphics;
    }

    public GraphicsCache(PaintEventArgs e) : this(e.Graphics)
    {
      PaintArgs = e;
    }

    public Graphics Graphics { get; private set; }

    /// <summary>The shared text painter.</summary>
    public DevExpress.Utils.Paint.XPaint Paint
    {
      get { return DevExpress.Utils.Paint.XPaint.Graphics; }
    }

    public PaintEventArgs PaintArgs { get; private set; }

    public TextRenderingHint TextRenderingHint
    {
      get { return Graphics.TextRenderingHint; }
      set { Graphics.TextRenderingHint = value; }
    }

    public SolidBrush GetSolidBrush(Color color)
    {
      SolidBrush brush;
      if (!brushes.TryGetValue(color, out brush))
        brushes[color] = brush = new SolidBrush(color);
      return brush;
    }

    public Pen GetPen(Color color)
    {
      return GetPen(color, 1);
    }

    public Pen GetPen(Color color, int width)
    {
      KeyValuePair<Color, float> key = new KeyValuePair<Color, float>(color, width);
      Pen pen;
      if (!pens.TryGetValue(key, out pen))
        pens[key] = pen = new Pen(color, width);
      return pen;
    }

    public Brush GetGradientBrush(Rectangle rect, Color startColor, Color endColor, LinearGradientMode mode)
    {
      if (rect.Width <= 0 || rect.Height <= 0)
        return GetSolidBrush(startColor);
      return new LinearGradientBrush(rect, startColor, endColor, mode);
    }

    public void FillRectangle(Brush brush, Rectangle rect)
    {
      Graphics.FillRectangle(brush, rect);
    }

    public void FillRectangle(Color color, Rectangle rect)
    {
      Graphics.FillRectangle(GetSolidBrush(color), rect);
    }

    public void DrawRectangle(Pen pen, Rectangle rect)
    {
      Graphics.DrawRectangle(pen, rect);
    }

    public void DrawImage(Image image, Rectangle rect)
    {
      if (image != null)
        Graphics.DrawImage(image, rect);
    }

    public void DrawImage(Image image, Point point)
    {
      if (image != null)
        Graphics.DrawImage(image, point);
    }

    public void DrawImage(Image image, int x, int y)
    {
      if (image != null)
        Graphics.DrawImage(image, x, y);
    }

    public void DrawString(string text, Font font, Brush brush, Rectangle rect, StringFormat format)
    {
      Graphics.DrawString(text, font, brush, rect, format);
    }

    public void DrawString(string text, Font font, Brush brush, RectangleF rect, StringFormat format)
    {
      Graphics.DrawString(text, font, brush, rect, format);
    }

    public void DrawString(string text, Font font, Brush brush, Rectangle rect)
    {
      Graphics.DrawString(text, font, brush, rect);
    }

    public SizeF CalcTextSize(string text, Font font, StringFormat format, int maxWidth)
    {
      return Graphics.MeasureString(text ?? string.Empty, font, maxWidth, format);
    }

    public SizeF CalcTextSize(string text, Font font, StringFormat format, int maxWidth, int maxHeight)
    {
      return Graphics.MeasureString(text ?? string.Empty, font, new SizeF(maxWidth, maxHeight), format);
    }

    public void Dispose()
    {
      foreach (SolidBrush brush in brushes.Values)
        brush.Dispose();
      foreach (Pen pen in pens.Values)
        pen.Dispose();
      brushes.Clear();
      pens.Clear();
    }
  }

  public class ObjectInfoArgs
  {
    public ObjectInfoArgs()
    {
    }

    public ObjectInfoArgs(GraphicsCache cache)
    {
      Cache = cache;
    }

    public GraphicsCache Cache { get; set; }

    public Graphics Graphics
    {
      get { return Cache == null ? null : Cache.Graphics; }
    }

    public Rectangle Bounds { get; set; }

    public ObjectState State { get; set; }
  }

  public class ObjectPainter
  {
    /// <summary>Draws an object's default look; the stand-in's default look is the control's own background, so nothing is added.</summary>
    public virtual void DrawObject(object info)
    {
    }

    /// <summary>Draws text; the glass effect of Aero is not drawn.</summary>
    public static void DrawTextOnGlass(Graphics graphics, string text, Font font, Rectangle bounds, Color color, TextFormatFlags flags)
    {
      TextRenderer.DrawText(graphics, text, font, bounds, color, flags);
    }

    public static void DrawTextOnGlass(Graphics graphics, Font font, string text, Rectangle bounds, StringFormat format, Color color)
    {
      using (SolidBrush brush = new SolidBrush(color))
        graphics.DrawString(text, font, brush, bounds, format);
    }

    public static void DrawTextOnGlass(Graphics graphics, AppearanceObject appearance, string text, Rectangle bounds, StringFormat format)
    {
      using (SolidBrush brush = new SolidBrush(appearance.GetForeColor()))
        graphics.DrawString(text, appearance.Font, brush, bounds, format);
    }

    public static void DrawObject(GraphicsCache cache, ObjectPainter painter, ObjectInfoArgs e)
    {
      if (painter == null)
        return;
      e.Cache = cache;
      painter.DrawObject(e);
    }

    public virtual void DrawObject(ObjectInfoArgs e)
    {
    }

    /// <summary>The part of the object's bounds left for its content, measured with the graphics given.</summary>
    public static Rectangle GetObjectClientRectangle(Graphics graphics, ObjectPainter painter, ObjectInfoArgs e)
    {
      GraphicsCache saved = e.Cache;
      if (graphics != null && saved == null)
        e.Cache = new GraphicsCache(graphics);
      try
      {
        return painter == null ? e.Bounds : painter.GetObjectClientRectangle(e);
      }
      finally
      {
        e.Cache = saved;
      }
    }

    public virtual Rectangle GetObjectClientRectangle(ObjectInfoArgs e)
    {
      return e.Bounds;
    }

    /// <summary>The smallest bounds the painter draws the object in, measured with the graphics given.</summary>
    public static Rectangle CalcObjectMinBounds(Graphics graphics, ObjectPainter painter, ObjectInfoArgs e)
    {
      GraphicsCache saved = e.Cache;
      if (graphics != null && saved == null)
        e.Cache = new GraphicsCache(graphics);
      try
      {
        return painter == null ? Rectangle.Empty : painter.CalcObjectMinBounds(e);
      }
      finally
      {
        e.Cache = saved;
      }
    }

    public virtual Rectangle CalcObjectMinBounds(ObjectInfoArgs e)
    {
      return new Rectangle(e.Bounds.Location, Size.Empty);
    }
  }
}
