/*
 * Tracks keyboard navigation through the navigable snippet markers that a highlighter holds for
 * one inserted snippet. A cursor index moves forward or backward with wraparound, and the marker
 * list is fetched from the highlighter anew on each access.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;

namespace FoDi
{
    internal class SnippetSession
    {
        #region Instance Fields

        private CodeSnippet snippet;
        private ITextHighlighter highlighter;
        public Point point;
        public List<SnippetMacros> macros;
        public TextSpan span;
        public NavigableSnippetMarker marker;
        /// <summary>
        /// A value of -1 means no marker is selected, so Current stays null until NextInvoke or
        /// PreviousInvoke runs.
        /// </summary>
        private int selectedIndex = -1;

        #endregion

        #region ctor(s)

        public SnippetSession(CodeSnippet snippet, ITextHighlighter highlighter)
        {
            this.snippet = snippet;
            this.highlighter = highlighter;
        }
        #endregion

        #region Properties

        public CodeSnippet Snippet
        {
            get { return snippet; }
        }

        public ITextHighlighter Highlighter
        {
            get { return highlighter; }
        }

        public IList<IHighlightTextMarker> Markers
        {
            // Falling back to an empty list lets Current and the navigation methods treat a
            // missing marker list as a count of zero.
            get { return highlighter.GetMarkers("NavigableSnippetMarker") ?? new List<IHighlightTextMarker>(0); }
        }

        public NavigableSnippetMarker Current
        {
            get
            {
                var markers = Markers;
                // The marker list can change between calls, so the stored index is checked against
                // the current count.
                if (selectedIndex < 0 || selectedIndex > markers.Count - 1) return null;
                return markers[selectedIndex] as NavigableSnippetMarker;
            }
        }

        public void NextInvoke()
        {
            // Wraps around at the end; with 3 markers the index goes 2 to 3 and resets to 0. With
            // no markers it becomes 0 and Current returns null.
            if (++selectedIndex >= Markers.Count)
            {
                selectedIndex = 0;
            }
        }

        public void PreviousInvoke()
        {
            // The first call from -1 selects the last marker; with no markers the index returns to
            // -1.
            if (--selectedIndex < 0)
            {
                selectedIndex = Markers.Count - 1;
            }
        }
        #endregion
    }
}
