/*
 * Marker for one text span, drawn as a borderless background fill in the given color; UpdateFrom
 * copies just the element's back color.
 */
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Highlight
{
  internal class SpanHighlightMarker : HighlightTextMarkerBase
  {
    public SpanHighlightMarker(string type, TextSpan span, Color color)
      : base(type, span)
    {
      DrawBorder = false;
      DrawBackground = true;
      BackColor = color;
    }

    public override void UpdateFrom(ColoredElement element)
    {
      BackColor = element.BackColor;
    }
  }
}
