using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace Ec
{
	/// <summary>
	/// Bounded marker that draws only a dotted border around the snippet span, with no fill.
	/// </summary>
	internal class DependentSnippetMarker : HighlightTextMarkerBase
	{
		public DependentSnippetMarker(SnippetMacros macros, TextSpan span, Color color)
			: base("DependentSnippetMarker", span)
		{
			this.macros = macros;
			base.Type = HighlightMarkerType.Bounded;
			base.DrawBackground = false;
			// A color with non-zero alpha is used as given; a fully transparent color, including the
			// empty default color, falls back to a theme default.
			bool flag = color.A != 0;
			if (flag)
			{
				base.BorderColor = color;
			}
			else
			{
				IVisualStyle visualStyle = ServiceManager.VisualStyle;
				bool? flag2 = (visualStyle != null) ? new bool?(visualStyle.IsDark) : default(bool?);
				// A missing visual style service counts as a light theme, giving a black border.
				base.BorderColor = (flag2.GetValueOrDefault() ? Color.Silver : Color.Black);
			}
			base.DrawBorder = true;
			base.BorderStyle = DashStyle.Dot;
			base.RemovalPriority = 100;
		}

		public SnippetMacros GetMacros()
		{
			return this.macros;
		}

		public Hcb GetLinkedItem()
		{
			return this.linkedItem;
		}

		public void SetLinkedItem(Hcb value)
		{
			this.linkedItem = value;
		}

		private SnippetMacros macros;

		private Hcb linkedItem;
	}
}
