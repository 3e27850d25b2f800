using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// The context menu provider of a hierarchy's nodes: it handles the standard commands on the selected nodes
  /// (Delete, Rename, Refresh, Properties), each allowed when every selected node is compatible with it.
  /// </summary>
  public partial class HierarchyPopupProvider : PopupProvider
  {
    protected bool isMultipleRefreshEnabled;

    public HierarchyPopupProvider(Type objectType)
      : base(objectType, "Standard", string.Empty)
    {
    }

    protected override void Initialize(string commandGroup, string commandPrefix)
    {
      base.Initialize(commandGroup, commandPrefix);
      RegisterCommandInfo("Delete", "Standard", 2520, CommandBarControlType.Button);
      RegisterCommandHandlers("Delete", "Standard", DoDelete, OnDeleteUpdate);
      RegisterCommandHandlers("Rename", "Standard", OnRenameInvoke, OnRenameUpdate);
      RegisterCommandHandlers("Refresh", "Standard", OnRefreshInvoke, OnRefreshUpdate);
      RegisterCommandHandlers("Properties", "Standard", OnPropertiesInvoke, OnPropertiesUpdate);
    }

    /// <summary>The nodes a command runs on: the instance itself, or each node of a selection.</summary>
    protected static IList<INode> GetNodes(object instance)
    {
      List<INode> nodes = new List<INode>();
      INode node = instance as INode;
      if (node != null)
        nodes.Add(node);
      else if (instance is IEnumerable)
      {
        foreach (object item in (IEnumerable)instance)
        {
          INode itemNode = item as INode;
          if (itemNode != null)
            nodes.Add(itemNode);
        }
      }
      return nodes;
    }

    /// <summary>Whether a node may take part in the command with the others selected; by default every node may.</summary>
    protected virtual bool VerifyNodesCompatibility(IList<INode> nodes, INode node, string commandName)
    {
      return node != null;
    }

    private bool AllCompatible(IList<INode> nodes, string commandName)
    {
      if (nodes.Count == 0)
        return false;
      foreach (INode node in nodes)
      {
        if (!VerifyNodesCompatibility(nodes, node, commandName))
          return false;
      }
      return true;
    }

    protected virtual void OnDeleteUpdate(ICommand command, ref CommandStatus status, object instance)
    {
      IList<INode> nodes = GetNodes(instance);
      bool enabled = AllCompatible(nodes, "Delete");
      foreach (INode node in nodes)
        enabled &= node.CanDeleteNode;
      status = enabled ? CommandStatus.Enabled : CommandStatus.Disabled;
    }

    protected virtual void OnDeleteInvoke(ICommand command, ref CommandStatus status, object instance)
    {
      foreach (INode node in GetNodes(instance))
      {
        if (node.CanDeleteNode && node.ParentHierarchy != null)
          node.ParentHierarchy.DeleteObject(node.NodeObject, true);
        else if (node.CanDeleteNode && node.ConfirmDeleteNode())
          node.OnDelete(true);
      }
      status = CommandStatus.Done;
    }

    protected virtual void OnRenameUpdate(ICommand command, ref CommandStatus status, object instance)
    {
      IList<INode> nodes = GetNodes(instance);
      status = nodes.Count == 1 && nodes[0].CanEditText && AllCompatible(nodes, "Rename") ? CommandStatus.Enabled : CommandStatus.Disabled;
    }

    protected virtual void OnRenameInvoke(ICommand command, ref CommandStatus status, object instance)
    {
    }

    protected virtual void OnRefreshUpdate(ICommand command, ref CommandStatus status, object instance)
    {
      IList<INode> nodes = GetNodes(instance);
      status = (nodes.Count == 1 || (isMultipleRefreshEnabled && nodes.Count > 1)) && AllCompatible(nodes, "Refresh") ? CommandStatus.Enabled : CommandStatus.Disabled;
    }

    protected virtual void OnRefreshInvoke(ICommand command, ref CommandStatus status, object instance)
    {
      foreach (INode node in GetNodes(instance))
      {
        if (node.ParentHierarchy != null)
          node.ParentHierarchy.StartRefresh(node);
      }
    }

    protected virtual void OnPropertiesUpdate(ICommand command, ref CommandStatus status, object instance)
    {
      status = GetNodes(instance).Count == 1 ? CommandStatus.Enabled : CommandStatus.Disabled;
    }

    protected virtual void OnPropertiesInvoke(ICommand command, ref CommandStatus status, object instance)
    {
    }
  }
}
