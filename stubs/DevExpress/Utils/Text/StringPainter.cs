// Stand-in for the DevExpress.Utils.Text HTML string painter: lays out text with simple HTML tags (<b>, <i>,
// <u>, <s>, <color=..>, <size=..>, <href=..>, <br>) into word blocks wrapped to a width, draws them, and finds
// the link under a point.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Text.Internal;

namespace DevExpress.Utils.Text
{
  /// <summary>A font's line height and the widths of single characters drawn in it.</summary>
  public class FontCache
  {
    private readonly Font font;

    public FontCache(Graphics graphics, Font font)
    {
      this.font = font;
      Height = (int)Math.Ceiling(font.GetHeight(graphics));
    }

    public int Height { get; private set; }

    public static bool IsReturn(char ch)
    {
      return ch == '\r' || ch == '\n';
    }

    /// <summary>
    /// The width of each character of the text as it stands in the text drawn with the format
    /// (spaces counted, line breaks none), measured 32 characters at a time.
    /// </summary>
    public int[] GetCharactersWidth(Graphics graphics, string text, StringFormat format)
    {
      int[] widths = new int[text.Length];
      using (StringFormat measure = new StringFormat(format))
      {
        measure.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
        for (int start = 0; start < text.Length; start += 32)
        {
          int count = Math.Min(32, text.Length - start);
          CharacterRange[] ranges = new CharacterRange[count];
          for (int i = 0; i < count; i++)
            ranges[i] = new CharacterRange(start + i, 1);
          measure.SetMeasurableCharacterRanges(ranges);
          Region[] regions = graphics.MeasureCharacterRanges(text, font, new RectangleF(0, 0, float.MaxValue / 4, float.MaxValue / 4), measure);
          for (int i = 0; i < count; i++)
          {
            widths[start + i] = IsReturn(text[start + i]) ? 0 : (int)Math.Round(regions[i].GetBounds(graphics).Width);
            regions[i].Dispose();
          }
        }
      }
      return widths;
    }
  }

  /// <summary>A line of a text: where it starts, how many characters it holds, and how wide it is.</summary>
  public class TextLine
  {
    public TextLine()
    {
    }

    public TextLine(int position, int length, int width)
    {
      Position = position;
      Length = length;
      Width = width;
    }

    public int Position { get; private set; }

    public int Length { get; private set; }

    public int Width { get; private set; }
  }

  /// <summary>The margins kept between a text's bounds and its characters.</summary>
  public static class TextUtils
  {
    public const int LeftOffset = 1;
    public const int TopOffset = 0;
    public const int RightOffset = 1;
    public const int BottomOffset = 0;
  }

  public class StringInfo
  {
    private readonly List<StringBlock> blocks = new List<StringBlock>();
    private readonly List<Rectangle> blocksBounds = new List<Rectangle>();

    public string SourceString { get; internal set; }

    public Rectangle OriginalBounds { get; internal set; }

    public List<StringBlock> Blocks
    {
      get { return blocks; }
    }

    public List<Rectangle> BlocksBounds
    {
      get { return blocksBounds; }
    }

    public Color ForeColor { get; internal set; }

    public Color LinkColor { get; internal set; }

    /// <summary>The union of the block bounds; the origin of the layout when there are no blocks.</summary>
    public Rectangle Bounds
    {
      get
      {
        if (blocksBounds.Count == 0)
          return new Rectangle(OriginalBounds.Location, Size.Empty);
        Rectangle result = blocksBounds[0];
        for (int i = 1; i < blocksBounds.Count; i++)
          result = Rectangle.Union(result, blocksBounds[i]);
        return result;
      }
    }

    public StringBlock GetLinkByPoint(Point pt)
    {
      for (int i = 0; i < blocks.Count && i < blocksBounds.Count; i++)
      {
        if (!string.IsNullOrEmpty(blocks[i].Link) && blocksBounds[i].Contains(pt))
          return blocks[i];
      }
      return null;
    }

    public void UpdateAppearanceColors(AppearanceObject appearance)
    {
      if (appearance == null)
        return;
      ForeColor = appearance.GetForeColor();
    }

    internal void Offset(int dx, int dy)
    {
      for (int i = 0; i < blocksBounds.Count; i++)
      {
        Rectangle r = blocksBounds[i];
        r.Offset(dx, dy);
        blocksBounds[i] = r;
      }
      Rectangle o = OriginalBounds;
      o.Offset(dx, dy);
      OriginalBounds = o;
    }
  }

  public class StringPainter
  {
    private static readonly StringPainter defaultPainter = new StringPainter();
    private static readonly Regex TagRegex = new Regex(@"<(/?)(\w+)(?:\s*=\s*([^>]*))?\s*/?>", RegexOptions.Compiled);

    public static StringPainter Default
    {
      get { return defaultPainter; }
    }

    public StringInfo Calculate(Graphics g, AppearanceObject appearance, string text, Rectangle bounds)
    {
      return Calculate(g, appearance, appearance.GetTextOptions(), text, bounds, null, null);
    }

    /// <summary>
    /// Splits the text into runs of one style, then into words, and places the words left to right,
    /// starting a new line at a break or where a word would pass the right edge (a width of 0 or less
    /// never wraps).
    /// </summary>
    public StringInfo Calculate(Graphics g, AppearanceObject appearance, TextOptions options, string text, Rectangle bounds, object painter, object context)
    {
      StringInfo info = new StringInfo();
      info.SourceString = text;
      info.OriginalBounds = bounds;
      info.ForeColor = appearance.GetForeColor();
      info.LinkColor = SystemColors.HotTrack;
      if (string.IsNullOrEmpty(text))
        return info;
      Font baseFont = appearance.GetFont();
      bool wrap = bounds.Width > 0 && (options == null || options.WordWrap != WordWrap.NoWrap);
      int x = bounds.X;
      int y = bounds.Y;
      int lineHeight = 0;
      int lineNumber = 0;
      int lineStart = 0;
      bool wrapped = false;
      foreach (Run run in Parse(text, baseFont))
      {
        if (run.LineBreak)
        {
          FinishLine(info, lineStart, lineHeight);
          y += lineHeight == 0 ? baseFont.Height : lineHeight;
          x = bounds.X;
          lineHeight = 0;
          lineNumber++;
          lineStart = info.Blocks.Count;
          continue;
        }
        Font font = run.CreateFont(baseFont);
        foreach (string word in SplitWords(run.Text))
        {
          Size size = TextRenderer.MeasureText(g, word, font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix);
          if (wrap && x > bounds.X && x + size.Width > bounds.Right && !string.IsNullOrWhiteSpace(word))
          {
            FinishLine(info, lineStart, lineHeight);
            y += lineHeight;
            x = bounds.X;
            lineHeight = 0;
            lineNumber++;
            lineStart = info.Blocks.Count;
            wrapped = true;
          }
          // A space that would open a wrapped line is dropped.
          if (wrapped && info.Blocks.Count == lineStart && string.IsNullOrWhiteSpace(word))
            continue;
          wrapped = false;
          StringBlock block = new StringBlock();
          block.Text = word;
          block.LineNumber = lineNumber;
          block.Type = StringBlockType.Text;
          block.Link = run.Link;
          block.FontSettings.Style = run.Style;
          block.FontSettings.Size = run.Size;
          block.FontSettings.Color = run.Color;
          block.SetFontInfo(font, font.Height, (int)Math.Round(font.Size * font.FontFamily.GetCellAscent(font.Style) / font.FontFamily.GetEmHeight(font.Style)));
          info.Blocks.Add(block);
          info.BlocksBounds.Add(new Rectangle(x, y, size.Width, font.Height));
          x += size.Width;
          lineHeight = Math.Max(lineHeight, font.Height);
        }
      }
      FinishLine(info, lineStart, lineHeight);
      return info;
    }

    /// <summary>Puts the blocks of a line on a common baseline at the bottom of the line.</summary>
    private static void FinishLine(StringInfo info, int lineStart, int lineHeight)
    {
      for (int i = lineStart; i < info.BlocksBounds.Count; i++)
      {
        Rectangle r = info.BlocksBounds[i];
        info.BlocksBounds[i] = new Rectangle(r.X, r.Y + lineHeight - r.Height, r.Width, r.Height);
      }
    }

    /// <summary>Moves a layout made for other bounds to the origin of the new bounds.</summary>
    public void UpdateLocation(StringInfo info, Rectangle bounds)
    {
      info.Offset(bounds.X - info.OriginalBounds.X, bounds.Y - info.OriginalBounds.Y);
    }

    /// <summary>
    /// Moves the layout to the new bounds and keeps its first maxLineCount lines; the blocks of
    /// later lines get empty bounds, so they are neither drawn nor hit. A negative count keeps all
    /// lines (MemoEditViewInfoEx passes -1).
    /// </summary>
    public void UpdateLocation(StringInfo info, Rectangle bounds, int maxLineCount)
    {
      UpdateLocation(info, bounds);
      if (maxLineCount < 0)
        return;
      for (int i = 0; i < info.Blocks.Count && i < info.BlocksBounds.Count; i++)
      {
        if (info.Blocks[i].LineNumber >= maxLineCount)
          info.BlocksBounds[i] = new Rectangle(info.BlocksBounds[i].Location, Size.Empty);
      }
    }

    public void DrawString(GraphicsCache cache, StringInfo info)
    {
      if (info == null)
        return;
      for (int i = 0; i < info.Blocks.Count && i < info.BlocksBounds.Count; i++)
      {
        StringBlock block = info.Blocks[i];
        Color color = !block.FontSettings.Color.IsEmpty ? block.FontSettings.Color : (string.IsNullOrEmpty(block.Link) ? info.ForeColor : info.LinkColor);
        Font font = block.Font;
        bool disposeFont = false;
        if (!string.IsNullOrEmpty(block.Link) && font != null && (font.Style & FontStyle.Underline) == 0)
        {
          font = new Font(font, font.Style | FontStyle.Underline);
          disposeFont = true;
        }
        TextRenderer.DrawText(cache.Graphics, block.Text, font ?? Control.DefaultFont, info.BlocksBounds[i], color, TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
        if (disposeFont)
          font.Dispose();
      }
    }

    private static IEnumerable<string> SplitWords(string text)
    {
      int start = 0;
      for (int i = 0; i <= text.Length; i++)
      {
        if (i == text.Length || char.IsWhiteSpace(text[i]))
        {
          if (i > start)
            yield return text.Substring(start, i - start);
          if (i < text.Length)
            yield return text.Substring(i, 1);
          start = i + 1;
        }
      }
    }

    private static IEnumerable<Run> Parse(string text, Font baseFont)
    {
      Stack<Run> styles = new Stack<Run>();
      Run current = new Run();
      int position = 0;
      foreach (Match m in TagRegex.Matches(text))
      {
        if (m.Index > position)
        {
          foreach (Run r in Lines(current, text.Substring(position, m.Index - position)))
            yield return r;
        }
        position = m.Index + m.Length;
        bool closing = m.Groups[1].Value == "/";
        string tag = m.Groups[2].Value.ToLowerInvariant();
        string value = m.Groups[3].Value.Trim().Trim('"', '\'');
        if (tag == "br" || tag == "nbsp")
        {
          if (tag == "br")
            yield return new Run { LineBreak = true };
          else
            yield return current.With(" ");
          continue;
        }
        if (closing)
        {
          if (styles.Count > 0)
            current = styles.Pop();
          continue;
        }
        Run next = current.Clone();
        switch (tag)
        {
          case "b": next.Style |= FontStyle.Bold; break;
          case "i": next.Style |= FontStyle.Italic; break;
          case "u": next.Style |= FontStyle.Underline; break;
          case "s": next.Style |= FontStyle.Strikeout; break;
          case "color": next.Color = ParseColor(value); break;
          case "size": next.Size = ParseSize(value, current.Size > 0 ? current.Size : baseFont.Size); break;
          case "href": next.Link = value; break;
          default:
            // An unknown tag is plain text.
            foreach (Run r in Lines(current, m.Value))
              yield return r;
            continue;
        }
        styles.Push(current);
        current = next;
      }
      if (position < text.Length)
      {
        foreach (Run r in Lines(current, text.Substring(position)))
          yield return r;
      }
    }

    private static IEnumerable<Run> Lines(Run style, string text)
    {
      string decoded = WebUtility.HtmlDecode(text).Replace("\r\n", "\n").Replace('\r', '\n');
      string[] lines = decoded.Split('\n');
      for (int i = 0; i < lines.Length; i++)
      {
        if (i > 0)
          yield return new Run { LineBreak = true };
        if (lines[i].Length > 0)
          yield return style.With(lines[i]);
      }
    }

    private static Color ParseColor(string value)
    {
      string[] parts = value.Split(',');
      int r, g, b;
      if (parts.Length == 3 && int.TryParse(parts[0], out r) && int.TryParse(parts[1], out g) && int.TryParse(parts[2], out b))
        return Color.FromArgb(r, g, b);
      try
      {
        return ColorTranslator.FromHtml(value);
      }
      catch (Exception)
      {
        return Color.Empty;
      }
    }

    private static float ParseSize(string value, float current)
    {
      float size;
      if (!float.TryParse(value.TrimStart('+'), NumberStyles.Float, CultureInfo.InvariantCulture, out size))
        return current;
      return value.StartsWith("+", StringComparison.Ordinal) || value.StartsWith("-", StringComparison.Ordinal) ? Math.Max(1, current + size) : size;
    }

    private class Run
    {
      public string Text;
      public bool LineBreak;
      public FontStyle Style;
      public float Size;
      public Color Color;
      public string Link;

      public Run Clone()
      {
        return (Run)MemberwiseClone();
      }

      public Run With(string text)
      {
        Run run = Clone();
        run.Text = text;
        run.LineBreak = false;
        return run;
      }

      public Font CreateFont(Font baseFont)
      {
        if (Style == FontStyle.Regular && Size <= 0)
          return baseFont;
        return new Font(baseFont.FontFamily, Size > 0 ? Size : baseFont.Size, baseFont.Style | Style, baseFont.Unit);
      }
    }
  }
}
