/*
 * Collects the parts of a dotted name as the context detector feeds it tokens one at a time
 * through Update. Each entry pairs a token with the accessor that follows it. Dots are never
 * stored; instead they set the modifier on the entry before them, and a dot with no name before it
 * adds an EmptyToken placeholder. Subclasses decide through StartCheck whether a token resets or
 * ends the sequence, and through CanAddToken which tokens count as name parts. UpdateFilter tracks
 * whether the caret word was added, so that word can act as a filter instead of a finished part.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
	public abstract class ComplexIdentifierStateBase : IContextDetectorState
	{
		protected SqlSyntaxSchema syntaxSchema;
		/// <summary>
		/// Modifier of the previous token; anything other than None means a dot was just seen and a
		/// name part is expected next.
		/// </summary>
		protected MemberModifier lastMemberAccess = MemberModifier.None;
		private bool filterExists;

		/// <summary>
		/// New entries start with MemberModifier.None, and the entry's Item2 is overwritten when a
		/// dot arrives after it.
		/// </summary>
		private readonly List<Tuple<IToken, MemberModifier>> tokens = new List<Tuple<IToken, MemberModifier>>();

		public ComplexIdentifierStateBase(SqlSyntaxSchema syntaxSchema)
		{
			this.syntaxSchema = syntaxSchema;
		}

		public IList<Tuple<IToken, MemberModifier>> Tokens
		{
			get { return tokens; }
		}

		public IToken LastToken
		{
			get { return tokens.Count <= 0 ? null : tokens[tokens.Count - 1].Item1; }
		}

		public virtual bool IsFilterExists
		{
			get { return filterExists; }
		}

		public bool WaitForIdentifier
		{
			get { return lastMemberAccess != MemberModifier.None; }
		}

		internal bool CanBeContinuedAfterArguments
		{
			get { return lastMemberAccess == MemberModifier.None; }
		}

		/// <summary>
		/// True only when the whole identifier is a single numeric token.
		/// </summary>
		internal bool IdentifierIsNumber
		{
			get
			{
				if (tokens.Count != 1)
					return false;

				return TokenInfo.IsNumber(tokens[0].Item1.Type);
			}
		}

		protected virtual MemberModifier MemberAccess(IToken token)
		{
			return syntaxSchema.IsDot(token.Type) ? MemberModifier.Normal : MemberModifier.None;
		}

		protected abstract bool StartCheck(bool isMemberAccess, IToken currentToken, RelativePosition currentPlace);

		/// <summary>
		/// Returns true to ask for more tokens and false once this state is finished: either
		/// StartCheck rejected the token, or the base UpdateFilter reported that the caret token
		/// has been handled.
		/// </summary>
		public bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
		{
			// Comments are passed over, with more tokens requested, unless the caret is on them,
			// or at their end when their type is not 10.
			if (TokenInfo.IsComment(currentToken.Type))
				if (currentPlace != RelativePosition.OnToken
					&& (currentPlace != RelativePosition.OnTokenEnd || currentToken.Type == 10))
					return true;

			var tokenAccess = MemberAccess(currentToken);
			if (!StartCheck(tokenAccess != MemberModifier.None, currentToken, currentPlace))
				return false;

			bool wordAdded = false;
			if (tokenAccess != MemberModifier.None)
			{
				if (tokens.Count > 0)
				{
					int index = tokens.Count - 1;
					// For a dot after a completed call, as in f()., the accessor is recorded on f
					// rather than on the call marker.
					if (Tokens[tokens.Count - 1].Item1 is FunctionCallOperatorToken && tokens.Count > 1)
						index = tokens.Count - 2;
					tokens[index] = new Tuple<IToken, MemberModifier>(tokens[index].Item1, tokenAccess);
				}

				// Two dots in a row, as in a..b, give the entries a, an empty placeholder, and b,
				// so the missing part keeps its slot.
				if (lastMemberAccess != MemberModifier.None || IsIdentifierSkipped(currentToken))
					tokens.Add(new Tuple<IToken, MemberModifier>(new EmptyToken(currentToken.Start), lastMemberAccess));
			}
			else
			{
				wordAdded = AddNextWord(currentToken, currentPlace);
				// A token at or just after the caret that cannot be a name part discards the
				// collected parts, so no identifier is reported there.
				if (!wordAdded && (currentPlace == RelativePosition.OnToken 
					|| currentPlace == RelativePosition.OnTokenEnd 
					|| currentPlace == RelativePosition.AfterToken))
						tokens.Clear();
			}

			bool valueUpdated = UpdateFilter(wordAdded, currentPlace);
			// Saved only after UpdateFilter so the next call can tell whether this token was a
			// dot.
			lastMemberAccess = tokenAccess;

			return !valueUpdated;
		}

		public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
		{
		}

		protected virtual bool ResetTokensCondition(bool isMemberAccess, IToken currentToken)
		{
			// A word that follows another word with no dot between them starts a new identifier.
			// Call markers are excluded from this.
			return !isMemberAccess && (lastMemberAccess == MemberModifier.None && !(currentToken is FunctionCallOperatorToken));
		}

		protected virtual bool CanAddToken(IToken token, RelativePosition tokenPosition)
		{
			// A call marker that is not at OnTokenEnd is accepted outright. Every other token must
			// be one of the listed token types, a keyword, a number or a user variable.
			return !(token is FunctionCallOperatorToken) || tokenPosition == RelativePosition.OnTokenEnd
				? (token.Type == 13 || token.Type == 24 || token.Type == 41 || syntaxSchema.IsKeyword(token.Type) || token.Type == 18 ||
				  token.Type == 17 || TokenInfo.IsNumber(token.Type) || token.Type == 19 || syntaxSchema.IsUserVariable(token.Text))
				: true;
		}

		/// <summary>
		/// Returns true only when the caret is on the token or at its end. This makes Update return
		/// false, so the state stops at the caret word.
		/// </summary>
		protected virtual bool UpdateFilter(bool wordAdded, RelativePosition caretPosition)
		{
			bool valueUpdated = false;
			if (caretPosition == RelativePosition.OnToken || caretPosition == RelativePosition.OnTokenEnd)
			{
				filterExists = wordAdded;
				valueUpdated = true;
			}
			return valueUpdated;
		}

		private bool AddNextWord(IToken token, RelativePosition tokenPosition)
		{
			bool result = CanAddToken(token, tokenPosition);
			if (result)
				tokens.Add(new Tuple<IToken, MemberModifier>(token, MemberModifier.None));

			return result;
		}

		/// <summary>
		/// True when a dot has no name directly before it: the list is empty, or the last part does
		/// not touch the dot and is a reserved word. In that case the reserved word is removed from
		/// the list.
		/// </summary>
		private bool IsIdentifierSkipped(IToken memberAccessOperator)
		{
			var count = tokens.Count;
			if (count == 0)
				return true;
			IToken last = tokens[count - 1].Item1;
			if (last.End == memberAccessOperator.Start)
				return false;

			bool result = syntaxSchema.IsReserved(last.Type);
			if (result)
				tokens.RemoveAt(count - 1);

			return result;
		}
	}
}
