using System;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor
{
  /// <summary>
  /// A printed page's header or footer band: its three texts, font, colour, offset from the
  /// page and visibility (PageBand is the one kind). PageBand.CopyFrom reads a source band
  /// through it; the print document (PrinterHandling) lays out and draws the bands through the
  /// method forms; the page (PageItem) and IPrinting/IGdPrinter hand it out.
  /// </summary>
  internal interface HeaderFooterInfo
  {
    string LeftText { get; set; }

    string CenterText { get; set; }

    string RightText { get; set; }

    Color TextColor { get; set; }

    Font Font { get; set; }

    Point Offset { get; set; }

    bool IsVisible { get; set; }

    bool MirrorPages { get; set; }

    /// <summary>The band's distance from the page's text area (its Offset).</summary>
    Point GetMargin();

    /// <summary>The space the band's texts take in its font.</summary>
    Size GetSize();

    /// <summary>Draws the band's texts into rect for the page pageIndex of pageCount.</summary>
    void PrintControl(Canvas canvas, Rectangle rect, int pageIndex, int pageCount, bool showPageNumber);

    /// <summary>Takes all settings of source.</summary>
    void Assign(HeaderFooterInfo source);
  }
}
