using System;
using System.Collections.Generic;
using System.Linq;
using ExecutableTree;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Describes server types tree.
  /// </summary>
  public abstract class ServerTypesTree<T> : Singleton<T>, IServerTypesTree where T : class, IServerTypesTree
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ServerTypesTree{T}"/> class.
    /// </summary>
    public ServerTypesTree()
    {
      // Root must be set before FindNode runs, since the path search starts from it.
      Root = InitializeRoot();
      // A null result here means the tree built by InitializeRoot has no Database node directly
      // under the root.
      Database = FindNode(DbObjectType.Database);
      DataTypes = GetDataTypes();
    }

    /// <summary>
    /// Gets the root.
    /// </summary>
    /// <value>The root.</value>
    public TypesTreeNode Root { get; private set; }

    /// <summary>
    /// Gets the database.
    /// </summary>
    /// <value>The database.</value>
    public TypesTreeNode Database { get; private set; }

    /// <summary>
    /// Gets the data types.
    /// </summary>
    public IList<TypesTreeNode> DataTypes { get; private set; }

    /// <summary>
    /// Initializes the root.
    /// </summary>
    protected abstract TypesTreeNode InitializeRoot();

    /// <summary>
    /// Called last in the constructor, after Root and Database are assigned, so overrides can use
    /// both.
    /// </summary>
    protected abstract IList<TypesTreeNode> GetDataTypes();

    /// <summary>
    /// Finds the node.
    /// </summary>
    /// <param name="nodePath">The node path.</param>
    public TypesTreeNode FindNode(params DbObjectType[] nodePath)
    {
      TypesTreeNode foundNode = null;
      if (nodePath.Length != 0)
      {
        // Each path element narrows the search one level down, so the path is matched from the
        // root's children, not from the root itself.
        TypesTreeNode currentNode = Root;
        int i = 0;
        for (; i < nodePath.Length && currentNode != null; ++i)
        {
          // The first node in the path should be child of the root.
          DbObjectType nodeType = nodePath[i];
          // SingleOrDefault throws if two siblings share the same type, so types must be unique
          // among the children of a node.
          currentNode = currentNode.SingleOrDefault(candidate => candidate.Type == nodeType);
        }
        // The loop also ends early when a step finds nothing, but then currentNode is already
        // null, so a partial match still yields null.
        if (i == nodePath.Length)
        {
          foundNode = currentNode;
        }
      }
      else
        foundNode = Root;
      return foundNode;
    }

    /// <summary>
    /// Gets the children mask.
    /// </summary>
    /// <param name="treeNode">The tree node.</param>
    public DbObjectType GetChildrenMask(TypesTreeNode treeNode)
    {
      // Unknown is the starting value of the OR; a null node or a leaf returns just this value.
      DbObjectType mask = DbObjectType.Unknown;

      if (treeNode != null)
        foreach (TypesTreeNode childNode in treeNode)
          mask |= childNode.Type | GetChildrenMask(childNode);

      return mask;
    }

    /// <summary>
    /// Gets the children mask.
    /// </summary>
    /// <param name="nodePath">The node path.</param>
    public DbObjectType GetChildrenMask(params DbObjectType[] nodePath)
    {
      // An empty path gives the root's mask; a path that does not resolve gives the same value as
      // a null node.
      TypesTreeNode node = FindNode(nodePath);
      return GetChildrenMask(node);
    }
  }
}
