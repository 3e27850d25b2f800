// Stand-in for DevExpress.XtraEditors.SplitGroupPanelCollapsedEventArgs: the panel of a split container that was collapsed or shown again.
using System;

namespace DevExpress.XtraEditors
{
  public class SplitGroupPanelCollapsedEventArgs : EventArgs
  {
    public SplitGroupPanelCollapsedEventArgs(SplitGroupPanel panel, bool collapsed)
    {
      Panel = panel;
      Collapsed = collapsed;
    }

    public SplitGroupPanel Panel { get; private set; }

    public bool Collapsed { get; private set; }
  }

  public delegate void SplitGroupPanelCollapsedEventHandler(object sender, SplitGroupPanelCollapsedEventArgs e);
}
