/*
 * Measures a status link's caption so that, when the bar forces an overridden width, the link and
 * its caption shrink together and the text ends in an ellipsis. Measurements taken while no
 * override is set are remembered, so the caption keeps the same gap to the link edge once the
 * width is forced.
 */
using System.Drawing.Drawing2D;
using System.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraBars.ViewInfo;

namespace Devart.Shell {
  /// <summary>
  /// Represents viewinfo for <see cref="BarStatusItemLink"/>
  /// </summary>
  internal class BarStatusLinkViewInfo : BarStaticLinkViewInfo {
    private int lastRealCaptionWidth;
    private int lastRealHorizontalWidth;

    private StringFormat stringFormat;

    public BarStatusLinkViewInfo(BarDrawParameters parameters, BarItemLink link) : base(parameters, link) { }

    public override StringFormat LinkCaptionStringFormat {
      get {
        if(stringFormat == null) {
          // Cloned so the ellipsis trimming changes only this copy, not the base format; built
          // once and reused.
          stringFormat = (StringFormat)base.LinkCaptionStringFormat.Clone();
          stringFormat.Trimming = StringTrimming.EllipsisCharacter;
        }
        return stringFormat;
      }
    }

    private BarStatusItemLink StatusItemLink { get { return Link as BarStatusItemLink; } }

    protected override Size CalcLinkHorizontalSize(Graphics g, object sourceObject) {
      var size = base.CalcLinkHorizontalSize(g, sourceObject);
      if(StatusItemLink.OverriddenWidth > 0) {
        size.Width = StatusItemLink.OverriddenWidth;
      }
      else {
        // Stored only while no override is set, so it always holds the natural width.
        lastRealHorizontalWidth = size.Width;
      }
      return size;
    }

    protected override Size CalcLinkVerticalSize(Graphics g, object sourceObject) {
      // Only horizontal layout is handled; rotated vertical drawing throws.
      if(IsDrawVerticalRotated) throw new System.NotImplementedException("StatusItem in VerticalBar is not imp-lemented");
      return base.CalcLinkVerticalSize(g, sourceObject);
    }

    protected override Size CalcCaptionSize(Graphics g) {
      var size = base.CalcCaptionSize(g);
      if(StatusItemLink.OverriddenWidth > 0) {
        // Keeps the natural caption-to-link difference: link 120, caption 100, override 80 gives a
        // caption of 60.
        size.Width = StatusItemLink.OverriddenWidth + lastRealCaptionWidth - lastRealHorizontalWidth;
      }
      else {
        lastRealCaptionWidth = size.Width;
      }
      return size;
    }
  }
}
