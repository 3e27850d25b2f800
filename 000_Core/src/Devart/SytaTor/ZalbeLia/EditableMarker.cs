using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// An editable field of an inserted snippet (022's SnippetControllerBase): a dashed rectangle
  /// over the field's text in the "NavigableSnippetMarker" group, which the caret moves between,
  /// holding the hidden copies of the same field (DependentMarker) that take its text. Built with
  /// 022 only.
  /// </summary>
  public class EditableMarker : HighlightTextMarkerBase
  {
    private readonly SnippetMacros macros;
    private List<DependentMarker> dependentMarkers;

    public EditableMarker(SnippetMacros macros, TextSpan span, ColoredElement color)
      : base("NavigableSnippetMarker", span)
    {
      this.macros = macros;
      Type = HighlightMarkerType.Rectangle;
      BorderStyle = DashStyle.Dash;
      RemovalPriority = 200;
      UpdateFrom(color);
    }

    /// <summary>The snippet field (its id and place in the inserted text).</summary>
    public SnippetMacros Macroses()
    {
      return macros;
    }

    /// <summary>The copies of this field, or null before the first is added.</summary>
    public List<DependentMarker> DependentMarkers()
    {
      return dependentMarkers;
    }

    public void AddDependent(DependentMarker marker)
    {
      if (dependentMarkers == null)
        dependentMarkers = new List<DependentMarker>();
      dependentMarkers.Add(marker);
      marker.SetParent(this);
    }

    public void RemoveDependentMarker(DependentMarker marker)
    {
      if (dependentMarkers != null && dependentMarkers.Remove(marker))
        marker.SetParent(null);
    }

    /// <summary>A transparent color turns off that part of the drawing.</summary>
    public override void UpdateFrom(ColoredElement element)
    {
      if (element == null)
        return;
      base.UpdateFrom(element);
      DrawBorder = BorderColor != Color.Transparent;
      DrawBackground = BackColor != Color.Transparent;
    }
  }
}
