/*
 * Extension methods that walk a tree hanging under lpO.vpz() depth first and collect or look up
 * the mDN nodes that carry a snippet. ForEachNode drives the walk, and the other methods filter
 * its nodes, gathering them into new lists in traversal order. The two shortcut lookups compare
 * differently: FindSnippet ignores case, while FindSnippetNodes matches exactly.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.UI.Hierarchy;
using Devart.Shell;

namespace gp
{
    static class SnippetTreeExtensions
    {
        /// <summary>
        /// Pre-order and recursive: each child goes to action before its own children, and any
        /// child that is an Xpw is descended into. A folder A holding snippet s1 and folder B,
        /// where B holds s2, is visited as A, s1, B, s2.
        /// </summary>
        static void VisitNodes(Xpw node, Action<INode> action)
        {
            foreach (INode child in node)
            {
                Xpw children = child as Xpw;
                action(child);
                if (children != null)
                {
                    VisitNodes(children, action);
                }
            }
        }

        /// <summary>
        /// A null action, a null root or a null vpz() result visits nothing, so the list builders
        /// below return empty lists; the top Xpw itself is never passed to action.
        /// </summary>
        public static void ForEachNode(this lpO root, Action<INode> action)
        {
            if (action != null)
            {
                if (root?.vpz() != null)
                {
                    VisitNodes(root.vpz(), action);
                }
            }
        }

        public static void ForEachSnippet(this lpO root, Action<CodeSnippet> action)
        {
            if (action == null)
            {
                return;
            }

            root.ForEachNode(node =>
            {
                // Folders and snippet nodes whose Snippet is null are skipped here and never reach
                // action.
                var snippetNode = node as mDN;
                if (snippetNode != null && snippetNode.Snippet != null)
                {
                    action.Invoke(snippetNode.Snippet);
                }
            });
        }

        public static void ForEachSnippetNode(this lpO root, Action<mDN> action)
        {
            if (action == null)
            {
                return;
            }

            root.ForEachNode(node =>
            {
                var snippetNode = node as mDN;
                if (snippetNode != null && snippetNode.Snippet != null)
                {
                    action.Invoke(snippetNode);
                }
            });
        }

        public static List<mDN> GetSnippetNodes(this lpO root)
        {
            var nodes = new List<mDN>();
            root.ForEachSnippetNode(snippet => nodes.Add(snippet));
            return nodes;
        }

        public static List<ICodeFragment> GetSnippets(this lpO root)
        {
            var result = new List<ICodeFragment>();

            root.ForEachSnippet(snippet => result.Add(snippet));

            return result;
        }

        /// <summary>
        /// Gathers every match and returns the first in traversal order, or null if none; a null
        /// shortcut matches snippets whose Shortcut is also null.
        /// </summary>
        public static ICodeFragment FindSnippet(this lpO root, string shortcut)
        {
            var result = new List<ICodeFragment>();

            root.ForEachSnippet(snippet =>
            {
                if (string.Equals(snippet.Shortcut, shortcut, StringComparison.InvariantCultureIgnoreCase))
                {
                    result.Add(snippet);
                }
            });

            return result.Count > 0 ? result[0] : null;
        }

        public static List<mDN> FindSnippetNodes(this lpO root, string shortcut)
        {
            var nodes = new List<mDN>();

            root.ForEachNode(node =>
            {
                var snippetNode = node as mDN;
                // Uses ordinal ==, so a shortcut "Sel" does not match "sel" here, though
                // FindSnippet would match it.
                if (snippetNode != null && snippetNode.Snippet != null && snippetNode.Snippet.Shortcut == shortcut)
                {
                    nodes.Add(snippetNode);
                }
            });

            return nodes;
        }

        /// <summary>
        /// Picks where a node belongs: a folder is its own target, a snippet node gives its parent
        /// Xpw, and anything else, including null, falls back to root.vpz(), which may itself be
        /// null.
        /// </summary>
        public static Xpw GetTargetFolder(this lpO root, INode node)
        {
            var nodeFolder = node as Xpw;
            if (nodeFolder != null)
            {
                return nodeFolder;
            }

            var snippetNode = node as mDN;
            if(snippetNode != null)
            {
                // The direct cast throws InvalidCastException if the mDN is not a Node; a parent
                // that is not an Xpw falls through to the root.
                var nodeFolderParent = ((Node)snippetNode).ParentNode as Xpw;
                if(nodeFolderParent != null)
                {
                    return nodeFolderParent;
                }
            }

            return root.vpz();
        }
    }
}
