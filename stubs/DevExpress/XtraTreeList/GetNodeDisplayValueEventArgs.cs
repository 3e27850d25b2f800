// Stand-in for DevExpress.XtraTreeList.GetNodeDisplayValueEventArgs and its handler: lets a handler change the text a
// node's cell shows.
using System;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
  public delegate void GetNodeDisplayValueEventHandler(object sender, GetNodeDisplayValueEventArgs e);

  public class GetNodeDisplayValueEventArgs : EventArgs
  {
    public GetNodeDisplayValueEventArgs(TreeListColumn column, TreeListNode node, object value) { Column = column; Node = node; Value = value; }

    public TreeListColumn Column { get; }

    public TreeListNode Node { get; }

    public object Value { get; set; }
  }
}
