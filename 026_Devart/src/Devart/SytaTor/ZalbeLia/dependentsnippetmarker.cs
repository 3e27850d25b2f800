using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Represents a snippet marker that is used to mark all dependent parts of a snippet 
    /// after the first invocation of the macro.
    /// </summary>
    internal class DependentSnippetMarker : HighlightTextMarkerBase
    {
        #region Constants

        /// <summary>
        /// Specifies the name of the markers of this type.
        /// </summary>
        public const string MarkerName = "DependentSnippetMarker";

        #endregion

        #region Members

        SnippetMacros macros;
        /// <summary>
        /// Set from outside after construction, so it stays null until assigned.
        /// </summary>
        NavigableSnippetMarker parent;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new <see cref="DependentSnippetMarker"/>.
        /// </summary>
        /// <param name="macros">A <see cref="SnippetMacros"/> object that owns the marker.</param>
        /// <param name="span">The location of the marker.</param>
        public DependentSnippetMarker(SnippetMacros macros, TextSpan span, Color borderColor)
            : base(MarkerName, span)
        {
            this.macros = macros;
            this.Type = HighlightMarkerType.Highlight;
            this.DrawBackground = false;
            
            // A colour that is not fully transparent is used as given; an empty or fully transparent
            // colour is replaced by the theme default below.
            if (borderColor.A != 0)
            {
                this.BorderColor = borderColor;
            }
            else
            {
                // With a dark visual style the border is silver, otherwise black; it is also black
                // when no visual style is available.
                this.BorderColor = ServiceManager.VisualStyle != null && ServiceManager.VisualStyle.IsDark
                    ? Color.Silver : Color.Black;
            }

            // Only a dotted border is drawn, with no background, so the dependent text stays
            // readable.
            this.DrawBorder = true;

            this.BorderStyle = DashStyle.Dot;
            this.RemovalPriority = 100;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the <see cref="SnippetMacros"/> object that owns this marker.
        /// </summary>
        public SnippetMacros Macros
        {
            get { return macros; }
        }

        /// <summary>
        /// Returns or sets a <see cref="NavigableSnippetMarker"/> that precedes this marker.
        /// </summary>
        public NavigableSnippetMarker Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        #endregion
    }
}
