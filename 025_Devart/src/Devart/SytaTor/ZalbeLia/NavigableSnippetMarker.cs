/*
 * Highlight marker over a snippet macro's span that the editor treats as dynamically navigable. It
 * owns a lazily created list of dependent markers and keeps each one's Parent pointing back at it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia {
	internal class NavigableSnippetMarker : HighlightTextMarkerBase {
		public const string MarkerName = "NavigableSnippetMarker";
		private static readonly Color BorderColorInternal = Color.Black;

		private SnippetMacros macros;
		private List<DependentSnippetMarker> references;

		/// <summary>
		/// Fills the background with backColor. A dashed black border is configured, but drawing it
		/// is switched off.
		/// </summary>
		public NavigableSnippetMarker(SnippetMacros macros, TextSpan span, Color backColor)
			: base(MarkerName, span) {
			this.macros = macros;
			Type = HighlightMarkerType.DynamicNavigable;
			DrawBackground = true;
			DrawBorder = false;
			BackColor = backColor;
			BorderColor = BorderColorInternal;
			BorderStyle = DashStyle.Dash;
			RemovalPriority = 200;
		}

		public SnippetMacros Macros {
			get { return macros; }
		}

		/// <summary>
		/// Null until the first AddReference.
		/// </summary>
		public List<DependentSnippetMarker> References {
			get { return references; }
		}

		/// <summary>
		/// Keeps both sides in step: the list gains the marker and the marker's Parent is set to
		/// this one.
		/// </summary>
		public void AddReference(DependentSnippetMarker dependentSnippet) {
			if(references == null) {
				references = new List<DependentSnippetMarker>();
			}
			references.Add(dependentSnippet);
			dependentSnippet.Parent = this;
		}

		/// <summary>
		/// Does nothing if no reference was ever added. Otherwise Parent is cleared even when the
		/// marker was not in the list.
		/// </summary>
		public void RemoveReference(DependentSnippetMarker dependentSnippet) {
			if(references != null) {
				references.Remove(dependentSnippet);
				dependentSnippet.Parent = null;
			}
		}
	}
}
