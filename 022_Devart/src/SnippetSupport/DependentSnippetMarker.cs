/*
 * Holds the highlight marker for a snippet's text span, drawn as a background with a dotted
 * border, plus the macros object and a current field that callers read and set. Colors come from a
 * ColoredElement, and a transparent color switches off drawing of that border or background.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.UI.Hierarchy;
using Devart.Shell;
using Devart.Shell.Common;

namespace SnippetSupport
{
	internal class DependentSnippetMarker : HighlightTextMarkerBase
	{
		private readonly SnippetMacros snippetMacros;

		private SnippetField activeField;

		public DependentSnippetMarker(SnippetMacros snippetMacros, TextSpan textSpan, ColoredElement markerColors)
			: base("DependentSnippetMarker", textSpan)
		{
			this.snippetMacros = snippetMacros;
			base.Type = HighlightMarkerType.Background;
			base.BorderStyle = DashStyle.Dot;
			base.RemovalPriority = 100;
			UpdateFrom(markerColors);
		}

		public SnippetMacros GetSnippetMacros()
		{
			return snippetMacros;
		}
		public SnippetField GetActiveField()
		{
			return activeField;
		}
		public void SetActiveField(SnippetField activeField)
		{
			this.activeField = activeField;
		}
		public override void UpdateFrom(ColoredElement markerColors)
		{
			base.UpdateFrom(markerColors);
			// With null colors only the base update runs, and the border and back colors keep
			// their earlier values.
			if (markerColors != null)
			{
				base.BorderColor = markerColors.ForeColor;
				base.BackColor = markerColors.BackColor;
				base.DrawBorder = base.BorderColor != Color.Transparent;
				base.DrawBackground = base.BackColor != Color.Transparent;
			}
		}
	}
}
