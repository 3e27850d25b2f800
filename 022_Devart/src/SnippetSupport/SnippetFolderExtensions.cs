/*
 * Walks a snippet folder's node tree and builds lookups on that walk. VisitNodes recurses
 * pre-order: each child goes to the callback before its own children, and folder nodes are both
 * visited and descended into. ForEachNode is the entry point and does nothing for a null callback,
 * null folder or missing root. The snippet walkers pass on only SnippetNode items whose Snippet is
 * set. The list and search helpers collect results through those walkers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.UI.Hierarchy;
using Devart.Shell;

namespace SnippetSupport
{
	internal static class SnippetFolderExtensions
	{
		/// <summary>
		/// Recursion depth follows the folder nesting depth.
		/// </summary>
		private static void VisitNodes(SnippetFolderNode node, Action<INode> visit)
		{
			foreach (INode item in (CollectionBase)node)
			{
				SnippetFolderNode childNode = item as SnippetFolderNode;
				visit(item);
				if (childNode != null)
				{
					VisitNodes(childNode, visit);
				}
			}
		}

		public static void ForEachNode(this SnippetFolder folder, Action<INode> visit)
		{
			if (visit != null && folder?.GetRootNode() != null)
			{
				VisitNodes(folder.GetRootNode(), visit);
			}
		}
		public static void ForEachSnippet(this SnippetFolder folder, Action<CodeSnippet> visit)
		{
			// A null folder still reaches ForEachNode, whose null-conditional check turns the walk
			// into a no-op.
			if (visit == null)
			{
				return;
			}

			folder.ForEachNode(delegate (INode node)
			{
				SnippetNode snippetNode = node as SnippetNode;
				if (snippetNode != null && snippetNode.Snippet != null)
				{
					visit(snippetNode.Snippet);
				}
			});
		}
		public static void ForEachSnippetNode(this SnippetFolder folder, Action<SnippetNode> visit)
		{
			if (visit == null)
			{
				return;
			}

			folder.ForEachNode(delegate (INode node)
			{
				SnippetNode snippetNode = node as SnippetNode;
				if (snippetNode != null && snippetNode.Snippet != null)
				{
					visit(snippetNode);
				}
			});
		}
		public static List<SnippetNode> GetSnippetNodes(this SnippetFolder folder)
		{
			List<SnippetNode> snippetNodes = new List<SnippetNode>();
			folder.ForEachSnippetNode(delegate (SnippetNode snippet)
			{
				snippetNodes.Add(snippet);
			});
			return snippetNodes;
		}
		public static List<ICodeFragment> GetSnippets(this SnippetFolder folder)
		{
			List<ICodeFragment> collection = new List<ICodeFragment>();
			folder.ForEachSnippet(delegate (CodeSnippet snippet)
			{
				collection.Add(snippet);
			});
			return collection;
		}
		/// <summary>
		/// The match ignores case under the invariant culture, so "FOR" finds a snippet with
		/// shortcut "for". The whole tree is walked even after a match. The first match in
		/// pre-order is returned, or null when none match.
		/// </summary>
		public static ICodeFragment FindSnippet(this SnippetFolder folder, string shortcut)
		{
			List<ICodeFragment> snippets = new List<ICodeFragment>();
			folder.ForEachSnippet(delegate (CodeSnippet snippet)
			{
				if (string.Equals(snippet.Shortcut, shortcut, StringComparison.InvariantCultureIgnoreCase))
				{
					snippets.Add(snippet);
				}
			});
			if (snippets.Count <= 0)
			{
				return null;
			}

			return snippets[0];
		}
		/// <summary>
		/// This match uses case-sensitive ordinal ==, unlike FindSnippet. Every matching node is
		/// returned, in pre-order.
		/// </summary>
		public static List<SnippetNode> FindSnippetNodes(this SnippetFolder folder, string shortcut)
		{
			List<SnippetNode> result = new List<SnippetNode>();
			folder.ForEachNode(delegate (INode node)
			{
				SnippetNode snippetNode = node as SnippetNode;
				if (snippetNode != null && snippetNode.Snippet != null && snippetNode.Snippet.Shortcut == shortcut)
				{
					result.Add(snippetNode);
				}
			});
			return result;
		}
		/// <summary>
		/// A folder node is returned as is, and a snippet node yields its parent folder. Any other
		/// node, or a snippet whose parent is not a folder node, falls back to the root.
		/// </summary>
		public static SnippetFolderNode GetTargetFolderNode(this SnippetFolder folder, INode node)
		{
			SnippetFolderNode spElNode = node as SnippetFolderNode;
			if (spElNode != null)
			{
				return spElNode;
			}

			SnippetNode snippetNode = node as SnippetNode;
			if (snippetNode != null)
			{
				SnippetFolderNode parent = ((Devart.SytaTor.UI.Hierarchy.Node)snippetNode).ParentNode as SnippetFolderNode;
				if (parent != null)
				{
					return parent;
				}
			}

			return folder.GetRootNode();
		}
	}
}
