/*
 * A background marker with no border. Its name is the key the controller uses to list and remove
 * occurrence markers.
 */
using System.Drawing;

using Devart.Shell.Controls.Edit;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
  internal class HighlightOccurrencesMarker : HighlightTextMarkerBase
	{
		public HighlightOccurrencesMarker(TextSpan span, Color backColor)
			: base("HighlightOccurrencesMarker", span)
		{
			this.DrawBorder = false;
			this.DrawBackground = true;
			this.BackColor = backColor;
		}
  }
}
