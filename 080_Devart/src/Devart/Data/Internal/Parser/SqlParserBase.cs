/*
 * Base class for the SQL parsers: it holds the token stream as an AbstractSqlLexer and offers
 * span, position and text helpers keyed by lookahead offset. MatchTokenIn and Recover both consult
 * a sorted list of excluded token types. A stack of scope frames records token ranges. OpenScope
 * or PushScope starts a frame at the stream mark, SetScopeEnd or CloseScope fixes its end and
 * collects its tokens, and GetScopedText or GetScopedSpan then read the frame and may pop it, so
 * calls must come in that order. Parse resets state and calls ParseScript until the stream is
 * exhausted, and GetSqlNode reads the builder's result.
 */
using ResourceMessages = Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages;

namespace Devart.Data.Internal.Parser
{
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using Devart.Data.Expressions;

	internal abstract partial class SqlParserBase : Antlr.Runtime.TreeRewriteAdapter
	{
		protected const int TokenBufferSize = 400;

		protected CharTable Lexicon;
		protected AbstractSqlLexer TokenStream;
		protected int Position;

		private Stack<NestingFrame> watchers;
		private int m_saveStream;
		private int m_saveState;

		protected ParseFlag LookaheadSet;
		protected bool SuppressErrors;
		protected int TokenCount;

		#region Static

		public static string Join(string separator, params object[] values)
		{
			return JoinValues(separator, (IEnumerable)values);
		}

		/// <summary>
		/// Returns null for a null sequence and skips null items. A token contributes its Text even
		/// when empty, while any other object counts only if its ToString is non-empty: a token
		/// "a", null, "" and 5 joined with "," give "a,5".
		/// </summary>
		public static string JoinValues(string separator, IEnumerable values)
		{
			if (values == null)
				return null;

			List<string> lst = new List<string>();
			foreach (object obj in values)
			{
				if (obj != null)
				{
					Antlr.Runtime.IToken token = obj as Antlr.Runtime.IToken;
					if (token != null)
						lst.Add(token.Text);
					else if (obj.ToString() != string.Empty)
						lst.Add(obj.ToString());
				}
			}
			return string.Join(separator, lst.ToArray());
		}

		/// <summary>
		/// An SqlToken contributes its token range, a TokenSpan contributes itself, and anything
		/// else is ignored. The result starts where the first found span starts and stops where the
		/// last one stops; it is null when none is found.
		/// </summary>
		public static TokenSpan MergeSpans(params object[] locations)
		{
			TokenSpan res = null;
			foreach (object o in locations)
			{
				SqlToken node = o as SqlToken;
				TokenSpan loc = (node != null) ? node.GetTokenRange() : o as TokenSpan;

				if (loc != null)
				{
					if (res != null)
						res = res.WithStopOf(loc);
					else
						res = loc;
				}
			}
			return res;
		}
		#endregion

		protected ParseLogger Cache = new ParseLogger();
		private List<int> Excluded = new List<int>();
		protected Stack<int> NestingLevels = new Stack<int>();
		protected SqlParserActions Builder = new SqlParserActions();

		/// <summary>
		/// Throws InvalidCastException unless the stream is an AbstractSqlLexer.
		/// InitializeLookupTables runs an override before the derived constructor body has
		/// executed.
		/// </summary>
		public SqlParserBase(Antlr.Runtime.ITokenStream input)
			: base(input)
		{
			TokenStream = (AbstractSqlLexer)input;
			InitializeLookupTables();
		}

		public SqlNode GetSqlNode()
		{
			return Builder.GetResult();
		}

		/// <summary>
		/// When Builder is null this yields default(T); otherwise the builder's result is cast, so
		/// a mismatched type throws.
		/// </summary>
		public T Evaluate<T>(eMethodCallback func, params object[] args)
		{
			if (Builder != null)
				return (T)Builder.Execute(func, args);
			return default(T);
		}

		public void Execute(eMethodCallback func, params object[] args)
		{
			Evaluate<object>(func, args);
		}

		protected TokenSpan GetSpan(int lt)
		{
			return GetSpan(TokenStream.LT(lt));
		}

		/// <summary>
		/// A null token gives a zero span. A token with index -1 gives an empty span at the lexer's
		/// current position. Any other token must be an SqlToken.
		/// </summary>
		protected TokenSpan GetSpan(Antlr.Runtime.IToken token)
		{
			TokenSpan res = null;
			if (token == null)
				res = new TokenSpan(0, 0, 0, 0);
			else if (token.TokenIndex == -1)
				res = new TokenSpan(TokenStream.CurrentPosition, TokenStream.CurrentPosition);
			else
				res = ((SqlToken)token).GetTokenRange();
			return res;
		}

		protected TextPosition GetStartPosition(int t)
		{
			return GetStartPosition(TokenStream.LT(t));
		}

		/// <summary>
		/// TextPosition.Empty is returned only for a negative offset with no token there.
		/// </summary>
		protected TextPosition GetEndPosition(int t)
		{
			Antlr.Runtime.IToken token = TokenStream.LT(t);
			if (token == null && t < 0)
				return TextPosition.Empty;
			return GetEndPosition(TokenStream.LT(t));
		}

		protected TextPosition GetStartPosition(Antlr.Runtime.IToken token)
		{
			if (token.TokenIndex == -1)
				return TokenStream.CurrentPosition;
			return ((SqlToken)token).GetTokenRange().GetStart();
		}

		protected TextPosition GetEndPosition(Antlr.Runtime.IToken token)
		{
			if (token.TokenIndex == -1)
				return TokenStream.CurrentPosition;
			return ((SqlToken)token).GetTokenRange().GetStop();
		}

		protected string GetText(Antlr.Runtime.IToken token)
		{
			SqlToken tn = token as SqlToken;
			if (tn == null)
				return string.Empty;
			return tn.Text;
		}

		protected string GetText(int t)
		{
			return GetText(TokenStream.LT(t));
		}

		/// <summary>
		/// BinarySearch relies on Excluded being sorted, which ToggleIgnoredTokens maintains.
		/// int.MinValue is the no-match result.
		/// </summary>
		protected int MatchTokenIn(int index, int[] bitSet)
		{
			int LA = TokenStream.LA(index);
			if (Excluded.BinarySearch(LA) < 0 && Lexicon.IsExcludedToken(LA, bitSet))
				return LA;
			return int.MinValue;
		}

		/// <summary>
		/// When the token at index is neither excluded nor missing from tokenSet and matchSet is
		/// non-empty, the result is matchSet[0], or the mapped canonical 36 if matchSet has several
		/// entries and the following token fails IsCharG. In every other case the raw lookahead
		/// type is returned.
		/// </summary>
		protected int MatchTokenIn(int index, int[] tokenSet, int[] matchSet)
		{
			int LA = TokenStream.LA(index);
			if (Excluded.BinarySearch(LA) < 0 && matchSet.Length > 0 && Lexicon.IsExcludedToken(LA, tokenSet))
			{
				if (matchSet.Length > 1
					&& !Lexicon.IsCharG(TokenStream.LA(index + 1))
				)
					return Lexicon.MapFromCanonical(36);
				return matchSet[0];
			}
			return LA;
		}

		public override void Recover(Antlr.Runtime.IIntStream input, int type, Antlr.Runtime.TokenBitSet follow) {
			TokenStream.LT(1);
			// The expected type is remapped against the excluded list before the base recovery
			// sees it.
			type = TokenStream.MatchKind(type, Excluded);
			base.Recover(input, type, follow);
		}

		/// <summary>
		/// Adding re-sorts the list so the searches in MatchTokenIn stay valid. Remove drops one
		/// occurrence, so a type added twice stays excluded until removed twice. Passing false with
		/// no types clears the whole list.
		/// </summary>
		protected void ToggleIgnoredTokens(bool include, params int[] tTypes) {
			if (include) {
				Excluded.AddRange(tTypes);
				Excluded.Sort();
			} else {
				if (Excluded != null) {
					if (tTypes.Length > 0) {
						foreach (int tType in tTypes)
							Excluded.Remove(tType);
					} else
						Excluded.Clear();
				}
			}
		}

		protected void Advance() {
			TokenStream.Consume();
		}

		protected bool IsNextTokenNotIn(params int[] tTypes) {
			// True only when backtracking is exactly one level deeper than the top recorded
			// nesting level and the previous token LA(-1) is not among tTypes.
			if (NestingLevels != null && NestingLevels.Count > 0 && BacktrackingLevel - NestingLevels.Peek() == 1)
				return Array.IndexOf(tTypes, TokenStream.LA(-1)) < 0;
			return false;
		}

		/// <summary>
		/// Errors arrive as exceptions, so the result is always true. Each ParseScript call must
		/// consume input for this loop to end.
		/// </summary>
		public bool Parse(bool incompleteStatement) {
			Reset(incompleteStatement);
			while (!TokenStream.IsExhausted)
				ParseScript();
			return true;
		}

		protected virtual object ParseScript() {
			return null;
		}

		protected virtual void InitializeLookupTables() {

		}

		protected virtual void Reset(bool incompleteStatement) {
			if (TokenStream != null)
				TokenStream.SetReplayMode(incompleteStatement);
			NestingLevels.Clear();
			// A fresh builder means GetSqlNode no longer returns the previous parse's result.
			Builder = new SqlParserActions();
			base.Reset();
		}

		/// <summary>
		/// With tail, the result is the source text covered by GetScopedSpan, which may pop the
		/// frame. Without tail, it is the top frame's token texts concatenated; the result is null
		/// if SetScopeEnd never filled Items.
		/// </summary>
		protected string GetScopedText(bool excludeDelimiter, bool tail) {
			string res = string.Empty;
			if (tail) {
				TokenSpan loc = this.GetScopedSpan(excludeDelimiter);
				if (loc != null)
					res = TokenStream.GetTextBetween(loc.GetStart(), loc.GetStop());
			} else {
				if (watchers != null && watchers.Count > 0) {
					NestingFrame wt = watchers.Peek();
					res = JoinValues(string.Empty, wt.Items);
					if (excludeDelimiter)
						watchers.Pop();
				}
			}
			return res;
		}

		protected TokenSpan GetScopedSpan(bool excludeDelimiter) {
			TokenSpan res = null;
			if (watchers != null && watchers.Count > 0) {
				// After a failure no span is built and the frame is always popped.
				if (Failed)
					excludeDelimiter = true;
				else {
					NestingFrame wt = watchers.Peek();
					if (wt.Items != null && wt.Items.Count > 0) {
						// A reversed frame begins at the stop of its first token.
						res = new TokenSpan(
								!wt.IsReversed ? wt.Items[0].GetTokenRange().GetStart() : wt.Items[0].GetTokenRange().GetStop(),
								wt.Items[wt.Items.Count - 1].GetTokenRange().GetStop()
							);
					}
				}

				if (excludeDelimiter)
					watchers.Pop();
			}
			return res;
		}

		protected void PushScope() {
			OpenScope(false);
		}

		/// <summary>
		/// With endif the frame starts one token before the mark, unless the mark is zero, and is
		/// flagged reversed. For example, mark 5 gives Index 4.
		/// </summary>
		protected void OpenScope(bool endif) {
			if (watchers == null)
				watchers = new Stack<NestingFrame>();
			NestingFrame wt = new NestingFrame(TokenStream.Mark(), endif);
			if (wt.Index > 0) {
				if (endif)
					wt.Index--;
			}
			watchers.Push(wt);
		}

		protected void CloseScope() {
			SetScopeEnd(true);
		}

		/// <summary>
		/// Only the first call per frame takes effect, since End starts at -1, and nothing happens
		/// while Failed. An exhausted stream forces the offset to -1, and at mark 0 the offset is
		/// clamped to 0. Example: Index 3, mark 7, offset -1 gives End 6 and tokens 3..6.
		/// </summary>
		protected void SetScopeEnd(int increment) {
			if (watchers != null && watchers.Count > 0) {
				NestingFrame wt = watchers.Peek();
				if (Failed || wt.End >= 0)
					return;
				wt.End = TokenStream.Mark();
				if (TokenStream.IsExhausted && increment >= 0)
					increment = -1;
				if (wt.End == 0 && increment < 0)
					increment = 0;
				wt.End += increment;
				// If End falls below Index, only the range up to Index is requested.
				wt.Items = TokenStream.GetTokensInRange(wt.Index, wt.End >= wt.Index ? wt.End : wt.Index);
			}
		}

		/// <summary>
		/// Excluding the delimiter ends the range one token before the mark. CloseScope uses this
		/// form and does not pop the frame.
		/// </summary>
		protected void SetScopeEnd(bool excludeDelimiter) {
			SetScopeEnd(excludeDelimiter ? -1 : 0);
		}

		/// <summary>
		/// These hooks have empty bodies and are not called within this class.
		/// </summary>
		protected void OnFollowSetMismatch(int decision, Antlr.Runtime.TokenBitSet follow) {
		}

		protected void OnExpectedTokens(int decision, int[] tokenTypes) {
		}

		protected void OnOptionalTokens(int decision, int[] tokenTypes, bool optional) {
		}

		protected void OnFlagChanged(int flag, bool value) {
		}

		protected void OnCandidates(List<ParseItem> items) {
		}

		protected virtual void ThrowError(Antlr.Runtime.RecognitionError e) {
			throw e;
		}

		/// <summary>
		/// Every reported recognition error becomes an InvalidOperationException carrying the text
		/// from GetErrorMessage.
		/// </summary>
		public override void DisplayRecognitionError(string[] tokenNames, Antlr.Runtime.RecognitionError e) {
			throw new InvalidOperationException(GetErrorMessage(e, tokenNames));
		}

		/// <summary>
		/// Messages take the form "caption at header: detail." The detail depends on the error: an
		/// incomplete identifier when the mapped token index is 32; an unexpected or mismatched
		/// symbol for MismatchedTokenException2, chosen by the sign of ExpectedType; otherwise an
		/// incomplete statement when the offending token index is negative, or else an unexpected
		/// symbol.
		/// </summary>
		public override string GetErrorMessage(Antlr.Runtime.RecognitionError e, string[] tokenNames) {
			string Caption = ResourceMessages.GetString("Parser_CommonError");
			string format = "{0} at {1}: {2}.";

			if (Lexicon.MapToCanonical(e.GetStream().TokenIndex) == 32) {
				Caption = string.Format(format, Caption, GetErrorHeader(e), ResourceMessages.GetString("Parser_IncompleteIdentifier"));
			} else if (e is Antlr.Runtime.MismatchedTokenException2) {
				Antlr.Runtime.MismatchedTokenException2 mte = (Antlr.Runtime.MismatchedTokenException2)e;
				int tType = Lexicon.MapToCanonical(mte.ExpectedType);
				string description = "";
				if (mte.ExpectedType < 0)
					description = ResourceMessages.GetString("Parser_UnexpectedSymbol", e.GetStream().Text);
				else {
					description = ResourceMessages.GetString("Parser_MismatchedSymbol",
						GetTokenDisplayName(mte.ExpectedType, tType, tokenNames)
					);
				}

				Caption = string.Format(format, Caption, GetErrorHeader(e), description);
			}
			else if (e != null) {
				if (e.GetStream().TokenIndex < 0)
					Caption = string.Format(format, ResourceMessages.GetString("Parser_CommonError"), GetErrorHeader(e), ResourceMessages.GetString("Parser_IncompleteStatement"));
				else
					Caption = string.Format(format, ResourceMessages.GetString("Parser_CommonError"), GetErrorHeader(e), ResourceMessages.GetString("Parser_UnexpectedSymbol", e.GetStream().Text));
			}

			return Caption;
		}

		public override string GetErrorHeader(Antlr.Runtime.RecognitionError e) {
			int line = -1;
			int column = -1;
			if (e.GetStream().TokenIndex > 0) {
				line = ((Antlr.Runtime.CommonToken)e.GetStream()).CharPositionInLine + 1;
				column = ((Antlr.Runtime.CommonToken)e.GetStream()).GetStartIndex() + 1;
			} else {
				Antlr.Runtime.CommonToken last = Tree.LT(-1) as Antlr.Runtime.CommonToken;
				if (last != null && last.TokenIndex > 0) {
					line = last.CharPositionInLine + 1;
					column = last.GetStopIndex() + 1;
				}
			}
			return string.Format("line {0}, column {1}", line, column);
		}

		/// <summary>
		/// Names are chosen by the canonical type; the fallback indexes tokenNames by the raw type
		/// e.
		/// </summary>
		protected string GetTokenDisplayName(int e, int type, string[] tokenNames) {
			string res = string.Empty;

			if (type == 18)
				res = Lexicon.GetSignifier(17);
			else if (type == 17)
				res = "end-of-statement delimiter";
			else if (type == 1)
				res = "Identifier";
			else if (type == 13)
				res = "Quoted identifier";
			else if (type == 27
				|| type == 2
				|| type == 28
				|| type == 33
			)
				res = "Number";
			else if (type == 7) {
				res = "keyword '" + Lexicon.GetTokenText(e) + "'";
			} else
				res = tokenNames[e];

			return res;
		}

		/// <summary>
		/// There is a single slot, so a second SaveState overwrites the first. RestoreState rewinds
		/// the tree index and Position together.
		/// </summary>
		protected void SaveState() {
			m_saveStream = Tree.Index();
			m_saveState = Position;
		}

		protected void RestoreState() {
			Tree.Seek2(m_saveStream);
			Position = m_saveState;
		}

		/// <summary>
		/// End stays -1 until SetScopeEnd sets it once; Items holds the tokens from Index to End.
		/// </summary>
		private class NestingFrame
		{
			public int Index;
			public List<SqlToken> Items;
			public bool IsReversed;
			public int End = -1;

			public NestingFrame(int index, bool isReversed)
			{
				Index = index;
				IsReversed = isReversed;
			}
		}
	}
}
