// Stand-in for the DevExpress.Utils AppearanceObject: font, colours and text layout of a control part, applied by the owning control.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;

namespace DevExpress.Utils
{
  public class AppearanceOptions
  {
    public bool UseFont { get; set; }

    public bool UseForeColor { get; set; }

    public bool UseBackColor { get; set; }

    public bool UseBorderColor { get; set; }

    public bool UseTextOptions { get; set; }

    public bool UseImage { get; set; }

    public bool UseImageAlign { get; set; }
  }

  public class TextOptions
  {
    public HorzAlignment HAlignment { get; set; }

    public VertAlignment VAlignment { get; set; }

    public WordWrap WordWrap { get; set; }

    public Trimming Trimming { get; set; }

    public HKeyPrefix HotkeyPrefix { get; set; }

    /// <summary>The options of text that wraps onto several lines, from the top left.</summary>
    public static TextOptions DefaultOptionsMultiLine
    {
      get { return new TextOptions { VAlignment = VertAlignment.Top, WordWrap = WordWrap.Wrap }; }
    }

    public StringFormat GetStringFormat()
    {
      StringFormat format = new StringFormat();
      format.Alignment = ToAlignment(HAlignment);
      format.LineAlignment = VAlignment == VertAlignment.Top ? StringAlignment.Near : VAlignment == VertAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center;
      if (WordWrap != WordWrap.Wrap)
        format.FormatFlags |= StringFormatFlags.NoWrap;
      switch (Trimming)
      {
        case Trimming.None:
          format.Trimming = StringTrimming.None;
          break;
        case Trimming.Word:
          format.Trimming = StringTrimming.Word;
          break;
        case Trimming.EllipsisCharacter:
          format.Trimming = StringTrimming.EllipsisCharacter;
          break;
        case Trimming.EllipsisWord:
          format.Trimming = StringTrimming.EllipsisWord;
          break;
        case Trimming.EllipsisPath:
          format.Trimming = StringTrimming.EllipsisPath;
          break;
        default:
          format.Trimming = StringTrimming.Character;
          break;
      }
      format.HotkeyPrefix = HotkeyPrefix == HKeyPrefix.Show ? System.Drawing.Text.HotkeyPrefix.Show
        : HotkeyPrefix == HKeyPrefix.Hide ? System.Drawing.Text.HotkeyPrefix.Hide : System.Drawing.Text.HotkeyPrefix.None;
      return format;
    }

    internal static StringAlignment ToAlignment(HorzAlignment alignment)
    {
      return alignment == HorzAlignment.Center ? StringAlignment.Center : alignment == HorzAlignment.Far ? StringAlignment.Far : StringAlignment.Near;
    }

    public void Assign(TextOptions source)
    {
      HAlignment = source.HAlignment;
      VAlignment = source.VAlignment;
      WordWrap = source.WordWrap;
      Trimming = source.Trimming;
      HotkeyPrefix = source.HotkeyPrefix;
    }
  }

  public class AppearanceObject : ICloneable
  {
    private static Font defaultFont = SystemFonts.MessageBoxFont ?? Control.DefaultFont;
    private Font font;
    private Color foreColor = Color.Empty;
    private Color backColor = Color.Empty;
    private Color borderColor = Color.Empty;
    private float fontSizeDelta;
    private FontStyle fontStyleDelta;
    private readonly AppearanceOptions options = new AppearanceOptions();
    private readonly TextOptions textOptions = new TextOptions();

    public event EventHandler Changed;

    /// <summary>The height of a line in the appearance's font.</summary>
    public int FontHeight
    {
      get { return Font.Height; }
    }

    public AppearanceObject()
    {
    }

    public AppearanceObject(string name) : this()
    {
      Name = name;
    }

    /// <summary>The appearance of a control's face: the system's control colours.</summary>
    public static AppearanceObject ControlAppearance { get; } = new AppearanceObject { BackColor = SystemColors.Control, ForeColor = SystemColors.ControlText };

    public static Font DefaultFont
    {
      get { return defaultFont; }
      set { defaultFont = value ?? Control.DefaultFont; }
    }

    public string Name { get; set; }

    public AppearanceOptions Options
    {
      get { return options; }
    }

    public TextOptions TextOptions
    {
      get { return textOptions; }
    }

    public Font Font
    {
      get
      {
        Font baseFont = font ?? DefaultFont;
        if (fontSizeDelta == 0 && fontStyleDelta == FontStyle.Regular)
          return baseFont;
        return new Font(baseFont.FontFamily, Math.Max(1f, baseFont.Size + fontSizeDelta), baseFont.Style | fontStyleDelta);
      }
      set
      {
        font = value;
        options.UseFont = value != null;
        OnChanged();
      }
    }

    public float FontSizeDelta
    {
      get { return fontSizeDelta; }
      set
      {
        fontSizeDelta = value;
        options.UseFont = true;
        OnChanged();
      }
    }

    public FontStyle FontStyleDelta
    {
      get { return fontStyleDelta; }
      set
      {
        fontStyleDelta = value;
        options.UseFont = true;
        OnChanged();
      }
    }

    public Color ForeColor
    {
      get { return foreColor; }
      set
      {
        foreColor = value;
        options.UseForeColor = !value.IsEmpty;
        OnChanged();
      }
    }

    public Color BackColor
    {
      get { return backColor; }
      set
      {
        backColor = value;
        options.UseBackColor = !value.IsEmpty;
        OnChanged();
      }
    }

    public Color BackColor2 { get; set; }

    public Color BorderColor
    {
      get { return borderColor; }
      set
      {
        borderColor = value;
        options.UseBorderColor = !value.IsEmpty;
        OnChanged();
      }
    }

    public Image Image { get; set; }

    public object ImageList { get; set; }

    public int ImageIndex { get; set; } = -1;

    public ContentAlignment ImageAlign { get; set; }

    public bool IsFontSet
    {
      get { return font != null || fontSizeDelta != 0 || fontStyleDelta != FontStyle.Regular; }
    }

    public StringFormat GetStringFormat()
    {
      return textOptions.GetStringFormat();
    }

    /// <summary>The horizontal alignment of the text (its text options').</summary>
    public HorzAlignment HAlignment
    {
      get { return textOptions.HAlignment; }
    }

    public StringFormat GetStringFormat(TextOptions defaultOptions)
    {
      return (options.UseTextOptions || defaultOptions == null ? textOptions : defaultOptions).GetStringFormat();
    }

    public TextOptions GetTextOptions()
    {
      return textOptions;
    }

    public Font GetFont()
    {
      return Font;
    }

    public Color GetForeColor()
    {
      return foreColor.IsEmpty ? SystemColors.ControlText : foreColor;
    }

    public Color GetBackColor()
    {
      return backColor.IsEmpty ? SystemColors.Control : backColor;
    }

    public Brush GetForeBrush(GraphicsCache cache)
    {
      return cache == null ? new SolidBrush(GetForeColor()) : cache.GetSolidBrush(GetForeColor());
    }

    public Brush GetBackBrush(GraphicsCache cache)
    {
      return cache == null ? new SolidBrush(GetBackColor()) : cache.GetSolidBrush(GetBackColor());
    }

    /// <summary>Fills the bounds with the back colour.</summary>
    public void FillRectangle(GraphicsCache cache, Rectangle bounds)
    {
      cache.Graphics.FillRectangle(GetBackBrush(cache), bounds);
    }

    public void DrawBackground(GraphicsCache cache, Rectangle bounds)
    {
      if (!backColor.IsEmpty)
        cache.Graphics.FillRectangle(GetBackBrush(cache), bounds);
    }

    public void DrawBackground(Graphics graphics, GraphicsCache cache, Rectangle bounds)
    {
      if (!backColor.IsEmpty)
        graphics.FillRectangle(new SolidBrush(backColor), bounds);
    }

    public void DrawString(GraphicsCache cache, string text, Rectangle bounds)
    {
      cache.Graphics.DrawString(text, Font, GetForeBrush(cache), bounds, GetStringFormat());
    }

    public void DrawString(GraphicsCache cache, string text, Rectangle bounds, StringFormat format)
    {
      cache.Graphics.DrawString(text, Font, GetForeBrush(cache), bounds, format);
    }

    public void DrawString(GraphicsCache cache, string text, Rectangle bounds, Brush brush)
    {
      cache.Graphics.DrawString(text, Font, brush, bounds, GetStringFormat());
    }

    public SizeF CalcTextSize(Graphics graphics, string text, int width)
    {
      return graphics.MeasureString(text ?? string.Empty, Font, width, GetStringFormat());
    }

    public void Assign(AppearanceObject source)
    {
      if (source == null)
        return;
      font = source.font;
      foreColor = source.foreColor;
      backColor = source.backColor;
      borderColor = source.borderColor;
      fontSizeDelta = source.fontSizeDelta;
      fontStyleDelta = source.fontStyleDelta;
      textOptions.Assign(source.textOptions);
      options.UseFont = source.options.UseFont;
      options.UseForeColor = source.options.UseForeColor;
      options.UseBackColor = source.options.UseBackColor;
      options.UseTextOptions = source.options.UseTextOptions;
      OnChanged();
    }

    public void Reset()
    {
      font = null;
      foreColor = Color.Empty;
      backColor = Color.Empty;
      fontSizeDelta = 0;
      fontStyleDelta = FontStyle.Regular;
      OnChanged();
    }

    public object Clone()
    {
      AppearanceObject copy = new AppearanceObject(Name);
      copy.Assign(this);
      return copy;
    }

    protected void OnChanged()
    {
      if (Changed != null)
        Changed(this, EventArgs.Empty);
    }

    /// <summary>Puts the set font and colours on a control.</summary>
    internal void ApplyTo(Control control)
    {
      if (IsFontSet)
        control.Font = Font;
      if (!foreColor.IsEmpty)
        control.ForeColor = foreColor;
      if (!backColor.IsEmpty)
        control.BackColor = backColor;
    }
  }

  public class AppearanceObjectEx : AppearanceObject
  {
  }

  public class AppearanceDefault
  {
    public AppearanceDefault(Color foreColor, Color backColor)
    {
      ForeColor = foreColor;
      BackColor = backColor;
    }

    public Color ForeColor { get; set; }

    public Color BackColor { get; set; }

    public Font Font { get; set; }
  }
}
