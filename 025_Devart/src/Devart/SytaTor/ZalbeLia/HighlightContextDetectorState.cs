/*
 * Finds the token under the caret for highlighting. While scanning, it walks a tree of
 * HighlightItemNode keyed by token type. Update first moves the current node down the tree for
 * each token, restarting from the root when the path breaks. When the caret is on a token that is
 * an identifier, a non-reserved keyword, or a matched node, Update records the token and its text
 * and stops the scan. GetItemList then collects the items at and below the matched node.
 */
using System.Collections.Generic;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
	internal class HighlightContextDetectorState : IContextDetectorState
	{
		private SqlSyntaxSchema syntaxSchema;
		private HighlightItemNode rootNode;
		private HighlightItemNode currentNode;

		private bool isQuoted;

		public HighlightContextDetectorState(ISyntaxSchema syntaxSchema, HighlightItemNode rootNode)
		{
			this.syntaxSchema = (SqlSyntaxSchema)syntaxSchema;
			this.rootNode = rootNode;
		}

		public IToken Token { get; private set; }

		public string Text { get; private set; }

		public bool IsQuoted
		{
			get { return isQuoted; }
		}

		public IList<HighlightItem> GetItemList()
		{
			// Returns null, not an empty list, when no node matched or the subtree holds no items.
			IList<HighlightItem> highlightItems = null;
			if (currentNode != null)
				AddItemsToList(ref highlightItems, currentNode);
			return highlightItems;
		}

		/// <summary>
		/// Walks depth-first, adding a node's item before its children's, and creates the list only
		/// when the first item is found.
		/// </summary>
		private void AddItemsToList(ref IList<HighlightItem> items, HighlightItemNode node)
		{
			if (node.Item != null)
			{
				if (items == null)
					items = new List<HighlightItem>();
				items.Add(node.Item);
			}
			if (node.Children != null)
			{
				foreach (HighlightItemNode child in node.Children)
					AddItemsToList(ref items, child);
			}
		}

		public bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
		{
			UpdateCurrentNode(currentToken);
			// When the caret is not on the token, scanning stops at RelativePosition.None and
			// continues for every other position.
			if (IsOnToken(currentPlace))
			{
				if (IsIdentifier(currentToken.Type, out isQuoted) || IsAllowedKeyword(currentToken, syntaxSchema) || currentNode != null)
				{
					Token = currentToken;
					Text = currentToken.Text;
					return false;
				}
				// For type 19 tokens, Text keeps all but the last character of the token.
				if (currentToken.Type == 19)
				{
					Token = currentToken;
					Text = currentToken.Text.Substring(0, currentToken.Text.Length - 1);
					return false;
				}
			}
			else if (currentPlace == RelativePosition.None)
					return false;

			return true;
		}

		public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
		{
		}

		private bool IsOnToken(RelativePosition position)
		{
			return position == RelativePosition.OnTokenStart || position == RelativePosition.OnToken ||
				position == RelativePosition.OnTokenEnd;
		}

		private bool IsIdentifier(int tokenInfo, out bool isQuoted)
		{
			isQuoted = false;
			// isQuoted becomes true only for type 16. Short-circuiting skips the assignment for
			// type 13, where isQuoted is already false.
			var result = tokenInfo == 13 || 
				(isQuoted = tokenInfo == 16) || tokenInfo == 24 || tokenInfo == 17 || tokenInfo == 18;
			return result;
		}

		private bool IsAllowedKeyword(IToken currentToken, SqlSyntaxSchema schema)
		{
			return schema.IsKeyword(currentToken.Type) && !schema.IsReserved(currentToken.Type);
		}

		private void UpdateCurrentNode(IToken currentToken)
		{
			if (rootNode != null)
			{
				if (currentNode != null)
					currentNode = currentNode.FindNode(currentToken.Type);
				if (currentNode == null)
					currentNode = rootNode.FindNode(currentToken.Type);
			}
		}
	}
}
