using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace VelneNo.Editor
{
  /// <summary>
  /// Writes the editor's text as RTF (FileFormat.b): colour and font-style changes become RTF
  /// control words, lines become paragraphs. The body is kept until the printer's header hook
  /// (BeginDocument, which runs after the body), which writes the font and colour tables that
  /// the body used and then the body.
  /// </summary>
  internal class RtfWriter : StyledTextPrinter
  {
    private TextWriter target;
    private readonly List<Color> colors = new List<Color>();

    protected override void SetOutput(TextWriter writer)
    {
      target = writer;
      colors.Clear();
      base.SetOutput(new StringWriter());
    }

    private int ColorIndex(Color color)
    {
      int index = colors.FindIndex(c => c.ToArgb() == color.ToArgb());
      if (index < 0)
      {
        colors.Add(color);
        index = colors.Count - 1;
      }
      return index + 1;
    }

    protected override void OnForeColorChanged(Color color)
    {
      output.Write("\\cf" + ColorIndex(color) + " ");
    }

    protected override void OnBackColorChanged(Color color)
    {
      output.Write("\\highlight" + ColorIndex(color) + " ");
    }

    protected override void OnStyleOn(FontStyle style)
    {
      output.Write(StyleWord(style, true));
    }

    protected override void OnStyleOff(FontStyle style)
    {
      output.Write(StyleWord(style, false));
    }

    private static string StyleWord(FontStyle style, bool on)
    {
      switch (style)
      {
        case FontStyle.Bold:
          return on ? "\\b " : "\\b0 ";
        case FontStyle.Italic:
          return on ? "\\i " : "\\i0 ";
        case FontStyle.Underline:
          return on ? "\\ul " : "\\ulnone ";
        case FontStyle.Strikeout:
          return on ? "\\strike " : "\\strike0 ";
      }
      return string.Empty;
    }

    protected override void BeginLine()
    {
      if (!firstLine)
        output.Write("\\par\r\n");
    }

    protected override void WriteSegment(int position, string text)
    {
      StringBuilder escaped = new StringBuilder(text.Length);
      foreach (char ch in text)
      {
        if (ch == '\\' || ch == '{' || ch == '}')
          escaped.Append('\\').Append(ch);
        else if (ch == '\t')
          escaped.Append("\\tab ");
        else if (ch > 127)
          escaped.Append("\\u").Append((int)(short)ch).Append('?');
        else
          escaped.Append(ch);
      }
      output.Write(escaped.ToString());
    }

    protected override void BeginDocument()
    {
      Font font = document.Font;
      StringBuilder header = new StringBuilder();
      header.Append("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fmodern ").Append(font.Name).Append(";}}");
      header.Append("{\\colortbl ;");
      foreach (Color color in colors)
        header.Append("\\red").Append(color.R).Append("\\green").Append(color.G).Append("\\blue").Append(color.B).Append(';');
      header.Append("}\r\n\\f0\\fs").Append((int)System.Math.Round(font.SizeInPoints * 2)).Append(' ');
      target.Write(header.ToString());
      target.Write(output.ToString());
      target.Write("}");
      target.Flush();
      output = target;
    }
  }
}
