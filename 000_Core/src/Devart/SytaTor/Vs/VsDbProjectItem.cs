using Devart.Shell;
using Devart.Shell.Vs;
using Devart.SytaTor.UI.FindReplace;
using Devart.SytaTor.UI.Hierarchy;

namespace Devart.SytaTor.Vs
{
  /// <summary>
  /// An item of a <see cref="VsDbProject"/> hierarchy: a folder or file node of the database project, whose node the
  /// shell reads as the item's node property (-4012, as VsProjUtil.HierItemId2Node and the document window ask).
  /// </summary>
  public sealed class VsDbProjectItem : VsHierarchyNode
  {
    private readonly INode node;

    public VsDbProjectItem(INode node)
    {
      this.node = node;
      Name = node.Text;
      Expandable = node is FolderItem;
      if (!Expandable)
        documentName = ((IFileSystemObject)node).Path;
    }

    public INode Node
    {
      get { return node; }
    }

    public override bool GetProperty(VsHIProperty propId, out object pvar)
    {
      if ((int)propId != -4012)
        return base.GetProperty(propId, out pvar);
      pvar = node;
      return true;
    }
  }
}
