/*
 * Builds a tree of ResolveMatchNode showing how references resolve, in place of a flat list. The
 * inherited scope search calls ProcessMatch for each match. ProcessMatch turns the stack of
 * declarations being searched into a path from the root, creating any missing nodes, and attaches
 * the match below that path. Search returns the root, whose declaration is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    internal class ReferenceResolveSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<ResolveMatchNode>
	{
		/// <summary>
		/// Created once per instance, so repeated Search calls add to the same tree.
		/// </summary>
		ResolveMatchNode root = new ResolveMatchNode(null, null, false);

        public ReferenceResolveSearchStrategy(IIocContainer container, SearchStrategyParameters searchParameters)
            : base(container, searchParameters)
        {

        }

        public ResolveMatchNode Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
			this.SearchInScopes(scopes, loader);
			return this.root;
        }

		/// <summary>
		/// A linear scan that matches children by reference identity.
		/// </summary>
		private ResolveMatchNode FindNode(ResolveMatchNode parent, IDeclaration declaration)
		{
			if (parent.Children != null)
			{
				foreach (var child in parent.Children)
					if (ReferenceEquals(child.Declaration, declaration))
						return child;
			}
			return null;
		}

		private ResolveMatchNode CreateNode(ResolveMatchNode parent, IDeclaration declaration, bool isChainEnd)
		{
			var node = new ResolveMatchNode(declaration, parent, isChainEnd);
			if (parent.Children == null)
				parent.Children = new List<ResolveMatchNode>();
			parent.Children.Add(node);
			return node;
		}


		/// <summary>
		/// The stack array is reversed, so the walk goes opposite to ToArray's order. Each entry
		/// becomes a child node, found or created with isChainEnd false.
		/// </summary>
		private ResolveMatchNode GetCurrentParent()
		{
			var result = this.root;
			if (searchStack.Count > 0)
			{
				var searchDecls = searchStack.ToArray();
				Array.Reverse(searchDecls);
				foreach (var searchDecl in searchDecls)
				{
					var node = this.FindNode(result, searchDecl);
					if (node == null)
						node = this.CreateNode(result, searchDecl, false);
					result = node;
				}
			}
			return result;
		}

		/// <summary>
		/// Depth-first search for the first node with PerformAction. The list collects the children
		/// on the way to it and is trimmed on backtracking. A performing parent yields true with an
		/// empty list.
		/// </summary>
		private bool FillPerformNodePath(SearchTreeNode parent, List<SearchTreeNode> list)
		{
			bool result = false;
			if (parent != null)
			{
				if (parent.PerformAction)
					result = true;
				else
				{
					if (parent.HasChildren)
					{
						foreach (var child in parent.Children)
						{
							list.Add(child);
							if (result = FillPerformNodePath(child, list)) 
								break;
							list.RemoveAt(list.Count - 1);
						}
					}
				}
			}
			return result;
		}
		
		List<SearchTreeNode> GetPerformNodePath(SearchTreeNode parent)
		{
			var result = new List<SearchTreeNode>();
			if (!FillPerformNodePath(parent, result))
				return null;
			return result;
		}

		/// <summary>
		/// A declaration already under the current parent is ignored. If the match's node does not
		/// perform the action, one placeholder node with a null declaration is chained per step to
		/// the nearest performing node. For a path of two steps, the second placeholder is marked
		/// as the chain end.
		/// </summary>
		protected override void ProcessMatch(List<IDeclaration> resultList, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage loader)
		{
			var currentParent = this.GetCurrentParent();
			if (this.FindNode(currentParent, match.Declaration) == null)
			{
				var node = match.Node;
				bool isPerformNode = node.PerformAction;
				var newMatchedDeclNode = this.CreateNode(currentParent, match.Declaration, isPerformNode);
				if (!isPerformNode)
				{
					var otherNodePath = GetPerformNodePath(node);
					if (otherNodePath != null)
					{
						for (int i = 0; i < otherNodePath.Count; i++)
							newMatchedDeclNode = this.CreateNode(newMatchedDeclNode, null, i == otherNodePath.Count - 1);
					}
				}
			}
		}
	}
}
