/*
 * A highlight marker that fills a text span with a caller-chosen background and outlines it with a
 * dotted black border. It also carries the snippet macros it was created for. It has an owning
 * navigable marker, which the constructor leaves unset and which is attached later through
 * SetOwner.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using NavigableSnippets;

namespace SnippetMarkers
{
    internal class DependentSnippetMarker : HighlightTextMarkerBase
    {
        private SnippetMacros _snippet;
        /// <summary>
        /// Stays null until SetOwner is called, so GetOwner returns null for a freshly constructed
        /// marker.
        /// </summary>
        private NavigableSnippetMarker _owner;
        private static readonly Color borderColorDefault = Color.Black;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DependentSnippetMarker(SnippetMacros snippet, TextSpan span, Color color)
            : base("DependentSnippetMarker", span)
        {
            _snippet = snippet;
            Type = HighlightMarkerType.DrawText;
            DrawBackground = true;
            // The background color comes from the caller, while the border color is always the
            // shared black default.
            BackColor = color;
            DrawBorder = true;
            BorderColor = borderColorDefault;
            BorderStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            RemovalPriority = 100;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SnippetMacros GetMacros()
        {
            return _snippet;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NavigableSnippetMarker GetOwner()
        {
            return _owner;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetOwner(NavigableSnippetMarker owner)
        {
            _owner = owner;
        }
    }
}
