using System.Drawing;
using System.IO;

namespace VelneNo.Editor
{
  /// <summary>
  /// The format reader's members under the names its callers use (SyntaxHighlighter, FormatTransfer):
  /// a(handler) subscribes to StyleChanged, a(style) sets DefaultFontStyle, a(host, reader, data) is
  /// Initialize (which reads the input).
  /// </summary>
  internal partial class ReaderBase
  {
    public void a(StyleChangedHandler handler)
    {
      StyleChanged += handler;
    }

    public void a(FontStyle style)
    {
      DefaultFontStyle = style;
    }

    public void a(EditorHost2 host, TextReader reader, object userData)
    {
      Initialize(host, reader, userData);
    }
  }
}
