using System.Drawing;
using System.IO;
using System.Net;
using System.Text;

namespace VelneNo.Editor
{
  /// <summary>
  /// Writes the editor's text as HTML (FileFormat.c; HtmlReader reads it back): each segment a
  /// span styled with its colours and font style, inside a pre block in the editor's font. The
  /// body is kept until the printer's header hook (BeginDocument, which runs after the body).
  /// </summary>
  internal class HtmlWriter : StyledTextPrinter
  {
    private TextWriter target;

    protected override void SetOutput(TextWriter writer)
    {
      target = writer;
      base.SetOutput(new StringWriter());
    }

    protected override void BeginLine()
    {
      if (!firstLine)
        output.Write("\r\n");
    }

    protected override void WriteSegment(int position, string text)
    {
      if (text.Length == 0)
        return;
      StringBuilder style = new StringBuilder();
      style.Append("color:").Append(ColorTranslator.ToHtml(Color.FromArgb(currentForeColor.ToArgb()))).Append(';');
      style.Append("background-color:").Append(ColorTranslator.ToHtml(Color.FromArgb(currentBackColor.ToArgb()))).Append(';');
      if ((currentStyle & FontStyle.Bold) != 0)
        style.Append("font-weight:bold;");
      if ((currentStyle & FontStyle.Italic) != 0)
        style.Append("font-style:italic;");
      if ((currentStyle & (FontStyle.Underline | FontStyle.Strikeout)) != 0)
        style.Append("text-decoration:")
          .Append((currentStyle & FontStyle.Underline) != 0 ? "underline " : string.Empty)
          .Append((currentStyle & FontStyle.Strikeout) != 0 ? "line-through" : string.Empty)
          .Append(';');
      output.Write("<span style=\"" + style + "\">" + WebUtility.HtmlEncode(text) + "</span>");
    }

    protected override void BeginDocument()
    {
      Font font = document.Font;
      target.Write("<html>\r\n<body>\r\n<pre style=\"font-family:'" + WebUtility.HtmlEncode(font.Name) + "';font-size:" + font.SizeInPoints + "pt;\">");
      target.Write(output.ToString());
      target.Write("</pre>\r\n</body>\r\n</html>\r\n");
      target.Flush();
      output = target;
    }
  }
}
