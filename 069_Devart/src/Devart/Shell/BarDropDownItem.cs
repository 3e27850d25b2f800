/*
 * A toolbar button preset to drop-down style with caption and glyph, whose CanDown always reports
 * true.
 */
using DevExpress.XtraBars;

namespace Devart.Shell {

  public class BarDropDownItem : BarButtonItem {

    public BarDropDownItem() {
      ButtonStyle = BarButtonStyle.DropDown;
      PaintStyle = BarItemPaintStyle.CaptionGlyph;
    }

    public override bool CanDown {
      get { return true; }
    }

  }

}
