/*
 * A highlight marker for word occurrences that fills the given span with a background color and
 * draws no border.
 */
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
namespace Devart.SytaTor.ZalbeLia.SqlScriptCompleteDocumentMarkers
{
	internal class HighlightWordOccurencesMarker : HighlightTextMarkerBase
	{
		public HighlightWordOccurencesMarker(TextSpan textSpan, Color color)
			: base("HighlightOccurrencesMarker", textSpan)
		{
			base.DrawBorder = false;
			base.DrawBackground = true;
			base.BackColor = color;
		}
	}
}
