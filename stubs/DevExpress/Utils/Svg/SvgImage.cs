// Stand-in for the DevExpress.Utils.Svg vector images: an SVG document read into a tree of elements that
// can be cloned with changed style values and rendered to a bitmap (rectangles, circles, ellipses, lines,
// polylines, polygons, simple paths and text; groups with translate/scale transforms).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using DevExpress.Utils.Design;

namespace DevExpress.Utils.Svg
{
  public class SvgElement
  {
    private readonly List<SvgElement> elements = new List<SvgElement>();
    private readonly Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.Ordinal);

    public string TagName { get; internal set; }

    public List<SvgElement> Elements
    {
      get { return elements; }
    }

    public IDictionary<string, string> Attributes
    {
      get { return attributes; }
    }

    public string Id
    {
      get { return GetAttribute("id"); }
      set { SetAttribute("id", value); }
    }

    public string Fill
    {
      get { return GetStyle("fill"); }
      set { SetStyle("fill", value); }
    }

    public string Stroke
    {
      get { return GetStyle("stroke"); }
      set { SetStyle("stroke", value); }
    }

    public string StopColor
    {
      get { return GetStyle("stop-color"); }
      set { SetStyle("stop-color", value); }
    }

    public string Opacity
    {
      get { return GetStyle("opacity"); }
      set { SetStyle("opacity", value); }
    }

    public string GetAttribute(string name)
    {
      string value;
      return attributes.TryGetValue(name, out value) ? value : null;
    }

    public void SetAttribute(string name, string value)
    {
      if (value == null)
        attributes.Remove(name);
      else
        attributes[name] = value;
    }

    /// <summary>
    /// A property set in the style attribute wins over the attribute of the same name.
    /// </summary>
    public string GetStyle(string name)
    {
      string style = GetAttribute("style");
      if (style != null)
      {
        foreach (string part in style.Split(';'))
        {
          int colon = part.IndexOf(':');
          if (colon > 0 && part.Substring(0, colon).Trim() == name)
            return part.Substring(colon + 1).Trim();
        }
      }
      return GetAttribute(name);
    }

    public void SetStyle(string name, string value)
    {
      string style = GetAttribute("style");
      if (style != null)
      {
        List<string> parts = new List<string>();
        foreach (string part in style.Split(';'))
        {
          int colon = part.IndexOf(':');
          if (colon > 0 && part.Substring(0, colon).Trim() != name)
            parts.Add(part.Trim());
        }
        SetAttribute("style", parts.Count == 0 ? null : string.Join(";", parts));
      }
      SetAttribute(name, value);
    }

    internal virtual SvgElement CreateCopy()
    {
      SvgElement copy = (SvgElement)Activator.CreateInstance(GetType(), true);
      copy.TagName = TagName;
      foreach (KeyValuePair<string, string> pair in attributes)
        copy.attributes[pair.Key] = pair.Value;
      return copy;
    }

    internal SvgElement DeepClone(Action<SvgElement, Hashtable> changeStyle)
    {
      SvgElement copy = CreateCopy();
      foreach (SvgElement child in elements)
        copy.elements.Add(child.DeepClone(changeStyle));
      if (changeStyle != null)
      {
        Hashtable table = new Hashtable();
        table["Fill"] = copy.Fill;
        table["Stroke"] = copy.Stroke;
        table["StopColor"] = copy.StopColor;
        table["Opacity"] = copy.Opacity;
        changeStyle(copy, table);
        copy.Fill = (string)table["Fill"];
        copy.Stroke = (string)table["Stroke"];
        copy.StopColor = (string)table["StopColor"];
        copy.Opacity = (string)table["Opacity"];
      }
      return copy;
    }
  }

  public class SvgRoot : SvgElement
  {
  }

  public class SvgGroup : SvgElement
  {
  }

  public class SvgPolygon : SvgElement
  {
  }

  public class SvgPolyline : SvgElement
  {
  }

  public class SvgRectangle : SvgElement
  {
  }

  public class SvgCircle : SvgElement
  {
  }

  public class SvgEllipse : SvgElement
  {
  }

  public class SvgLine : SvgElement
  {
  }

  public class SvgPath : SvgElement
  {
  }

  public class SvgText : SvgElement
  {
  }

  public class SvgGradientStop : SvgElement
  {
  }

  /// <summary>
  /// The character data of a text element.
  /// </summary>
  public class SvgContent : SvgElement
  {
    public string Content { get; private set; }

    internal void SetContent(string content)
    {
      Content = content;
    }

    internal override SvgElement CreateCopy()
    {
      SvgContent copy = (SvgContent)base.CreateCopy();
      copy.Content = Content;
      return copy;
    }
  }

  public class SvgImage
  {
    private readonly List<SvgElement> elements = new List<SvgElement>();

    private SvgImage()
    {
    }

    public SvgImage(Stream stream)
    {
      XmlDocument document = new XmlDocument();
      document.XmlResolver = null;
      using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
        document.Load(reader);
      if (document.DocumentElement != null)
        elements.Add(Read(document.DocumentElement));
    }

    public static SvgImage FromStream(Stream stream)
    {
      return new SvgImage(stream);
    }

    public static SvgImage FromFile(string path)
    {
      using (FileStream stream = File.OpenRead(path))
        return new SvgImage(stream);
    }

    public List<SvgElement> Elements
    {
      get { return elements; }
    }

    public SvgRoot Root
    {
      get { return elements.Find(e => e is SvgRoot) as SvgRoot; }
    }

    public double Width
    {
      get { return Root == null ? 0 : SvgRenderer.Length(Root.GetAttribute("width"), ViewBox.Width); }
    }

    public double Height
    {
      get { return Root == null ? 0 : SvgRenderer.Length(Root.GetAttribute("height"), ViewBox.Height); }
    }

    internal RectangleF ViewBox
    {
      get
      {
        string viewBox = Root == null ? null : Root.GetAttribute("viewBox");
        if (viewBox != null)
        {
          double[] v = SvgRenderer.Numbers(viewBox);
          if (v.Length == 4)
            return new RectangleF((float)v[0], (float)v[1], (float)v[2], (float)v[3]);
        }
        return RectangleF.Empty;
      }
    }

    public SvgImage Clone()
    {
      return Clone(null);
    }

    /// <summary>
    /// Copies the whole tree; changeStyle sees each copied element with its Fill, Stroke, StopColor
    /// and Opacity in a table, and what it leaves in the table is written back to the copy.
    /// </summary>
    public SvgImage Clone(Action<SvgElement, Hashtable> changeStyle)
    {
      SvgImage copy = new SvgImage();
      foreach (SvgElement element in elements)
        copy.elements.Add(element.DeepClone(changeStyle));
      return copy;
    }

    private static SvgElement Read(XmlElement node)
    {
      SvgElement element = Create(node.LocalName);
      element.TagName = node.LocalName;
      foreach (XmlAttribute attribute in node.Attributes)
        element.Attributes[attribute.LocalName] = attribute.Value;
      foreach (XmlNode child in node.ChildNodes)
      {
        XmlElement childElement = child as XmlElement;
        if (childElement != null)
        {
          element.Elements.Add(Read(childElement));
        }
        else if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA)
        {
          SvgContent content = new SvgContent();
          content.TagName = "#text";
          content.SetContent(child.Value);
          element.Elements.Add(content);
        }
      }
      return element;
    }

    private static SvgElement Create(string tag)
    {
      switch (tag)
      {
        case "svg": return new SvgRoot();
        case "g": return new SvgGroup();
        case "polygon": return new SvgPolygon();
        case "polyline": return new SvgPolyline();
        case "rect": return new SvgRectangle();
        case "circle": return new SvgCircle();
        case "ellipse": return new SvgEllipse();
        case "line": return new SvgLine();
        case "path": return new SvgPath();
        case "text": return new SvgText();
        case "tspan": return new SvgText();
        case "stop": return new SvgGradientStop();
        default: return new SvgElement();
      }
    }
  }

  public class SvgBitmap
  {
    private readonly SvgImage image;

    public SvgBitmap(SvgImage image)
    {
      this.image = image;
    }

    public SvgImage SvgImage
    {
      get { return image; }
    }

    public Image Render(ISvgPaletteProvider palette)
    {
      return Render(palette, 1.0);
    }

    public Image Render(ISvgPaletteProvider palette, double scaleFactor)
    {
      return new SvgRenderer(image, palette).Render(scaleFactor);
    }
  }

  public static class SvgBitmapExtension
  {
    public static Image Render(this SvgBitmap bitmap, ISvgPaletteProvider palette)
    {
      return bitmap.Render(palette, 1.0);
    }
  }

  internal class SvgRenderer
  {
    private readonly SvgImage image;
    private readonly ISvgPaletteProvider palette;

    public SvgRenderer(SvgImage image, ISvgPaletteProvider palette)
    {
      this.image = image;
      this.palette = palette;
    }

    public Image Render(double scale)
    {
      RectangleF viewBox = image.ViewBox;
      double width = image.Width > 0 ? image.Width : (viewBox.Width > 0 ? viewBox.Width : 16);
      double height = image.Height > 0 ? image.Height : (viewBox.Height > 0 ? viewBox.Height : 16);
      int w = Math.Max(1, (int)Math.Round(width * scale));
      int h = Math.Max(1, (int)Math.Round(height * scale));
      Bitmap bitmap = new Bitmap(w, h);
      using (Graphics g = Graphics.FromImage(bitmap))
      {
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        g.ScaleTransform((float)scale, (float)scale);
        if (viewBox.Width > 0 && viewBox.Height > 0)
        {
          g.ScaleTransform((float)(width / viewBox.Width), (float)(height / viewBox.Height));
          g.TranslateTransform(-viewBox.X, -viewBox.Y);
        }
        foreach (SvgElement element in image.Elements)
          Draw(g, element, "black", null);
      }
      return bitmap;
    }

    private void Draw(Graphics g, SvgElement element, string inheritedFill, string inheritedStroke)
    {
      if (element is SvgContent || element is SvgGradientStop || element.TagName == "defs" || element.GetStyle("display") == "none")
        return;
      string fill = element.Fill ?? inheritedFill;
      string stroke = element.Stroke ?? inheritedStroke;
      GraphicsState state = g.Save();
      try
      {
        ApplyTransform(g, element.GetAttribute("transform"));
        using (GraphicsPath path = CreatePath(element))
        {
          if (path != null)
          {
            Color fillColor;
            if (!(element is SvgLine) && !(element is SvgPolyline) && TryColor(fill, element, out fillColor))
            {
              using (SolidBrush brush = new SolidBrush(fillColor))
                g.FillPath(brush, path);
            }
            Color strokeColor;
            if (TryColor(stroke, element, out strokeColor))
            {
              float strokeWidth = (float)Length(element.GetStyle("stroke-width"), 1);
              using (Pen pen = new Pen(strokeColor, strokeWidth))
                g.DrawPath(pen, path);
            }
          }
        }
        if (element is SvgText)
          DrawText(g, element, fill);
        else
        {
          foreach (SvgElement child in element.Elements)
            Draw(g, child, fill, stroke);
        }
      }
      finally
      {
        g.Restore(state);
      }
    }

    private void DrawText(Graphics g, SvgElement element, string fill)
    {
      StringBuilder text = new StringBuilder();
      foreach (SvgElement child in element.Elements)
      {
        SvgContent content = child as SvgContent;
        if (content != null)
          text.Append(content.Content);
      }
      Color color;
      if (text.Length == 0 || !TryColor(fill, element, out color))
        return;
      float size = (float)Length(element.GetStyle("font-size"), 12);
      string family = element.GetStyle("font-family");
      string weight = element.GetStyle("font-weight");
      FontStyle style = weight == "bold" || weight == "700" || weight == "600" ? FontStyle.Bold : FontStyle.Regular;
      Font font;
      try
      {
        font = new Font(string.IsNullOrEmpty(family) ? "Arial" : family.Split(',')[0].Trim('\'', '"', ' '), size, style, GraphicsUnit.Pixel);
      }
      catch (ArgumentException)
      {
        font = new Font(FontFamily.GenericSansSerif, size, style, GraphicsUnit.Pixel);
      }
      using (font)
      using (SolidBrush brush = new SolidBrush(color))
      {
        float x = (float)Length(element.GetAttribute("x"), 0);
        float y = (float)Length(element.GetAttribute("y"), 0);
        float ascent = size * font.FontFamily.GetCellAscent(style) / font.FontFamily.GetEmHeight(style);
        string s = text.ToString().Trim();
        string anchor = element.GetStyle("text-anchor");
        if (anchor == "middle" || anchor == "end")
        {
          float w = g.MeasureString(s, font, PointF.Empty, StringFormat.GenericTypographic).Width;
          x -= anchor == "middle" ? w / 2 : w;
        }
        g.DrawString(s, font, brush, x, y - ascent, StringFormat.GenericTypographic);
      }
    }

    private bool TryColor(string value, SvgElement element, out Color color)
    {
      color = Color.Empty;
      if (string.IsNullOrEmpty(value) || value == "none" || value.StartsWith("url(", StringComparison.Ordinal))
        return false;
      try
      {
        color = ColorTranslator.FromHtml(value);
      }
      catch (Exception)
      {
        return false;
      }
      string opacity = element.GetStyle("fill-opacity") ?? element.Opacity;
      if (opacity != null)
        color = Color.FromArgb((int)(255 * Math.Max(0, Math.Min(1, Length(opacity, 1)))), color);
      if (palette != null)
        color = palette.GetColor(color);
      return true;
    }

    private static void ApplyTransform(Graphics g, string transform)
    {
      if (string.IsNullOrEmpty(transform))
        return;
      foreach (Match m in Regex.Matches(transform, @"(\w+)\s*\(([^)]*)\)"))
      {
        double[] v = Numbers(m.Groups[2].Value);
        switch (m.Groups[1].Value)
        {
          case "translate":
            if (v.Length > 0)
              g.TranslateTransform((float)v[0], v.Length > 1 ? (float)v[1] : 0f);
            break;
          case "scale":
            if (v.Length > 0)
              g.ScaleTransform((float)v[0], v.Length > 1 ? (float)v[1] : (float)v[0]);
            break;
          case "rotate":
            if (v.Length > 0)
              g.RotateTransform((float)v[0]);
            break;
          case "matrix":
            if (v.Length == 6)
              g.MultiplyTransform(new Matrix((float)v[0], (float)v[1], (float)v[2], (float)v[3], (float)v[4], (float)v[5]));
            break;
        }
      }
    }

    private static GraphicsPath CreatePath(SvgElement e)
    {
      GraphicsPath path = new GraphicsPath();
      if (e is SvgRectangle)
      {
        path.AddRectangle(new RectangleF((float)Length(e.GetAttribute("x"), 0), (float)Length(e.GetAttribute("y"), 0), (float)Length(e.GetAttribute("width"), 0), (float)Length(e.GetAttribute("height"), 0)));
      }
      else if (e is SvgCircle)
      {
        float r = (float)Length(e.GetAttribute("r"), 0);
        path.AddEllipse((float)Length(e.GetAttribute("cx"), 0) - r, (float)Length(e.GetAttribute("cy"), 0) - r, 2 * r, 2 * r);
      }
      else if (e is SvgEllipse)
      {
        float rx = (float)Length(e.GetAttribute("rx"), 0);
        float ry = (float)Length(e.GetAttribute("ry"), 0);
        path.AddEllipse((float)Length(e.GetAttribute("cx"), 0) - rx, (float)Length(e.GetAttribute("cy"), 0) - ry, 2 * rx, 2 * ry);
      }
      else if (e is SvgLine)
      {
        path.AddLine((float)Length(e.GetAttribute("x1"), 0), (float)Length(e.GetAttribute("y1"), 0), (float)Length(e.GetAttribute("x2"), 0), (float)Length(e.GetAttribute("y2"), 0));
      }
      else if (e is SvgPolygon || e is SvgPolyline)
      {
        PointF[] points = Points(e.GetAttribute("points"));
        if (points.Length < 2)
        {
          path.Dispose();
          return null;
        }
        if (e is SvgPolygon)
          path.AddPolygon(points);
        else
          path.AddLines(points);
      }
      else if (e is SvgPath)
      {
        AddPathData(path, e.GetAttribute("d") ?? string.Empty);
      }
      else
      {
        path.Dispose();
        return null;
      }
      return path;
    }

    /// <summary>
    /// Move, line, horizontal, vertical, cubic and quadratic curve and close commands, absolute and
    /// relative.
    /// </summary>
    private static void AddPathData(GraphicsPath path, string data)
    {
      PointF current = PointF.Empty;
      PointF start = PointF.Empty;
      foreach (Match m in Regex.Matches(data, @"([MmLlHhVvCcQqZz])([^MmLlHhVvCcQqZzAaSsTt]*)"))
      {
        char cmd = m.Groups[1].Value[0];
        bool rel = char.IsLower(cmd);
        double[] v = Numbers(m.Groups[2].Value);
        switch (char.ToUpperInvariant(cmd))
        {
          case 'M':
            for (int i = 0; i + 1 < v.Length; i += 2)
            {
              PointF p = rel ? new PointF(current.X + (float)v[i], current.Y + (float)v[i + 1]) : new PointF((float)v[i], (float)v[i + 1]);
              if (i == 0)
              {
                path.StartFigure();
                start = p;
              }
              else
                path.AddLine(current, p);
              current = p;
            }
            break;
          case 'L':
            for (int i = 0; i + 1 < v.Length; i += 2)
            {
              PointF p = rel ? new PointF(current.X + (float)v[i], current.Y + (float)v[i + 1]) : new PointF((float)v[i], (float)v[i + 1]);
              path.AddLine(current, p);
              current = p;
            }
            break;
          case 'H':
            foreach (double x in v)
            {
              PointF p = new PointF(rel ? current.X + (float)x : (float)x, current.Y);
              path.AddLine(current, p);
              current = p;
            }
            break;
          case 'V':
            foreach (double y in v)
            {
              PointF p = new PointF(current.X, rel ? current.Y + (float)y : (float)y);
              path.AddLine(current, p);
              current = p;
            }
            break;
          case 'C':
            for (int i = 0; i + 5 < v.Length; i += 6)
            {
              float ox = rel ? current.X : 0, oy = rel ? current.Y : 0;
              PointF p = new PointF(ox + (float)v[i + 4], oy + (float)v[i + 5]);
              path.AddBezier(current, new PointF(ox + (float)v[i], oy + (float)v[i + 1]), new PointF(ox + (float)v[i + 2], oy + (float)v[i + 3]), p);
              current = p;
            }
            break;
          case 'Q':
            for (int i = 0; i + 3 < v.Length; i += 4)
            {
              float ox = rel ? current.X : 0, oy = rel ? current.Y : 0;
              PointF c = new PointF(ox + (float)v[i], oy + (float)v[i + 1]);
              PointF p = new PointF(ox + (float)v[i + 2], oy + (float)v[i + 3]);
              PointF c1 = new PointF(current.X + 2f / 3f * (c.X - current.X), current.Y + 2f / 3f * (c.Y - current.Y));
              PointF c2 = new PointF(p.X + 2f / 3f * (c.X - p.X), p.Y + 2f / 3f * (c.Y - p.Y));
              path.AddBezier(current, c1, c2, p);
              current = p;
            }
            break;
          case 'Z':
            path.CloseFigure();
            current = start;
            break;
        }
      }
    }

    private static PointF[] Points(string value)
    {
      double[] v = Numbers(value ?? string.Empty);
      PointF[] points = new PointF[v.Length / 2];
      for (int i = 0; i < points.Length; i++)
        points[i] = new PointF((float)v[2 * i], (float)v[2 * i + 1]);
      return points;
    }

    internal static double[] Numbers(string value)
    {
      MatchCollection matches = Regex.Matches(value, @"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");
      double[] result = new double[matches.Count];
      for (int i = 0; i < result.Length; i++)
        result[i] = double.Parse(matches[i].Value, CultureInfo.InvariantCulture);
      return result;
    }

    internal static double Length(string value, double defaultValue)
    {
      if (string.IsNullOrEmpty(value))
        return defaultValue;
      Match m = Regex.Match(value, @"^\s*([-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?)\s*(%?)");
      if (!m.Success)
        return defaultValue;
      double number = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
      return m.Groups[4].Value == "%" ? defaultValue * number / 100 : number;
    }
  }
}
