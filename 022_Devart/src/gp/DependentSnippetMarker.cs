/*
 * Highlights a text span with a dotted border and a background, taking its colors from a
 * ColoredElement and carrying the snippet macros plus a mutable status value. The constructor
 * fixes the marker's type, border style and removal priority, then applies the element's colors
 * through UpdateFrom, which later calls can repeat to recolor the marker.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.Shell;
using Devart.Shell.Common;

namespace gp
{
    class DependentSnippetMarker: HighlightTextMarkerBase
    {
        private readonly SnippetMacros macros;
        private rUu status;

        public DependentSnippetMarker(SnippetMacros macros, TextSpan span, ColoredElement element)
        : base("DependentSnippetMarker", span)
        {
            this.macros = macros;
            Type = HighlightMarkerType.FromArguments;
            BorderStyle = DashStyle.Dot;
            RemovalPriority = 100;

            // Called last so the element's colors apply on top of the fixed settings; a null
            // element leaves the colors as the base sets them.
            UpdateFrom(element);
        }

        public SnippetMacros Macros => macros;

        public rUu Status
        {
            get { return status; }
            set { status = value; }
        }

        public override void UpdateFrom(ColoredElement element)
        {
            base.UpdateFrom(element);
            if (element != null)
            {
                BorderColor = element.ForeColor;
                BackColor = element.BackColor;

                // A transparent color switches that part off: a ForeColor of Color.Transparent
                // gives DrawBorder false, while the background can still be drawn.
                DrawBorder = (BorderColor != Color.Transparent);
                DrawBackground = (BackColor != Color.Transparent);
            }
        }
    }
}
