using System;
using System.Collections.Generic;

using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Provides extension methods to process the specified type of nodes in the <see cref="CodeSnippetHierarchy"/>. 
    /// </summary>
    internal static class HierarchyHelper
    {
        /// <summary>
        /// Depth-first pre-order walk: each collection node gets the action before its own children
        /// are visited.
        /// </summary>
        static void Process(CodeSnippetCollection coll, Action<INode> action)
        {
            foreach (INode node in coll)
            {
                CodeSnippetCollection child = node as CodeSnippetCollection;
                
                // The action runs before the recursion, so it sees a collection before its
                // children are processed.
                action(node);
                
                if (child != null)
                {
                    Process(child, action);
                }
            }
        }

        /// <summary>
        /// Executes the specified action for each node of the hierarchy.
        /// </summary>
        /// <param name="hierarchy">A <see cref="CodeSnippetHierarchy"/> whose nodes are to be processed.</param>
        /// <param name="action">An action to execute.</param>
        public static void ProcessHierarchyNodes(this CodeSnippetHierarchy hierarchy, Action<INode> action)
        {
            // A null hierarchy, action or root collection makes this a silent no-op.
            if (hierarchy == null || action == null || hierarchy.RootSnippetCollection == null)
            {
                return;
            }
            Process(hierarchy.RootSnippetCollection, action);
        }

        /// <summary>
        /// Executes the specified action for each code snippet of the hierarchy.
        /// </summary>
        /// <param name="hierarchy">A <see cref="CodeSnippetHierarchy"/> whose snippets are to be processed.</param>
        /// <param name="action">An action to execute.</param>
        public static void ProcessHierarchySnippets(this CodeSnippetHierarchy hierarchy, Action<CodeSnippet> action)
        {
            // A null hierarchy is allowed here, because the extension call passes it on to
            // ProcessHierarchyNodes, which returns early.
            if (action == null)
            {
                return;
            }

            hierarchy.ProcessHierarchyNodes(node =>
            {
                CodeSnippetNode cnode = node as CodeSnippetNode;
                // Collection nodes and nodes without a snippet are skipped.
                if (cnode != null && cnode.Snippet != null)
                {
                    action(cnode.Snippet);
                }
            });
        }

        /// <summary>
        /// Returns all snippets in the specified hierarchy.
        /// </summary>
        /// <param name="hierarchy">A <see cref="CodeSnippetHierarchy"/> whose snippets to return.</param>
        /// <returns>A list of snippets in this hierarchy.</returns>
        public static List<ICodeFragment> GetAllSnippets(this CodeSnippetHierarchy hierarchy)
        {
            // Snippets are listed in walk order; a snippet reachable from several nodes appears
            // once per node.
            List<ICodeFragment> result = new List<ICodeFragment>();

            hierarchy.ProcessHierarchySnippets(snippet =>
                {
                    result.Add(snippet);
                });

            return result;
        }

        /// <summary>
        /// Returns the list of snippets with the specified shortcut.
        /// </summary>
        /// <param name="hierarchy">A <see cref="CodeSnippetHierarchy"/> to search for snippets.</param>
        /// <param name="shortcut">The required snippet name.</param>
        /// <returns>The list of found snippets.</returns>
        public static List<ICodeFragment> FindSnippet(this CodeSnippetHierarchy hierarchy, string shortcut)
        {
            List<ICodeFragment> result = new List<ICodeFragment>();

            hierarchy.ProcessHierarchySnippets(delegate(CodeSnippet snippet)
            {
                // Matches case-insensitively using invariant culture. FindNodes below uses an
                // exact, case-sensitive comparison.
                if (String.Equals(snippet.Shortcut, shortcut, StringComparison.InvariantCultureIgnoreCase))
                {
                    result.Add(snippet);
                }
            });

            return result;
        }

        /// <summary>
        /// Searches for all nodes that contain the specified code snippet.
        /// </summary>
        /// <param name="hierarchy">A <see cref="CodeSnippetHierarchy"/> to search for nodes.</param>
        /// <param name="snippetShortcut">A shortcut of the required snippet.</param>
        /// <returns>The list of <see cref="CodeSnippetNode"/> objects whose snippet is named <paramref name="snippetShortcut"/>.</returns>
        public static List<CodeSnippetNode> FindNodes(this CodeSnippetHierarchy hierarchy, string snippetShortcut)
        {
            List<CodeSnippetNode> result = new List<CodeSnippetNode>();
            hierarchy.ProcessHierarchyNodes(node =>
            {
                CodeSnippetNode cnode = node as CodeSnippetNode;

                // Ordinal, case-sensitive equality, so "Sel" does not match "sel"; a null shortcut
                // matches snippets whose shortcut is null.
                if (cnode != null && cnode.Snippet != null && cnode.Snippet.Shortcut == snippetShortcut)
                {
                    result.Add(cnode);
                }
            });

            return result;
        }

        /// <summary>
        /// Gets a snippet collection in which the specified node is located.
        /// </summary>
        /// <param name="hierarchy">
        /// A <see cref="CodeSnippetHierarchy"/> to be used to determine the snippet collection.
        /// </param>
        /// <param name="node">
        /// A <see cref="INode"/> which snippet collection is to be determined.
        /// </param>
        /// <returns>
        /// A <see cref="CodeSnippetCollection"/> if found. Otherwise, the root snippet collection.
        /// </returns>
        public static CodeSnippetCollection GetNodeCollection(this CodeSnippetHierarchy hierarchy, INode node)
        {
            CodeSnippetCollection coll;

            // A collection is its own container, so it is returned unchanged.
            coll = node as CodeSnippetCollection;
            if (coll != null)
            {
                return coll;
            }

            if (node != null && node is CodeSnippetNode)
            {
                // Only snippet nodes are looked up through their parent; any other node type falls
                // through to the root.
                coll = node.ParentNode as CodeSnippetCollection;
            }

            if (coll != null)
            {
                return coll;
            }
            
            // Fallback for a null node or a parentless one. It can be null if the hierarchy has no
            // root, and it throws if the hierarchy itself is null.
            return hierarchy.RootSnippetCollection;
        }
    }
}
