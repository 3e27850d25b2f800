using System;
using System.Collections;
using Devart.Shell;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// The base of a database project's hierarchy: the project (IDbProject) whose nodes are its
  /// folders, files and objects. A provider's project gives the members.
  /// </summary>
  public abstract class ProjectHierarchy : HierarchyBase, IDbProject
  {
    #region IHierarchy

    public abstract IList GetChildren(INode parentNode);

    public abstract INode GetChild(INode parentNode, int childIndex);

    public abstract int GetChildCount(INode parentNode);

    public abstract bool IsRefreshing { get; }

    public abstract void StartRefresh(INode node);

    public abstract void StopRefresh();

    public abstract void ClearHierarchy();

    public abstract void DeleteNode(INode node);

    public abstract bool DeleteObject(object instance, bool confirm);

    public abstract void UpdateNodeStatus(INode node);

    public abstract IHierarchyWindow HierarchyWindow { get; set; }

    public abstract IList GetChildrenRecursive(INode parentNode);

    public abstract event EventHandler<NodeAddedEventArgs> NodeAdded;

    public abstract event EventHandler<NodeEventArgs> NodeChanged;

    public abstract event EventHandler<NodeEventArgs> NodeDeleted;

    public abstract event EventHandler<NodeEventArgs> NodeChildrenInvalidated;

    public abstract event EventHandler<NodeEventArgs> NodeChildrenRemoved;

    public abstract event EventHandler<NodeEventArgs> RefreshStarted;

    public abstract event EventHandler Refreshed;

    public abstract event EventHandler<HierarchyAsyncErrorEventArgs> AsyncError;

    public abstract event EventHandler Canceled;

    #endregion

    #region IProject, IDbProject

    public abstract string Name { get; }

    public abstract void CancelParse(IProjectItem item);

    public abstract void ReparseFile(string moniker);

    public abstract string ProjectPath { get; set; }

    public abstract bool IsLocked { get; }

    public abstract IProjectConfigurationProvider Configurations { get; }

    public abstract Guid FactoryId { get; }

    public abstract bool IsNew { get; }

    public abstract bool Modified { get; }

    public abstract void Save(string projectPath);

    public abstract void OnClosing(ref SaveOptions saveOptions);

    public abstract INode GetItemByMoniker(string moniker, bool recursive);

    public abstract INode AddFileItem(INode folder, string moniker, bool openDocument, bool isNew, int imageId);

    public abstract IDataConnection Connection { get; set; }

    public abstract Guid ProviderId { get; }

    public abstract IDbDeclarationRepository Repository { get; }

    public abstract IScriptScopeProvider ScopeProvider { get; }

    public abstract void OnReparsed();

    public virtual IProjectView CreateViewHierarchy()
    {
      return new ProjectViewHierarchy(this, null);
    }

    #endregion

    /// <summary>Shows the project's properties, on the page of the name (the first page when empty), for the node.</summary>
    public abstract void ShowProperties(INode node, string pageName);

    /// <summary>Moves the paths of the project's items under currentPath to newPath (a folder was renamed).</summary>
    public abstract void UpdateSolutionPaths(string currentPath, string newPath);

    /// <summary>Asks the user for the project's connection and sets it.</summary>
    public abstract void PromptAndSetConnection();
  }
}
