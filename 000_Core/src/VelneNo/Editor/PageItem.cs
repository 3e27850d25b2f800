using System;
using System.Drawing;
using System.Drawing.Printing;

namespace VelneNo.Editor
{
  /// <summary>
  /// A page of the editor's page layout (PageView): its paper, orientation, margins, header and
  /// footer bands and index. PageView.CopyFrom reads a source page through it, and a page's
  /// band (PageBand) asks it to relayout; PrintPreviewPageList places (Origin), measures
  /// (ClientArea, ContentArea), copies and paints its pages through it.
  /// </summary>
  internal interface PageItem
  {
    PaperKind PaperKind { get; set; }

    Size PaperSize { get; set; }

    bool Landscape { get; set; }

    Margins Margins { get; set; }

    int HeaderHeight { get; set; }

    int FooterHeight { get; set; }

    HeaderFooterInfo HeaderBand { get; set; }

    HeaderFooterInfo FooterBand { get; set; }

    bool ShowHeader { get; set; }

    int PageIndex { get; }

    Point Origin { get; set; }

    Rectangle ClientArea { get; }

    Rectangle ContentArea { get; }

    bool SyncWithDocument { get; set; }

    void CopyFrom(PageItem source);

    void Paint(VelneNo.Common.Canvas canvas);

    void NotifyChanged();

    /// <summary>The page's area on the control (its client area).</summary>
    Rectangle GetBounds();

    Rectangle aw7();

    /// <summary>The last display line the page holds.</summary>
    int GetEndLine();
  }
}
