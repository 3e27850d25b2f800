using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Devart.Shell.Common.Text;

namespace Devart.Shell.Controls
{
  /// <summary>A node of a CustomTreeList: remembers where the filter text matched its caption.</summary>
  public class CustomTreeListNode : TreeListNode
  {
    public CustomTreeListNode(int id, TreeListNodes owner)
      : base(id, owner)
    {
    }

    /// <summary>The part of the caption the current filter matched; null when there is none.</summary>
    public TextRange MatchRange { get; set; }
  }
}
