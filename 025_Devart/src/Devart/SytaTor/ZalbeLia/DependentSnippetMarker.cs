using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    internal class DependentSnippetMarker : HighlightTextMarkerBase
    {
        public const string MarkerName = "DependentSnippetMarker";
        private SnippetMacros macros;

        /// <summary>
        /// Draws only a dotted border around the span, with no background fill, as an additional
        /// highlight.
        /// </summary>
        public DependentSnippetMarker(SnippetMacros macros, TextSpan span, Color borderColor)
            : base(DependentSnippetMarker.MarkerName, span)
        {
            this.macros = macros;
            this.Type = HighlightMarkerType.Additional;
            this.DrawBackground = false;
            // An empty or fully transparent color is replaced by a theme default: silver on a dark
            // visual style, black otherwise. Any other color is kept as given.
            if (borderColor.A != 0)
                this.BorderColor = borderColor;
            else
                this.BorderColor = ServiceManager.VisualStyle != null && ServiceManager.VisualStyle.IsDark
                    ? Color.Silver
                    : Color.Black;
            this.DrawBorder = true;
            this.BorderStyle = DashStyle.Dot;
            this.RemovalPriority = 100;
        }

        public SnippetMacros Macros => this.macros;

        public NavigableSnippetMarker Parent { get; set; }
    }
}
