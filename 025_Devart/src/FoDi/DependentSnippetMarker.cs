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

            // A color that is not fully transparent is used as given; an empty or fully transparent
            // color falls back to a theme-dependent border.
            if(color.A != 0)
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
