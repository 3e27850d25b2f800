/*
 * Builds a tree of DeclarationNode objects from search matches, rooted at a field. Each match goes
 * under the node that mirrors the inherited searchStack, and any missing levels are created on
 * demand. If the matched search node does not act itself, a chain of declaration-less nodes
 * mirrors the path to its first acting descendant, and only the last node in that chain is
 * flagged. Search returns that same root each time, so repeated calls add to one tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor;

namespace ScopeSearch
{
    class ScopeDeclarationSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<DeclarationNode>
    {
        DeclarationNode root = new DeclarationNode(null, null, false);

        public ScopeDeclarationSearchStrategy(IIocContainer container, SearchStrategyParameters parameters) : base(container, parameters)
        {}

        public DeclarationNode Search(IList<IScope> scopes, IIncompletesStorage storage)
        {
            SearchInScopes(scopes, storage);
            return root;
        }

        /// <summary>
        /// Matches by reference equality on the declaration; a parent with no children list yields
        /// null.
        /// </summary>
        DeclarationNode FindChild(DeclarationNode parent, IDeclaration declaration)
        {
            if (parent.GetChildren() != null)
            {
                foreach (var child in parent.GetChildren())
                {
                    if (child.GetDeclaration() == declaration)
                    {
                        return child;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The children list is created lazily, so leaf nodes keep null rather than an empty list.
        /// </summary>
        DeclarationNode AddChild(DeclarationNode parent, IDeclaration declaration, bool performAction)
        {
            var child = new DeclarationNode(declaration, parent, performAction);
            if (parent.GetChildren() == null)
            {
                parent.SetChildren(new List<DeclarationNode>());
            }
            parent.GetChildren().Add(child);
            return child;
        }

        DeclarationNode GetCurrentNode()
        {
            var parent = root;
            if (searchStack.Count > 0)
            {
                // The ToArray order is reversed, so the walk starts from the end of that array and
                // descends one level per entry. Where no child with that declaration exists yet,
                // it adds a non-acting placeholder.
                var declarations = searchStack.ToArray();
                Array.Reverse(declarations);
                foreach (var declaration in declarations)
                {
                    var child = FindChild(parent, declaration);
                    if (child == null)
                    {
                        child = AddChild(parent, declaration, false);
                    }
                    parent = child;
                }
            }
            return parent;
        }

        /// <summary>
        /// Depth-first search: list holds the path below node to the first acting descendant,
        /// excluding node itself. For example, A with children B (no action) then C→D (acting)
        /// leaves [C, D].
        /// </summary>
        bool FindActionPath(SearchTreeNode node, List<SearchTreeNode> list)
        {
            bool found = false;
            if (node != null)
            {
                if (node.PerformAction)
                {
                    found = true;
                }
                else if (node.HasChildren)
                {
                    foreach (var child in node.Children)
                    {
                        list.Add(child);
                        if (found = FindActionPath(child, list))
                        {
                            break;
                        }
                        // Backtrack by dropping a child that led to no acting node before trying
                        // its sibling.
                        list.RemoveAt(list.Count - 1);
                    }
                }
            }
            return found;
        }

        List<SearchTreeNode> GetActionPath(SearchTreeNode node)
        {
            var list = new List<SearchTreeNode>();
            if (!FindActionPath(node, list))
            {
                return null;
            }
            return list;
        }

        protected override void ProcessMatch(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage storage)
        {
            var parent = GetCurrentNode();
            // A declaration already present under the current node is skipped, so it is not added
            // twice.
            if (FindChild(parent, match.Declaration) == null)
            {
                var node = match.Node;
                bool performAction = node.PerformAction;
                var child = AddChild(parent, match.Declaration, performAction);

                if (!performAction)
                {
                    var list = GetActionPath(node);
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            // A path of [C, D] appends two nested null-declaration nodes, and only
                            // the second is flagged to perform the action.
                            child = AddChild(child, null, i == list.Count - 1);
                        }
                    }
                }
            }
        }
    }
}
