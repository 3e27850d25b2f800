// Stand-in for DevExpress.XtraTreeList.TreeListHitInfo, HitInfoType, FindMode and TreeListOptionsLayout, and the
// column filter options: what lies at a point of a tree list, and settings its designer code sets.
namespace DevExpress.XtraTreeList
{
  public enum HitInfoType { None, Cell, Button }

  public enum FindMode { Default, Always, FindClick }

  public class TreeListHitInfo
  {
    public TreeListHitInfo(Nodes.TreeListNode node, HitInfoType hitInfoType) { Node = node; HitInfoType = hitInfoType; }

    public Nodes.TreeListNode Node { get; }

    public HitInfoType HitInfoType { get; }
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
