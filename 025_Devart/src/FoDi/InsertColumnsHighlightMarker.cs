/*
 * Highlight marker named HighlightInsertColumnsMarker that fills a span's background with the
 * given color, with DrawBorder off though a dotted border style is set.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.SytaTor;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia;

namespace FoDi
{
    class InsertColumnsHighlightMarker : HighlightTextMarkerBase
    {
        public InsertColumnsHighlightMarker(TextSpan span, Color highlightColor) :
            base("HighlightInsertColumnsMarker", span)
        {
            DrawBorder = false;
            DrawBackground = true;
            BackColor = highlightColor;
            BorderStyle = DashStyle.Dot;
        }
    }
}
