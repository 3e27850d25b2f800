using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// A later copy of a snippet field (022's SnippetControllerBase), in the "DependentSnippetMarker"
  /// group: it takes the text typed in its EditableMarker (Parent) and is drawn only while it is
  /// Visible (while its field is the current one). Built with 022 only.
  /// </summary>
  public class DependentMarker : HighlightTextMarkerBase
  {
    private readonly SnippetMacros macros;
    private EditableMarker parent;
    private bool visible = true;

    public DependentMarker(SnippetMacros macros, TextSpan span, ColoredElement color)
      : base("DependentSnippetMarker", span)
    {
      this.macros = macros;
      Type = HighlightMarkerType.Rectangle;
      BorderStyle = DashStyle.Dot;
      UpdateFrom(color);
    }

    public SnippetMacros Macroses()
    {
      return macros;
    }

    /// <summary>The field this copy follows, or null once it is detached.</summary>
    public EditableMarker Parent()
    {
      return parent;
    }

    internal void SetParent(EditableMarker value)
    {
      parent = value;
    }

    /// <summary>A hidden copy draws neither border nor background.</summary>
    public bool Visible
    {
      get { return visible; }
      set
      {
        visible = value;
        ApplyDrawing();
      }
    }

    public override void UpdateFrom(ColoredElement element)
    {
      if (element == null)
        return;
      base.UpdateFrom(element);
      ApplyDrawing();
    }

    private void ApplyDrawing()
    {
      DrawBorder = visible && BorderColor != Color.Transparent;
      DrawBackground = visible && BackColor != Color.Transparent;
    }
  }
}
