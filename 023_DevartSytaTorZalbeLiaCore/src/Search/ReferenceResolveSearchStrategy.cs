/*
 * Builds a tree of resolve matches rather than a flat list: the base search runs over the scopes,
 * and each match given to ProcessMatch is placed under a chain of nodes that mirrors the
 * declarations on searchStack. Chain nodes are found or created on demand, so matches with a
 * common stack prefix share ancestors. A match that does not end a chain gets placeholder
 * children, one per step down to the action node.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    internal class ReferenceResolveSearchStrategy : TreeBasedDeclarationSearchStrategy, IDeclarationSearchStrategy<ResolveMatchNode>
    {
        /// <summary>
        /// Root has no declaration or parent, and it is a field that is never reset, so every
        /// Search call on one instance adds to and returns the same tree.
        /// </summary>
        private readonly ResolveMatchNode root = new ResolveMatchNode(null, null, false);

        public ReferenceResolveSearchStrategy(IIocContainer container, SearchStrategyParameters searchParameters)
            : base(container, searchParameters)
        {
        }

        public ResolveMatchNode Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            this.SearchInScopes(scopes, loader);
            return this.root;
        }

        public ResolveMatchNode FilterResults(ResolveMatchNode list)
        {
            return list;
        }

        /// <summary>
        /// Scans linearly, comparing declarations by reference, and returns null when the parent
        /// has no children list yet or none matches.
        /// </summary>
        private ResolveMatchNode FindNode(ResolveMatchNode parent, IDeclaration declaration)
        {
            if (parent.Children != null)
            {
                foreach (ResolveMatchNode child in parent.Children)
                    if (child.Declaration == declaration)
                        return child;
            }
            return null;
        }

        private ResolveMatchNode CreateNode(ResolveMatchNode parent, IDeclaration declaration, bool isChainEnd)
        {
            ResolveMatchNode node = new ResolveMatchNode(declaration, parent, isChainEnd);

            if (parent.Children == null)
                parent.Children = new List<ResolveMatchNode>();
            parent.Children.Add(node);

            return node;
        }

        private ResolveMatchNode GetCurrentParent()
        {
            ResolveMatchNode node = root;

            if (searchStack.Count > 0)
            {
                // Reversing makes the array's last entry the child of root, with each later entry
                // nested below the one before; an empty stack leaves root as the parent.
                IDeclaration[] tempStack = searchStack.ToArray();
                Array.Reverse(tempStack);
                foreach (IDeclaration dcl in tempStack)
                {
                    ResolveMatchNode child = FindNode(node, dcl);
                    if (child == null)
                        child = CreateNode(node, dcl, false);
                    node = child;
                }
            }
            return node;
        }

        /// <summary>
        /// Depth-first with backtracking: a child is appended before recursing and removed if no
        /// PerformAction node lies beneath it, so on success list holds the path below parent to
        /// the first action node. For example, parent A with children B (leaf, no action) and C
        /// (action) yields [C].
        /// </summary>
        private bool FillPerformNodePath(SearchTreeNode parent, List<SearchTreeNode> list)
        {
            bool found = false;
            if (parent != null)
            {
                if (parent.PerformAction)
                    found = true;
                else if (parent.HasChildren)
                    foreach (SearchTreeNode child in parent.Children)
                    {
                        list.Add(child);
                        if (found = FillPerformNodePath(child, list))
                            break;
                        list.RemoveAt(list.Count - 1);
                    }
            }
            return found;
        }

        private List<SearchTreeNode> GetPerformNodePath(SearchTreeNode parent)
        {
            List<SearchTreeNode> list = new List<SearchTreeNode>();
            if (!FillPerformNodePath(parent, list))
                return null;
            return list;
        }

        protected override void ProcessMatch(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
        {
            ResolveMatchNode currentParent = GetCurrentParent();
            // A declaration already present under this parent is skipped, so repeated matches do
            // not duplicate nodes.
            if (FindNode(currentParent, match.Declaration) == null)
            {
                SearchTreeNode node = match.Node;
                bool isChainEnd = node.PerformAction;
                ResolveMatchNode matchNode = CreateNode(currentParent, match.Declaration, isChainEnd);
                if (!isChainEnd)
                {
                    // Adds one null-declaration node per path step; a path [B, C] adds two nested
                    // placeholders, and only the second is marked as the chain end.
                    List<SearchTreeNode> list = GetPerformNodePath(node);
                    if (list != null)
                        for (int i = 0; i < list.Count; i++)
                            matchNode = CreateNode(matchNode, null, i == list.Count - 1);
                }
            }
        }
    }
}
