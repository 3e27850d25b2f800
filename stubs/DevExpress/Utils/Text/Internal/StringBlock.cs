// Stand-in for DevExpress.Utils.Text.Internal.StringBlock: one laid out run of HTML text (a word or a space)
// with its font, colour and link.
using System.Drawing;

namespace DevExpress.Utils.Text.Internal
{
  public enum StringBlockType
  {
    Text,
    Image,
    LineBreak
  }

  public class StringFontSettings
  {
    public FontStyle Style { get; set; }

    public float Size { get; set; }

    public Color Color { get; set; }

    internal void Assign(StringFontSettings source)
    {
      if (source == null)
        return;
      Style = source.Style;
      Size = source.Size;
      Color = source.Color;
    }
  }

  public class StringBlock
  {
    private readonly StringFontSettings fontSettings = new StringFontSettings();

    public string Text { get; set; }

    public int LineNumber { get; set; }

    public StringBlockType Type { get; set; }

    public string Link { get; set; }

    public Font Font { get; private set; }

    public int FontHeight { get; private set; }

    public int FontAscentHeight { get; private set; }

    public StringFontSettings FontSettings
    {
      get { return fontSettings; }
    }

    public void SetFontInfo(Font font, int fontHeight, int fontAscentHeight)
    {
      Font = font;
      FontHeight = fontHeight;
      FontAscentHeight = fontAscentHeight;
    }

    public override string ToString()
    {
      return Text;
    }
  }
}
