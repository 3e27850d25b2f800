// Stand-in for DevExpress.XtraTreeList's FilterNodeEventArgs: a node being filtered; a handler that decides its
// visibility itself sets Handled.
using System;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
  public class FilterNodeEventArgs : EventArgs
  {
    public FilterNodeEventArgs(TreeListNode node)
    {
      Node = node;
    }

    public TreeListNode Node { get; private set; }

    public bool Handled { get; set; }
  }

  public delegate void FilterNodeEventHandler(object sender, FilterNodeEventArgs e);
}
