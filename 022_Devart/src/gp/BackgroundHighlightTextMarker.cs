/*
 * Marks a text span by filling its background without drawing a border; the fill color comes from
 * the constructor and later from UpdateFrom.
 */
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;

namespace gp
{
	internal class BackgroundHighlightTextMarker : HighlightTextMarkerBase
	{
		// Methods

		public BackgroundHighlightTextMarker(string text, TextSpan span, Color backColor)
			: base(text, span)
		{
			base.DrawBorder = false;
			base.DrawBackground = true;
			base.BackColor = backColor;
		}

		public override void UpdateFrom(ColoredElement colors)
		{
			base.BackColor = colors.BackColor;
		}
	}
}
