/*
 * Background highlight marker for a snippet region that keeps its snippet macros and a two-way
 * link to the MarkerHost decorations attached to it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.SytaTor.ZalbeLia;
using TextHighlighting;

namespace SnippetNavigation
{
	internal class NavigableSnippetMarker : HighlightTextMarkerBase
	{
		private SnippetMacros snippetMacros;
		private List<MarkerHost> macros;

		public NavigableSnippetMarker(SnippetMacros macros, Devart.Shell.TextSpan textSpan, Color backColor)
			: base("NavigableSnippetMarker", textSpan)
		{
			this.snippetMacros = macros;

			Type = HighlightMarkerType.Background;
			DrawBackground = true;
			DrawBorder = false;
			BackColor = backColor;
			BorderColor = Color.Black;
			BorderStyle = DashStyle.Dash;

			RemovalPriority = 200;
		}

		public SnippetMacros GetSnippetMacros()
		{
			return snippetMacros;
		}

		public List<MarkerHost> GetDecorations()
		{
			// Stays null until the first AddDecoration call.
			return macros;
		}

		public void AddDecoration(MarkerHost macro)
		{
			if (macros == null)
				macros = new List<MarkerHost>();
			macros.Add(macro);
			// Each host gets a back-reference to this marker; RemoveDecoration clears it by
			// passing null.
			macro.AddSnippetMarker(this);
		}

		public void RemoveDecoration(MarkerHost macro)
		{
			if (macros != null)
			{
				macros.Remove(macro);
				macro.AddSnippetMarker(null);
			}
		}
	}
}
