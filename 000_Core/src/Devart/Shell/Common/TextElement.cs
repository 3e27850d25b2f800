using System;
using System.Drawing;

namespace Devart.Shell.Common
{
  /// <summary>
  /// A font and colour element of the text editor: colours, font style, which of them the user may
  /// change, and whether the fore colour is drawn as a border around the text instead of as the
  /// text colour. The "Text" element also carries the editor's font name and size.
  /// </summary>
  [Serializable]
  public class TextElement : ColoredElement
  {
    public static readonly string DefaultFontName = "Courier New";
    public static readonly float DefaultFontSize = 10f;

    private FontStyle fontStyle;
    private string fontName = DefaultFontName;
    private float fontSize = DefaultFontSize;
    private TextElementControls enabledControls;
    private bool bordered;

    public TextElement()
      : this(FontStyle.Regular, Color.Empty, Color.Empty, string.Empty)
    {
    }

    /// <summary>An element whose fore colour and font style the user may change.</summary>
    public TextElement(FontStyle fontStyle, Color foreColor, Color backColor, string name)
      : this(fontStyle, foreColor, backColor, name, TextElementControls.ForeColorArray | TextElementControls.FontStyleArray, false)
    {
    }

    public TextElement(FontStyle fontStyle, Color foreColor, Color backColor, string name, TextElementControls enabledControls, bool bordered)
      : base(foreColor, backColor, name)
    {
      this.fontStyle = fontStyle;
      this.enabledControls = enabledControls;
      this.bordered = bordered;
    }

    public FontStyle FontStyle
    {
      get { return this.fontStyle; }
      set { this.fontStyle = value; }
    }

    public string FontName
    {
      get { return this.fontName; }
      set { this.fontName = string.IsNullOrEmpty(value) ? DefaultFontName : value; }
    }

    public float FontSize
    {
      get { return this.fontSize; }
      set { this.fontSize = value > 0 ? value : DefaultFontSize; }
    }

    public TextElementControls EnabledControls
    {
      get { return this.enabledControls; }
      set { this.enabledControls = value; }
    }

    /// <summary>The fore colour is drawn as a frame around the text (markers).</summary>
    public bool Bordered
    {
      get { return this.bordered; }
      set { this.bordered = value; }
    }
  }
}
