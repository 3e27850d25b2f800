using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// The steps of Delete and Refresh that a hierarchy's popup provider overrides (035 and 054
  /// ConnectionServicePopupProvider: one question for a selection of connections, removed in one call).
  /// </summary>
  public partial class HierarchyPopupProvider
  {
    /// <summary>Asks about deleting the nodes; by default each node asks its own question, and a refusal stops.</summary>
    protected virtual bool ConfirmDeleteNodes(IList<INode> nodes)
    {
      foreach (INode node in nodes)
      {
        if (!node.ConfirmDeleteNode())
          return false;
      }
      return true;
    }

    /// <summary>Runs the Delete command; by default each node of the selection is asked and deleted on its own.</summary>
    protected virtual void DoDelete(ICommand command, ref CommandStatus status, object instance)
    {
      OnDeleteInvoke(command, ref status, instance);
    }

    /// <summary>Whether a selection of several nodes may be deleted at once; the base deletes them one by one (DoDelete), so it may.</summary>
    protected virtual bool CanMultiDelete()
    {
      return true;
    }

    /// <summary>Whether a node may be refreshed: it must stand in a hierarchy that refreshes it.</summary>
    protected virtual bool CanRefresh(ICommand command, INode node, bool checkNested)
    {
      return node != null && node.ParentHierarchy != null;
    }
  }
}
