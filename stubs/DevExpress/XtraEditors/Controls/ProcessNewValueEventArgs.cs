// Stand-in for DevExpress.XtraEditors.Controls' ProcessNewValueEventArgs: text typed into a lookup editor that matches no
// item; a handler that takes it sets Handled.
using System;

namespace DevExpress.XtraEditors.Controls
{
  public class ProcessNewValueEventArgs : EventArgs
  {
    public ProcessNewValueEventArgs(object displayValue)
    {
      DisplayValue = displayValue;
    }

    public object DisplayValue { get; set; }

    public bool Handled { get; set; }
  }

  public delegate void ProcessNewValueEventHandler(object sender, ProcessNewValueEventArgs e);
}
