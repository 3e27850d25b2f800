using System.Drawing;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia;

namespace OccurrenceHighlighting
{
    /// <summary>
    /// A highlight indicator marker.
    /// </summary>
    internal class OccurrenceMarker : HighlightTextMarkerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OccurrenceMarker"/> class.
        /// </summary>
        public OccurrenceMarker(TextSpan textSpan, Color color)
            : base("HighlightOccurrencesMarker", textSpan)
        {
            // Only the background is filled, so the occurrence is shown as a tinted span with no
            // outline around it.
            DrawBorder = false;
            DrawBackground = true;
            BackColor = color;
        }
    }
}
