/*
 * Base state that builds the identifier parts before the caret, such as schema.table.column, as
 * pairs of a token and the member-access modifier after it. Update is fed tokens in order. A dot
 * stamps its modifier on the previous part and may add an EmptyToken placeholder, and other tokens
 * are appended if CanAddToken accepts them. Subclasses decide in StartCheck when collection stops.
 * lastMemberAccess carries the previous token's modifier between calls and drives both the reset
 * rule and WaitForIdentifier.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ysxA;
using Devart.SytaTor.ZalbeLia.Core;

namespace Devart.SytaTor.ZalbeLia
{
	public abstract class ComplexIdentifierStateBase : IContextDetectorState
	{
		protected abstract bool StartCheck(bool isMemberAccess, IToken currentToken, RelativePosition currentPlace);
		protected SqlSyntaxSchema syntaxSchema;

		private List<Tuple<IToken, MemberModifier>> tokens = new List<Tuple<IToken, MemberModifier>>();

		private bool filterExists;

		protected MemberModifier lastMemberAccess;

		public IList<Tuple<IToken, MemberModifier>> Tokens
		{
			get
			{
				return this.tokens;
			}
		}

		public IToken LastToken
		{
			get
			{
				if (this.tokens.Count <= 0)
				{
					return null;
				}
				return this.tokens[this.tokens.Count - 1].Item1;
			}
		}

		public virtual bool IsFilterExists
		{
			get
			{
				return this.filterExists;
			}
		}

		public bool WaitForIdentifier
		{
			get
			{
				return this.lastMemberAccess != 0;
			}
		}

		public ComplexIdentifierStateBase(SqlSyntaxSchema syntaxSchema)
		{
			this.syntaxSchema = syntaxSchema;
		}

		internal bool HasNoMemberAccess()
		{
			return this.lastMemberAccess == 0;
		}

		internal bool IsSingleNumber()
		{
			return this.tokens.Count == 1 && TokenInfo.IsNumber(this.tokens[0].Item1.Type);
		}

		protected virtual MemberModifier MemberAccess(IToken token)
		{
			if (!this.syntaxSchema.IsDot(token.Type))
			{
				return 0;
			}
			return MemberModifier.Dot;
		}

		public bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
		{
			// Comments are passed over and return true to continue. The exceptions are a caret
			// inside the comment, or a caret at the end of one whose type is not 11.
			if (TokenInfo.IsComment(currentToken.Type) && currentPlace != RelativePosition.OnToken && (currentPlace != RelativePosition.OnTokenEnd || currentToken.Type == 11))
			{
				return true;
			}
			MemberModifier memberAccess = this.MemberAccess(currentToken);
			if (!this.StartCheck(memberAccess != 0, currentToken, currentPlace))
			{
				return false;
			}
			bool wordAdded = false;
			if (memberAccess != 0)
			{
				if (this.tokens.Count > 0)
				{
					// A trailing function-call marker is not a name part, so the dot is recorded
					// on the token before it: with parts [f, ()], a following "." marks f.
					int num = this.tokens.Count - 1;
					if (this.Tokens[num].Item1 is FunctionCallOperatorToken && this.tokens.Count > 1)
					{
						num = this.tokens.Count - 2;
					}
					this.tokens[num] = new Tuple<IToken, MemberModifier>(this.tokens[num].Item1, memberAccess);
				}
				// A placeholder stands for the missing name after a dot. It is added when the
				// previous token was also a dot (a..b), when nothing is collected yet, or when
				// ShouldAddEmptyToken drops a preceding reserved word.
				if (this.lastMemberAccess != 0 || this.ShouldAddEmptyToken(currentToken))
				{
					this.tokens.Add(new Tuple<IToken, MemberModifier>(new EmptyToken(currentToken.Start), memberAccess));
				}
			}
			else
			{
				wordAdded = this.TryAddToken(currentToken, currentPlace);
				// A token that cannot be part of a name breaks the chain when the caret is on it
				// or past it.
				if (!wordAdded && (currentPlace == RelativePosition.OnToken || currentPlace == RelativePosition.OnTokenEnd || currentPlace == RelativePosition.AfterToken))
				{
					this.tokens.Clear();
				}
			}
			// UpdateFilter returns true once the caret is on or at the end of the token, which
			// makes Update return false and stops the feed.
			bool flag = UpdateFilter(wordAdded, currentPlace);
			this.lastMemberAccess = memberAccess;
			return !flag;
		}

		public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
		{
		}

		protected virtual bool ResetTokensCondition(bool isMemberAccess, IToken currentToken)
		{
			// Parts are kept while a dot is read or just followed. Otherwise every new token
			// resets them, except a function-call marker, which extends the previous name.
			if (isMemberAccess || this.lastMemberAccess != 0)
			{
				return false;
			}
			return this.lastMemberAccess != 0 || !(currentToken is FunctionCallOperatorToken);
		}

		protected virtual bool CanAddToken(IToken token, RelativePosition tokenPosition)
		{
			// A function-call marker is accepted outright unless the caret is at its end; there it
			// goes through the type check like any other token.
			if (!(token is FunctionCallOperatorToken) || tokenPosition == RelativePosition.OnTokenEnd)
			{
				int type = token.Type;
				// Keywords, numbers and the listed token types are accepted. Any other token is
				// accepted only when the schema treats its text as a user variable.
				if (type != 15 && type != 27 && type != 44 && !this.syntaxSchema.IsKeyword(type) && type != 21 && type != 20 && !TokenInfo.IsNumber(type) && type != 22)
				{
					return this.syntaxSchema.IsUserVariable(token.Text);
				}
			}
			return true;
		}

		protected virtual bool UpdateFilter(bool wordAdded, RelativePosition caretPosition)
		{
			bool result = false;
			if (caretPosition == RelativePosition.OnToken || caretPosition == RelativePosition.OnTokenEnd)
			{
				this.filterExists = wordAdded;
				result = true;
			}
			return result;
		}

		private bool TryAddToken(IToken token, RelativePosition position)
		{
			bool flag = this.CanAddToken(token, position);
			if (flag)
			{
				this.tokens.Add(new Tuple<IToken, MemberModifier>(token, 0));
			}
			return flag;
		}

		private bool ShouldAddEmptyToken(IToken token)
		{
			int count = this.tokens.Count;
			if (count == 0)
			{
				return true;
			}
			IToken item = this.tokens[count - 1].Item1;
			// No placeholder is needed when the dot directly touches the previous part.
			if (item.End == token.Start)
			{
				return false;
			}
			// When whitespace separates them and the previous part is a reserved word, that word
			// is dropped and the placeholder takes its place, as in "FROM .x".
			bool flag = this.syntaxSchema.IsReserved(item.Type);
			if (flag)
			{
				this.tokens.RemoveAt(count - 1);
			}
			return flag;
		}
	}
}
