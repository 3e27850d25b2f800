/*
 * Lays out a tooltip row made of a property name in a regular font and its value in bold.
 * CalcTextSize measures both once and decides whether the value fits beside the name or must wrap
 * below it. It then publishes the fonts, the name size and the value lines for PropertyItemPainter
 * to draw. Derived fonts come from a static cache keyed by font attributes, so rows with the same
 * base font share Font objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Text;
using DevExpress.Utils.ViewInfo;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  internal class PropertyItemViewInfo : ToolTipItemViewInfo
  {
    private FontCache fontCache;
    private Size textSize;
    private Font nameFont;
    private Font valueFont;
    private string propertyName;
    private string propertyValue;
    private Size nameSize;
    private IList valueLines;

    public PropertyItemViewInfo(ToolTipItem item, string name, string value) : base(item)
    {
      propertyName = name;
      propertyValue = value;
    }

    public Font NameFont
    {
      get { return nameFont; }
      private set { nameFont = value; }
    }

    public Font ValueFont
    {
      get { return valueFont; }
      private set { valueFont = value; }
    }

    public string PropertyName
    {
      get { return propertyName; }
      private set { propertyName = value; }
    }

    public string PropertyValue
    {
      get { return propertyValue; }
      private set { propertyValue = value; }
    }

    public Size NameSize
    {
      get { return nameSize; }
      private set { nameSize = value; }
    }

    public IList ValueLines
    {
      get { return valueLines; }
      private set { valueLines = value; }
    }

    /// <summary>
    /// Shared by every instance; entries are added and never removed.
    /// </summary>
    private static readonly Dictionary<string, Font> fonts = new Dictionary<string, Font>();

    private static Font GetFont(Font font, FontStyle style)
    {
      // The key joins name, size, style, unit, character set and the requested style. Each
      // distinct combination creates exactly one Font.
      string key = string.Join("|", font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet, style);
      if (!fonts.TryGetValue(key, out var result))
        fonts[key] = result = new Font(font, style);
      return result;
    }

    protected override Size CalcTextSize()
    {
      // A non-null fontCache marks the layout as done, and the first result is returned on every
      // later call.
      if (fontCache != null)
        return textSize;
      var graphics = GInfo.Graphics;
      var availableWidth = CalcAvailableTextWidth() - 24; // the built-in functions require this to form the exact indents.
      var flags = TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;

      var titleFont = PaintAppearance.GetFont();
      if (NameFont == null)
        NameFont = GetFont(titleFont, FontStyle.Regular);
      if (ValueFont == null)
        ValueFont = GetFont(titleFont, FontStyle.Bold);
      // Character widths for wrapping come from the bold value font, the font the value is painted
      // in.
      fontCache = new FontCache(graphics, ValueFont);

      var proposedSize = new Size(availableWidth, 0);
      NameSize = System.Windows.Forms.TextRenderer.MeasureText(graphics, PropertyName, NameFont, proposedSize, flags);

      // The value is first measured in the width left after the name, as if it shared the name's
      // row.
      var detailProposedSize = new Size(availableWidth - NameSize.Width, 0);
      var detailSize = System.Windows.Forms.TextRenderer.MeasureText(graphics, PropertyValue, ValueFont, detailProposedSize, flags);

      // A measured height above one title-font line means the value wraps. It is then re-split
      // over the full available width and placed below the name.
      if (detailSize.Height > titleFont.Height)
      {
        var stringFormat = PaintAppearance.GetStringFormat(TextOptions.DefaultOptionsMultiLine);
        var parser = new TextLineParser(titleFont.Height, new Rectangle(0, 0, availableWidth, int.MaxValue));

        var dTtextSizes = parser.Parse(PropertyValue, fontCache.GetCharactersWidth(graphics, PropertyValue, stringFormat)).ToList();
        // Height is the name's height plus one title-font line per value line, and the row takes
        // the full available width.
        var size = new Size(availableWidth, NameSize.Height + dTtextSizes.Count * titleFont.Height);
        // When the parser returns only one line, a zero-length default entry goes in front.
        // ValueLines then has two entries, so the painter still draws the value below the name.
        if (dTtextSizes.Count == 1)
          dTtextSizes.Insert(0, default);
        ValueLines = dTtextSizes;
        return textSize = size;
      }

      // Single-row case: one entry spans the whole value. The width is name plus value plus 30
      // pixels.
      ValueLines = new List<TextLineInfo>() { new TextLineInfo(0, PropertyValue.Length, detailSize.Width) };
      textSize = new Size(NameSize.Width + detailSize.Width + 30, NameSize.Height);

      return textSize;
    }
  }
}
