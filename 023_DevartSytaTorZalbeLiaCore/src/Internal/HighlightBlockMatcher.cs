/*
 * Finds the syntax block around the caret and builds highlight spans for its parts, such as a
 * block's opening and closing tokens. GetHighlightSpans asks FindBlockNode for the block's tree
 * node and the group id of the matching highlight rule. It then adds a span for the node's start
 * tokens, spans for qualifying child nodes and one span for its end tokens. TryAddSpan checks a
 * rule's required leading token types against the node's tokens before it adds a span.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;

namespace Devart.SytaTor.ZalbeLia.Core.Internal
{
	internal class HighlightBlockMatcher
	{
		public HighlightBlockMatcher(IIocContainer container, IDbEditorSource dbEditorSource)
		{
			this.highlightBlocks = container.Resolve<IHighlightBlocksContainer>(new object[0]);
			this.dbEditorSource = dbEditorSource;
		}

		public List<HighlightSpan> GetHighlightSpans(Point position, int caretPos)
		{
			int groupID;
			ICodeNode codeNode = this.FindBlockNode(position, caretPos, out groupID);
			if (codeNode == null)
			{
				return null;
			}
			List<HighlightSpan> list = new List<HighlightSpan>();
			// The group's first NodeStart rule must match before any child or end spans are tried.
			// LINQ First throws if the group has no NodeStart rule.
			if (this.TryAddSpan(codeNode, this.highlightBlocks.GetHighlightBlocks(groupID).First((HighlightItem i) => i.Location == ItemLocation.NodeStart), list))
			{
				this.AddSubNodeSpans(codeNode.Children, groupID, list);
				// Only the first NodeEnd rule that matches adds a span; the loop stops there.
				foreach (HighlightItem highlightItem in this.highlightBlocks.GetHighlightBlocks(groupID))
				{
					if (highlightItem.Location == ItemLocation.NodeEnd && this.TryAddSpan(codeNode, highlightItem, list))
					{
						break;
					}
				}
			}
			// A lone span, such as start tokens with no matching end, is not returned; callers get
			// null unless two or more spans were collected.
			if (list.Count <= 1)
			{
				return null;
			}
			return list;
		}

		/// <summary>
		/// Tests the tree node at the position against each rule whose item contains the caret
		/// offset. A node whose first start token equals the group's first NodeStart token is
		/// returned directly. For SubNodeStart rules, ancestors are checked instead: only the
		/// immediate parent, or every ancestor up to the root when the rule is Cascaded.
		/// </summary>
		private ICodeNode FindBlockNode(Point position, int caretPos, out int groupID)
		{
			ICodeNode node = this.dbEditorSource?.Tree.GetNode(position);
			if (node == null)
			{
				groupID = 0;
				return null;
			}
			foreach (HighlightItem highlightItem in this.highlightBlocks.GetContainingItems(caretPos))
			{
				int startToken = this.highlightBlocks.GetHighlightBlocks(highlightItem.GroupId).First((HighlightItem i) => i.Location == ItemLocation.NodeStart).Tokens.First<int>();
				int? nodeToken = node.StartTokens?.FirstOrDefault<ICodeToken>()?.Type;
				int? expectedToken = startToken;
				// Nullable comparison: a node without start tokens has a null type and never
				// matches, since the expected token always has a value.
				if (nodeToken.GetValueOrDefault() == expectedToken.GetValueOrDefault() && nodeToken != null == (expectedToken != null))
				{
					groupID = highlightItem.GroupId;
					return node;
				}
				if (highlightItem.Location == ItemLocation.SubNodeStart)
				{
					ICodeNode codeNode = node;
					bool matches;
					do
					{
						codeNode = codeNode.ParentNode;
						if (codeNode != null)
						{
							nodeToken = codeNode.StartTokens?.FirstOrDefault<ICodeToken>()?.Type;
							expectedToken = startToken;
							matches = (nodeToken.GetValueOrDefault() == expectedToken.GetValueOrDefault() && nodeToken != null == (expectedToken != null));
						}
						else
						{
							matches = false;
						}
						if (matches)
						{
							groupID = highlightItem.GroupId;
							return codeNode;
						}
					}
					while (codeNode != null && highlightItem.Cascaded);
				}
			}
			groupID = 0;
			return null;
		}

		/// <summary>
		/// Each child gets at most one SubNodeStart span, from the first rule that matches it. A
		/// cascaded rule then recurses into that child's own children.
		/// </summary>
		private void AddSubNodeSpans(IList<ICodeNode> children, int blockID, List<HighlightSpan> spans)
		{
			if (children == null)
			{
				return;
			}
			foreach (ICodeNode codeNode in children)
			{
				foreach (HighlightItem highlightItem in this.highlightBlocks.GetHighlightBlocks(blockID))
				{
					if (highlightItem.Location == ItemLocation.SubNodeStart && this.TryAddSpan(codeNode, highlightItem, spans))
					{
						if (!highlightItem.Cascaded)
						{
							break;
						}
						this.AddSubNodeSpans(codeNode.Children, blockID, spans);
						break;
					}
				}
			}
		}

		private bool TryAddSpan(ICodeNode node, HighlightItem item, List<HighlightSpan> spans)
		{
			ICodeToken[] startTokens = this.GetTokens(node, item);
			// A rule matches only if the node has at least RequiredTokensCount tokens and the
			// leading ones equal the rule's tokens in order. For example, a count of 2 with rule
			// tokens [A, B] needs node tokens starting A, B. The span still covers all of the
			// node's tokens.
			if (startTokens == null || item.RequiredTokensCount > startTokens.Length)
			{
				return false;
			}
			for (int i = 0; i < item.RequiredTokensCount; i++)
			{
				if (startTokens[i].Type != item.Tokens[i])
				{
					return false;
				}
			}
			List<HighlightSpan> targetSpans = spans;
			IEnumerable<TextSpan> textSpans = from t in startTokens
			select t.TextSpan;
			HighlightIntensity mode = HighlightIntensity.High;
			SpanPosition positionType = SpanPosition.WholeSpan;
			NavigationTarget navigationContext;
			// Start rules navigate to the front edge and end rules to the back edge.
			if (item.Location != ItemLocation.NodeStart && item.Location != ItemLocation.SubNodeStart)
			{
				navigationContext = NavigationTarget.ToBackEdge;
			}
			else
			{
				navigationContext = NavigationTarget.ToFrontEdge;
			}
			targetSpans.Add(new HighlightSpan(textSpans, mode, positionType, navigationContext));
			return true;
		}

		private ICodeToken[] GetTokens(ICodeNode node, HighlightItem item)
		{
			// Start and SubNodeStart rules read the node's start tokens; every other location
			// reads its stop tokens.
			if (item.Location == ItemLocation.NodeStart || item.Location == ItemLocation.SubNodeStart)
			{
				return node.StartTokens;
			}
			return node.StopTokens;
		}

		private readonly IHighlightBlocksContainer highlightBlocks;

		private readonly IDbEditorSource dbEditorSource;
	}
}
