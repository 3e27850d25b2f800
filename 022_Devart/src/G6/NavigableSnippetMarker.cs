/*
 * A solid-bordered background highlight over a snippet span. It holds the snippet's macros and a
 * list of linked items, and calls CCn on each item when that item is linked or unlinked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
namespace G6
{
	internal class NavigableSnippetMarker : HighlightTextMarkerBase
	{
		public NavigableSnippetMarker(SnippetMacros macros, TextSpan span) : base("NavigableSnippetMarker", span)
		{
			this.macros = macros;
			base.Type = HighlightMarkerType.Background;
			base.DrawBackground = true;
			base.DrawBorder = true;
			base.BackColor = NavigableSnippetMarker.HighlightColor;
			base.BorderColor = NavigableSnippetMarker.BorderHighlightColor;
			base.BorderStyle = DashStyle.Solid;
			base.RemovalPriority = 200;
		}

		public SnippetMacros GetMacros()
		{
			return this.macros;
		}

		/// <summary>
		/// Returns null until the first call to AddLinkedItem.
		/// </summary>
		public List<E6W> GetLinkedItems()
		{
			return this.linkedItems;
		}

		public void AddLinkedItem(E6W item)
		{
			if (this.linkedItems == null)
			{
				this.linkedItems = new List<E6W>();
			}
			this.linkedItems.Add(item);
			item.CCn(this);
		}

		public void RemoveLinkedItem(E6W item)
		{
			if (this.linkedItems != null)
			{
				this.linkedItems.Remove(item);
				// CCn(null) runs even when the item was not in the list.
				item.CCn(null);
			}
		}

		private static readonly Color HighlightColor = Color.FromArgb(255, 201, 113);

		/// <summary>
		/// The border uses the fill color, so it blends into the background.
		/// </summary>
		private static readonly Color BorderHighlightColor = NavigableSnippetMarker.HighlightColor;

		private SnippetMacros macros;

		private List<E6W> linkedItems;
	}
}
