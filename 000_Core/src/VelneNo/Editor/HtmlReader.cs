using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace VelneNo.Editor
{
  /// <summary>
  /// Reads HTML (FileFormat.c, and the coloured lines of SyntaxHighlighter): the text between tags
  /// is raised as tokens styled by the open tags (b/strong, i/em, u, s/strike, font color, and a
  /// style attribute's color, background-color, font-weight, font-style, text-decoration); br and the
  /// ends of block elements give line breaks, entities are decoded, and comments and the contents of
  /// head, style, script and title are skipped. With a host and no user data the text read replaces
  /// the host's lines.
  /// </summary>
  internal class HtmlReader : ReaderBase
  {
    private StringBuilder text;

    public override void Initialize(EditorHost2 host, TextReader reader, object userData)
    {
      base.Initialize(host, reader, userData);
      text = new StringBuilder();
      if (reader != null)
        Parse(reader.ReadToEnd());
      if (host != null && userData == null)
        host.GetBuffer().SetText(text.ToString());
    }

    protected override void RaiseStyleChanged(Color fgColor, Color bgColor, FontStyle fontStyle, string formattedText)
    {
      text.Append(formattedText);
      base.RaiseStyleChanged(fgColor, bgColor, fontStyle, formattedText);
    }

    private void Parse(string html)
    {
      StringBuilder run = new StringBuilder();
      string skipUntil = null;
      int i = 0;
      while (i < html.Length)
      {
        char c = html[i];
        if (c != '<')
        {
          int next = html.IndexOf('<', i);
          if (next < 0)
            next = html.Length;
          if (skipUntil == null)
            run.Append(html, i, next - i);
          i = next;
          continue;
        }
        if (string.CompareOrdinal(html, i, "<!--", 0, 4) == 0)
        {
          int endComment = html.IndexOf("-->", i + 4, StringComparison.Ordinal);
          i = endComment < 0 ? html.Length : endComment + 3;
          continue;
        }
        int end = html.IndexOf('>', i + 1);
        if (end < 0)
        {
          if (skipUntil == null)
            run.Append(html, i, html.Length - i);
          break;
        }
        string tag = html.Substring(i + 1, end - i - 1);
        i = end + 1;
        bool closing = tag.StartsWith("/", StringComparison.Ordinal);
        string name = TagName(closing ? tag.Substring(1) : tag);
        if (skipUntil != null)
        {
          if (closing && name == skipUntil)
            skipUntil = null;
          continue;
        }
        if (name.Length == 0 || name[0] == '!' || name[0] == '?')
          continue;
        Flush(run);
        if (name == "head" || name == "style" || name == "script" || name == "title")
        {
          if (!closing && !tag.EndsWith("/", StringComparison.Ordinal))
            skipUntil = name;
          continue;
        }
        if (name == "br")
        {
          WriteToken(Environment.NewLine);
          continue;
        }
        if (closing)
        {
          RemoveState(name);
          if (name == "p" || name == "div" || name == "tr" || name == "li" || name == "pre")
            WriteToken(Environment.NewLine);
          continue;
        }
        if (tag.EndsWith("/", StringComparison.Ordinal) || name == "img" || name == "hr" || name == "meta" || name == "link" || name == "input")
          continue;
        PushState(name);
        ApplyTag(name, tag);
      }
      Flush(run);
    }

    private void Flush(StringBuilder run)
    {
      if (run.Length == 0)
        return;
      WriteToken(Decode(run.ToString()));
      run.Length = 0;
    }

    private static string TagName(string tag)
    {
      int n = 0;
      while (n < tag.Length && !char.IsWhiteSpace(tag[n]) && tag[n] != '/' && tag[n] != '>')
        n++;
      return tag.Substring(0, n).ToLowerInvariant();
    }

    private void ApplyTag(string name, string tag)
    {
      switch (name)
      {
        case "b":
        case "strong":
          SetFontStyle(FontStyle.Bold, true);
          break;
        case "i":
        case "em":
          SetFontStyle(FontStyle.Italic, true);
          break;
        case "u":
          SetFontStyle(FontStyle.Underline, true);
          break;
        case "s":
        case "strike":
        case "del":
          SetFontStyle(FontStyle.Strikeout, true);
          break;
      }
      string color = Attribute(tag, "color");
      if (color != null)
        SetColor(color, true);
      string bgcolor = Attribute(tag, "bgcolor");
      if (bgcolor != null)
        SetColor(bgcolor, false);
      string style = Attribute(tag, "style");
      if (style != null)
        ApplyStyle(style);
    }

    private void ApplyStyle(string style)
    {
      foreach (string declaration in style.Split(';'))
      {
        int colon = declaration.IndexOf(':');
        if (colon < 0)
          continue;
        string property = declaration.Substring(0, colon).Trim().ToLowerInvariant();
        string value = declaration.Substring(colon + 1).Trim();
        string lower = value.ToLowerInvariant();
        switch (property)
        {
          case "color":
            SetColor(value, true);
            break;
          case "background-color":
          case "background":
            SetColor(value, false);
            break;
          case "font-weight":
            int weight;
            SetFontStyle(FontStyle.Bold, lower == "bold" || lower == "bolder" || (int.TryParse(lower, NumberStyles.Integer, CultureInfo.InvariantCulture, out weight) && weight >= 600));
            break;
          case "font-style":
            SetFontStyle(FontStyle.Italic, lower == "italic" || lower == "oblique");
            break;
          case "text-decoration":
            SetFontStyle(FontStyle.Underline, lower.IndexOf("underline", StringComparison.Ordinal) >= 0);
            SetFontStyle(FontStyle.Strikeout, lower.IndexOf("line-through", StringComparison.Ordinal) >= 0);
            break;
        }
      }
    }

    private void SetColor(string value, bool foreground)
    {
      Color color = ParseColor(value.Trim());
      if (color.IsEmpty)
        return;
      if (foreground)
        SetForeColor(color);
      else
        SetBackColor(color);
    }

    private static Color ParseColor(string value)
    {
      try
      {
        if (value.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
        {
          int open = value.IndexOf('(');
          int close = value.IndexOf(')');
          if (open < 0 || close < open)
            return Color.Empty;
          string[] parts = value.Substring(open + 1, close - open - 1).Split(',');
          if (parts.Length < 3)
            return Color.Empty;
          return Color.FromArgb(int.Parse(parts[0].Trim(), CultureInfo.InvariantCulture), int.Parse(parts[1].Trim(), CultureInfo.InvariantCulture), int.Parse(parts[2].Trim(), CultureInfo.InvariantCulture));
        }
        return ColorTranslator.FromHtml(value);
      }
      catch (Exception)
      {
        return Color.Empty;
      }
    }

    /// <summary>The value of attribute <paramref name="name"/> in the tag's text (quoted or not); null when absent.</summary>
    private static string Attribute(string tag, string name)
    {
      int i = 0;
      while (i < tag.Length && !char.IsWhiteSpace(tag[i]))
        i++;
      while (i < tag.Length)
      {
        while (i < tag.Length && (char.IsWhiteSpace(tag[i]) || tag[i] == '/'))
          i++;
        int start = i;
        while (i < tag.Length && tag[i] != '=' && !char.IsWhiteSpace(tag[i]) && tag[i] != '/')
          i++;
        string attribute = tag.Substring(start, i - start);
        while (i < tag.Length && char.IsWhiteSpace(tag[i]))
          i++;
        string value = string.Empty;
        if (i < tag.Length && tag[i] == '=')
        {
          i++;
          while (i < tag.Length && char.IsWhiteSpace(tag[i]))
            i++;
          if (i < tag.Length && (tag[i] == '"' || tag[i] == '\''))
          {
            char quote = tag[i];
            int close = tag.IndexOf(quote, i + 1);
            if (close < 0)
              close = tag.Length;
            value = tag.Substring(i + 1, close - i - 1);
            i = Math.Min(close + 1, tag.Length);
          }
          else
          {
            int valueStart = i;
            while (i < tag.Length && !char.IsWhiteSpace(tag[i]))
              i++;
            value = tag.Substring(valueStart, i - valueStart);
          }
        }
        if (attribute.Length == 0)
        {
          if (i == start)
            i++;
          continue;
        }
        if (string.Equals(attribute, name, StringComparison.OrdinalIgnoreCase))
          return Decode(value);
      }
      return null;
    }

    private static string Decode(string value)
    {
      if (value.IndexOf('&') < 0)
        return value;
      StringBuilder result = new StringBuilder(value.Length);
      int i = 0;
      while (i < value.Length)
      {
        int semicolon = value[i] == '&' ? value.IndexOf(';', i + 1) : -1;
        if (semicolon < 0 || semicolon - i > 10)
        {
          result.Append(value[i]);
          i++;
          continue;
        }
        string entity = value.Substring(i + 1, semicolon - i - 1);
        string decoded = DecodeEntity(entity);
        if (decoded == null)
        {
          result.Append(value[i]);
          i++;
          continue;
        }
        result.Append(decoded);
        i = semicolon + 1;
      }
      return result.ToString();
    }

    private static string DecodeEntity(string entity)
    {
      switch (entity)
      {
        case "lt":
          return "<";
        case "gt":
          return ">";
        case "amp":
          return "&";
        case "quot":
          return "\"";
        case "apos":
          return "'";
        case "nbsp":
          return " ";
      }
      if (entity.Length > 1 && entity[0] == '#')
      {
        int code;
        bool hex = entity[1] == 'x' || entity[1] == 'X';
        if (hex ? int.TryParse(entity.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code) : int.TryParse(entity.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
        {
          if (code >= 0 && code <= 0x10FFFF && (code < 0xD800 || code > 0xDFFF))
            return char.ConvertFromUtf32(code);
        }
      }
      return null;
    }
  }
}
