using System;
using System.Windows.Forms;

namespace Devart.Windows.Forms
{
  /// <summary>The spacings the studio's dialogs are laid out with.</summary>
  public static class Paddings
  {
    /// <summary>The space between a dialog's border and its content.</summary>
    public static readonly Padding DefaultPadding = new Padding(8);

    /// <summary>Anchors a control to the given sides of its cell with no margin, and hands it back (to add it in one expression).</summary>
    public static Control Stick(Control control, AnchorStyles anchor)
    {
      control.Anchor = anchor;
      control.Margin = Padding.Empty;
      return control;
    }
  }
}
