/*
 * Marks a span under the name HighlightOccurrencesMarker with a filled background and no border;
 * HighlightController finds and removes these markers by that name.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace HighlightMarkers
{
    internal class OccurrenceMarker : HighlightTextMarkerBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OccurrenceMarker(TextSpan span, Color color)
            : base("HighlightOccurrencesMarker", span)
        {
            base.DrawBorder = false;
            base.DrawBackground = true;
            base.BackColor = color;
        }
    }
}
