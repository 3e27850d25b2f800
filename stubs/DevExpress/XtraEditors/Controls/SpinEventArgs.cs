// Stand-in for DevExpress.XtraEditors.Controls.SpinEventArgs: a spin of a spin editor, up or down; a handler sets Handled to stop it.
using System;

namespace DevExpress.XtraEditors.Controls
{
  public class SpinEventArgs : EventArgs
  {
    public SpinEventArgs(bool isSpinUp)
    {
      IsSpinUp = isSpinUp;
    }

    public bool IsSpinUp { get; private set; }

    public bool Handled { get; set; }
  }

  public delegate void SpinEventHandler(object sender, SpinEventArgs e);
}
