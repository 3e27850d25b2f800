/*
 * Walks a code snippet hierarchy depth-first from its root collection and hands each node to a
 * callback. The callback-based traversal is the base for the other helpers. Some filter it down to
 * valid snippets and gather them, either all or by case-insensitive shortcut. Another gathers
 * nodes by exact shortcut. GetNodeCollection does no traversal; it resolves which collection a
 * node is or sits in, falling back to the root.
 */
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    static class HierarchyHelper
    {
        /// <summary>
        /// Pre-order recursion: a node reaches the action before its children, so a collection is
        /// reported ahead of its contents. Recursion depth equals the nesting depth of collections.
        /// </summary>
        private static void ProcessCollectionNodes(CodeSnippetCollection collection, System.Action<INode> action)
        {
            foreach (INode node in collection)
            {
                CodeSnippetCollection childCollection = node as CodeSnippetCollection;
                action(node);
                if (childCollection != null)
                    ProcessCollectionNodes(childCollection, action);
            }
        }

        public static void ProcessHierarchyNodes(this CodeSnippetHierarchy hierarchy,
            System.Action<INode> action)
        {
            // A null hierarchy, a null action or a missing root collection results in no calls at
            // all.
            if (hierarchy == null || action == null)
                return;
            if (hierarchy.RootSnippetCollection != null)
                ProcessCollectionNodes(hierarchy.RootSnippetCollection, action);
        }

        public static void ProcessHierarchySnippets(this CodeSnippetHierarchy hierarchy, System.Action<CodeSnippet> action)
        {
            // Only nodes that hold a valid snippet reach the action; collections, empty nodes and
            // snippets whose file failed to load are skipped.
            if (action == null)
                return;
            // A null hierarchy is fine here, since ProcessHierarchyNodes returns early on it.
            hierarchy.ProcessHierarchyNodes(node =>
            {
                CodeSnippetNode csnNode = node as CodeSnippetNode;
                if ((csnNode != null) && (csnNode.Snippet != null) && csnNode.Snippet.IsValid)
                    action(csnNode.Snippet);
            });
        }

        public static List<SytaTor.ICodeFragment> GetAllSnippets(this CodeSnippetHierarchy hierarchy)
        {
            List<SytaTor.ICodeFragment> ret = new List<SytaTor.ICodeFragment>();
            hierarchy.ProcessHierarchySnippets(snippet => ret.Add(snippet));
            return ret;
        }

        public static List<SytaTor.ICodeFragment> FindSnippet(this CodeSnippetHierarchy hierarchy, string shortcut)
        {
            List<SytaTor.ICodeFragment> ret = new List<SytaTor.ICodeFragment>();
            hierarchy.ProcessHierarchySnippets(snippet =>
            {
                // Invariant culture and case are ignored, so a shortcut "SEL" matches a query
                // "sel".
                if (string.Equals(snippet.Shortcut, shortcut, System.StringComparison.InvariantCultureIgnoreCase))
                    ret.Add(snippet);
            });
            return ret;
        }

        public static List<CodeSnippetNode> FindNodes(this CodeSnippetHierarchy hierarchy, string snippetShortcut)
        {
            List<CodeSnippetNode> ret = new List<CodeSnippetNode>();
            hierarchy.ProcessHierarchyNodes(node =>
            {
                CodeSnippetNode csn = node as CodeSnippetNode;
                // Unlike FindSnippet, the comparison is exact and case-sensitive, and nodes whose
                // snippet is invalid are included.
                if ((csn != null) && (csn.Snippet != null) && (csn.Snippet.Shortcut == snippetShortcut))
                    ret.Add(csn);
            });
            return ret;
        }

        public static CodeSnippetCollection GetNodeCollection(this CodeSnippetHierarchy hierarchy, INode node)
        {
            CodeSnippetCollection csc = node as CodeSnippetCollection;
            // A collection resolves to itself and a snippet node resolves to its parent
            // collection. A null node, other node types, or a snippet node whose parent is not a
            // collection all fall back to the root collection.
            if (csc == null)
            {
                if ((node != null) && (node as CodeSnippetNode != null))
                    csc = node.ParentNode as CodeSnippetCollection;
            }
            return csc == null ? hierarchy.RootSnippetCollection : csc;
        }

    }
}
