/*
 * Extension methods that walk a snippet hierarchy depth-first from its root folder and collect
 * snippets or snippet nodes from it. ForEachNode drives the recursive walk. ForEachSnippet narrows
 * that walk to snippet nodes holding a non-null snippet, and the list-building methods sit on top
 * of one of these two walkers. GetContainerNode picks the folder that a given node belongs to, and
 * falls back to the root folder when no other folder applies.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using App.Snippets.Tree;
using CodeSnippets2;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using SnippetNodes;

namespace SnippetTools
{
    internal static class SnippetExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void PerformActionForAllNodesTabTreeControl(SnippetFolderNode collection, System.Action<INode> action)
        {
            foreach (INode node in collection)
            {
                var folderNode = node as SnippetFolderNode;

                // The action runs on a folder before its children, so the walk is pre-order: for a
                // root holding folder A (which contains snippet x) followed by snippet y, the
                // visit order is A, x, y.
                action(node);

                if (folderNode != null)
                {
                    PerformActionForAllNodesTabTreeControl(folderNode, action);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ForEachNode(this SnippetHierarchy tree, System.Action<INode> action)
        {
            // A null tree, a null action or a missing root folder turns the walk into a silent
            // no-op rather than an error.
            if (tree == null || action == null || tree.GetRootFolder() == null)
            {
                return;
            }
            PerformActionForAllNodesTabTreeControl(tree.GetRootFolder(), action);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ForEachSnippet(this SnippetHierarchy tab, System.Action<CodeSnippet> action)
        {
            if (action == null)
            {
                return;
            }

            // tab is not checked here, but ForEachNode returns early when it is null, so a null
            // hierarchy yields no callbacks.
            tab.ForEachNode(node =>
            {
                var snippetNode = node as SnippetNode;
                if (snippetNode != null && snippetNode.Snippet != null)
                {
                    action(snippetNode.Snippet);
                }
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ICodeFragment> GetSnippets(this SnippetHierarchy tab)
        {
            var result = new List<ICodeFragment>();
            tab.ForEachSnippet(snippet => result.Add(snippet));
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ICodeFragment> GetSnippetsByShortcut(this SnippetHierarchy tab, string shortcut)
        {
            var result = new List<ICodeFragment>();
            tab.ForEachSnippet(snippet =>
            {
                // Matching here ignores case under the invariant culture, whereas
                // GetSnippetNodesByShortcut compares with ==, which is ordinal and case-sensitive;
                // a query of "Sel" finds a snippet with shortcut "sel" here but not there.
                if (string.Equals(snippet.Shortcut, shortcut, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    result.Add(snippet);
                }
            });
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SnippetNode> GetSnippetNodesByShortcut(this SnippetHierarchy tab, string snippetShortcut)
        {
            var result = new List<SnippetNode>();
            tab.ForEachNode(node =>
            {
                var sNode = node as SnippetNode;
                if (sNode != null && sNode.Snippet != null && sNode.Snippet.Shortcut == snippetShortcut)
                {
                    result.Add(sNode);
                }
            });
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SnippetFolderNode GetContainerNode(this SnippetHierarchy tab, INode node)
        {
            // A folder node is treated as its own container.
            var parentCollection = node as SnippetFolderNode;
            if (parentCollection != null)
            {
                return parentCollection;
            }

            if (node != null && node is SnippetNode)
            {
                // For a snippet node the container is its parent, but only if that parent is a
                // folder; other node kinds and null fall through to the root folder.
                parentCollection = node.ParentNode as SnippetFolderNode;
            }

            if (parentCollection != null)
            {
                return parentCollection;
            }

            return tab.GetRootFolder();
        }
    }
}
