/*
 * Provides extension methods that walk the node tree of a CodeSnippetContainer and gather its
 * snippets. One public ForEach visits every node below the root depth-first, each parent before
 * its children. The snippet helpers build on it and pass on only CodeSnippetNode items that hold a
 * non-null Snippet. The list builders collect what these helpers visit, so a null container yields
 * an empty list. GetContainerFromNode maps any node to the container it belongs to.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using System;
using System.Collections;
using System.Collections.Generic;

namespace FoDi
{
    internal static class CodeSnippetContainerNodeExtensions
    {
        /// <summary>
        /// Recursive pre-order walk: each child goes to the action before its own children, and the
        /// node passed in is not itself given to the action. Recursion depth grows with the depth
        /// of the nesting.
        /// </summary>
        static void ForEach(CodeSnippetContainerNodeBase node, Action<INode> action)
        {
            foreach (INode child in (CollectionBase)node)
            {
                var childContainer = child as CodeSnippetContainerNodeBase;
                action(child);
                if (childContainer != null)
                    ForEach(childContainer, action);
            }

        }

        public static void ForEach(this CodeSnippetContainer node, Action<INode> action)
        {
            // A missing container, action or root does nothing, so callers that build lists get an
            // empty list and no exception.
            if (node == null || action == null || node.RootNode == null)
                return;

            ForEach(node.RootNode, action);
        }

        public static void ForEachSnippet(this CodeSnippetContainer node, Action<CodeSnippet> action)
        {
            if (node == null || action == null)
                return;

            node.ForEach(n =>
            {
                var snipNode = n as CodeSnippetNode;
                // Nodes of other types, and snippet nodes whose Snippet is null, are skipped.
                if(snipNode != null && snipNode.Snippet != null)
                {
                    action(snipNode.Snippet);
                }
            });

        }

        public static void ForEachSnippetNode(this CodeSnippetContainer node, Action<CodeSnippetNode> action)
        {
            if (node == null || action == null)
                return;

            node.ForEach(n =>
            {
                var snipNode = n as CodeSnippetNode;
                if (snipNode != null && snipNode.Snippet != null)
                {
                    action(snipNode);
                }
            });
        }

        public static List<CodeSnippetNode> GetSnippets(this CodeSnippetContainer node)
        {
            List<CodeSnippetNode> list = new List<CodeSnippetNode>();
            node.ForEachSnippetNode(snippet => {
                list.Add(snippet);
            });

            return list;
        }

        public static List<ICodeFragment> GetSnippetFragments(this CodeSnippetContainer node)
        {
            List<ICodeFragment> list = new List<ICodeFragment>();
            node.ForEachSnippet(snippet => {
                list.Add(snippet);
            });

            return list;
        }

        public static List<ICodeFragment> GetSnippetFragments(this CodeSnippetContainer node, string shortcut)
        {
            List<ICodeFragment> list = new List<ICodeFragment>();
            node.ForEachSnippet(snippet => {

                // This match ignores case under invariant rules, so "Sel" finds a snippet with
                // shortcut "SEL"; a null shortcut matches only a null Shortcut.
                if (string.Equals(snippet.Shortcut, shortcut, StringComparison.InvariantCultureIgnoreCase))
                    list.Add(snippet);
            });

            return list;
        }

        public static List<CodeSnippetNode> GetSnippets(this CodeSnippetContainer node, string shortcut)
        {
            List<CodeSnippetNode> list = new List<CodeSnippetNode>();
            node.ForEach(n => {

                CodeSnippetNode snippet = n as CodeSnippetNode;
                // Unlike GetSnippetFragments with a shortcut, this uses an exact, case-sensitive
                // comparison, so "Sel" does not match "SEL".
                if (snippet != null && snippet.Snippet != null && snippet.Snippet.Shortcut == shortcut)
                {
                    list.Add(snippet);
                }
            });
            return list;
        }

        public static CodeSnippetContainerNodeBase GetContainerFromNode(this CodeSnippetContainer node, INode targetNode)
        {
            CodeSnippetContainerNodeBase container = targetNode as CodeSnippetContainerNodeBase;

            // A container node is returned as it is; a snippet node gives its parent when that
            // parent is a container.
            if (container == null && targetNode != null && targetNode is CodeSnippetNode)
            {
                container = targetNode.ParentNode as CodeSnippetContainerNodeBase;
            }

            if (container != null)
                return container;

            // Anything else, including a null targetNode, falls back to the root, which may itself
            // be null.
            return node.RootNode;
        }
    }
}
