/*
 * Measures a tooltip item's text by wrapping it with TextLineParser. It keeps the resulting lines
 * in Lines for CustomItemPainter, which draws them row by row.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Text;
using DevExpress.Utils.ViewInfo;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  internal class CustomItemViewInfo : ToolTipItemViewInfo
  {
    private FontCache fontCache;
    private Size textSize;
    private IEnumerable<TextLineInfo> lines;

    public CustomItemViewInfo(ToolTipItem toolTipItem) : base(toolTipItem)
    {
    }

    public IEnumerable<TextLineInfo> Lines
    {
      get { return lines; }
      private set { lines = value; }
    }

    protected override Size CalcTextSize()
    {
      // The fontCache null check makes the measurement run once per instance. Every later call
      // returns the stored textSize.
      if (fontCache == null)
      {
        fontCache = new FontCache(GInfo.Graphics, PaintAppearance.Font);
        var bounds = new Rectangle(0, 0, CalcAvailableTextWidth(), int.MaxValue);
        var stringFormat = PaintAppearance.GetStringFormat(TextOptions.DefaultOptionsMultiLine);

        var parser = new TextLineParser(PaintAppearance.FontHeight, bounds);

        Lines = parser.Parse(Text, fontCache.GetCharactersWidth(GInfo.Graphics, Text, stringFormat));

        // Width is the widest parsed line, capped at the parser's usable width. Height is one
        // font-cache line per parsed line. Max needs at least one line, and ToolTipCustomItem
        // rejects empty text.
        var width = Lines.Max(w => w.SubstringSize);
        width = width < bounds.Width ? width : bounds.Width;

        textSize = new Size(width, Lines.Count() * fontCache.Height);
      }

      return textSize;
    }
  }
}
