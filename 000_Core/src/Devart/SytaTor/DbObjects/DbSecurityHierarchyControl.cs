using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.Security;
using Devart.SytaTor.UI.Tree;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// The security manager's tree of a connection's users, roles and their objects: a hierarchy control that shows
  /// one security hierarchy. Moving to another node first lets the manager save the edited object
  /// (SaveChangesAction), then shows the node's object in its editor (ShowEditorAction).
  /// </summary>
  public class DbSecurityHierarchyControl : HierarchyControl
  {
    private ISecurityDataConnectionHierarchy hierarchy;

    public DbSecurityHierarchyControl()
    {
      SelectionChanged += (sender, e) =>
      {
        if (SaveChangesAction != null)
          SaveChangesAction(SaveReason.TreeNavigation);
        if (ShowEditorAction != null)
          ShowEditorAction(SelectedNodes.Count == 1 ? SelectedNodes[0].NodeObject : null);
      };
    }

    /// <summary>The security hierarchy shown; null shows none.</summary>
    public ISecurityDataConnectionHierarchy Hierarchy
    {
      get { return hierarchy; }
      set
      {
        if (hierarchy != null)
          RemoveHierarchy(hierarchy);
        hierarchy = value;
        if (hierarchy != null)
          AddHierarchy(hierarchy);
      }
    }

    /// <summary>Whether a collection node (all users, all roles) opens a view of its objects.</summary>
    public bool IsCollectionViewerSupported { get; set; }

    /// <summary>Called before the selection moves, to save the edited object.</summary>
    public Action<SaveReason> SaveChangesAction { get; set; }

    /// <summary>Called with the object of the node selected (null for none or several).</summary>
    public Action<object> ShowEditorAction { get; set; }

    /// <summary>Loads the tree again, grouped as the schema type tells.</summary>
    public void RefreshSecurity(SchemaType schemaType)
    {
      if (hierarchy == null)
        return;
      hierarchy.SchemaType = schemaType;
      RefreshSecurity();
    }

    public void RefreshSecurity()
    {
      ReHierarchize(null);
    }

    /// <summary>Drops the loaded nodes under a node (null: all of them) and loads them again.</summary>
    public void ReHierarchize(INode node)
    {
      if (hierarchy == null)
        return;
      if (node == null)
        hierarchy.ClearHierarchy();
      hierarchy.StartRefresh(node);
    }

    /// <summary>Selects the node of the object, when the tree has loaded it.</summary>
    public void SelectObject(IDbObject dbObject)
    {
      INode node = dbObject == null ? null : FindNode(dbObject);
      if (node != null)
        SelectNode(node, true);
    }

    public new void HideSelection()
    {
      foreach (INode node in SelectedNodes.ToList())
        DeselectNode(node);
    }

    public bool CanDeleteSelectedNodes()
    {
      IList<INode> nodes = SelectedNodes;
      return hierarchy != null && nodes.Count > 0 && nodes.All(node => node.CanDeleteNode);
    }

    /// <summary>Deletes the objects of the selected nodes, the user confirming once.</summary>
    public void DeleteSelectedNodes()
    {
      if (!CanDeleteSelectedNodes())
        return;
      bool confirm = true;
      foreach (INode node in SelectedNodes.ToList())
      {
        if (!hierarchy.DeleteObject(node.NodeObject, confirm))
          return;
        confirm = false;
      }
    }

    /// <summary>Shows the object of the first selected node in the editor (the user lacks rights to edit in place).</summary>
    public void PrepareGoToDocument(IList<INode> nodes)
    {
      if (ShowEditorAction != null && nodes != null && nodes.Count > 0)
        ShowEditorAction(nodes[0].NodeObject);
    }
  }
}
