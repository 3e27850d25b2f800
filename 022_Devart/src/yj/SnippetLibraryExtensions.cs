/*
 * Extension methods that walk a library's node tree and gather its snippets. ForEachNode starts at
 * the root branch returned by Kv3 and recurses through nested branches. ForEachSnippet narrows the
 * walk to TjJ nodes that carry a snippet, and the list builders sit on top of it. GetContainer
 * picks the branch a given node belongs to, falling back to the root.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;


namespace yj
{
    internal static class SnippetLibraryExtensions
    {
        /// <summary>
        /// Walks the tree pre-order, calling the action on each node before descending into it if
        /// it is a branch, so recursion depth equals tree depth.
        /// </summary>
        private static void VisitBranch(dja branchNode, Action<INode> action)
        {
            foreach (INode node in branchNode)
            {
                dja branch = node as dja;
                action(node);
                if (branch != null)
                {
                    VisitBranch(branch, action);
                }
            }
        }

        /// <summary>
        /// Returns without calling the action when the library, the action or its root is null.
        /// </summary>
        public static void ForEachNode(this LjD lib, Action<INode> action)
        {
            if (lib == null || action == null || lib.Kv3() == null)
            {
                return;
            }

            VisitBranch(lib.Kv3(), action);
        }
        
        /// <summary>
        /// A null library needs no check here because ForEachNode already handles it.
        /// </summary>
        public static void ForEachSnippet(this LjD lib, Action<CodeSnippet> action)
        {
            if (action == null)
            {
                return;
            }

            lib.ForEachNode(node =>
            {
                TjJ snippetNode = node as TjJ;
                if (snippetNode != null && snippetNode.Snippet != null)
                {
                    action(snippetNode.Snippet);
                }
            });
        }

        public static List<ICodeFragment> GetAllSnippets(this LjD lib)
        {
            List<ICodeFragment> result = new List<ICodeFragment>();
            lib.ForEachSnippet(snippet => result.Add(snippet));
            return result;
        }
        /// <summary>
        /// Matching ignores case under the invariant culture; a null shortcut matches only snippets
        /// whose Shortcut is null.
        /// </summary>
        public static List<ICodeFragment> FindSnippetsByShortcut(this LjD lib, string shortcut)
        {
            List<ICodeFragment> result = new List<ICodeFragment>();
            lib.ForEachSnippet(snippet =>
            {
                if (string.Equals(snippet.Shortcut, shortcut, StringComparison.InvariantCultureIgnoreCase))
                {
                    result.Add(snippet);
                }
            });
            return result;
        }

        /// <summary>
        /// Unlike FindSnippetsByShortcut, this match is exact and case-sensitive, and it returns
        /// the nodes rather than their snippets.
        /// </summary>
        public static List<TjJ> FindSnippetNodes(this LjD lib, string snippetShortcut)
        {
            List<TjJ> result = new List<TjJ>();
            lib.ForEachNode(node =>
            {
                TjJ snippetNode = node as TjJ;
                if (snippetNode != null && snippetNode.Snippet != null && snippetNode.Snippet.Shortcut == snippetShortcut)
                {
                    result.Add(snippetNode);
                }
            });
            return result;
        }

        /// <summary>
        /// Tries three answers in order: the node itself if it is a branch, else a TjJ node's
        /// parent if that is a branch, else the library root; for example, a snippet under branch B
        /// yields B.
        /// </summary>
        public static dja GetContainer(this LjD lib, INode node)
        {
            dja result = node as dja;
            if (result != null)
            {
                return result;
            }

            if (node != null && node is TjJ)
            {
                result = node.ParentNode as dja;
            }
            if (result != null)
            {
                return result;
            }

            return lib.Kv3();
        }
    }
}
