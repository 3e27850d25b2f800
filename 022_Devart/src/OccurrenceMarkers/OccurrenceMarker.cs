/*
 * Defines a text marker that fills a given span with a solid background colour and no border,
 * under the highlight-occurrences marker name.
 */
using System.Drawing;

namespace OccurrenceMarkers
{
	internal class OccurrenceMarker : Devart.SytaTor.ZalbeLia.HighlightTextMarkerBase
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public
OccurrenceMarker(Devart.Shell.TextSpan span, System.Drawing.Color color)
			: base("HighlightOccurrencesMarker", span)
		{
			DrawBorder = false;
			DrawBackground = true;
			BackColor = color;
		}
	}
}
