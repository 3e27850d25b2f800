using System;
using System.Windows.Forms;

namespace Devart.Windows.Forms
{
  /// <summary>The spacings the studio's dialogs are laid out with.</summary>
  public static class Paddings
  {
    /// <summary>The space between a dialog's border and its content.</summary>
    public static readonly Padding DefaultPadding = new Padding(8);

    /// <summary>The space a control keeps around it in a layout (Windows Forms' own default margin).</summary>
    public static readonly Padding DefaultMargin = new Padding(3);

    /// <summary>Anchors a control to the given sides of its cell with no margin, and hands it back (to add it in one expression).</summary>
    public static Control Stick(this Control control, AnchorStyles anchor)
    {
      control.Anchor = anchor;
      control.Margin = Padding.Empty;
      return control;
    }

    /// <summary>Adds level times the dialog padding (8) to a control's margin on the given sides, and hands it back: a section under its separator (level 1), an option under its check box (2).</summary>
    public static Control Indent(this Control control, AnchorStyles sides, int level)
    {
      int step = DefaultPadding.Left * level;
      Padding margin = control.Margin;
      if ((sides & AnchorStyles.Left) != 0) margin.Left += step;
      if ((sides & AnchorStyles.Top) != 0) margin.Top += step;
      if ((sides & AnchorStyles.Right) != 0) margin.Right += step;
      if ((sides & AnchorStyles.Bottom) != 0) margin.Bottom += step;
      control.Margin = margin;
      return control;
    }
  }
}
