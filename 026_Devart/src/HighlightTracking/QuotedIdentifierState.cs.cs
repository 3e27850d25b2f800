/*
 * Follows the token stream to remember the identifier under the caret, while walking a highlight
 * tree keyed by token type. Each Update first moves the current node to the child matching the
 * token's type, or restarts the match from the root. It then records the token if the caret is on
 * it. GetHighlights gathers the highlights of the matched node and every node below it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using HighlightTree;

namespace HighlightTracking
{
	/// <summary>
	/// Tracks the identifier under the caret and the highlight items matched by the token sequence.
	/// </summary>
	internal class HighlightState : IContextDetectorState
	{
		private const int QuotedIdentifierTokenType = 16;
		private const int SuffixedTokenType = 19;
		private static readonly HashSet<int> IdentifierTokenTypes = new HashSet<int> { 13, 24, 17, 18 };

		SqlSyntaxSchema syntaxSchema;
		HighlightTreeNode rootNode;
		HighlightTreeNode currentNode;
		bool isQuoted;
		IToken lastToken;
		string lastIdentifier;


		public HighlightState(ISyntaxSchema schema, HighlightTreeNode root)
		{
			syntaxSchema = (SqlSyntaxSchema)schema;
			rootNode = root;
		}
		/// <summary>
		/// Last traversed token
		/// </summary>
		public IToken GetLastToken()
		{
			return lastToken;
		}

		/// <summary>
		/// Text of the last traversed identifier
		/// </summary>
		public string Text { get { return lastIdentifier; }  }

		/// <summary>
		/// Is the last traversed identifier quoted
		/// </summary>
		public bool IsQuoted { get { return isQuoted; } }

		/// <summary>
		/// Prepares items to highlight
		/// </summary>
		public IList<HighlightItem> GetHighlights()
		{
			// Stays null unless some node in the matched subtree carries a highlight, so callers
			// get null rather than an empty list.
			IList<HighlightItem> highlightItems = null;
			if (currentNode != null)
				FillHighlightItems(ref highlightItems, currentNode);
            
			if (highlightItems != null)
				return highlightItems;

			return null;
		}

		/// <summary>
		/// Walks the subtree depth first, parent before children, and creates the list only when
		/// the first highlight is found.
		/// </summary>
		private void FillHighlightItems(ref IList<HighlightItem> highlightItems, HighlightTreeNode node)
		{
			if (node.GetHighlight() != null)
			{
				if (highlightItems == null)
				{
					highlightItems = new List<HighlightItem>();
				}
				highlightItems.Add(node.GetHighlight());
			}
			if (node.GetChildren() != null)
			{
				foreach (HighlightTreeNode item in node.GetChildren())
				{
					FillHighlightItems(ref highlightItems, item);
				}
			}
		}

		/// <summary>
		/// Updates state
		/// </summary>
		/// <returns>True if token belongs to this state</returns>
		public bool Update(IToken token, RelativePosition currentPlace, SqlSyntaxSchema schema)
		{
			UpdateCurrentNode(token);
			if (IsPlaceCorrect(currentPlace))
			{
				// IsIdentifier runs first for every token at a caret place, so isQuoted is
				// refreshed each time. A non-null tree node makes any token count, even one that
				// is neither identifier nor keyword.
				if (IsIdentifier(token.Type, out isQuoted) 
					 || IsUnreservedKeyword(token, syntaxSchema) 
					 || currentNode != null)
				{
					lastToken = token;
					lastIdentifier = token.Text;
					return false;
				}
				else if (token.Type == SuffixedTokenType)
				{
					lastToken = token;
					// Drops the final character, so the text "abcd" yields "abc". The text must be
					// non-empty, or Substring throws.
					lastIdentifier = token.Text.Substring(0, token.Text.Length - 1);
					return false;
				}
			}
			else if (currentPlace == RelativePosition.Undefined)
			{
				return false;
			}

			// Reached for tokens before or after the caret, and for tokens at the caret that match
			// none of the checks above.
			return true;
		}

		private void UpdateCurrentNode(IToken token)
		{
			if (rootNode != null)
			{
				// If the current node has no child for this token's type, currentNode becomes
				// null. The next check then retries the same type from the root.
				if (currentNode != null)
					currentNode = currentNode.FindChild(token.Type);

				if (currentNode == null)
					currentNode = rootNode.FindChild(token.Type);
			}
		}


		/// <summary>
		/// Validates position
		/// </summary>
		/// <param name="currentPlace"></param>
		/// <returns></returns>
		private bool IsPlaceCorrect(RelativePosition currentPlace)
		{
			return (currentPlace == RelativePosition.OnTokenStart ||
						currentPlace == RelativePosition.OnToken ||
						currentPlace == RelativePosition.OnTokenEnd);
		}

		private bool IsIdentifier(int tokenType, out bool quoted)
		{
			quoted = tokenType == QuotedIdentifierTokenType;
			return quoted || IdentifierTokenTypes.Contains(tokenType);
		}

		private bool IsUnreservedKeyword(IToken token, SqlSyntaxSchema sqlSchema)
		{
			return sqlSchema.IsKeyword(token.Type) && !sqlSchema.IsReserved(token.Type);
		}

		public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
		{
			
		}
	}
}
