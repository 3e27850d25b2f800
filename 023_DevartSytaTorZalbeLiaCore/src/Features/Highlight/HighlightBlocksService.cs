/*
 * Builds the keyword highlight spans for the code block around a caret position. GetCurrentNode
 * finds the syntax node at the position. It then tries the group 0 items that list the pressed key
 * token, picking a group whose NodeStart keyword starts that node or, for SubNodeStart items, one
 * of its ancestors. GetContextSpans adds the node's start tokens, then the start tokens of
 * matching children, recursing for cascaded items, then the stop tokens of the first matching
 * NodeEnd item. A result with fewer than two spans comes back as null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	internal class HighlightBlocksService
	{
		private readonly IHighlightBlocksContainer _container;
		private readonly IDbEditorSource _editorSource;

		public HighlightBlocksService(IIocContainer services, IDbEditorSource editorSource)
		{
			_container = services.Resolve<IHighlightBlocksContainer>();
			_editorSource = editorSource;
		}

		public List<HighlightSpan> GetContextSpans(Point position, int keyType)
		{
			ICodeNode current = GetCurrentNode(position, keyType, out int groupid);
			if (current == null)
				return null;

			List<HighlightSpan> result = new List<HighlightSpan>();

			// First throws if the group has no NodeStart item; if the node's start tokens don't
			// match that item, nothing is highlighted.
			if (!TryAddHighlightForNode(current, _container.GetHighlightBlocks(groupid).First(i => i.Location == ItemLocation.NodeStart), result))
				return null;

			ProcessChildren(current.Children, groupid, result);

			// NodeEnd items are tried in group order; only the first one that matches the node's
			// stop tokens adds a span.
			foreach (HighlightItem item in _container.GetHighlightBlocks(groupid))
				if (item.Location == ItemLocation.NodeEnd)
					if (TryAddHighlightForNode(current, item, result))
						break;	// Add only first occurrence.

			// Example: the start tokens match but no child or end item matches, giving one span,
			// so null is returned.
			return result.Count > 1 ? result : null;
		}

		private ICodeNode GetCurrentNode(Point position, int keyType, out int groupId)
		{
			// A null editor source or no node at the position ends the search with group 0.
			ICodeNode currentNode = _editorSource?.Tree.GetNode(position); ;
			if (currentNode == null)
			{
				groupId = 0;
				return null;
			}

			// Candidates come from GetContainingItems, so only group 0 items listing keyType are
			// tried, in that order; the first hit wins.
			foreach (HighlightItem item in _container.GetContainingItems(keyType))
			{
				// The first token of the group's NodeStart item is the keyword expected as the
				// node's first start token; First throws if the group has no NodeStart item or
				// that item has no tokens.
				int keywordId = _container.GetHighlightBlocks(item.GroupId).First(i => i.Location == ItemLocation.NodeStart).Tokens.First();
				if (currentNode.StartTokens?.FirstOrDefault()?.Type == keywordId)
				{
					groupId = item.GroupId;
					return currentNode;
				}
				else if (item.Location == ItemLocation.SubNodeStart)
				{
					// For a sub-node item the search walks up the ancestors. A non-cascaded item
					// checks only the immediate parent, and a cascaded one climbs until it reaches
					// the root.
					ICodeNode current = currentNode;
					do
					{
						current = current.ParentNode;
						if (current != null)
						{
							if (current.StartTokens?.FirstOrDefault()?.Type == keywordId)
							{
								groupId = item.GroupId;
								return current;
							}
						}
					} while (current != null && item.Cascaded);
				}
			}

			groupId = 0;
			return null;
		}

		/// <summary>
		/// For each direct child, the first SubNodeStart item of the group that matches its start
		/// tokens adds a span. Cascaded items then recurse into that child's children, and children
		/// with no matching item are not descended into.
		/// </summary>
		private void ProcessChildren(IList<ICodeNode> children, int groupId, List<HighlightSpan> result)
		{
			if (children == null)
				return;

			foreach (ICodeNode node in children)
				foreach (HighlightItem item in _container.GetHighlightBlocks(groupId))
					if (item.Location == ItemLocation.SubNodeStart)
						if (TryAddHighlightForNode(node, item, result))
						{
							// If fragment is cascaded, then dive in the hierarchy.
							if (item.Cascaded)
								ProcessChildren(node.Children, groupId, result);
							break;
						}
		}

		/// <summary>
		/// Reads start or stop tokens by the item's location. It needs at least RequiredTokensCount
		/// tokens, and the first RequiredTokensCount types must equal the item's tokens index by
		/// index. All detected tokens go into one multi-part span. Example: RequiredTokensCount 2
		/// with Tokens {A, B} accepts [A, B, C] as a three-part span but rejects [A]. Start items
		/// navigate to the back edge, end items to the front edge.
		/// </summary>
		private bool TryAddHighlightForNode(ICodeNode node, HighlightItem item, List<HighlightSpan> result)
		{
			ICodeToken[] detectedTokens = GetNodeTokens(node, item);
			if (detectedTokens == null || item.RequiredTokensCount > detectedTokens.Length)
				return false;

			for (int i = 0; i < item.RequiredTokensCount; i++)
				if (detectedTokens[i].Type != item.Tokens[i]) return false;

			result.Add(new HighlightSpan(detectedTokens.Select(t => t.TextSpan),
				HighlightIntensity.None,
				SpanPosition.WholeSpan,
				((item.Location == ItemLocation.NodeStart || item.Location == ItemLocation.SubNodeStart) ? NavigationTarget.ToBackEdge : NavigationTarget.ToFrontEdge)));
			return true;
		}

		/// <summary>
		/// NodeStart and SubNodeStart read StartTokens; every other location reads StopTokens.
		/// </summary>
		ICodeToken[] GetNodeTokens(ICodeNode node, HighlightItem item)
			=> item.Location == ItemLocation.NodeStart || item.Location == ItemLocation.SubNodeStart ? node.StartTokens : node.StopTokens;
	}
}
