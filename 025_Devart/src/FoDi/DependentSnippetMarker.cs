using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FoDi
{
    class DependentSnippetMarker : HighlightTextMarkerBase
    {
        public SnippetMacros SnippetMacros { get; }
        public SnippetIndentProcessor IndentProcessor { get; set; }

        public DependentSnippetMarker(SnippetMacros macros, TextSpan type,Color color) : base("DependentSnippetMarker", type)
        {
            SnippetMacros = macros;
            Type = HighlightMarkerType.CustomElement;
            DrawBackground = false;

            // Only a color with alpha below 255 is used as given; a fully opaque color falls back
            // to a theme-dependent border.
            if(color.A != 255)
            {
                BorderColor = color;
            }
            else
            {
                // Silver on a dark visual style and black otherwise, so the dotted border stays
                // visible; a null visual style counts as not dark.
                BorderColor = ServiceManager.VisualStyle?.IsDark == true ? Color.Silver : Color.Black;
            }

            DrawBorder = true;
            BorderStyle = DashStyle.Dot;
            RemovalPriority = 100;
        }
    }
}
