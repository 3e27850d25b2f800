/*
 * Marks one occurrence span with a borderless background fill, under the marker name the
 * controller removes by.
 */
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace ysxA;

internal class OccurrenceMarker : HighlightTextMarkerBase
{
    public OccurrenceMarker(TextSpan span, Color backColor)
        : base("HighlightOccurrencesMarker", span)
    {
        base.DrawBorder = false;
        base.DrawBackground = true;
        base.BackColor = backColor;
    }
}
