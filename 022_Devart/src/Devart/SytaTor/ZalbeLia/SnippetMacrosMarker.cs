/*
 * A dashed-border highlight marker bound to one snippet range. It keeps a list of linked navigable
 * elements, and each linked element points back to the marker. Border and background colors come
 * from a ColoredElement, and a transparent color turns that part of the drawing off.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.Shell;
using Devart.Shell.Common;
using System.Windows.Forms;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.ZalbeLia
{
	internal class SnippetMacrosMarker : HighlightTextMarkerBase
	{
		private readonly SnippetMacros macros;
		/// <summary>
		/// Null until the first AddLinkedElement call.
		/// </summary>
		private List<NavigableDashElement> linkedElements;

		public SnippetMacrosMarker(SnippetMacros macros, TextSpan span, ColoredElement element)
			: base("NavigableSnippetMarker", span)
		{
			this.macros = macros;
			Type = HighlightMarkerType.NavigableItem;
			BorderStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			RemovalPriority = 200;
			UpdateFrom(element);
		}

		public SnippetMacros Macros => macros;

		public List<NavigableDashElement> LinkedElements { get => linkedElements; private set => linkedElements = value; }

		/// <summary>
		/// Sets the element's back reference so it knows which marker it belongs to.
		/// </summary>
		public void AddLinkedElement(NavigableDashElement element)
		{
			if (LinkedElements == null)
			{
				LinkedElements = new List<NavigableDashElement>();
			}
			LinkedElements.Add(element);
			element.CurrentMarker = this;
		}

		/// <summary>
		/// Does nothing when no element was ever added; otherwise it clears the back reference even
		/// if the element was not in the list.
		/// </summary>
		public void RemoveLinkedElement(NavigableDashElement element)
		{
			if (LinkedElements != null)
			{
				LinkedElements.Remove(element);
				element.CurrentMarker = null;
			}
		}

		public override void UpdateFrom(ColoredElement coloredElement)
		{
			base.UpdateFrom(coloredElement);

			if (coloredElement != null)
			{
				BorderColor = coloredElement.ForeColor;
				BackColor = coloredElement.BackColor;
				// A transparent color disables drawing of that part.
				DrawBorder = BorderColor != System.Drawing.Color.Transparent;
				DrawBackground = BackColor != System.Drawing.Color.Transparent;
			}
		}
	}
}
