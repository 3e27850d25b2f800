/*
 * Builds a tree of resolution matches for the base scope search and returns its root, a node with
 * no declaration. For each match, ProcessMatch first walks or extends a path under the root that
 * mirrors the current search stack of declarations. It then adds a node for the matched
 * declaration unless that parent already holds one. When the match's search-tree node does not
 * perform the action, a chain of declaration-less nodes is appended, one for each step down to the
 * first performing descendant. The last node of that chain is marked as the chain end.
 */
namespace Devart.SytaTor.ZalbeLia
{
    using System;
    using System.Collections.Generic;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.Shell;

    /// <summary>
    /// Children stays null until CreateNode adds the first child.
    /// </summary>
    internal class ResolveMatchNode
    {
        public ResolveMatchNode(IDeclaration declaration, ResolveMatchNode parent, bool isChainEnd)
        {
            this.Declaration = declaration;
            this.Parent = parent;
            this.IsChainEnd = isChainEnd;
        }

        public IDeclaration Declaration { get; private set; }

        public ResolveMatchNode Parent { get; private set; }

        public IList<ResolveMatchNode> Children { get; set; }

        public bool IsChainEnd { get; private set; }
    }

    internal class ReferenceResolveSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<ResolveMatchNode>
    {
        private ResolveMatchNode root = new ResolveMatchNode(null, null, false);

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
        /// The == operator on interface-typed values compares references, so each declaration
        /// object appears at most once under a given parent.
        /// </summary>
        private ResolveMatchNode FindNode(ResolveMatchNode parent, IDeclaration declaration)
        {
            if (parent.Children != null)
            {
                foreach (var child in parent.Children)
                {
                    if (child.Declaration == declaration)
                        return child;
                }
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

        private ResolveMatchNode GetCurrentParent()
        {
            var current = this.root;
            if (this.searchStack.Count > 0)
            {
                // ToArray is reversed before the walk, so nodes nest in the reverse of the array's
                // order. For a Stack, whose ToArray lists the top first, this puts the earliest
                // pushed declaration nearest the root. Missing steps are created without a chain
                // end.
                var declarationsStack = this.searchStack.ToArray();
                Array.Reverse(declarationsStack);
                foreach (var declaration in declarationsStack)
                {
                    var next = this.FindNode(current, declaration);
                    if (next == null)
                        next = this.CreateNode(current, declaration, false);

                    current = next;
                }
            }

            return current;
        }

        /// <summary>
        /// Depth-first search that leaves in the list the path from the given node, which is
        /// excluded, to the first descendant that performs the action, which is included. A failed
        /// branch is popped before the next sibling is tried. For example, take A with children B
        /// (a leaf that does not perform) and C (performs): B is added and then removed, C is
        /// added, and the list ends as [C]. If A itself performs, the result is true with an empty
        /// list.
        /// </summary>
        private bool FillPerformNodePath(SearchTreeNode parent, List<SearchTreeNode> list)
        {
            bool found = false;
            if (parent != null)
            {
                if (parent.PerformAction)
                {
                    found = true;
                }
                else if (parent.HasChildren)
                {
                    foreach (var item in parent.Children)
                    {
                        list.Add(item);
                        if (found = this.FillPerformNodePath(item, list))
                            break;

                        list.RemoveAt(list.Count - 1);
                    }
                }
            }

            return found;
        }

        private List<SearchTreeNode> GetPerformNodePath(SearchTreeNode parent)
        {
            var nodesPath = new List<SearchTreeNode>();
            // Null means that no node in the subtree performs the action.
            if (!FillPerformNodePath(parent, nodesPath))
                return null;

            return nodesPath;
        }

        protected override void ProcessMatch(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
        {
            var currentParent = this.GetCurrentParent();

            // A declaration already present under this parent is ignored, so repeated matches do
            // not duplicate nodes.
            var declarationNode = this.FindNode(currentParent, match.Declaration);
            if (declarationNode == null)
            {
                var node = match.Node;
                bool isChainEnd = node.PerformAction;
                var matchNode = this.CreateNode(currentParent, match.Declaration, isChainEnd);

                if (!isChainEnd)
                {
                    var nodesPath = this.GetPerformNodePath(node);
                    if (nodesPath != null)
                    {
                        for (var i = 0; i < nodesPath.Count; i++)
                        {
                            // One declaration-less node is created for each path step, and only
                            // the last is marked as the chain end. For a path [B, C], two nested
                            // nodes are added, the second with IsChainEnd set to true.
                            matchNode = this.CreateNode(matchNode, null, i == nodesPath.Count - 1);
                        }
                    }
                }
            }
        }
    }
}
