/*
 * Shows a label followed by a line in a one-row table; Header and Text both read and write that
 * label's text.
 */
using System.Drawing;
using Devart.Shell.Controls;
namespace Devart.SytaTor.ZalbeLia
{
  public partial class OptionsHeader : ScalableControl
  {
    public OptionsHeader()
    {
      InitializeComponent();
    }

    public string Header
    {
      get { return lbText.Text; }
      set { lbText.Text = value; }
    }

    public override string Text
    {
      get { return lbText.Text; }
      set { lbText.Text = value; }
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
      // Sizing follows the inner table, so the auto-sized control shrinks or grows with the label.
      return tlpPanel.GetPreferredSize(proposedSize);
    }
  }
}
