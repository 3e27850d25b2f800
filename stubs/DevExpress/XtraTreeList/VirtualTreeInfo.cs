// Stand-in for DevExpress.XtraTreeList's virtual tree requests (VirtualTreeGetChildNodesInfo, VirtualTreeGetCellValueInfo,
// VirtualTreeSetCellValueInfo): what a tree list asks of a node object (TreeList.IVirtualTreeListData) and what it answers.
using System.Collections;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList
{
  public class VirtualTreeGetChildNodesInfo
  {
    public VirtualTreeGetChildNodesInfo(object node)
    {
      Node = node;
    }

    public object Node { get; private set; }

    public IList Children { get; set; }
  }

  public class VirtualTreeGetCellValueInfo
  {
    public VirtualTreeGetCellValueInfo(object node, TreeListColumn column)
    {
      Node = node;
      Column = column;
    }

    public object Node { get; private set; }

    public TreeListColumn Column { get; private set; }

    public object CellData { get; set; }
  }

  public class VirtualTreeSetCellValueInfo
  {
    public VirtualTreeSetCellValueInfo(object node, TreeListColumn column, object oldCellData, object newCellData)
    {
      Node = node;
      Column = column;
      OldCellData = oldCellData;
      NewCellData = newCellData;
    }

    public object Node { get; private set; }

    public TreeListColumn Column { get; private set; }

    public object OldCellData { get; private set; }

    public object NewCellData { get; private set; }

    public bool Cancel { get; set; }
  }
}
