/*
 * Builds a tree of name-and-type search criteria in which adding a node may combine it with a
 * compatible sibling rather than append it. Add picks a sibling with the same owner kind and a
 * matching name, or one that matches any object. It then either merges the pair, ORing their
 * filters and flags, or splits it into an overlap node plus trimmed remainders. Derived node types
 * survive merges, splits and clones because every new node comes from the virtual CreateNode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
	[DebuggerDisplay("{Name} - {TypeFilter}, GetActionData={PerformAction}")]
	public class SearchTreeNode : IDeclarationSearchCriteria, ICloneable
	{
		/// <summary>
		/// Null until the first Add, so HasChildren tests for null rather than count, and Children
		/// returns null before any child is added.
		/// </summary>
		private List<SearchTreeNode> children;

		#region IDeclarationSearchCriteria Members

		private DbObjectType typeFilter;

		public DbObjectType TypeFilter
		{
			get => typeFilter;
			private set => typeFilter = value;
		}

		/// <summary>
		/// Explicit interface view of the same filter, cast between BitSet and DbObjectType in both
		/// directions.
		/// </summary>
		BitSet IDeclarationSearchCriteria.TypeFilter
		{
			get => (BitSet)TypeFilter;
			set => TypeFilter = (DbObjectType)value;
		}

		private SearchTreeNode parent;

		public SearchTreeNode Parent
		{
			get => parent;
			private set => parent = value;
		}

		public IEnumerable<SearchTreeNode> Children => children;

		public bool HasChildren => children != null;

		private bool isFunction;

		public bool IsFunction
		{
			get => isFunction;
			set => isFunction = value;
		}

		private bool isTypeMembers;

		public bool IsTypeMembers
		{
			get => isTypeMembers;
			private set => isTypeMembers = value;
		}

		private DbObjectType membersTypeFilter;

		public DbObjectType MembersTypeFilter
		{
			get => membersTypeFilter;
			set => membersTypeFilter = value;
		}

		private bool performAction;

		public bool PerformAction
		{
			get => performAction;
			private set => performAction = value;
		}

		private bool isLocalOwner;

		public bool IsLocalOwner
		{
			get => isLocalOwner;
			private set => isLocalOwner = value;
		}

		private bool isAnyObjectOfType;

		public bool IsAnyObjectOfType
		{
			get => isAnyObjectOfType;
			private set => isAnyObjectOfType = value;
		}

		/// <summary>
		/// Null on merged or split nodes that match any object; Find accepts such nodes through
		/// IsAnyObjectOfType without comparing names.
		/// </summary>
		private string name;

		protected string Name
		{
			get => name;
			private set => name = value;
		}

		/// <summary>
		/// Virtual so that derived nodes can change how names match; Find calls it with Ordinal or
		/// OrdinalIgnoreCase.
		/// </summary>
		public virtual bool IsNameEqualTo(string text, StringComparison comparison)
		{
			return String.Equals(Name, text, comparison);
		}

		#endregion
		public SearchTreeNode(string name, DbObjectType typeFilter, bool isFunction, bool isTypeMembers,
			bool performAction, bool isLocalOwner, DbObjectType membersFilter, bool isAnyObjectOfType = false)
		{
			Name = name;
			TypeFilter = typeFilter;
			IsFunction = isFunction;
			IsTypeMembers = isTypeMembers;
			PerformAction = performAction;
			IsLocalOwner = isLocalOwner;
			MembersTypeFilter = membersFilter;
			IsAnyObjectOfType = isAnyObjectOfType;
		}

		/// <summary>
		/// Combines two siblings into one new node. Type filters, member filters, scope filters and
		/// flags are ORed, and the name comes from a unless either side matches any object.
		/// Children of both are re-added through Add, so matching children merge among themselves
		/// as well.
		/// </summary>
		private static SearchTreeNode MergeNodes(SearchTreeNode a, SearchTreeNode b)
		{
			// type 'All' indicates the search for any type of SQL object by it's name
			// so we should search for all objects with a name specified
			bool isAnyObjectOfType = a.IsAnyObjectOfType || b.IsAnyObjectOfType;
			string name = isAnyObjectOfType ? null : a.Name;

			var typeFilter = a.TypeFilter | b.TypeFilter;
			var isFunction = a.IsFunction || b.IsFunction;
			var isTypeMembers = a.IsTypeMembers || b.IsTypeMembers;
			var performAction = a.PerformAction || b.PerformAction;
			var isLocalOwner = a.IsLocalOwner || b.IsLocalOwner;
			var membersFilter = a.MembersTypeFilter | b.MembersTypeFilter;
			var scopeTypeFilter = a.ScopeTypeFilter | b.ScopeTypeFilter;

			var result = a.CreateNode(name, typeFilter, isFunction, isTypeMembers, performAction, isLocalOwner, membersFilter, isAnyObjectOfType);
			// ScopeTypeFilter is not a constructor argument, so it is copied after creation here
			// and in the other builders.
			result.ScopeTypeFilter = scopeTypeFilter;

			if (a.HasChildren)
				foreach (var child in a.Children)
				{
					result.Add(child);
				}

			if (b.HasChildren)
				foreach (var child in b.Children)
				{
					result.Add(child);
				}

			return result;
		}

		/// <summary>
		/// Restricts a copy of src to the given type and member masks. It returns null when no type
		/// remains, except that a surviving members filter keeps the original type filter. Children
		/// are not copied; SplitNodes distributes them.
		/// </summary>
		private static SearchTreeNode NormalizeNode(SearchTreeNode src, DbObjectType dbTypes, DbObjectType membersTypes)
		{
			var typeFilter = src.TypeFilter & dbTypes;
			var membersFilter = src.MembersTypeFilter & membersTypes;
			if (typeFilter == DbObjectType.Unknown && membersFilter != DbObjectType.Unknown)
				typeFilter = src.TypeFilter;
			if (typeFilter == DbObjectType.Unknown)
				return null;
			var result = src.CreateNode(src.Name, typeFilter, src.IsFunction, src.IsTypeMembers, src.PerformAction, src.IsLocalOwner, membersFilter, src.IsAnyObjectOfType);
			result.ScopeTypeFilter = src.ScopeTypeFilter;
			return result;
		}

		private static Tuple<SearchTreeNode, SearchTreeNode, SearchTreeNode> SplitNodes(
			SearchTreeNode a, SearchTreeNode b)
		{
			SearchTreeNode mergeNode = null;

			SearchTreeNode x = a;
			SearchTreeNode y = b;

			var membersFilter = a.MembersTypeFilter & b.MembersTypeFilter;
			var performAction = a.PerformAction || b.PerformAction;
			// A split happens only when the member filters overlap or neither side performs an
			// action. Otherwise mergeNode stays null and a and b are returned unchanged.
			if (membersFilter != DbObjectType.Unknown || !performAction)
			{
				// type 'All' indicates the search for any type of SQL object by it's name
				// so we should search for all objects with a name specified
				bool isAnyObjectOfType = a.IsAnyObjectOfType || b.IsAnyObjectOfType;
				string name = isAnyObjectOfType ? null : a.Name;

				// Example: if a has flags P|Q and b has Q|R, the overlap node gets Q, and masking
				// with ~Q leaves x with P and y with R.
				DbObjectType typeFilter = a.TypeFilter & b.TypeFilter;
				bool isFunction = a.IsFunction || b.IsFunction;
				bool isTypeMembers = a.IsTypeMembers || b.IsTypeMembers;
				bool isLocalOwner = a.IsLocalOwner || b.IsLocalOwner;
				var scopeTypeFilter = a.ScopeTypeFilter | b.ScopeTypeFilter;

				mergeNode = a.CreateNode(name, typeFilter, isFunction, isTypeMembers, performAction, isLocalOwner, membersFilter, isAnyObjectOfType);
				mergeNode.ScopeTypeFilter = scopeTypeFilter;

				var dbTypesX = ~typeFilter;
				var membersTypesX = ~membersFilter;
				x = NormalizeNode(a, dbTypesX, membersTypesX);
				y = NormalizeNode(b, dbTypesX, membersTypesX);

				if (a.HasChildren)
					foreach (var child in a.Children)
					{
						// A child goes to the overlap node when its type lies in the shared
						// members filter, or when its own side's remainder was dropped as null.
						if (mergeNode.MembersTypeFilter.Contains(child.TypeFilter) || x == null)
							mergeNode.Add(child);
						else
							x.Add(child);
					}

				if (b.HasChildren)
					foreach (var child in b.Children)
					{
						if (mergeNode.MembersTypeFilter.Contains(child.TypeFilter) || y == null)
							mergeNode.Add(child);
						else
							y.Add(child);
					}
			}

			return new Tuple<SearchTreeNode, SearchTreeNode, SearchTreeNode>(mergeNode, x, y);
		}

		private void AddWithoutMerging(SearchTreeNode node)
		{
			if (node != null)
			{
				children.Add(node);
				node.Parent = this;
			}
		}

		/// <summary>
		/// Scans every sibling that has the same IsLocalOwner and a compatible name. An equal
		/// PerformAction is chosen at once and stops the scan. Otherwise equal filters select a
		/// merge and overlapping type filters select a split, and a later sibling of either kind
		/// replaces an earlier pick. With no pick the node is appended.
		/// </summary>
		public void Add(SearchTreeNode childNode)
		{
			if (children == null)
				children = new List<SearchTreeNode>();

			var aIndex = -1;
			var bSplit = false;

			for (int i = 0; i < children.Count; i++)
			{
				SearchTreeNode child = children[i];

				// check for the equal owner kind for merge compatibility
				if (child.IsLocalOwner != childNode.IsLocalOwner)
					continue;

				// if child is root, or has the actual Name
				// add new type filters
				if (child.IsAnyObjectOfType || childNode.IsAnyObjectOfType || child.Name == childNode.Name)
				{
					if (child.PerformAction == childNode.PerformAction)
					{
						// the same action, just merge them
						aIndex = i;
						bSplit = false;
						break;
					}
					else
					if (child.IsAnyObjectOfType == childNode.IsAnyObjectOfType
						&& child.TypeFilter == childNode.TypeFilter
						&& child.MembersTypeFilter == childNode.MembersTypeFilter)
					{
						aIndex = i;
						bSplit = false;
					}
					else
					if (child.IsAnyObjectOfType == childNode.IsAnyObjectOfType
						&& (child.TypeFilter & childNode.TypeFilter) != DbObjectType.Unknown)
					{
						aIndex = i;
						bSplit = true;
					}
				}
			}

			if (aIndex >= 0)
			{
				if (bSplit)
				{
					// The old sibling is removed and up to three results are appended without
					// further merging; AddWithoutMerging skips null parts, such as the missing
					// overlap node when no split applied.
					var tuple = SplitNodes(children[aIndex], childNode);

					children.RemoveAt(aIndex);
					AddWithoutMerging(tuple.Item1);
					AddWithoutMerging(tuple.Item2);
					AddWithoutMerging(tuple.Item3);
				}
				else
				{
					childNode = MergeNodes(children[aIndex], childNode);
					// replace it inside the list
					children[aIndex] = childNode;
					// MergeNodes returns a fresh node, so its parent link is set here; the
					// children re-added inside MergeNodes already point to it.
					childNode.Parent = this;
				}
			}
			else
				AddWithoutMerging(childNode);
		}

		/// <summary>
		/// Lazy iterator over direct children only; nothing runs until the result is enumerated,
		/// and a node without children yields nothing.
		/// </summary>
		public IEnumerable<SearchTreeNode> Find(string name, bool caseSensitive)
		{
			if (HasChildren)

				foreach (var child in children)
				{
					if (child.IsAnyObjectOfType || child.IsNameEqualTo(name, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
						yield return child;
				}
		}

		protected virtual SearchTreeNode CreateNode(string name, DbObjectType typeFilter, bool isFunction,
													bool isTypeMembers, bool performAction, bool isLocalOwner,
													DbObjectType membersFilter, bool isAnyObjectOfType = false)
		{
			return new SearchTreeNode(name, typeFilter, isFunction, isTypeMembers, performAction, isLocalOwner, membersFilter, isAnyObjectOfType);
		}

		private ScriptScopeType scopeTypeFilter;

		public ScriptScopeType ScopeTypeFilter
		{
			get => scopeTypeFilter;
			set => scopeTypeFilter = value;
		}

		/// <summary>
		/// Shallow copy: the clone shares the same children list object and the same Parent. Once
		/// the list exists, Add on either node changes the children of both, and the existing
		/// children's Parent links still point to the original.
		/// </summary>
		public object Clone()
		{
			var clone = CreateNode(Name, TypeFilter, IsFunction, IsTypeMembers,
				PerformAction, IsLocalOwner, MembersTypeFilter, IsAnyObjectOfType);
			clone.children = children;
			clone.ScopeTypeFilter = ScopeTypeFilter;
			clone.Parent = Parent;

			return clone;
		}
	}
}
