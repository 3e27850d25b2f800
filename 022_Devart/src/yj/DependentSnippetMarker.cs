/*
 * Defines a highlight marker over a text span that remembers a snippet macro name and an optional
 * linked item. The constructor sets how the marker looks: a resizeable, gray-filled box with a
 * dotted black border. Callers read the macro name back and set or read the linked item through
 * the accessor methods.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;


namespace yj
{
    internal class DependentSnippetMarker : HighlightTextMarkerBase
    {
        
        #region Constructor -

        private static readonly Color MarkerBackColor = Color.FromArgb(96, 96, 96);
        private static readonly Color MarkerBorderColor = Color.Black;
        
        /// <summary>
        /// Every instance gets the same fixed look. Only the macro name and span differ from one
        /// marker to the next.
        /// </summary>
        public DependentSnippetMarker(SnippetMacros snippetMacroName, TextSpan span) : base("DependentSnippetMarker", span)
        {
            macroName = snippetMacroName;
            Type = HighlightMarkerType.Resizeable;
            DrawBackground = true;
            BackColor = MarkerBackColor;
            DrawBorder = true;
            BorderColor = MarkerBorderColor;
            BorderStyle = DashStyle.Dot;
            RemovalPriority = 100;
        }

        #endregion

        #region Props

            public SnippetMacros GetSnippetMacroName()
        {
            return macroName;
        }
            /// <summary>
            /// Returns null until SetLinkedItem has been called.
            /// </summary>
            public pj3 GetLinkedItem()
            {
                return linkedItem;
            }
            public void SetLinkedItem(pj3 item)
            {
                linkedItem = item;
            }

        #endregion

        private SnippetMacros macroName;
        private pj3 linkedItem;

    }
}
