using System;
using System.Collections;
using System.IO;
using System.Xml;
using XmlDocument = System.Xml.XmlDocument;
using Devart.Shell;
using Devart.SytaTor.UI.FindReplace;
using Devart.SytaTor.UI.Hierarchy;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// The studio's database project (the hierarchy that 001's ProjectNode, ProjectFolder and ProjectFile belong to):
  /// one root node with virtual folders and the project's files, kept in an XML project file whose file paths are
  /// relative to the project's folder.
  /// </summary>
  public class DbProject : ProjectHierarchy
  {
    private readonly ProjectNode root;
    private bool isNew;
    private bool modified;
    private IDataConnection connection;
    private readonly DbProjectRepository repository = new DbProjectRepository();

    public DbProject(string projectPath, bool isNew)
    {
      this.isNew = isNew;
      root = new ProjectNode(projectPath ?? string.Empty);
      root.ParentHierarchy = this;
    }

    public override INode AddObject(object item)
    {
      INode node = (INode)item;
      FolderItem parent = (FolderItem)(node.ParentNode ?? root);
      node.ParentNode = parent;
      SetHierarchy(node);
      int position = parent.GetPosition((IFileSystemObject)node);
      parent.Insert(position, (IFileSystemObject)node);
      modified = true;
      if (NodeAdded != null)
        NodeAdded(this, new NodeAddedEventArgs(this, parent, position > 0 ? (INode)parent[position - 1] : null, node));
      return node;
    }

    private void SetHierarchy(INode node)
    {
      if (node is FolderItem)
        ((FolderItem)node).ParentHierarchy = this;
      else if (node is Node)
        ((Node)node).ParentHierarchy = this;
    }

    public override INode ExpandPath(string path, bool expand, bool exactPath, bool forceExpand)
    {
      return GetItemByMoniker(path, true);
    }

    public override IList GetChildren(INode parentNode)
    {
      if (parentNode == null)
        return new ArrayList { root };
      FolderItem folder = parentNode as FolderItem;
      return folder != null ? new ArrayList(folder) : new ArrayList();
    }

    public override INode GetChild(INode parentNode, int childIndex)
    {
      return (INode)GetChildren(parentNode)[childIndex];
    }

    public override int GetChildCount(INode parentNode)
    {
      return GetChildren(parentNode).Count;
    }

    public override IList GetChildrenRecursive(INode parentNode)
    {
      ArrayList result = new ArrayList();
      foreach (INode child in GetChildren(parentNode))
      {
        result.Add(child);
        result.AddRange(GetChildrenRecursive(child));
      }
      return result;
    }

    public override bool IsRefreshing
    {
      get { return false; }
    }

    public override void StartRefresh(INode node)
    {
      if (RefreshStarted != null)
        RefreshStarted(this, new NodeEventArgs(this, node));
      if (Refreshed != null)
        Refreshed(this, EventArgs.Empty);
    }

    public override void StopRefresh()
    {
    }

    public override void ClearHierarchy()
    {
      root.Clear();
      if (NodeChildrenRemoved != null)
        NodeChildrenRemoved(this, new NodeEventArgs(this, root));
    }

    public override void DeleteNode(INode node)
    {
      FolderItem parent = node.ParentNode as FolderItem;
      if (parent == null)
        return;
      parent.Remove(node);
      modified = true;
      if (NodeDeleted != null)
        NodeDeleted(this, new NodeEventArgs(this, node));
    }

    public override bool DeleteObject(object instance, bool confirm)
    {
      INode node = instance as INode;
      if (node == null || !node.CanDeleteNode || (confirm && !node.ConfirmDeleteNode()))
        return false;
      DeleteNode(node);
      return true;
    }

    public override void UpdateNodeStatus(INode node)
    {
      if (NodeChanged != null)
        NodeChanged(this, new NodeEventArgs(this, node));
    }

    public override IHierarchyWindow HierarchyWindow { get; set; }

    public override event EventHandler<NodeAddedEventArgs> NodeAdded;
    public override event EventHandler<NodeEventArgs> NodeChanged;
    public override event EventHandler<NodeEventArgs> NodeDeleted;
    public override event EventHandler<NodeEventArgs> NodeChildrenInvalidated;
    public override event EventHandler<NodeEventArgs> NodeChildrenRemoved;
    public override event EventHandler<NodeEventArgs> RefreshStarted;
    public override event EventHandler Refreshed;
    public override event EventHandler<HierarchyAsyncErrorEventArgs> AsyncError;
    public override event EventHandler Canceled;

    public override string Name
    {
      get { return root.Name; }
    }

    public override string ProjectPath
    {
      get { return root.ProjectPath; }
      set { root.ProjectPath = value; }
    }

    public override bool IsLocked
    {
      get { return false; }
    }

    public override IProjectConfigurationProvider Configurations
    {
      get { return null; }
    }

    public override Guid FactoryId
    {
      get { return DbProjectFactory.FactoryGuid; }
    }

    public override bool IsNew
    {
      get { return isNew; }
    }

    public override bool Modified
    {
      get { return modified; }
    }

    public override IDataConnection Connection
    {
      get { return connection; }
      set { connection = value; modified = true; }
    }

    public override Guid ProviderId
    {
      get { return connection != null ? connection.Provider : Guid.Empty; }
    }

    public override IDbDeclarationRepository Repository
    {
      get { return repository; }
    }

    public override IScriptScopeProvider ScopeProvider
    {
      get { return null; }
    }

    public override void OnReparsed()
    {
      repository.OnUpdated();
    }

    public override void CancelParse(IProjectItem item)
    {
    }

    public override void ReparseFile(string moniker)
    {
    }

    public override void OnClosing(ref SaveOptions saveOptions)
    {
    }

    public override INode GetItemByMoniker(string moniker, bool recursive)
    {
      IList nodes = recursive ? GetChildrenRecursive(root) : GetChildren(root);
      foreach (INode node in nodes)
      {
        IFileSystemObject item = node as IFileSystemObject;
        if (item != null && string.Equals(item.Path, moniker, StringComparison.OrdinalIgnoreCase))
          return node;
      }
      return null;
    }

    public override INode AddFileItem(INode folder, string moniker, bool openDocument, bool isNew, int imageId)
    {
      return ((ProjectFolder)(folder ?? root)).AddFileItem(moniker, openDocument, isNew);
    }

    public override void ShowProperties(INode node, string pageName)
    {
      throw new NotSupportedException();
    }

    public override void UpdateSolutionPaths(string currentPath, string newPath)
    {
    }

    public override void PromptAndSetConnection()
    {
      throw new NotSupportedException();
    }

    /// <summary>Writes the project file: its folders and files, the files' paths relative to the project's folder.</summary>
    public override void Save(string projectPath)
    {
      string directory = Path.GetDirectoryName(Path.GetFullPath(projectPath));
      XmlDocument document = new XmlDocument();
      XmlElement element = document.CreateElement("Project");
      document.AppendChild(element);
      if (connection != null)
        element.SetAttribute("Connection", connection.Name);
      WriteItems(root, element, directory);
      if (!Directory.Exists(directory))
        Directory.CreateDirectory(directory);
      document.Save(projectPath);
      ProjectPath = projectPath;
      isNew = false;
      modified = false;
    }

    private static void WriteItems(FolderItem folder, XmlElement element, string directory)
    {
      foreach (IFileSystemObject item in folder)
      {
        XmlElement child = element.OwnerDocument.CreateElement(item is FolderItem ? "Folder" : "File");
        if (item is FolderItem)
        {
          child.SetAttribute("Name", item.Name);
          WriteItems((FolderItem)item, child, directory);
        }
        else
        {
          string path = Path.GetFullPath(item.Path);
          if (path.StartsWith(directory + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            path = path.Substring(directory.Length + 1);
          child.SetAttribute("Path", path);
        }
        element.AppendChild(child);
      }
    }

    /// <summary>Reads the project file that <see cref="Save"/> wrote.</summary>
    public void Load()
    {
      XmlDocument document = new XmlDocument();
      document.Load(ProjectPath);
      string directory = Path.GetDirectoryName(Path.GetFullPath(ProjectPath));
      string connectionName = document.DocumentElement.GetAttribute("Connection");
      IDataConnectionService connections = ServiceManager.TryGetService<IDataConnectionService>();
      if (connectionName.Length > 0 && connections != null)
        foreach (IDataConnection item in connections)
          if (item.Name == connectionName)
            connection = item;
      ReadItems(root, document.DocumentElement, directory);
      isNew = false;
      modified = false;
    }

    private void ReadItems(ProjectFolder folder, XmlElement element, string directory)
    {
      foreach (XmlElement child in element.SelectNodes("Folder|File"))
      {
        if (child.Name == "Folder")
        {
          string name = child.GetAttribute("Name");
          ProjectFolder subFolder = new ProjectFolder(folder.Path.Length > 0 ? folder.Path + "\\" + name : name, root);
          subFolder.ParentNode = folder;
          AddObject(subFolder);
          ReadItems(subFolder, child, directory);
        }
        else if (child.Name == "File")
          folder.AddFileItem(Path.Combine(directory, child.GetAttribute("Path")));
      }
    }
  }
}
