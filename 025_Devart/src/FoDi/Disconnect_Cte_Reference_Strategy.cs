using System.Collections.Generic;
using System.Threading;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace FoDi
{
    /// <summary>
    /// A node of the tree of CTE dependent entities.
    /// </summary>
    class CteDependencyNode
    {
        /// <summary>
        /// Declaration is null for the root and for the path nodes that lead down to an action
        /// node.
        /// </summary>
        private IDeclaration declaration;
        private CteDependencyNode parent;
        private bool performAction;
        private IList<CteDependencyNode> children;
        public CteDependencyNode(IDeclaration declaration, CteDependencyNode parent, bool performAction)
        {
            Declaration = declaration;
            Parent = parent;
            PerformAction = performAction;
        }
        public IDeclaration Declaration
        {
            get { return declaration; }
            private set { declaration = value; }
        }
        public CteDependencyNode Parent
        {
            get { return parent; }
            private set { parent = value; }
        }
        public bool PerformAction
        {
            get { return performAction; }
            private set { performAction = value; }
        }
        public IList<CteDependencyNode> Children
        {
            get { return children; }
            // Stays null until the first child is added, so a leaf has null Children, not an empty
            // list.
            set { children = value; }
        }
    }

    /// <summary>
    /// Defines the logic behind the search of CTE dependent entities.
    /// </summary>
    class CteDependencySearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<CteDependencyNode>
    {
        /// <summary>
        /// A synthetic root with no declaration. Every node found is placed under it, following the
        /// current search stack.
        /// </summary>
        private readonly CteDependencyNode root = new CteDependencyNode(null, null, false);

        /// <summary>
        /// Initializes a new instance of the <see cref="CteDependencySearchStrategy"/> class.
        /// </summary>
        /// <param name="container">Ioc container.</param>
        /// <param name="parameters">Parameters that define how the search will happen.</param>
        public CteDependencySearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
          : base(container, parameters)
        {
        }

        #region IDeclarationSearchStrategy<CteDependencyNode> Members

        /// <summary>
        /// Searches the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="storage">The incomplete storage.</param>
        /// <param name="token">A cancellation token which can be used to cancel the process.</param>
        /// <returns>The root of the tree of CTE dependent entities.</returns>
        public CteDependencyNode Search(IList<IScope> input, IIncompletesStorage storage, CancellationToken token)
        {
            SearchInScopes(input, storage, token);
            return root;
        }

        /// <summary>
        /// Filters the search results and returns the most suitable declaration.
        /// </summary>
        /// <param name="input">The search results.</param>
        /// <returns>The most suitable declaration.</returns>
        public CteDependencyNode FilterResults(CteDependencyNode input)
        {
            return input;
        }

        #endregion
        /// <summary>
        /// Matches by reference equality, so two separate declaration objects with the same name
        /// give two separate children.
        /// </summary>
        private CteDependencyNode FindChild(CteDependencyNode node, IDeclaration declaration)
        {
            if (node.Children != null)
            {
                foreach (CteDependencyNode child in node.Children)
                {
                    if (child.Declaration == declaration)
                    {
                        return child;
                    }
                }
            }
            return null;
        }

        private CteDependencyNode AddChild(CteDependencyNode node, IDeclaration declaration, bool performAction)
        {
            CteDependencyNode child = new CteDependencyNode(declaration, node, performAction);
            if (node.Children == null)
            {
                node.Children = new List<CteDependencyNode>();
            }
            node.Children.Add(child);
            return child;
        }

        /// <summary>
        /// Walks from the root along the search stack, creating any missing nodes with
        /// PerformAction false, and returns the node for the innermost declaration. The stack is
        /// reversed because ToArray lists the top item first.
        /// </summary>
        private CteDependencyNode GetCurrentNode()
        {
            CteDependencyNode node = root;
            if (searchStack.Count > 0)
            {
                IDeclaration[] stack = searchStack.ToArray();
                System.Array.Reverse(stack);
                foreach (IDeclaration item in stack)
                {
                    CteDependencyNode child = FindChild(node, item);
                    if (child == null)
                    {
                        child = AddChild(node, item, false);
                    }
                    node = child;
                }
            }
            return node;
        }

        /// <summary>
        /// Depth-first search for the first descendant marked PerformAction. On success, path holds
        /// the nodes from below the starting node down to that descendant. A failed branch is
        /// popped again, so path only ever holds the current route.
        /// </summary>
        private bool FindActionPath(SearchTreeNode node, List<SearchTreeNode> path)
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
                    foreach (SearchTreeNode child in node.Children)
                    {
                        path.Add(child);
                        // The assignment is intentional: found keeps the result of the child that
                        // ended the loop.
                        if (found = FindActionPath(child, path))
                        {
                            break;
                        }
                        else
                        {
                            path.RemoveAt(path.Count - 1);
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Returns null, not an empty list, when no action node exists. When node itself performs
        /// the action, it returns an empty list.
        /// </summary>
        private List<SearchTreeNode> GetActionPath(SearchTreeNode node)
        {
            List<SearchTreeNode> path = new List<SearchTreeNode>();
            if (!FindActionPath(node, path))
            {
                return null;
            }
            return path;
        }

        /// <summary>
        /// Overrides ProcessMatch to be able to insert the matching CTE dependent declaration
        /// into the result tree.
        /// </summary>
        /// <param name="matchedDeclarations">List of declarations that have matched the search
        /// conditions.</param>
        /// <param name="match">The match that specifies which declaration have matched the search
        /// conditions.</param>
        /// <param name="storage">The incomplete storage.</param>
        protected override void ProcessMatch(List<IDeclaration> matchedDeclarations, DeclarationMatch match, IIncompletesStorage storage)
        {
            CteDependencyNode node = GetCurrentNode();
            // A declaration that is already under the current node is not added again, so a
            // repeated match does not duplicate the subtree.
            if (FindChild(node, match.Declaration) == null)
            {
                SearchTreeNode treeNode = match.Node;
                bool performAction = treeNode.PerformAction;
                CteDependencyNode child = AddChild(node, match.Declaration, performAction);
                // When the matched node itself does not perform the action, one declaration-less
                // node is added for each step of the path to the action node. Only the last one is
                // marked PerformAction. For example, a path of 2 gives null(false) then
                // null(true).
                if (!performAction)
                {
                    List<SearchTreeNode> path = GetActionPath(treeNode);
                    if (path != null)
                    {
                        for (int i = 0; i < path.Count; i++)
                        {
                            child = AddChild(child, null, i == path.Count - 1);
                        }
                    }
                }
            }
        }
    }
}
