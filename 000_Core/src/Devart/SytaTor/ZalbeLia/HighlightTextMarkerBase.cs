using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// A highlight marker of a text span in a group (snippet fields, occurrences, brackets): how it marks the span,
  /// its colours and border, and which marker goes first when markers are removed (RemovalPriority).
  /// </summary>
  public abstract class HighlightTextMarkerBase : IHighlightTextMarker
  {
    protected HighlightTextMarkerBase(string group, TextSpan span)
    {
      Group = group;
      Span = span;
      Intensity = HighlightIntensity.Medium;
      BorderStyle = DashStyle.Solid;
    }

    public string Group { get; }

    public TextSpan Span { get; set; }

    public HighlightMarkerType Type { get; set; }

    public HighlightIntensity Intensity { get; set; }

    public Color BackColor { get; set; }

    public Color BorderColor { get; set; }

    public DashStyle BorderStyle { get; set; }

    public bool DrawBackground { get; set; }

    public bool DrawBorder { get; set; }

    public int RemovalPriority { get; set; }

    /// <summary>Takes the marker's colours from a colour of the current scheme: the background and, as border, its fore colour.</summary>
    public virtual void UpdateFrom(ColoredElement element)
    {
      BackColor = element.BackColor;
      BorderColor = element.ForeColor;
    }
  }
}
