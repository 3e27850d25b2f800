using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia;

namespace ZalbeLiaWinLIB.SnippetMarkers
{
	/// <summary>
	/// Implements the navigable snippet marker. Can navigate the user through the
	/// navigable content, associated with it.
	/// </summary>
	internal class NavigableSnippetMarker : HighlightTextMarkerBase
    {
        /// <summary>
        /// Stores the macros engine, used to select the text between the macros during the
        /// navigation process.
        /// </summary>
        private readonly SnippetMacros			m_macros;

        /// <summary>
        /// Stores the list of the navigable content, associated with this navigable marker.
        /// </summary>
        private List<INavigableContent>		m_navigatableContent;

        /// <summary>
        /// Initializes a new instance
        /// </summary>
        /// <param name="macros">The macros, whose navigable content will be represented with this marker.</param>
        /// <param name="span">The macros text span.</param>
		/// <param name="style">The color, used to highlight this marker.</param>
        public NavigableSnippetMarker(SnippetMacros macros, TextSpan span, ColoredElement style)
            : base("NavigableSnippetMarker", span)
        {
            // The style is applied last so that the border and background colors it sets override
            // nothing set later in the constructor; the rectangle type and dash style stay as set
            // here.
            m_macros = macros;
			Type = HighlightMarkerType.Rectangle;
			BorderStyle = System.Drawing.Drawing2D.DashStyle.Dash;

	        // A removal priority of 200 ranks this marker against other markers when the editor
	        // decides which to remove; the scale is defined by the base class.
	        RemovalPriority = 200;

			UpdateFrom(style);
        }

        /// <summary>
        /// Gets the macros.
        /// </summary>
        /// <returns>The macros.</returns>
        public SnippetMacros GetMacros()
        {
            return m_macros;
        }

		///<summary>
		/// Queries for collection of <see cref="INavigableContent"/>.
		///</summary>
		///<returns>A list of <see cref="INavigableContent"/>.</returns>
        public List<INavigableContent> GetNavigatableContent()
        {
            return m_navigatableContent;
        }

		/// <summary>
		/// Sets the list of the navigable content.
		/// </summary>
        private void SetNavigatableContent(List<INavigableContent> navigatableContent)
        {
            m_navigatableContent = navigatableContent;
        }

        /// <summary>
        /// Appends the specified <see cref="INavigableContent"/> to the marker's navigable content
        /// collection and attaches it to this marker.
        /// </summary>
        /// <param name="bookmark">
        /// A corresponding <see cref="INavigableContent"/>.
        /// </param>
        public void AppendNavigatableContent(INavigableContent bookmark)
        {
            // The list is created lazily, so GetNavigatableContent returns null until the first
            // item is appended.
            if (GetNavigatableContent() == null)
            {
                SetNavigatableContent(new List<INavigableContent>());
            }

            GetNavigatableContent().Add(bookmark);
            // The content keeps a back-reference to its marker; DetachNavigableContent clears it
            // again.
            bookmark.SetMarker(this);
        }

        /// <summary>
        /// Detaches the specified <see cref="INavigableContent"/> from the marker's navigable content
        /// collection.
        /// </summary>
        /// <param name="bookmark">
        /// A corresponding <see cref="INavigableContent"/>.
        /// </param>
        public void DetachNavigableContent(INavigableContent bookmark)
        {
            // When nothing was ever appended, detaching does nothing, and the bookmark keeps
            // whatever marker it had.
            if (GetNavigatableContent() != null)
            {
                GetNavigatableContent().Remove(bookmark);
                bookmark.SetMarker(null);
            }
        }

		/// <summary>
		/// Updates the marker style.
		/// </summary>
	    public override void UpdateFrom(ColoredElement style)
		{
			base.UpdateFrom(style);

			if (style != null)
			{
				BorderColor     = style.ForeColor;
                BackColor       = style.BackColor;

				// A transparent color turns off drawing of that part instead of painting it
				// invisibly.
				DrawBorder		= (BorderColor    != Color.Transparent);
                DrawBackground  = (BackColor      != Color.Transparent);
			}
		}
	}
}
