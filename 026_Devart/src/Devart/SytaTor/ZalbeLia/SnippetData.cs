/*
 * Keeps the editing state of one inserted code snippet: the snippet, its highlighter, cursor,
 * span, macros list and the edited marker. An index selects one of the highlighter's navigable
 * markers. MoveNext and MovePrev step that index with wrap-around, and CurrentMarker reads the
 * marker at it. The markers are fetched from the highlighter on each access, so their count can
 * change between calls.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    class SnippetData
    {
        private readonly CodeSnippet snippet;
        private readonly ITextHighlighter highlighter;

        public SnippetData(CodeSnippet snippet, ITextHighlighter highlighter)
        {
            this.snippet = snippet;
            this.highlighter = highlighter;
        }

        public CodeSnippet Snippet
        {
            get
            {
                return snippet;
            }
        }

        public ITextHighlighter Highlighter
        {
            get
            {
                return highlighter;
            }
        }

        public Point CursorPosition;

        public IList<IHighlightTextMarker> NavigableMarkers
        {
            get
            {
                // Markers are looked up under the type name of NavigableSnippetMarker, and a null
                // result becomes an empty list.
                return highlighter.GetMarkers(typeof(Devart.SytaTor.ZalbeLia.NavigableSnippetMarker).Name)
                    ?? new List<IHighlightTextMarker>(0);
            }
        }

        /// <summary>
        /// -1 means no marker is selected yet, so the first MoveNext selects index 0.
        /// </summary>
        private int currentEditIndex = -1;
        public NavigableSnippetMarker CurrentMarker
        {
            get
            {
                var list = NavigableMarkers;
                // An out-of-range index, for example after markers were removed, yields null
                // rather than throwing.
                if (currentEditIndex < 0 || currentEditIndex > list.Count - 1)
                {
                    return null;
                }
                return list[currentEditIndex] as NavigableSnippetMarker;
            }
        }

        public List<SnippetMacros> MacrosList;

        public void MoveNext()
        {
            currentEditIndex++;
            // With 3 markers, index 2 steps to 3 and wraps to 0. With no markers, it becomes 0 and
            // CurrentMarker returns null.
            if (currentEditIndex >= NavigableMarkers.Count)
            {
                currentEditIndex = 0;
            }
        }

        public void MovePrev()
        {
            currentEditIndex--;
            // With 3 markers, index 0 wraps to 2, and so does the initial -1 via -2. With no
            // markers, it ends at -1.
            if (currentEditIndex < 0)
            {
                currentEditIndex = NavigableMarkers.Count - 1;
            }
        }

        public TextSpan Span;
        public NavigableSnippetMarker EditedMarker;
    }
}
