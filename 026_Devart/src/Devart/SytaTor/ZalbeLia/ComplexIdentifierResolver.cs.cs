using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService.Lexer;
using PositionTokens;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Used to support selection with filter if such identifier is selected
	/// </summary>
	public class ComplexIdentifierState : ComplexIdentifierStateBase
	{
		/// <summary>
		/// Token kind passed to GetIsSignifier, so a token rejected by the base rules is still
		/// accepted when the schema marks its text as a signifier of this kind.
		/// </summary>
		private const int SignifierKind = 27;

		/// <summary>
		/// When true, an asterisk whose caret position is OnTokenEnd is also accepted as part of
		/// the identifier.
		/// </summary>
		private bool asteriskAllowed;

		public ComplexIdentifierState(SqlSyntaxSchema syntaxSchema) : this(syntaxSchema, false) {}

		public ComplexIdentifierState(SqlSyntaxSchema syntaxSchema, bool asteriskAllowed) : base(syntaxSchema)
		{
			this.asteriskAllowed = asteriskAllowed;
		}

		/// <summary>
		/// Clears collected tokens when a new non-dot word starts a fresh identifier, and stops
		/// processing when the caret is undefined, at a token start or at EOF.
		/// </summary>
		protected override bool StartCheck(bool isMemberAccess, IToken currentToken, RelativePosition currentPlace)
		{
			if (ResetTokensCondition(isMemberAccess, currentToken))
				Tokens.Clear();

			if (currentPlace == RelativePosition.Undefined || currentPlace == RelativePosition.OnTokenStart || currentToken.IsEof)
			{
				// A dangling trailing dot keeps the tokens so the next identifier part can attach;
				// without a pending dot the state is dropped.
				if (lastMemberAccess == MemberModifier.Public)
					Tokens.Clear();
				return false;
			}

			return true;
		}

		protected override bool CanAddToken(IToken token, RelativePosition tokenPosition)
		{
			// Order matters: the base rules and the asterisk case are tried before falling back to
			// the signifier lookup.
			if (!base.CanAddToken(token, tokenPosition) && 
				! (asteriskAllowed && tokenPosition == RelativePosition.OnTokenEnd && syntaxSchema.IsAsterisk(token)))
				return syntaxSchema.GetIsSignifier(token.Text, SignifierKind);

			return true;
		}

	}

	/// <summary>
	/// Base class for analyzers that builds a list of tokens divided into complex identifiers.
	/// </summary>
	public abstract class ComplexIdentifierStateBase : IContextDetectorState
	{
		private const int LineCommentTokenType = 10;
		/// <summary>
		/// Token types treated like identifier words besides keywords, numbers and user variables.
		/// </summary>
		private static readonly HashSet<int> IdentifierLikeTokenTypes = new HashSet<int> { 13, 24, 40, 18, 17, 19 };

		protected SqlSyntaxSchema syntaxSchema;
		/// <summary>
		/// Each entry pairs a name part with the member access that follows it; Protected marks a
		/// part followed by a dot.
		/// </summary>
		private List<Tuple<IToken, MemberModifier>> tokens = new List<Tuple<IToken, MemberModifier>>();

		/// <summary>
		/// Last touched token is dot (member access). Used to start identifier resolving.
		/// </summary>
		protected MemberModifier lastMemberAccess;

		bool isFilterExists;

		protected abstract bool StartCheck(bool isMemberAccess, IToken currentToken, RelativePosition currentPlace);

		public ComplexIdentifierStateBase(SqlSyntaxSchema syntaxSchema)
		{
			this.syntaxSchema = syntaxSchema;
		}

		/// <summary>
		/// Sequential complex identifier. Output.
		/// </summary>
		public IList<Tuple<IToken, MemberModifier>> Tokens { get { return tokens; } }

		/// <summary>
		/// Last token of the complex identifier
		/// </summary>
		public IToken LastToken { get { return tokens.Count > 0 ? tokens[tokens.Count - 1].Item1 : null; } }

		public virtual bool IsFilterExists { get { return isFilterExists; } }


		public bool WaitForIdentifier
		{
			get { return lastMemberAccess != MemberModifier.Public; }
		}

		internal bool HasNoMemberAccess()
		{
			return lastMemberAccess == MemberModifier.Public;
		}

		internal bool IsSingleNumber()
		{
			return tokens.Count == 1 && TokenInfo.IsNumber(tokens[0].Item1.Type);
		}

		/// <summary>
		/// Updates the tokens with the current token.
		/// Also updates IsFilterExists state
		/// </summary>
		/// <param name="currentToken">Current token</param>
		public bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
		{
			// Comments are skipped unless the caret is inside them, or at the end of a block
			// comment; a line comment at its end is still skipped because its text runs to the
			// line end.
			if (TokenInfo.IsComment(currentToken.Type) && currentPlace != RelativePosition.OnToken && (currentPlace != RelativePosition.OnTokenEnd || currentToken.Type == LineCommentTokenType))
				return true;

			MemberModifier currentMemberAccess = MemberAccess(currentToken);
			if (!StartCheck(currentMemberAccess != MemberModifier.Public, currentToken, currentPlace))
				return false;

			bool wordAdded = false;
			if (currentMemberAccess != MemberModifier.Public)
			{
				if (tokens.Count > 0)
				{
					// After brackets (functions or arrays)
					int idx = tokens.Count - 1;
					// When the last entry is a synthetic "()", the dot belongs to the function
					// name before it, so that entry gets the modifier instead.
					if (Tokens[idx].Item1 is FunctionCallOperatorToken && tokens.Count > 1)
						idx = tokens.Count - 2;
					// modify the last value
					tokens[idx] = new Tuple<IToken, MemberModifier>(tokens[idx].Item1, currentMemberAccess);
				}
				// A dot after a dot, or a dot with nothing usable before it, inserts an empty
				// positional token so the missing part still has a place; e.g. "a..b" yields a,
				// empty, b.
				if (lastMemberAccess != MemberModifier.Public || RemoveLastToken(currentToken))
					tokens.Add(new Tuple<IToken,MemberModifier>(new PositionalToken(currentToken.Start), lastMemberAccess));
			}
			else
			{
				wordAdded = AddToken(currentToken, currentPlace);
				if (! wordAdded)
					if (currentPlace == RelativePosition.OnToken || currentPlace == RelativePosition.OnTokenEnd || currentPlace == RelativePosition.AfterToken)
						tokens.Clear();	// e.g. "select over (" - have to clear the state
			}

			// Returning false tells the caller this state is finished once the caret token has
			// been seen.
			bool wordFinishesState = UpdateFilter(wordAdded, currentPlace);
			lastMemberAccess = currentMemberAccess;
			return !wordFinishesState;
		}

		public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
		{
		}

		/// <summary>
		/// Checks if it needs to clear list of tokens.
		/// </summary>
		/// <param name="isMemberAccess"></param>
		/// <param name="currentToken"></param>
		protected virtual bool ResetTokensCondition(bool isMemberAccess, IToken currentToken)
		{
			// Only a plain word that neither follows a dot nor is a synthetic "()" starts a new
			// identifier.
			return (!isMemberAccess && lastMemberAccess == MemberModifier.Public && !(currentToken is FunctionCallOperatorToken));
		}

		protected virtual bool CanAddToken(IToken token, RelativePosition tokenPosition)
		{
			// A synthetic "()" joins the identifier unless its position is OnTokenEnd.
			if (token is FunctionCallOperatorToken
				&& tokenPosition != RelativePosition.OnTokenEnd)
				return true;

			if (IdentifierLikeTokenTypes.Contains(token.Type)
				|| syntaxSchema.IsKeyword(token.Type)
				|| TokenInfo.IsNumber(token.Type))
				return true;

			return syntaxSchema.IsUserVariable(token.Text);
		}

		/// <summary>
		/// Updates exist of filter.
		/// </summary>
		protected virtual bool UpdateFilter(bool wordAdded, RelativePosition caretPosition)
		{

			// Cursor at the end of the token and can check if this token is used as filter
			if (caretPosition == RelativePosition.OnToken || caretPosition == RelativePosition.OnTokenEnd)
			{
				isFilterExists = wordAdded;
				return true;
			}
			return false;
		}

		private bool AddToken(IToken token, RelativePosition tokenPosition)
		{
			bool res = CanAddToken(token, tokenPosition);
			if (res)
				tokens.Add(new Tuple<IToken, MemberModifier>(token, MemberModifier.Public));
			return res;
		}

		bool RemoveLastToken(IToken id)
		{
			// "Out of tokens" case - would be set when no one token was added and it's the first in the tokens list
			int cnt = tokens.Count;
			// With no tokens yet, the dot is the first part and needs a positional placeholder.
			if (cnt == 0)
				return true;

			IToken last = tokens[cnt - 1].Item1;
			// A token ending exactly where the dot starts is attached to it, so it stays and no
			// placeholder is added.
			if (last.End == id.Start)
				return false;

			var wasReserved = syntaxSchema.IsReserved(last.Type);
			// A reserved word separated from the dot cannot be a name part; it is dropped and
			// replaced by a placeholder.
			if (wasReserved)
				tokens.RemoveAt(cnt - 1);
			return wasReserved;
		}

		protected virtual MemberModifier MemberAccess(IToken token)
		{
			if (syntaxSchema.IsDot(token.Type))
				return MemberModifier.Protected;
			return MemberModifier.Public;
		}
	}
}
