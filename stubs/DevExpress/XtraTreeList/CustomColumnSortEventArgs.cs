// Stand-in for DevExpress.XtraTreeList.CustomColumnSortEventArgs and CustomColumnDisplayTextEventArgs: the comparison of
// two nodes by a column whose sort mode is Custom, and the text a node's cell shows, which a handler may give itself.
using System;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
  public class CustomColumnSortEventArgs : EventArgs
  {
    public CustomColumnSortEventArgs(TreeListColumn column, TreeListNode node1, TreeListNode node2, int result)
    {
      Column = column;
      Node1 = node1;
      Node2 = node2;
      Result = result;
    }

    public TreeListColumn Column { get; private set; }

    public TreeListNode Node1 { get; private set; }

    public TreeListNode Node2 { get; private set; }

    /// <summary>Less than, equal to or greater than zero as node 1 goes before, with or after node 2.</summary>
    public int Result { get; set; }
  }

  public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

  public class CustomColumnDisplayTextEventArgs : EventArgs
  {
    public CustomColumnDisplayTextEventArgs(TreeListColumn column, TreeListNode node, object value, string displayText)
    {
      Column = column;
      Node = node;
      Value = value;
      DisplayText = displayText;
    }

    public TreeListColumn Column { get; private set; }

    public TreeListNode Node { get; private set; }

    public object Value { get; private set; }

    public string DisplayText { get; set; }
  }

  public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);
}
