/*
 * A tree of name-based search criteria: each node holds a name, or a wildcard, and filters for the
 * object's own type and for its members. Add merges a new child into an existing sibling when they
 * overlap, so that later searches by name see fewer nodes. A full merge unions flags and filters.
 * A partial type overlap splits the pair into a shared node and up to two leftover nodes, and the
 * old children are shared out among them. Find returns the children that match a name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
  [DebuggerDisplay("{Name} - {TypeFilter}, PerformAction={PerformAction}")]
  public class SearchTreeNode : IDeclarationSearchCriteria, ICloneable
  {
    private string name;
    private DbObjectType typeFilter;
    private DbObjectType membersTypeFilter;
    private SearchTreeNode parent;
    private List<SearchTreeNode> children;
    private bool isFunction;
    private bool isTypeMembers;
    private bool performAction;
    private bool isAnyObjectOfType;
    private bool isLocalOwner;

    /// <summary>
    /// isAnyObjectOfType makes the node match any name, and merges then give it a null name.
    /// </summary>
    public SearchTreeNode(string name, DbObjectType typeFilter, bool isFunction, bool isTypeMembers, bool performAction, bool isLocalOwner, DbObjectType membersFilter, bool isAnyObjectOfType = false)
    {
      this.name = name;
      this.typeFilter = typeFilter;
      this.isFunction = isFunction;
      this.isTypeMembers = isTypeMembers;
      this.performAction = performAction;
      this.isLocalOwner = isLocalOwner;
      this.membersTypeFilter = membersFilter;
      this.isAnyObjectOfType = isAnyObjectOfType;
    }

    public string Name
    {
      get { return name; }
    }

    public DbObjectType TypeFilter
    {
      get { return typeFilter; }
    }

    public SearchTreeNode Parent
    {
      get { return parent; }
    }

    /// <summary>
    /// Null until the first Add; check HasChildren first.
    /// </summary>
    public IEnumerable<SearchTreeNode> Children
    {
      get { return children; }
    }

    public bool HasChildren
    {
      get { return children != null; }
    }

    public bool IsFunction
    {
      get { return isFunction; }
    }

    public bool IsTypeMembers
    {
      get { return isTypeMembers; }
    }

    public DbObjectType MembersTypeFilter
    {
      get { return membersTypeFilter; }
    }

    public bool PerformAction
    {
      get { return performAction; }
    }

    public bool IsLocalOwner
    {
      get { return isLocalOwner; }
    }

    public bool IsAnyObjectOfType
    {
      get { return isAnyObjectOfType; }
    }

    private static SearchTreeNode MergeNodes(SearchTreeNode first, SearchTreeNode second)
    {
      // Unions every flag and filter; children of both nodes go back through Add, so equal
      // grandchildren merge as well.
      bool isAnyObjectOfType = first.IsAnyObjectOfType | second.IsAnyObjectOfType;
      string name = isAnyObjectOfType ? null : first.Name;
      DbObjectType typeFilter = first.TypeFilter | second.TypeFilter;
      bool isFunction = first.isFunction | second.isFunction;
      bool isTypeMembers = first.isTypeMembers | second.isTypeMembers;
      bool performAction = first.performAction | second.performAction;
      bool isLocalOwner = first.isLocalOwner | second.isLocalOwner;
      DbObjectType membersTypeFilter = first.membersTypeFilter | second.membersTypeFilter;
      ScriptScopeType scopeTypeFilter = first.ScopeTypeFilter | second.ScopeTypeFilter;
      SearchTreeNode resultNode = new SearchTreeNode(name, typeFilter, isFunction, isTypeMembers, performAction, isLocalOwner, membersTypeFilter, isAnyObjectOfType) { ScopeTypeFilter = scopeTypeFilter };
      if (first.HasChildren)
      {
        foreach (SearchTreeNode child in first.Children)
          resultNode.Add(child);
      }
      if (second.HasChildren)
      {
        foreach (SearchTreeNode child in second.Children)
          resultNode.Add(child);
      }
      return resultNode;
    }

    /// <summary>
    /// Keeps only the type bits in typeMask. If none remain but member bits do, the whole type
    /// filter is kept. Null means nothing is left, for example type A|B with mask ~A gives B.
    /// </summary>
    private static SearchTreeNode CreateSearchNode(SearchTreeNode baseNode, DbObjectType typeMask, DbObjectType membersMask)
    {
      DbObjectType typeFilter = baseNode.TypeFilter & typeMask;
      DbObjectType membersTypeFilter = baseNode.MembersTypeFilter & membersMask;
      if (typeFilter == DbObjectType.Unknown && membersTypeFilter != DbObjectType.Unknown)
        typeFilter = baseNode.TypeFilter;
      return typeFilter != DbObjectType.Unknown ? new SearchTreeNode(baseNode.Name, typeFilter, baseNode.IsFunction, baseNode.IsTypeMembers, baseNode.PerformAction, baseNode.IsLocalOwner, membersTypeFilter, baseNode.IsAnyObjectOfType) { ScopeTypeFilter = baseNode.ScopeTypeFilter } : null;
    }

    private static Tuple<SearchTreeNode, SearchTreeNode, SearchTreeNode> IntersectNodes(SearchTreeNode existing, SearchTreeNode newNode)
    {
      SearchTreeNode mergedNode = null;
      SearchTreeNode existingNode = existing;
      SearchTreeNode newParsedNode = newNode;
      // If neither members filter overlaps the other and either node performs an action, nothing
      // is merged, and the caller gets the two input nodes back as they were.
      DbObjectType membersTypeFilter = existing.membersTypeFilter & newNode.membersTypeFilter;
      bool performAction = existing.performAction | newNode.performAction;
      if (membersTypeFilter != DbObjectType.Unknown || !performAction)
      {
        bool isAnyObjectOfType = existing.IsAnyObjectOfType | newNode.IsAnyObjectOfType;
        string name = isAnyObjectOfType ? null : existing.Name;
        DbObjectType typeFilter = existing.TypeFilter & newNode.TypeFilter;
        bool isFunction = existing.isFunction | newNode.isFunction;
        bool isTypeMembers = existing.isTypeMembers | newNode.isTypeMembers;
        bool isLocalOwner = existing.isLocalOwner | newNode.isLocalOwner;
        ScriptScopeType scopeTypeFilter = existing.ScopeTypeFilter | newNode.ScopeTypeFilter;
        // The shared node takes the intersection of the type and members filters; both leftovers
        // take what lies outside it.
        mergedNode = new SearchTreeNode(name, typeFilter, isFunction, isTypeMembers, performAction, isLocalOwner, membersTypeFilter, isAnyObjectOfType) { ScopeTypeFilter = scopeTypeFilter };
        DbObjectType invertedTypeFilter = ~typeFilter;
        DbObjectType invertedMembersFilter = ~membersTypeFilter;
        existingNode = CreateSearchNode(existing, invertedTypeFilter, invertedMembersFilter);
        newParsedNode = CreateSearchNode(newNode, invertedTypeFilter, invertedMembersFilter);
        if (existing.HasChildren)
        {
          foreach (SearchTreeNode child in existing.Children)
          {
            // A child goes to the shared node when that node's members filter contains the child's
            // type, or when the existing node has no leftover.
            if (mergedNode.MembersTypeFilter.Contains(child.TypeFilter) || existingNode == null)
              mergedNode.Add(child);
            else
              existingNode.Add(child);
          }
        }
        if (newNode.HasChildren)
		{
		  foreach (SearchTreeNode child in newNode.Children)
		  {
			if (mergedNode.MembersTypeFilter.Contains(child.TypeFilter) || newParsedNode == null)
			  mergedNode.Add(child);
			else
			  newParsedNode.Add(child);
		  }
		}
      }
      return new Tuple<SearchTreeNode, SearchTreeNode, SearchTreeNode>(mergedNode, existingNode, newParsedNode);
    }

    private void AddToList(SearchTreeNode childNode)
    {
      if (childNode != null)
      {
        children.Add(childNode);
        childNode.parent = this;
      }
    }

    public void Add(SearchTreeNode childNode)
    {
      if (children == null)
        children = new List<SearchTreeNode>();

      // Scans every sibling with the same local-owner flag and a matching name, or a wildcard on
      // either side. An equal PerformAction wins at once. Otherwise the last sibling with equal
      // filters, or with overlapping types, is used, and the overlap case needs a split.
      int existNodeIndex = -1;
      bool needIntersect = false;
      for (int i = 0; i < children.Count; i++)
      {
        SearchTreeNode existingNode = children[i];
        if (existingNode.IsLocalOwner == childNode.IsLocalOwner)
        {
          if (existingNode.IsAnyObjectOfType || childNode.IsAnyObjectOfType || existingNode.Name == childNode.Name)
          {
            if (existingNode.PerformAction == childNode.PerformAction)
            {
              existNodeIndex = i;
              needIntersect = false;
              break;
            }
            else if (existingNode.IsAnyObjectOfType == childNode.IsAnyObjectOfType
              && existingNode.TypeFilter == childNode.TypeFilter && existingNode.MembersTypeFilter == childNode.MembersTypeFilter)
            {
              existNodeIndex = i;
              needIntersect = false;
            }
            else if (existingNode.IsAnyObjectOfType == childNode.IsAnyObjectOfType && (existingNode.TypeFilter & childNode.TypeFilter) != DbObjectType.Unknown)
            {
              existNodeIndex = i;
              needIntersect = true;
            }
          }
        }
      }

      if (existNodeIndex < 0)
      {
        AddToList(childNode);
        return;
      }
      else if (needIntersect)
      {
        // The old sibling is replaced by up to three nodes added directly, so they are not merged
        // again with other siblings; AddToList skips nulls.
        Tuple<SearchTreeNode, SearchTreeNode, SearchTreeNode> resultTuple = IntersectNodes(children[existNodeIndex], childNode);
        children.RemoveAt(existNodeIndex);
        AddToList(resultTuple.Item1);
        AddToList(resultTuple.Item2);
        AddToList(resultTuple.Item3);
        return;
      }

      childNode = MergeNodes(children[existNodeIndex], childNode);
      children[existNodeIndex] = childNode;
      childNode.parent = this;
    }

    /// <summary>
    /// Yields wildcard children and those whose name is equal under the chosen case rule; yields
    /// nothing when there are no children.
    /// </summary>
    public IEnumerable<SearchTreeNode> Find(string name, bool ignoreCase)
    {
      if (HasChildren)
      {
        StringComparison comparison = ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture;
        foreach (SearchTreeNode node in children)
        {
          if (node.IsAnyObjectOfType || String.Equals(node.Name, name, comparison))
            yield return node;
        }
      }
    }

    #region IDeclarationSearchCriteria Members

    public ScriptScopeType ScopeTypeFilter { get; set; }

    /// <summary>
    /// Lets a search overwrite the type filter through the interface; MatchedDeclarationHandler
    /// does this on a clone.
    /// </summary>
    BitSet IDeclarationSearchCriteria.TypeFilter
    {
      get { return typeFilter; }
      set { typeFilter = (DbObjectType)value; }
    }

    #endregion

    #region ICloneable Members

    public object Clone()
    {
      // Shallow: the copy shares the children list and parent, and the children still point to the
      // original node as their parent.
      return new SearchTreeNode(name, typeFilter, isFunction, isTypeMembers, performAction, isLocalOwner, membersTypeFilter, isAnyObjectOfType) { children = children, ScopeTypeFilter = ScopeTypeFilter, parent = parent };
    }

    #endregion
  }
}
