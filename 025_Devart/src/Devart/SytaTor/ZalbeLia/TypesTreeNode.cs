/*
 * Builds a tree of object types in which each node has at most one child per type and records the
 * union of its direct children's types in ChildrenMask. ServerTypesTree is a singleton base whose
 * constructor builds the root, finds the Database node directly under it and loads the data types
 * list. Adding a node whose type already exists merges its children into the existing child
 * instead of adding a duplicate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
  [DebuggerDisplay("{Type} -> {ChildrenMask}")]
  public class TypesTreeNode : IEnumerable<TypesTreeNode>
  {
    private List<TypesTreeNode> children;

    public TypesTreeNode(DbObjectType type)
    {
      Type = type;
      ChildrenMask = DbObjectType.Unknown;
    }

    public DbObjectType Type
    {
      get;
      private set;
    }

    public DbObjectType ChildrenMask
    {
      get;
      private set;
    }

    public TypesTreeNode Parent
    {
      get;
      private set;
    }
    
    /// <summary>
    /// Returns the existing child of that type or a new one, so repeated adds are idempotent.
    /// ChildrenMask covers direct children only.
    /// </summary>
    public TypesTreeNode Add(DbObjectType type)
    {
      if (children == null)
        children = new List<TypesTreeNode>();

      var result = children.SingleOrDefault(node => node.Type == type);

      if (result == null)
      {
        result = new TypesTreeNode(type)
        {
          Parent = this
        };

        children.Add(result);
        ChildrenMask = ChildrenMask | type;
      }
      return result;
    }

    /// <summary>
    /// The node itself is adopted and reparented, not copied. If a child of its type already
    /// exists, the node is dropped, keeps its own Parent, and its children are merged into that
    /// child recursively.
    /// </summary>
    public TypesTreeNode Add(TypesTreeNode node)
    {
      if (children == null)
        children = new List<TypesTreeNode>();

      var result = children.SingleOrDefault(candidate => candidate.Type == node.Type);

      if (result == null)
      {
        result = node;
        result.Parent = this;
        children.Add(result);
        ChildrenMask = ChildrenMask | node.Type;
        
        return result;
      } 
      
      foreach (var child in node)
        result.Add(child);
      
      return result;
    }

    /// <summary>
    /// The copy's children are created by Add, which sets their Parent to the copy.
    /// </summary>
    public TypesTreeNode GetDeepCopy()
    {
      var result = new TypesTreeNode(Type);
      foreach (var node in this)
        result.Add(node.GetDeepCopy());

      return result;
    }

    #region IEnumerable<TypesTreeNode> Members

    /// <summary>
    /// A node without children returns an empty enumerator, since the list is created only on the
    /// first Add.
    /// </summary>
    public IEnumerator<TypesTreeNode> GetEnumerator()
    {
      if (children == null)
        return CollectionUtils.GetEmptyEnumerator<TypesTreeNode>();
      IEnumerator<TypesTreeNode> iChildren = (IEnumerator<TypesTreeNode>) children.GetEnumerator();
      return iChildren;
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion
  }

  public abstract class ServerTypesTree<T> : Singleton<T>, IServerTypesTree
    where T: class, IServerTypesTree
  {
    protected abstract TypesTreeNode InitializeRoot();

    protected abstract IList<TypesTreeNode> GetDataTypes();

    /// <summary>
    /// Root must be set first, since FindNode starts from it. Database is null unless a Database
    /// node sits directly under the root.
    /// </summary>
    public ServerTypesTree()
    {
      Root = InitializeRoot();
      Database = FindNode(DbObjectType.Database);

      DataTypes = GetDataTypes();
    }
    #region IServerTypesTree Members

    public TypesTreeNode Root
    {
      get; 
      private set;
    }

    public TypesTreeNode Database
    {
      get; 
      private set;
    }

    public IList<TypesTreeNode> DataTypes
    {
      get; 
      private set;
    }

    /// <summary>
    /// Follows the path from Root, matching one exact type per level. An empty path returns Root,
    /// and a missing step returns null. Example: FindNode(Database) returns the root's Database
    /// child.
    /// </summary>
    public TypesTreeNode FindNode(params DbObjectType[] nodePath)
    {
      TypesTreeNode node = null;

      if (nodePath.Length > 0)
      {
        TypesTreeNode curNode = Root;
        int pathIndex = 0;

        while (pathIndex < nodePath.Length && curNode != null)
        {
          var nodeType = nodePath[pathIndex];
          curNode = curNode.SingleOrDefault(candidate => candidate.Type == nodeType);
          pathIndex++;
        }

        if (pathIndex == nodePath.Length)
          node = curNode;
      }
      else
        node = Root;

      return node;
    }

    /// <summary>
    /// Unlike ChildrenMask, this unions the types of all descendants, recursing depth-first; null
    /// gives Unknown.
    /// </summary>
    public DbObjectType GetChildrenMask(TypesTreeNode treeNode)
    {
      DbObjectType result = DbObjectType.Unknown;

      if (treeNode != null)
        foreach (var child in treeNode)
          result = result | child.Type | GetChildrenMask(child);
      
      return result;
    }

    /// <summary>
    /// Returns Unknown when the path is not found.
    /// </summary>
    public DbObjectType GetChildrenMask(params DbObjectType[] nodePath)
    {
      var node = FindNode(nodePath);

      return GetChildrenMask(node);
    }

    #endregion
  }

  
}
