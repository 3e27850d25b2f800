/*
 * Highlight marker for an editable snippet field, drawn as an active-tab background in the given
 * color with no border. It carries the snippet's macros and keeps a list of dependent markers.
 * Each marker's Parent is set when it is added and cleared when it is removed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using  Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    internal class NavigableSnippetMarker : HighlightTextMarkerBase
    {
        public const string MarkerName = "NavigableSnippetMarker";

        private SnippetMacros macros;

        /// <summary>
        /// The list is created on the first AddReference, so References returns null until then.
        /// </summary>
        private List<DependentSnippetMarker> references;


        public NavigableSnippetMarker(SnippetMacros macros, TextSpan span, Color backColor)
            : base(MarkerName, span)
        {
            this.macros = macros;
            Type = HighlightMarkerType.ActiveTab;
            DrawBackground = true;
            DrawBorder = false;

            BackColor = backColor;
            BorderColor = NotarrBorderColor;
            BorderStyle = DashStyle.Dash;

            RemovalPriority = 200;
        }

        public SnippetMacros Macros
        {
            get { return macros; }
        }

        public List<DependentSnippetMarker> References
        {
            get { return references; }
        }

        public void AddReference(DependentSnippetMarker dependentSnippet)
        {
            if (references == null)
            {
                references = new List<DependentSnippetMarker>();
            }
            references.Add(dependentSnippet);
            dependentSnippet.Parent = this;


        }


        /// <summary>
        /// Does nothing if no reference was ever added. Otherwise Parent is cleared even when the
        /// marker was not in the list.
        /// </summary>
        public void RemoveReference(DependentSnippetMarker dependentSnippet)
        {
            if (references != null)
            {
                references.Remove(dependentSnippet);
                dependentSnippet.Parent = null;
            }
        }

        private static readonly Color NotarrBorderColor = Color.Black;
    }
}
