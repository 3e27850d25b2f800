/*
 * Creates a highlight marker that fills a text span with the given background color and draws no
 * border. A dotted border style is preset while border drawing stays off.
 */
using System.Drawing;
using Devart.Shell;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.ZalbeLia
{
	using Devart.SytaTor;

	internal class HighlightInsertColumnsMarker : HighlightTextMarkerBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HighlightInsertColumnsMarker(TextSpan span, Color backColor)
			: base("HighlightInsertColumnsMarker", span)
		{
			DrawBorder = false;
			DrawBackground = true;
			BackColor = backColor;
			BorderStyle = DashStyle.Dot;
		}
	}
}
