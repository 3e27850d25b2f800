/*
 * Finds the word under the caret while walking a tree of highlight nodes keyed by token type. Each
 * token advances currentNode from the previous node, falling back to the root, so a token run that
 * matches a path leaves currentNode on its last node. When the caret is on a token that is a word,
 * a non-reserved keyword, or lies on a matched node, that token and its text are kept and Update
 * returns false. The highlight items of the matched node and its descendants can then be
 * collected.
 */
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.LanguageService;
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;

namespace ysxA
{
	internal class CaretWordState : IContextDetectorState
	{
		private SqlSyntaxSchema syntaxSchema;
		private OsQn highlightRoot;
		private OsQn currentNode;
		private bool isQuoted;
		private IToken token;
		private string text;

		public CaretWordState(ISyntaxSchema syntaxSchema, OsQn highlightRoot)
		{
			this.syntaxSchema = (SqlSyntaxSchema)syntaxSchema;
			this.highlightRoot = highlightRoot;
		}

		public IToken GetToken()
		{
			return this.token;
		}

		private void SetToken(IToken token)
		{
			this.token = token;
		}

		public string Text
		{
			get
			{
				return this.text;
			}
			private set
			{
				this.text = value;
			}
		}

		public bool IsQuoted
		{
			get
			{
				return this.isQuoted;
			}
		}

		public IList<HighlightItem> GetHighlightItems()
		{
			// Returns null rather than an empty list when nothing matched or no node has items.
			List<HighlightItem> list = null;
			if (this.currentNode != null)
			{
				this.CollectHighlightItems(ref list, this.currentNode);
			}
			return list;
		}

		/// <summary>
		/// Depth-first walk; the list is created only when the first node with items is found.
		/// </summary>
		private void CollectHighlightItems(ref List<HighlightItem> items, OsQn node)
		{
			if (node.bssO().Count > 0)
			{
				if (items == null)
				{
					items = new List<HighlightItem>();
				}
				items.AddRange(node.bssO());
			}
			if (node.Dssc() != null)
			{
				foreach (OsQn item in node.Dssc())
				{
					this.CollectHighlightItems(ref items, item);
				}
			}
		}

		public bool Update(IToken token, RelativePosition position, System.Drawing.Point point)
		{
			this.AdvanceNode(token);
			if (this.IsOnToken(position))
			{
				if (this.IsWord(((ICodeToken)token).Type, out this.isQuoted) || this.IsNonReservedKeyword(token, this.syntaxSchema) || this.currentNode != null)
				{
					this.SetToken(token);
					this.Text = ((ICodeToken)token).Text;
					return false;
				}
				// A type 22 token is kept with its last character cut off, so a text of length 5
				// yields its first 4 characters.
				if (((ICodeToken)token).Type == 22)
				{
					this.SetToken(token);
					this.Text = ((ICodeToken)token).Text.Substring(0, ((ICodeToken)token).Text.Length - 1);
					return false;
				}
			}
			else if (position == RelativePosition.BeforeToken)
			{
				// The caret lies before this token, so the search stops with no word found.
				return false;
			}
			return true;
		}

		public void UpdateOnWhitespace(IToken token, RelativePosition position)
		{
		}

		private bool IsOnToken(RelativePosition position)
		{
			return position == RelativePosition.OnTokenStart || position == RelativePosition.OnToken || position == RelativePosition.OnTokenEnd;
		}

		private bool IsWord(int type, out bool quoted)
		{
			quoted = false;
			if (type != 15)
			{
				// quoted becomes true only for type 18; types 15, 20, 21 and 27 also count as
				// words.
				if (!(quoted = (type == 18)) && type != 27 && type != 20)
				{
					return type == 21;
				}
			}
			return true;
		}

		private bool IsNonReservedKeyword(IToken token, SqlSyntaxSchema schema)
		{
			return schema.IsKeyword(((ICodeToken)token).Type) && !schema.IsReserved(((ICodeToken)token).Type);
		}

		private void AdvanceNode(IToken token)
		{
			if (this.highlightRoot != null)
			{
				if (this.currentNode != null)
				{
					this.currentNode = this.currentNode.zsQ7(((ICodeToken)token).Type);
				}
				if (this.currentNode == null)
				{
					this.currentNode = this.highlightRoot.zsQ7(((ICodeToken)token).Type);
				}
			}
		}
	}
}
