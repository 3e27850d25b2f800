using System;
using System.Collections;
using Devart.Shell;
using Devart.Shell.Repository;
using Devart.SytaTor.UI.FindReplace;
using Devart.SytaTor.UI.Hierarchy;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// The object view of a database project: the declarations of the scopes of its script files (the project's
  /// ScopeProvider), one node each; a search is a view of the declarations whose name contains its text.
  /// </summary>
  public class ProjectViewHierarchy : HierarchyBase, IProjectView
  {
    private readonly IDbProject project;
    private readonly string searchText;

    public ProjectViewHierarchy(IDbProject project, string searchText)
    {
      this.project = project;
      this.searchText = searchText;
    }

    public IProject Project
    {
      get { return project; }
    }

    public bool AllowRefresh
    {
      get { return !IsRefreshing; }
    }

    public IHierarchy Search(string text)
    {
      return new ProjectViewHierarchy(project, text);
    }

    /// <summary>Reloads the declarations; a reload of the whole view first removes the shown ones, as a reparse gives new declarations.</summary>
    public override void StartRefresh(INode node)
    {
      if (node == null)
        ClearHierarchy();
      base.StartRefresh(node);
    }

    public override INode AddObject(object item)
    {
      throw new NotSupportedException();
    }

    protected override IList CreateChildren(object nodeObject, bool force, IAsyncOperation asyncOperation)
    {
      ArrayList result = new ArrayList();
      IList items = nodeObject == null && project.ScopeProvider != null ? project.GetChildrenRecursive(null) : null;
      foreach (object item in items ?? new ArrayList())
      {
        IFileSystemObject file = item as IFileSystemObject;
        IScope scope = file == null || item is FolderItem ? null : project.ScopeProvider.GetScope(file.Path);
        if (scope != null)
          foreach (IDeclaration declaration in scope.GetAllDeclarations())
            if (searchText == null || declaration.Name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0)
              result.Add(declaration);
      }
      return result;
    }

    protected override INode CreateNode(INode parentNode, object nodeObject)
    {
      ObjectViewItemNodeBase node = new ObjectViewItemNodeBase((IDeclaration)nodeObject);
      node.ParentHierarchy = this;
      return node;
    }
  }
}
