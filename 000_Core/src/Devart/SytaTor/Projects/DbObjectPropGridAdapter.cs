using Devart.Shell;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// What the property grid shows for a database object of a project: the object and the project's node it
  /// stands under; the project's commands find their project node through it.
  /// </summary>
  public class DbObjectPropGridAdapter
  {
    public DbObjectPropGridAdapter(IDbObject dbObject, INode node)
    {
      DbObject = dbObject;
      Node = node;
    }

    public IDbObject DbObject { get; private set; }

    public INode Node { get; private set; }

    /// <summary>The project node above the object's node (or the node itself); null when it stands in no project.</summary>
    public ProjectNode FindProjectNode()
    {
      for (INode node = Node; node != null; node = node.ParentNode)
      {
        ProjectNode projectNode = node as ProjectNode;
        if (projectNode != null)
          return projectNode;
      }
      return null;
    }
  }
}
