/*
 * Highlights a snippet's text span with a stacked background fill; a dashed black border is set up
 * but turned off, and the removal priority is 200. The marker keeps a list of linked H6Y items,
 * created on first use. Each add or remove also calls yIH on the item, passing this marker or
 * null, so both sides stay linked.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace j6
{
  internal class NavigableSnippetMarker : HighlightTextMarkerBase
  {
    private static readonly Color DefaultBorderColor = Color.Black;
    private SnippetMacros macros;
    private List<H6Y> linkedItems;

    public NavigableSnippetMarker(SnippetMacros macros, TextSpan span, Color backColor)
      : base("NavigableSnippetMarker", span)
    {
      this.macros = macros;
      this.Type = HighlightMarkerType.StackedText;
      this.DrawBackground = true;
      this.DrawBorder = false;
      this.BackColor = backColor;
      this.BorderColor = NavigableSnippetMarker.DefaultBorderColor;
      this.BorderStyle = DashStyle.Dash;
      this.RemovalPriority = 200;
    }

    public SnippetMacros Macros
    {
      get
      {
        return this.macros;
      }
    }

    public List<H6Y> LinkedItems
    {
      get
      {
        return this.linkedItems;
      }
    }

    public void AddLinkedItem(H6Y item)
    {
      if (this.linkedItems == null)
        this.linkedItems = new List<H6Y>();
      this.linkedItems.Add(item);
      item.yIH(this);
    }

    public void RemoveLinkedItem(H6Y item)
    {
      // When nothing was ever linked, there is nothing to remove and the item's yIH is not called.
      if (this.linkedItems == null)
        return;
      this.linkedItems.Remove(item);
      item.yIH((HighlightTextMarkerBase) null);
    }
  }
}
