using Devart.Windows.Forms.Utils;
using DevExpress.XtraTreeList.Columns;

namespace Devart.Windows.Forms.XtraTreeList
{
  /// <summary>Gives a tree list the tool tips of its nodes (DTreeList.ToolTipProvider).</summary>
  public interface ITreeNodeToolTipProvider
  {
    /// <summary>Whether a node has one tip for its whole row (the column passed is then null).</summary>
    bool IsRowOriented { get; }

    /// <summary>The tip of an element's node in a column, or null for none.</summary>
    ToolTipModel GetToolTip(ISelectionElement element, DTreeList treeList, TreeListColumn column);
  }
}
