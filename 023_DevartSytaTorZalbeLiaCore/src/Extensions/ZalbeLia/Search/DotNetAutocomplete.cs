/*
 * Collects autocomplete matches into a tree of declarations instead of a flat list. Search runs
 * the inherited scope search, which reports each match to ProcessMatch. ProcessMatch rebuilds the
 * current path from searchStack through BuildTree, reusing or creating a node at each level. It
 * then hangs the matched declaration under that path and, when needed, adds a chain of placeholder
 * nodes that ends in an action. The root is created once per instance, so repeated Search calls
 * add to the same tree.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Extensions.ZalbeLia.Search
{
	internal class DotNetAutocomplete : TreeBasedDeclarationSearchStrategy, IDeclarationSearchStrategy<DotNetAutocomplete.DotNetTreeNode>
	{
		/// <summary>
		/// Root of the result tree, with no declaration and no parent. Search returns this same
		/// instance after every call.
		/// </summary>
		private readonly DotNetAutocomplete.DotNetTreeNode root = new DotNetAutocomplete.DotNetTreeNode(null, null, false);

		public DotNetAutocomplete(IIocContainer container, SearchStrategyParameters parameters) : base(container, parameters)
		{
		}

		public DotNetAutocomplete.DotNetTreeNode Search(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
		{
			this.SearchInScopes(scopes, incompletesStorage);
			return this.root;
		}

		public DotNetAutocomplete.DotNetTreeNode FilterResults(DotNetAutocomplete.DotNetTreeNode item)
		{
			return item;
		}

		/// <summary>
		/// Finds an existing child by reference equality on the declaration. Returns null when the
		/// parent has no children list yet or no child matches.
		/// </summary>
		private DotNetAutocomplete.DotNetTreeNode GetNodeByDeclaration(DotNetAutocomplete.DotNetTreeNode parentNode, IDeclaration declaration)
		{
			bool flag = parentNode.Children != null;
			DotNetAutocomplete.DotNetTreeNode result;
			if (flag)
			{
				foreach (DotNetAutocomplete.DotNetTreeNode dotNetTreeNode in parentNode.Children)
				{
					if (dotNetTreeNode.Declaration == declaration)
					{
						result = dotNetTreeNode;
						return result;
					}
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Creates the Children list lazily, so a leaf node keeps Children null until its first
		/// child is added.
		/// </summary>
		private DotNetAutocomplete.DotNetTreeNode CreateNode(DotNetAutocomplete.DotNetTreeNode parentNode, IDeclaration declaration, bool performAction)
		{
			if (parentNode.Children == null)
			{
				parentNode.Children = new List<DotNetAutocomplete.DotNetTreeNode>();
			}
			DotNetAutocomplete.DotNetTreeNode dotNetTreeNode = new DotNetAutocomplete.DotNetTreeNode(declaration, parentNode, performAction);
			parentNode.Children.Add(dotNetTreeNode);
			return dotNetTreeNode;
		}

		/// <summary>
		/// Walks from the root along the declarations in searchStack and returns the deepest node.
		/// Any missing levels are created without an action, so equal prefixes from earlier matches
		/// share nodes.
		/// </summary>
		private DotNetAutocomplete.DotNetTreeNode BuildTree()
		{
			DotNetAutocomplete.DotNetTreeNode result = this.root;
			if (this.searchStack.Count > 0)
			{
				// The ToArray result is reversed so the path is walked in the opposite order from
				// the one ToArray returns.
				IDeclaration[] array = this.searchStack.ToArray();
				Array.Reverse(array);
				for (int i = 0; i < array.Length; i++)
				{
					IDeclaration declaration = array[i];
					DotNetAutocomplete.DotNetTreeNode dotNetTreeNode = this.GetNodeByDeclaration(result, declaration);
					if (dotNetTreeNode == null)
					{
						dotNetTreeNode = this.CreateNode(result, declaration, false);
					}
					result = dotNetTreeNode;
				}
			}
			return result;
		}

		/// <summary>
		/// Depth-first search for a descendant whose PerformAction is set. On success, path holds
		/// the nodes below the start node down to that descendant, and the first such branch wins.
		/// A dead branch is removed from path before the next sibling is tried. If the start node
		/// itself performs the action, the result is true with an empty path.
		/// </summary>
		private bool IsPathValid(SearchTreeNode node, List<SearchTreeNode> path)
		{
            var result = false;
            if (node?.PerformAction ?? false)
            {
                result = true;
            }
            else if (node?.HasChildren ?? false)
            {
                foreach (var child in node.Children)
                {
                    path.Add(child);
                    result = IsPathValid(child, path);
                    if (result) break;
                    path.RemoveAt(path.Count - 1);
                }
            }
            return result;
        }

		/// <summary>
		/// Returns null when no action node is reachable, which lets the caller tell "no path"
		/// apart from an empty path.
		/// </summary>
		private List<SearchTreeNode> CreateNodePath(SearchTreeNode actualSearchNode)
		{
            var result = new List<SearchTreeNode>();
            if (!IsPathValid(actualSearchNode, result))
            {
                return null;
            }
            return result;
        }

		/// <summary>
		/// A declaration already present under the current node is skipped, so duplicate matches at
		/// the same path add nothing.
		/// </summary>
		protected override void ProcessMatch(List<IDeclaration> matchedDeclarations, DeclarationMatch nextDeclarationMatch, IIncompletesStorage incompletesStorage)
		{
			DotNetAutocomplete.DotNetTreeNode currentTreeNode = this.BuildTree();
			if (this.GetNodeByDeclaration(currentTreeNode, nextDeclarationMatch.Declaration) == null)
			{
				SearchTreeNode node = nextDeclarationMatch.Node;
				bool performAction = node.PerformAction;
				DotNetAutocomplete.DotNetTreeNode parentNode = this.CreateNode(currentTreeNode, nextDeclarationMatch.Declaration, performAction);
				// For a match that does not act by itself, one placeholder node with a null
				// declaration is added per step of the search-tree path to an action node.
				// Example: for a path of two nodes, two placeholders are chained and only the
				// second has PerformAction set.
				if (!performAction)
				{
					List<SearchTreeNode> list = this.CreateNodePath(node);
					if (list != null)
					{
						for (int i = 0; i < list.Count; i++)
						{
							parentNode = this.CreateNode(parentNode, null, i == list.Count - 1);
						}
					}
				}
			}
		}

		internal class DotNetTreeNode
		{
			public DotNetTreeNode(IDeclaration declaration, DotNetAutocomplete.DotNetTreeNode parent, bool performAction)
			{
				this.Declaration = declaration;
				this.Parent = parent;
				this.PerformAction = performAction;
			}

			public IDeclaration Declaration { get; set; }

			public DotNetAutocomplete.DotNetTreeNode Parent { get; set; }

			public List<DotNetAutocomplete.DotNetTreeNode> Children { get; set; }

			public bool PerformAction { get; set; }
		}
	}
}
