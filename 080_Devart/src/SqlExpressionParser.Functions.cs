/*
 * Recursive-descent parse rules, written in the Antlr runtime style, for the function-like parts
 * of a SQL expression: CASE, CAST, aggregate calls and their operands, identifier(...) calls with
 * argument lists, ORDER BY lists, and a parenthesized clause that may follow an aggregate. Each
 * rule reads from the shared token stream, picks an alternative from one token of lookahead, and
 * calls the next rule between PushFollow and a FollowStackPointer decrement so the follow stack
 * stays balanced. After every Match or sub-rule call the shared Failed flag is checked and the
 * rule returns at once. Tree building goes through Execute with ParserAction codes and runs only
 * when Backtracking is zero, so speculative parses build nothing. Recognition errors are reported
 * and recovered inside each rule.
 */
using System.Collections.Generic;
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

#pragma warning disable 1591

internal partial class SqlExpressionParser : Devart.Data.Internal.Parser.SqlParserBase
{
	/// <summary>
	/// Parses CASE [operand] (WHEN cond THEN result)+ [ELSE default] END into one Case node. For
	/// example, case x when 1 then 'a' when 2 then 'b' else 'c' end gives node = x, vals = [1, 2],
	/// res = ['a', 'b'] and defNode = 'c'.
	/// </summary>
	public Devart.Data.Expressions.SqlNode ParseCaseExpression()
	{
		// Stays null on every early return, on a caught error and while backtracking, so callers
		// get null whenever no Case node was built.
		Devart.Data.Expressions.SqlNode sqlNodeRet = null;

		Devart.Data.Expressions.SqlNode node = null;
		Devart.Data.Expressions.SqlNode defNode = null;
		Devart.Data.Expressions.SqlNode itemNode = null;
		// vals and res are filled in step, one entry per WHEN/THEN pair, so index i of vals pairs
		// with index i of res.
		System.Collections.Generic.List<Devart.Data.Expressions.SqlNode> vals = new System.Collections.Generic.List<Devart.Data.Expressions.SqlNode>();
		System.Collections.Generic.List<Devart.Data.Expressions.SqlNode> res = new System.Collections.Generic.List<Devart.Data.Expressions.SqlNode>();

		try
		{
			try
			{
				// 'case'
				Match(input, 75, DfaStateClo);
				if (Failed) return sqlNodeRet;

				// ( nested )?
				int altOperand = 2;
				// The optional operand is entered only when the next token can begin an
				// expression; otherwise altOperand stays 2 and the form with no operand is parsed.
				int laOperand = input.LA(1);
				// Token 34 is listed as expected but is not tested directly in the condition
				// below; it can select the operand only through the ResolveToken comparison.
				TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
				if (laOperand == 6 || laOperand == 12 || (laOperand >= 14 && laOperand <= 17) || laOperand == 27 || laOperand == 30 || laOperand == 33
					|| laOperand == ResolveToken(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 })
					|| (laOperand >= 41 && laOperand <= 43) || laOperand == 62 || (laOperand >= 66 && laOperand <= 68) || laOperand == 75
					|| (laOperand >= 80 && laOperand <= 92) || laOperand == 171)
				{
					altOperand = 1;
				}
				else if (RecoveryMode == RecoveryState.None)
				{
					TraceDecision(-1, true);
				}

				if (altOperand == 1)
				{
					if (Backtracking == 0)
					{
						// The operand is taken from the LeaveRule result of Execute, not from the
						// return value of ParseExpression2, which is ignored here.
						Execute(ParserAction.EnterRule, new object[] { "nested" });
					}
					PushFollow(DfaStateClp);
					ParseExpression2();
					TraceFollow(-1, DfaStateClp);
					FollowStackPointer--;
					if (Failed) return sqlNodeRet;
					if (Backtracking == 0)
					{
						node = Execute<Devart.Data.Expressions.SqlNode>(ParserAction.LeaveRule, new object[] { "nested" });
					}
				}

				// ( 'when' nested 'then' nested )+
				int cnt = 0;
				// cnt counts completed WHEN/THEN pairs; the loop ends at the first token that is
				// not 76, and that is an error only when no pair has been read yet.
				while (true)
				{
					int altWhen = 2;
					int laWhen = input.LA(1);
					TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 76 }, true);
					if (laWhen == 76)
						altWhen = 1;
					else if (RecoveryMode == RecoveryState.None)
						TraceDecision(-1, true);

					if (altWhen == 1)
					{
						Match(input, 76, DfaStateClq);
						if (Failed) return sqlNodeRet;
						if (Backtracking == 0)
						{
							Execute(ParserAction.EnterRule, new object[] { "nested" });
						}
						PushFollow(DfaStateClr);
						ParseComparisonExpression();
						TraceFollow(-1, DfaStateClr);
						FollowStackPointer--;
						if (Failed) return sqlNodeRet;
						if (Backtracking == 0)
						{
							// The WHEN condition is parsed with ParseComparisonExpression, while
							// the THEN result below uses ParseExpression2.
							itemNode = Execute<Devart.Data.Expressions.SqlNode>(ParserAction.LeaveRule, new object[] { "nested" });
							vals.Add(itemNode);
						}
						if (Backtracking == 0)
						{
							// The "nested" rule for the THEN result is entered before the THEN
							// keyword is matched, so its LeaveRule below closes it after the
							// result expression.
							Execute(ParserAction.EnterRule, new object[] { "nested" });
						}
						Match(input, 77, DfaStateCls);
						if (Failed) return sqlNodeRet;
						PushFollow(DfaStateClt);
						ParseExpression2();
						TraceFollow(-1, DfaStateClt);
						FollowStackPointer--;
						if (Failed) return sqlNodeRet;
						if (Backtracking == 0)
						{
							itemNode = Execute<Devart.Data.Expressions.SqlNode>(ParserAction.LeaveRule, new object[] { "nested" });
							res.Add(itemNode);
						}
					}
					else
					{
						// At least one pair has been read, so a missing WHEN simply ends the list.
						if (cnt >= 1)
							break;

						// While backtracking, a missing first WHEN only sets Failed so the
						// enclosing speculative attempt can try another path without raising an
						// error.
						if (Backtracking > 0)
						{
							Failed = true;
							return sqlNodeRet;
						}
						// Zero WHEN/THEN pairs outside backtracking raise an early-exit error for
						// decision 45, and the rule returns null.
						EarlyExitError eee = new EarlyExitError(45, input);
						RaiseError(eee);
						return sqlNodeRet;
					}
					cnt++;
				}

				// ( 'else' nested )?
				int altElse = 2;
				int laElse = input.LA(1);
				TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 78 }, true);
				if (laElse == 78)
					altElse = 1;
				else if (RecoveryMode == RecoveryState.None)
					TraceDecision(-1, true);

				// defNode stays null when there is no ELSE branch, and that null is passed on to
				// the Case node.
				if (altElse == 1)
				{
					Match(input, 78, DfaStateClu);
					if (Failed) return sqlNodeRet;
					if (Backtracking == 0)
					{
						Execute(ParserAction.EnterRule, new object[] { "nested" });
					}
					PushFollow(DfaStateClv);
					ParseExpression2();
					TraceFollow(-1, DfaStateClv);
					FollowStackPointer--;
					if (Failed) return sqlNodeRet;
					if (Backtracking == 0)
					{
						defNode = Execute<Devart.Data.Expressions.SqlNode>(ParserAction.LeaveRule, new object[] { "nested" });
					}
				}

				// 'end'
				Match(input, 79, DfaStateClw);
				if (Failed) return sqlNodeRet;
				if (Backtracking == 0)
				{
					// The argument order here is the one CreateNode receives for a Case node:
					// operand (or null), condition list, result list, default (or null).
					sqlNodeRet = Execute<Devart.Data.Expressions.SqlNode>(ParserAction.CreateNode, new object[] { Devart.Data.Expressions.SqlNodeType.Case, node, vals, res, defNode });
				}
			}
			catch (RecognitionError re)
			{
				// After reporting, Recover resynchronizes the stream and the method falls through
				// to return whatever sqlNodeRet holds, normally null.
				ReportError(re);
				Recover(input, re);
			}
		}
		finally
		{
			// The tracker is flushed only from a non-speculative call outside recovery mode, so
			// errors gathered during backtracking or recovery are not flushed here.
			if (Backtracking == 0 && RecoveryMode == RecoveryState.None)
				ErrorTracker.Flush(Backtracking);
		}
		return sqlNodeRet;
	}


	/// <summary>
	/// Parses CAST ( expression AS type ) into a Cast node that carries the parsed expression and
	/// the text of the type token.
	/// </summary>
	public Devart.Data.Expressions.SqlNode ParseCastExpression()
	{
		Devart.Data.Expressions.SqlNode sqlNodeRet = null;

		Antlr.Runtime.IToken keyDT = null;
		Devart.Data.Expressions.SqlNode exp = null;

		try
		{
			try
			{
				// 'cast' '(' nested 'as' type ')'
				Match(input, 171, DfaStateClx);
				if (Failed) return sqlNodeRet;
				Match(input, 68, DfaStateCly);
				if (Failed) return sqlNodeRet;
				PushFollow(DfaStateClz);
				exp = ParseComparisonExpression();
				TraceFollow(-1, DfaStateClz);
				FollowStackPointer--;
				if (Failed) return sqlNodeRet;
				Match(input, 100, DfaStateCma);
				if (Failed) return sqlNodeRet;
				// The type token is captured with LT(1) before Match consumes it, because its text
				// is needed for the node after matching.
				keyDT = input.LT(1);
				Match(input, 34, DfaStateCmb);
				if (Failed) return sqlNodeRet;
				Match(input, 69, DfaStateCmc);
				if (Failed) return sqlNodeRet;
				if (Backtracking == 0)
				{
					// keyDT.Text is read only after all matches have succeeded, so keyDT cannot be
					// null here.
					sqlNodeRet = Execute<Devart.Data.Expressions.SqlNode>(ParserAction.CreateNode, new object[] { Devart.Data.Expressions.SqlNodeType.Cast, exp, keyDT.Text });
				}
			}
			catch (RecognitionError re)
			{
				ReportError(re);
				Recover(input, re);
			}
		}
		finally
		{
			if (Backtracking == 0 && RecoveryMode == RecoveryState.None)
				ErrorTracker.Flush(Backtracking);
		}
		return sqlNodeRet;
	}


	/// <summary>
	/// Parses an aggregate call in one of two shapes chosen by the first token: tokens 80..81
	/// followed by a parenthesized star or argument, or tokens 82..92 handled by
	/// ParseAggregateOperand with an optional trailing clause starting with token 98.
	/// </summary>
	public Devart.Data.Expressions.SqlNode ParseAggregateFunction()
	{
		Devart.Data.Expressions.SqlNode sqlNodeRet = null;

		Devart.Data.Expressions.SqlNode node = null;

		if (Backtracking == 0)
		{
			// Runs before any token is consumed, so GetPrecedingText(1) is evaluated at the rule's
			// start, and the Execute result is not kept.
			Execute(ParserAction.CreateNode, new object[] { Devart.Data.Expressions.SqlNodeType.AggregateFunction, GetPrecedingText(1) });
		}

		try
		{
			try
			{
				int alt = 2;
				int la = input.LA(1);
				TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92 }, true);
				// A token outside 80..92 fits neither shape and raises a no-viable-alternative
				// error for decision 49.
				if (la >= 80 && la <= 81)
					alt = 1;
				else if (la >= 82 && la <= 92)
					alt = 2;
				else
				{
					NoViableAltError nvae = new NoViableAltError("", 49, 0, input);
					TraceDecision(-1, false);
					RaiseError(nvae);
					return sqlNodeRet;
				}

				switch (alt)
				{
					case 1:
						// The set is checked again before ConsumeToken; a token outside it raises
						// a mismatched-set error instead of being consumed.
						if (input.LA(1) >= 80 && input.LA(1) <= 81)
						{
							TraceFollow(1, new TokenBitSet(new ulong[] { 0UL, 16UL }));
							ConsumeToken();
							// A successful set match clears ErrorRecovery and Failed, as Match
							// does for single tokens.
							ErrorRecovery = false;
							Failed = false;
						}
						else
						{
							MismatchedSetError mse = new MismatchedSetError((TokenBitSet)null, input);
							RaiseError(mse);
							return sqlNodeRet;
						}

						Match(input, 68, DfaStateCme);
						if (Failed) return sqlNodeRet;

						// '*' | argument
						int altArg = 2;
						int laArg = input.LA(1);
						TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 48, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
						// Token 48 selects the star column; any token that can begin an argument
						// selects ParseAggregateArgument; anything else is a no-viable-alternative
						// error for decision 47.
						if (laArg == 48)
							altArg = 1;
						else if (laArg == 6 || laArg == 12 || (laArg >= 14 && laArg <= 17) || laArg == 27 || laArg == 30 || laArg == 33
							|| laArg == ResolveToken(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 48, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 })
							|| (laArg >= 41 && laArg <= 44) || laArg == 62 || (laArg >= 66 && laArg <= 68) || laArg == 70 || laArg == 75
							|| (laArg >= 80 && laArg <= 92) || laArg == 171)
							altArg = 2;
						else
						{
							NoViableAltError nvaeArg = new NoViableAltError("", 47, 0, input);
							TraceDecision(-1, false);
							RaiseError(nvaeArg);
							return sqlNodeRet;
						}

						switch (altArg)
						{
							case 1:
								PushFollow(DfaStateCmf);
								node = ParseStarColumn();
								TraceFollow(-1, DfaStateCmf);
								FollowStackPointer--;
								if (Failed) return sqlNodeRet;
								break;
							case 2:
								PushFollow(DfaStateCmg);
								// The return value of ParseAggregateArgument is not stored, so in
								// this alternative node is not assigned.
								ParseAggregateArgument();
								TraceFollow(-1, DfaStateCmg);
								FollowStackPointer--;
								if (Failed) return sqlNodeRet;
								break;
						}

						Match(input, 69, DfaStateCmh);
						if (Failed) return sqlNodeRet;
						break;
					case 2:
						PushFollow(DfaStateCmi);
						node = ParseAggregateOperand();
						TraceFollow(-1, DfaStateCmi);
						FollowStackPointer--;
						if (Failed) return sqlNodeRet;

						// The trailing clause is optional and is entered only when the next token
						// is 98, the token ParseOptionalSubquery matches first.
						int altSub = 2;
						int laSub = input.LA(1);
						TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 98 }, true);
						if (laSub == 98)
							altSub = 1;
						else if (RecoveryMode == RecoveryState.None)
							TraceDecision(-1, true);

						if (altSub == 1)
						{
							PushFollow(DfaStateCmj);
							ParseOptionalSubquery();
							TraceFollow(-1, DfaStateCmj);
							FollowStackPointer--;
							if (Failed) return sqlNodeRet;
						}
						break;
				}

				// The returned value is whatever node holds: the star column or the result of
				// ParseAggregateOperand.
				if (Backtracking == 0)
					sqlNodeRet = node;
			}
			catch (RecognitionError re)
			{
				ReportError(re);
				Recover(input, re);
			}
		}
		finally
		{
			if (Backtracking == 0 && RecoveryMode == RecoveryState.None)
				ErrorTracker.Flush(Backtracking);
		}
		return sqlNodeRet;
	}


	/// <summary>
	/// Parses the operand part of an aggregate: tokens 82..83 take a parenthesized star or a
	/// distinct-aware operand, and tokens 84..92 take only a parenthesized distinct-aware operand.
	/// </summary>
	public Devart.Data.Expressions.SqlNode ParseAggregateOperand()
	{
		Devart.Data.Expressions.SqlNode sqlNodeRet = null;

		Devart.Data.Expressions.SqlNode node = null;

		try
		{
			try
			{
				int alt = 2;
				int la = input.LA(1);
				TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92 }, true);
				if (la >= 82 && la <= 83)
					alt = 1;
				else if (la >= 84 && la <= 92)
					alt = 2;
				else
				{
					// A token outside 82..92 raises a no-viable-alternative error for decision 51
					// and returns null.
					NoViableAltError nvae = new NoViableAltError("", 51, 0, input);
					TraceDecision(-1, false);
					RaiseError(nvae);
					return sqlNodeRet;
				}

				switch (alt)
				{
					case 1:
						if (input.LA(1) >= 82 && input.LA(1) <= 83)
						{
							TraceFollow(1, new TokenBitSet(new ulong[] { 0UL, 16UL }));
							ConsumeToken();
							ErrorRecovery = false;
							Failed = false;
						}
						else
						{
							MismatchedSetError mse = new MismatchedSetError((TokenBitSet)null, input);
							RaiseError(mse);
							return sqlNodeRet;
						}

						Match(input, 68, DfaStateCml);
						if (Failed) return sqlNodeRet;

						// '*' | operand
						int altArg = 2;
						int laArg = input.LA(1);
						// Tokens 57 and 147 are accepted here, unlike in ParseAggregateFunction,
						// because ParseDistinctOperand can begin with the quantifier it tests for.
						TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 48, 57, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 147, 171 }, true);
						if (laArg == 48)
							altArg = 1;
						else if (laArg == 6 || laArg == 12 || (laArg >= 14 && laArg <= 17) || laArg == 27 || laArg == 30 || laArg == 33
							|| laArg == ResolveToken(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 48, 57, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 147, 171 })
							|| (laArg >= 41 && laArg <= 44) || laArg == 57 || laArg == 62 || (laArg >= 66 && laArg <= 68) || laArg == 70 || laArg == 75
							|| (laArg >= 80 && laArg <= 92) || laArg == 147 || laArg == 171)
							altArg = 2;
						else
						{
							NoViableAltError nvaeArg = new NoViableAltError("", 50, 0, input);
							TraceDecision(-1, false);
							RaiseError(nvaeArg);
							return sqlNodeRet;
						}

						switch (altArg)
						{
							case 1:
								PushFollow(DfaStateCmm);
								node = ParseStarColumn();
								TraceFollow(-1, DfaStateCmm);
								FollowStackPointer--;
								if (Failed) return sqlNodeRet;
								break;
							case 2:
								PushFollow(DfaStateCmn);
								node = ParseDistinctOperand();
								TraceFollow(-1, DfaStateCmn);
								FollowStackPointer--;
								if (Failed) return sqlNodeRet;
								break;
						}

						Match(input, 69, DfaStateCmo);
						if (Failed) return sqlNodeRet;
						break;
					case 2:
						// This branch has no star alternative, so a star after the parenthesis
						// fails inside ParseDistinctOperand.
						if (input.LA(1) >= 84 && input.LA(1) <= 92)
						{
							TraceFollow(1, new TokenBitSet(new ulong[] { 0UL, 16UL }));
							ConsumeToken();
							ErrorRecovery = false;
							Failed = false;
						}
						else
						{
							MismatchedSetError mse = new MismatchedSetError((TokenBitSet)null, input);
							RaiseError(mse);
							return sqlNodeRet;
						}

						Match(input, 68, DfaStateCmq);
						if (Failed) return sqlNodeRet;
						PushFollow(DfaStateCmr);
						node = ParseDistinctOperand();
						TraceFollow(-1, DfaStateCmr);
						FollowStackPointer--;
						if (Failed) return sqlNodeRet;
						Match(input, 69, DfaStateCms);
						if (Failed) return sqlNodeRet;
						break;
				}

				// node holds the star column or the result of ParseDistinctOperand from whichever
				// branch ran.
				if (Backtracking == 0)
					sqlNodeRet = node;
			}
			catch (RecognitionError re)
			{
				ReportError(re);
				Recover(input, re);
			}
		}
		finally
		{
			if (Backtracking == 0 && RecoveryMode == RecoveryState.None)
				ErrorTracker.Flush(Backtracking);
		}
		return sqlNodeRet;
	}


	/// <summary>
	/// Matches the single token 48 and builds a Column node whose name is "*".
	/// </summary>
	public Devart.Data.Expressions.SqlNode ParseStarColumn()
	{
		Devart.Data.Expressions.SqlNode sqlNodeRet = null;

		try
		{
			try
			{
				Match(input, 48, DfaStateCmt);
				if (Failed) return sqlNodeRet;
				if (Backtracking == 0)
				{
					sqlNodeRet = Execute<Devart.Data.Expressions.SqlNode>(ParserAction.CreateNode, new object[] { Devart.Data.Expressions.SqlNodeType.Column, "*" });
				}
			}
			catch (RecognitionError re)
			{
				ReportError(re);
				Recover(input, re);
			}
		}
		finally
		{
			if (Backtracking == 0 && RecoveryMode == RecoveryState.None)
				ErrorTracker.Flush(Backtracking);
		}
		return sqlNodeRet;
	}


	/// <summary>
	/// Parses an optional quantifier and then a comparison expression, and copies the quantifier's
	/// flag onto the result when it is an aggregate function node.
	/// </summary>
	public Devart.Data.Expressions.SqlNode ParseDistinctOperand()
	{
		Devart.Data.Expressions.SqlNode sqlNodeRet = null;

		bool isDistinct = false;
		Devart.Data.Expressions.SqlNode node = null;

		try
		{
			try
			{
				// ( 'distinct' | 'all' )?
				int alt = 2;
				int la = input.LA(1);
				TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 57, 147 }, true);
				// The quantifier is tried only on token 57 or 147; otherwise isDistinct stays
				// false.
				if (la == 57 || la == 147)
					alt = 1;
				else if (RecoveryMode == RecoveryState.None)
					TraceDecision(-1, true);

				if (alt == 1)
				{
					PushFollow(DfaStateCmu);
					// ParseAllQuantifier returns the flag stored below; its exact meaning for each
					// keyword is decided inside that rule.
					isDistinct = ParseAllQuantifier();
					TraceFollow(-1, DfaStateCmu);
					FollowStackPointer--;
					if (Failed) return sqlNodeRet;
				}

				PushFollow(DfaStateCmv);
				node = ParseComparisonExpression();
				TraceFollow(-1, DfaStateCmv);
				FollowStackPointer--;
				if (Failed) return sqlNodeRet;

				if (Backtracking == 0)
				{
					// The flag is set only when the parsed node is a SqlAggregateFunction; for any
					// other node type the quantifier is parsed and then dropped.
					Devart.Data.Expressions.SqlAggregateFunction aggregate = (object)node as Devart.Data.Expressions.SqlAggregateFunction;
					if (aggregate != null)
						aggregate.IsDistinct = isDistinct;
				}
				if (Backtracking == 0)
					sqlNodeRet = node;
			}
			catch (RecognitionError re)
			{
				ReportError(re);
				Recover(input, re);
			}
		}
		finally
		{
			if (Backtracking == 0 && RecoveryMode == RecoveryState.None)
				ErrorTracker.Flush(Backtracking);
		}
		return sqlNodeRet;
	}


	/// <summary>
	/// Parses identifier ( arguments ) and builds a CoreFunction node from the identifier text and
	/// the argument list.
	/// </summary>
	public Devart.Data.Expressions.SqlNode ParseCoreFunction()
	{
		Devart.Data.Expressions.SqlNode sqlNodeRet = null;

		string funcName = null;
		System.Collections.Generic.List<Devart.Data.Expressions.SqlNode> args = null;

		try
		{
			try
			{
				// identifier '(' argumentList ')'
				PushFollow(DfaStateCmw);
				funcName = ParseIdentifier();
				TraceFollow(-1, DfaStateCmw);
				FollowStackPointer--;
				if (Failed) return sqlNodeRet;
				Match(input, 68, DfaStateCmx);
				if (Failed) return sqlNodeRet;
				PushFollow(DfaStateCmy);
				// ParseArgumentList returns null while backtracking, but CreateNode below also
				// runs only when Backtracking is zero, so a null list is never passed to it.
				args = ParseArgumentList();
				TraceFollow(-1, DfaStateCmy);
				FollowStackPointer--;
				if (Failed) return sqlNodeRet;
				Match(input, 69, DfaStateCmz);
				if (Failed) return sqlNodeRet;
				if (Backtracking == 0)
				{
					sqlNodeRet = Execute<Devart.Data.Expressions.SqlNode>(ParserAction.CreateNode, new object[] { Devart.Data.Expressions.SqlNodeType.CoreFunction, funcName, args });
				}
			}
			catch (RecognitionError re)
			{
				ReportError(re);
				Recover(input, re);
			}
		}
		finally
		{
			if (Backtracking == 0 && RecoveryMode == RecoveryState.None)
				ErrorTracker.Flush(Backtracking);
		}
		return sqlNodeRet;
	}


	/// <summary>
	/// Returns the comma-separated arguments in source order; f(a, b) gives [a, b] and f() gives an
	/// empty, non-null list when not backtracking.
	/// </summary>
	public System.Collections.Generic.List<Devart.Data.Expressions.SqlNode> ParseArgumentList()
	{
		System.Collections.Generic.List<Devart.Data.Expressions.SqlNode> sqlNodeListRet = null;

		Devart.Data.Expressions.SqlNode arg = null;
		// Created up front so the result is an empty list, not null, when no argument is present.
		System.Collections.Generic.List<Devart.Data.Expressions.SqlNode> args = new System.Collections.Generic.List<Devart.Data.Expressions.SqlNode>();

		try
		{
			try
			{
				// ( nested )?
				int alt = 2;
				int la = input.LA(1);
				TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
				// The first argument is optional and is parsed only when the next token can begin
				// an expression.
				if (la == 6 || la == 12 || (la >= 14 && la <= 17) || la == 27 || la == 30 || la == 33
					|| la == ResolveToken(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 })
					|| (la >= 41 && la <= 44) || la == 62 || (la >= 66 && la <= 68) || la == 70 || la == 75
					|| (la >= 80 && la <= 92) || la == 171)
				{
					alt = 1;
				}
				else if (RecoveryMode == RecoveryState.None)
				{
					TraceDecision(-1, true);
				}

				if (alt == 1)
				{
					if (Backtracking == 0)
					{
						Execute(ParserAction.EnterRule, new object[] { "nested" });
					}
					PushFollow(DfaStateCna);
					arg = ParseComparisonExpression();
					TraceFollow(-1, DfaStateCna);
					FollowStackPointer--;
					if (Failed) return sqlNodeListRet;
					if (Backtracking == 0)
					{
						// Unlike ParseCaseExpression, the stored argument is the return value of
						// ParseComparisonExpression; the LeaveRule result is ignored.
						args.Add(arg);
						Execute(ParserAction.LeaveRule, new object[] { "nested" });
					}
				}

				// ( ',' nested )*
				while (true)
				{
					int altNext = 2;
					int laNext = input.LA(1);
					TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 95 }, true);
					// Each further argument must be introduced by token 95; the loop ends at the
					// first other token.
					if (laNext == 95)
						altNext = 1;
					else if (RecoveryMode == RecoveryState.None)
						TraceDecision(-1, true);

					if (altNext != 1)
						break;

					Match(input, 95, DfaStateCnb);
					if (Failed) return sqlNodeListRet;
					if (Backtracking == 0)
					{
						Execute(ParserAction.EnterRule, new object[] { "nested" });
					}
					PushFollow(DfaStateCnc);
					arg = ParseComparisonExpression();
					TraceFollow(-1, DfaStateCnc);
					FollowStackPointer--;
					if (Failed) return sqlNodeListRet;
					if (Backtracking == 0)
					{
						args.Add(arg);
						Execute(ParserAction.LeaveRule, new object[] { "nested" });
					}
				}

				// When backtracking, sqlNodeListRet stays null even though args may have been
				// filled.
				if (Backtracking == 0)
					sqlNodeListRet = args;
			}
			catch (RecognitionError re)
			{
				ReportError(re);
				Recover(input, re);
			}
		}
		finally
		{
			if (Backtracking == 0 && RecoveryMode == RecoveryState.None)
				ErrorTracker.Flush(Backtracking);
		}
		return sqlNodeListRet;
	}


	/// <summary>
	/// Parses ORDER BY item (, item)* and hands each item to AddClauseNode as soon as it is parsed,
	/// so items are added in source order.
	/// </summary>
	public void ParseOrderByClause()
	{
		Devart.Data.Expressions.SqlNode node = null;

		try
		{
			try
			{
				// 'order' 'by' orderByItem ( ',' orderByItem )*
				Match(input, 93, DfaStateF1);
				if (Failed) return;
				// ArgumentStartSet is the follow set given to this match; it is shared with other
				// rules rather than declared for this one.
				Match(input, 94, ArgumentStartSet);
				if (Failed) return;
				PushFollow(DfaStateF3);
				node = ParseOrderByItem();
				TraceFollow(-1, DfaStateF3);
				FollowStackPointer--;
				if (Failed) return;
				// The first item is added before the loop, so a clause always adds at least one
				// item when parsing succeeds.
				if (Backtracking == 0)
				{
					Execute(ParserAction.AddClauseNode, new object[] { Devart.Data.Internal.Parser.StmtClauseType.OrderByClause, node });
				}

				while (true)
				{
					int alt = 2;
					int la = input.LA(1);
					TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 95 }, true);
					if (la == 95)
						alt = 1;
					else if (RecoveryMode == RecoveryState.None)
						TraceDecision(-1, true);

					if (alt != 1)
						break;

					Match(input, 95, DfaStateF4);
					if (Failed) return;
					PushFollow(DfaStateF5);
					node = ParseOrderByItem();
					TraceFollow(-1, DfaStateF5);
					FollowStackPointer--;
					if (Failed) return;
					if (Backtracking == 0)
					{
						Execute(ParserAction.AddClauseNode, new object[] { Devart.Data.Internal.Parser.StmtClauseType.OrderByClause, node });
					}
				}
			}
			catch (RecognitionError re)
			{
				ReportError(re);
				Recover(input, re);
			}
		}
		finally
		{
			if (Backtracking == 0 && RecoveryMode == RecoveryState.None)
				ErrorTracker.Flush(Backtracking);
		}
	}


	/// <summary>
	/// Parses one ORDER BY item: an expression followed by an optional direction token, and builds
	/// an OrderByClause node for it.
	/// </summary>
	public Devart.Data.Expressions.SqlNode ParseOrderByItem()
	{
		Devart.Data.Expressions.SqlNode sqlNodeRet = null;

		Antlr.Runtime.IToken dir = null;
		Devart.Data.Expressions.SqlNode node = null;

		try
		{
			try
			{
				// nested ( 'asc' | 'desc' )?
				PushFollow(DfaStateF6);
				node = ParseExpression2();
				TraceFollow(-1, DfaStateF6);
				FollowStackPointer--;
				if (Failed) return sqlNodeRet;

				// alt 3 means neither direction token follows, which is allowed; only the first
				// two alternatives consume a token.
				int alt = 3;
				int la = input.LA(1);
				TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 96, 97 }, true);
				if (la == 96)
					alt = 1;
				else if (la == 97)
					alt = 2;
				else if (RecoveryMode == RecoveryState.None)
					TraceDecision(-1, true);

				switch (alt)
				{
					case 1:
						// The ascending token is matched and discarded, so an explicit asc gives
						// the same node as no direction.
						Match(input, 96, DfaStateF7);
						if (Failed) return sqlNodeRet;
						break;
					case 2:
						// Only the descending token is captured, so dir is non-null only for desc.
						dir = input.LT(1);
						Match(input, 97, DfaStateF8);
						if (Failed) return sqlNodeRet;
						break;
				}

				if (Backtracking == 0)
				{
					// The direction is passed as the string "desc" or null, never as the token's
					// own text.
					sqlNodeRet = Execute<Devart.Data.Expressions.SqlNode>(ParserAction.CreateClauseNode, new object[] { Devart.Data.Internal.Parser.StmtClauseType.OrderByClause, node, dir != null ? "desc" : null });
				}
			}
			catch (RecognitionError re)
			{
				ReportError(re);
				Recover(input, re);
			}
		}
		finally
		{
			if (Backtracking == 0 && RecoveryMode == RecoveryState.None)
				ErrorTracker.Flush(Backtracking);
		}
		return sqlNodeRet;
	}


	/// <summary>
	/// Matches token 98 and a parenthesized group that may contain the sequence 99, 94 and an
	/// expression list; no node is returned, and the expression list's result is not kept.
	/// </summary>
	public void ParseOptionalSubquery()
	{
		try
		{
			try
			{
				Match(input, 98, DfaStateF9);
				if (Failed) return;
				Match(input, 68, DfaStateGa);
				if (Failed) return;

				int alt = 2;
				int la = input.LA(1);
				TraceExpected(-1, ExpectedTokensDisabled ? null : new int[] { 99 }, true);
				// The inner part is optional; when the next token is not 99, the group must close
				// straight away with token 69.
				if (la == 99)
					alt = 1;
				else if (RecoveryMode == RecoveryState.None)
					TraceDecision(-1, true);

				if (alt == 1)
				{
					Match(input, 99, DfaStateGb);
					if (Failed) return;
					Match(input, 94, DfaStateGc);
					if (Failed) return;
					PushFollow(DfaStateGd);
					ParseExpressionList();
					TraceFollow(-1, DfaStateGd);
					FollowStackPointer--;
					if (Failed) return;
				}

				Match(input, 69, DfaStateGe);
				if (Failed) return;
			}
			catch (RecognitionError re)
			{
				ReportError(re);
				Recover(input, re);
			}
		}
		finally
		{
			if (Backtracking == 0 && RecoveryMode == RecoveryState.None)
				ErrorTracker.Flush(Backtracking);
		}
	}
}
