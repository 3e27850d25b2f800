using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// A span of text that a highlighter marks: the group it belongs to, its colours, whether its background and
  /// border are drawn, and how strong it is.
  /// </summary>
  public interface IHighlightTextMarker
  {
    string Group { get; }

    TextSpan Span { get; }

    HighlightIntensity Intensity { get; }

    Color BackColor { get; }

    Color BorderColor { get; }

    DashStyle BorderStyle { get; }

    bool DrawBackground { get; }

    bool DrawBorder { get; }

    /// <summary>Takes the marker's colours from a colour of the current scheme (when the options change).</summary>
    void UpdateFrom(Devart.Shell.Common.ColoredElement element);
  }
}
