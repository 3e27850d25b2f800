/*
 * Tracks the token under the caret while tokens are fed to Update, and walks a tree of
 * HighlightItemNode objects by token type so GetItemList can return the highlight items of the
 * matched branch. Each Update call first advances the match via UpdateTokens. It then uses the
 * caret's relative position and the token type to decide whether the token becomes the current
 * Token and Text. The matchingNode field is shared: Update may accept a token just because a match
 * exists, and GetItemList reads the same node.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
	internal class HighlightContextDetectorState : IContextDetectorState
	{
		/// <summary>
		/// Set by the constructor through a cast, so a schema that is not an SqlSyntaxSchema throws
		/// InvalidCastException there.
		/// </summary>
		private SqlSyntaxSchema schemaData;
		private HighlightItemNode rootNode;
		private HighlightItemNode matchingNode;
		private bool isQuoted;
		private IToken token;
		private string tokenText;

		public HighlightContextDetectorState(ISyntaxSchema syntaxSchema, HighlightItemNode rootNode)
		{
			schemaData = (SqlSyntaxSchema)syntaxSchema;
			this.rootNode = rootNode;
		}

		public IToken Token
		{
			get { return token; }
			private set { token = value; }
		}

		public string Text
		{
			get { return tokenText; }
			private set { tokenText = value; }
		}

		public bool IsQuoted
		{
			get { return isQuoted; }
		}

		public IList<HighlightItem> GetItemList()
		{
			// Stays null when nothing matched or the matched subtree holds no items, so callers
			// get null rather than an empty list.
			List<HighlightItem> itemList = null;

			if (matchingNode != null)
				GetItemsInvariant(ref itemList, matchingNode);

			return itemList;
		}

		/// <summary>
		/// Walks depth-first, so a node's own items come before those of its children; the list is
		/// created only when the first item is found.
		/// </summary>
		private void GetItemsInvariant(ref List<HighlightItem> list, HighlightItemNode node)
		{
			if (node.Items.Count > 0)
			{
				if (list == null)
					list = new List<HighlightItem>();
				list.AddRange(node.Items);
			}

			if (node.Children != null)
				foreach (HighlightItemNode childNode in node.Children)
					GetItemsInvariant(ref list, childNode);
		}

		public bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
		{
			// Runs before the checks below so that the matchingNode test already reflects the
			// current token.
			UpdateTokens(currentToken);

            if (IsTokenRelativePosition(currentPlace))
            {
                var text = ((ICodeToken) currentToken).Text;
				// IsNotStopTokenType is evaluated first on every on-token call, and its out
				// argument writes straight into the isQuoted field.
				if (IsNotStopTokenType(((ICodeToken) currentToken).Type, out isQuoted) ||
					IsUnreservedKeyword(currentToken, this.schemaData) ||
					matchingNode != null)
				{
					Token = currentToken;
                    Text = text;
					return false;
				}

                // Token type 19 is also kept as the current token, but with the last character
                // dropped from Text.
                if (((ICodeToken) currentToken).Type == 19)
                {
                    Token = currentToken;
                    Text = text.Substring(0, text.Length - 1);
                    return false;
                }
            }
			else if (currentPlace == RelativePosition.After)
				return false;

			return true;
		}

		public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
		{
		}

		private bool IsTokenRelativePosition(RelativePosition place)
		{
            return
                place == RelativePosition.OnTokenStart ||
                place == RelativePosition.OnToken ||
                place == RelativePosition.OnTokenEnd;
        }

		private bool IsNotStopTokenType(int type, out bool isQuoted)
		{
			isQuoted = type == 16;

			return type == 13 || isQuoted || type == 24 || type == 17 || type == 18;
		}

		private bool IsUnreservedKeyword(IToken token,  SqlSyntaxSchema schema)
		{
			return schema.IsKeyword(((ICodeToken) token).Type) && !schema.IsReserved(((ICodeToken) token).Type);
		}

		private void UpdateTokens(IToken token)
		{
			// Narrows the match starting from the previous node; if that lookup yields null, it
			// starts again from the root, so an unmatched token can still begin a new branch.
			if (rootNode != null)
			{
				if (matchingNode != null)
					matchingNode = matchingNode.FindNode(((ICodeToken) token).Type);
				if (matchingNode == null)
					matchingNode = rootNode.FindNode(((ICodeToken) token).Type);
			}
		}
	}
}
