// Stand-in for DevExpress.XtraTreeList.TreeListHitInfo, HitInfoType, FindMode and TreeListOptionsLayout, and the
// column filter options: what lies at a point of a tree list, and settings its designer code sets.
namespace DevExpress.XtraTreeList
{
  public enum HitInfoType { None, Cell, Button }

  public enum FindMode { Default, Always, FindClick }

  public class TreeListHitInfo
  {
    public TreeListHitInfo(Nodes.TreeListNode node, HitInfoType hitInfoType) { Node = node; HitInfoType = hitInfoType; }

    public TreeListHitInfo(Nodes.TreeListNode node, Columns.TreeListColumn column, HitInfoType hitInfoType) : this(node, hitInfoType) { Column = column; }

    public Nodes.TreeListNode Node { get; }

    /// <summary>The column at the point (none outside the cells).</summary>
    public Columns.TreeListColumn Column { get; }

    public HitInfoType HitInfoType { get; }
  }

  /// <summary>What a tree list cell's tool tip is about: the node and the column.</summary>
  public class TreeListCellToolTipInfo
  {
    public TreeListCellToolTipInfo(Nodes.TreeListNode node, Columns.TreeListColumn column, object obj)
    {
      Node = node;
      Column = column;
      Object = obj;
    }

    public Nodes.TreeListNode Node { get; private set; }

    public Columns.TreeListColumn Column { get; private set; }

    public object Object { get; private set; }
  }

  public class TreeListOptionsLayout
  {
    public bool AddNewColumns { get; set; }
  }

  public class TreeListOptionsColumnFilter
  {
    public bool AllowAutoFilter { get; set; }

    public bool AllowFilter { get; set; }
  }
}
