/*
 * Recursive-descent rules on the ANTLR runtime that recognize SQL clause and DML-statement token
 * sequences. Each rule matches fixed token types, picks optional or alternative branches by one to
 * three tokens of lookahead, and calls sibling rules for nested parts. The rules share the
 * parser's input stream, the Failed flag, the follow stack, the backtracking depth and parseMode,
 * and a caller returns as soon as Failed is set after a match or subrule. Tree-building events
 * such as BeginStatement, CreateClause, AddToClause, CreateNode and EndStatement fire only when
 * backtracking is zero, so speculative passes build nothing. Each rule reports and recovers its
 * own recognition errors, and completionTracker.Complete runs on exit only for non-backtracking
 * Normal-mode parses.
 */
using Antlr.Runtime;

using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;


internal partial class SqlStatementParser : global::ExpressionParser
{
	/// <summary>
	/// Matches token 243 and a comma-separated column-item list, then an optional block opened by
	/// token 151, then an optional second 243 followed by another list. Nothing is returned and no
	/// events are raised in this method; any tree building happens inside the called rules.
	/// </summary>
	public void ParseWhereClause()
	{
		try
		{
			Match(input, 243, WhereClauseFollow1);
			if (Failed)
				return;
			PushFollow(WhereClauseFollow2);
			ParseExpressionList3();
			// LeaveFollow and the FollowStackPointer decrement run before Failed is tested, so the
			// follow stack is popped even when the subrule failed.
			LeaveFollow(-1, WhereClauseFollow2);
			FollowStackPointer--;
			if (Failed)
				return;

			// Every optional part here has the same decision shape: the alternative defaults to 2
			// (skip) and becomes 1 only when the next token matches. A skip in Normal mode is
			// recorded through MarkDecision(-1, true).
			int usingAlt = 2;
			int usingLa = input.LA(1);
			// The candidate tokens go to ExpectTokens, or null when skipExpectations is set. This
			// happens before the lookahead test, so the expectation is recorded whether or not the
			// branch is taken.
			ExpectTokens(-1, skipExpectations ? null : new int[] { 151 }, true);
			if (usingLa == 151)
				usingAlt = 1;
			else if (parseMode == ParseMode.Normal)
				MarkDecision(-1, true);

			if (usingAlt == 1)
			{
				Match(input, 151, WhereClauseFollow3);
				if (Failed)
					return;

				int sourceAlt = 2;
				int sourceLa = input.LA(1);
				ExpectTokens(-1, skipExpectations ? null : new int[] { 30, 34 }, true);
				// The ResolveToken comparison is tested before the literal 30, so when both hold
				// the identifier branch wins. Any other token ends the rule with ParseError code
				// 205 and a failed MarkDecision.
				if (sourceLa == ResolveToken(1, new int[] { 30 }))
					sourceAlt = 1;
				else if (sourceLa == 30)
					sourceAlt = 2;
				else
				{
					// Returning here still runs the finally block, so completion tracking happens
					// on this failure path too.
					ParseError error = new ParseError("", 205, 0, input);
					MarkDecision(-1, false);
					ReportFailure(error);
					return;
				}
				switch (sourceAlt)
				{
					case 1:
						PushFollow(WhereClauseFollow4);
						ParseIdentifier();
						LeaveFollow(-1, WhereClauseFollow4);
						FollowStackPointer--;
						if (Failed)
							return;
						break;
					case 2:
						Match(input, 30, WhereClauseFollow5);
						if (Failed)
							return;
						break;
				}

				int listAlt = 2;
				int listLa = input.LA(1);
				ExpectTokens(-1, skipExpectations ? null : new int[] { 68 }, true);
				if (listLa == 68)
				{
					// Token 68 alone is not enough. The second lookahead token must also equal
					// ResolveToken's result for position 2 with an empty candidate set before
					// ParseParenthesizedStringList is called; otherwise the list is skipped and,
					// in Normal mode, MarkDecision(1, true) is recorded.
					int nextLa = input.LA(2);
					ExpectTokens(1, skipExpectations ? null : new int[] { 34 }, true);
					if (nextLa == ResolveToken(2, new int[0]))
						listAlt = 1;
					else if (parseMode == ParseMode.Normal)
						MarkDecision(1, true);
				}
				else if (parseMode == ParseMode.Normal)
					MarkDecision(-1, true);

				if (listAlt == 1)
				{
					PushFollow(WhereClauseFollow6);
					ParseParenthesizedStringList();
					LeaveFollow(-1, WhereClauseFollow6);
					FollowStackPointer--;
					if (Failed)
						return;
				}
			}

			// The trailing part repeats the leading form. For example, the input 243 x 151 30 243
			// y parses column item x, the token-151 block with a literal 30, then a second list
			// holding y.
			int tailAlt = 2;
			int tailLa = input.LA(1);
			ExpectTokens(-1, skipExpectations ? null : new int[] { 243 }, true);
			if (tailLa == 243)
				tailAlt = 1;
			else if (parseMode == ParseMode.Normal)
				MarkDecision(-1, true);

			if (tailAlt == 1)
			{
				Match(input, 243, WhereClauseFollow7);
				if (Failed)
					return;
				PushFollow(WhereClauseFollow8);
				ParseExpressionList3();
				LeaveFollow(-1, WhereClauseFollow8);
				FollowStackPointer--;
				if (Failed)
					return;
			}
		}
		catch (RecognitionError re)
		{
			// Recognition errors thrown by Match or by a subrule are reported first, then Recover
			// resynchronizes the input stream.
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			// Completion is signalled only at the outermost level (backtracking == 0) and in
			// Normal mode. Because it sits in finally, it runs on every exit path, including the
			// early returns after a failure.
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}

	/// <summary>
	/// Recognizes token 146, a select list, then ParseTableReference2 (which itself must start with
	/// token 152). After that come an optional ParseTrailingClause when token 198 follows and an
	/// optional ParseExpressionList2 when token 219 follows. The two optional parts are tested once
	/// each in that order, so a 219 placed before a 198 leaves the 198 unparsed by this rule.
	/// </summary>
	public void ParseQuerySpecification()
	{
		try
		{
			Match(input, 146, QuerySpecificationFollow1);
			if (Failed)
				return;
			PushFollow(QuerySpecificationFollow2);
			ParseSelectList2();
			LeaveFollow(-1, QuerySpecificationFollow2);
			FollowStackPointer--;
			if (Failed)
				return;
			// ParseTableReference2 must follow the select list directly, with no optional token
			// allowed between them.
			PushFollow(QuerySpecificationFollow3);
			ParseTableReference2();
			LeaveFollow(-1, QuerySpecificationFollow3);
			FollowStackPointer--;
			if (Failed)
				return;

			int trailingAlt = 2;
			int trailingLa = input.LA(1);
			ExpectTokens(-1, skipExpectations ? null : new int[] { 198 }, true);
			if (trailingLa == 198)
				trailingAlt = 1;
			else if (parseMode == ParseMode.Normal)
				MarkDecision(-1, true);

			if (trailingAlt == 1)
			{
				PushFollow(QuerySpecificationFollow4);
				ParseTrailingClause();
				LeaveFollow(-1, QuerySpecificationFollow4);
				FollowStackPointer--;
				if (Failed)
					return;
			}

			int listAlt = 2;
			int listLa = input.LA(1);
			ExpectTokens(-1, skipExpectations ? null : new int[] { 219 }, true);
			if (listLa == 219)
				listAlt = 1;
			else if (parseMode == ParseMode.Normal)
				MarkDecision(-1, true);

			if (listAlt == 1)
			{
				PushFollow(QuerySpecificationFollow5);
				ParseExpressionList2();
				LeaveFollow(-1, QuerySpecificationFollow5);
				FollowStackPointer--;
				if (Failed)
					return;
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}

	/// <summary>
	/// Matches tokens 152 and 68, then a nested insert, update or delete statement chosen by the
	/// next token. It then requires token 69 and a quoted alias, and parses ParseParenthesizedList2
	/// only when another token 68 follows.
	/// </summary>
	public void ParseTableReference2()
	{
		try
		{
			Match(input, 152, TableReference2Follow1);
			if (Failed)
				return;
			Match(input, 68, TableReference2Follow2);
			if (Failed)
				return;

			// The starting value 3 is never used on its own: every token other than 240, 248 and
			// 247 takes the default branch, which reports ParseError 211 and returns before the
			// second switch.
			int statementAlt = 3;
			ExpectTokens(-1, skipExpectations ? null : new int[] { 240, 247, 248 }, true);
			switch (input.LA(1))
			{
				case 240:
					statementAlt = 1;
					break;
				case 248:
					statementAlt = 2;
					break;
				case 247:
					statementAlt = 3;
					break;
				default:
					{
						ParseError error = new ParseError("", 211, 0, input);
						MarkDecision(-1, false);
						ReportFailure(error);
						return;
					}
			}

			// ParseUpdateStatement and ParseDeleteStatement each signal BeginStatement on entry,
			// so the nested statement raises its own statement events while this rule is still
			// running.
			switch (statementAlt)
			{
				case 1:
					PushFollow(TableReference2Follow3);
					ParseInsertStatement();
					LeaveFollow(-1, TableReference2Follow3);
					FollowStackPointer--;
					if (Failed)
						return;
					break;
				case 2:
					PushFollow(TableReference2Follow4);
					ParseUpdateStatement();
					LeaveFollow(-1, TableReference2Follow4);
					FollowStackPointer--;
					if (Failed)
						return;
					break;
				case 3:
					PushFollow(TableReference2Follow5);
					ParseDeleteStatement();
					LeaveFollow(-1, TableReference2Follow5);
					FollowStackPointer--;
					if (Failed)
						return;
					break;
			}

			// Token 69 is required after the nested statement, so when it is missing the rule
			// fails here instead of reaching the alias.
			Match(input, 69, TableReference2Follow6);
			if (Failed)
				return;
			PushFollow(TableReference2Follow7);
			ParseQuotedAlias();
			LeaveFollow(-1, TableReference2Follow7);
			FollowStackPointer--;
			if (Failed)
				return;

			int listAlt = 2;
			int listLa = input.LA(1);
			ExpectTokens(-1, skipExpectations ? null : new int[] { 68 }, true);
			if (listLa == 68)
				listAlt = 1;
			else if (parseMode == ParseMode.Normal)
				MarkDecision(-1, true);

			if (listAlt == 1)
			{
				PushFollow(TableReference2Follow8);
				ParseParenthesizedList2();
				LeaveFollow(-1, TableReference2Follow8);
				FollowStackPointer--;
				if (Failed)
					return;
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}

	/// <summary>
	/// Parses one or more column items separated by token 95. For the input a 95 b 95 c, the loop
	/// body runs twice and the loop stops at the first token that is not 95.
	/// </summary>
	public void ParseExpressionList3()
	{
		try
		{
			// The first item is parsed with ReservedTokenSet as its follow set, while each later
			// item uses ExpressionList3Follow2.
			PushFollow(ReservedTokenSet);
			ParseColumnItem();
			LeaveFollow(-1, ReservedTokenSet);
			FollowStackPointer--;
			if (Failed)
				return;

			while (true)
			{
				int commaAlt = 2;
				int commaLa = input.LA(1);
				ExpectTokens(-1, skipExpectations ? null : new int[] { 95 }, true);
				if (commaLa == 95)
					commaAlt = 1;
				else if (parseMode == ParseMode.Normal)
					MarkDecision(-1, true);

				// Any token other than 95 ends the list. There is no trailing-separator form: a
				// matched 95 is always followed by ParseColumnItem, and a failure there fails the
				// list.
				if (commaAlt != 1)
					break;

				Match(input, 95, ExpressionList3Follow1);
				if (Failed)
					return;
				PushFollow(ExpressionList3Follow2);
				ParseColumnItem();
				LeaveFollow(-1, ExpressionList3Follow2);
				FollowStackPointer--;
				if (Failed)
					return;
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}

	/// <summary>
	/// Parses an expression, then a quoted alias when the next token is 100 or equals
	/// ResolveToken's result for position 1 with candidate 100. ExpectTokens is offered both 34 and
	/// 100.
	/// </summary>
	public void ParseColumnItem()
	{
		try
		{
			PushFollow(ColumnItemFollow1);
			ParseExpression();
			LeaveFollow(-1, ColumnItemFollow1);
			FollowStackPointer--;
			if (Failed)
				return;

			int aliasAlt = 2;
			int aliasLa = input.LA(1);
			ExpectTokens(-1, skipExpectations ? null : new int[] { 34, 100 }, true);
			if (aliasLa == ResolveToken(1, new int[] { 100 }) || aliasLa == 100)
				aliasAlt = 1;
			else if (parseMode == ParseMode.Normal)
				MarkDecision(-1, true);

			if (aliasAlt == 1)
			{
				PushFollow(ColumnItemFollow2);
				ParseQuotedAlias();
				LeaveFollow(-1, ColumnItemFollow2);
				FollowStackPointer--;
				if (Failed)
					return;
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}

	/// <summary>
	/// Picks one of four forms using up to three tokens of lookahead. Alt 1 is a lone token 244,
	/// alt 2 is ParseStarColumn, alt 3 is a 245/246 token followed by 71 and 48, and alt 4
	/// delegates to ParseComparison.
	/// </summary>
	public void ParseExpression()
	{
		try
		{
			int alt = 4;
			ExpectTokens(-1, skipExpectations ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 48, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171, 244, 245, 246 }, true);
			// The switch works on ResolveToken's result for position 1, given the start set and a
			// separate set holding 34, rather than on input.LA(1) itself.
			int firstLa = ResolveToken(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 48, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171, 244, 245, 246 }, new int[] { 34 });
			switch (firstLa)
			{
				case 6:
				case 12:
				case 14:
				case 15:
				case 16:
				case 17:
				case 27:
				case 30:
				case 33:
				case 41:
				case 42:
				case 43:
				case 44:
				case 62:
				case 66:
				case 67:
				case 68:
				case 70:
				case 75:
				case 80:
				case 81:
				case 82:
				case 83:
				case 84:
				case 85:
				case 86:
				case 87:
				case 88:
				case 89:
				case 90:
				case 91:
				case 92:
				case 171:
					alt = 4;
					break;
				case 48:
					alt = 2;
					break;
				case 244:
					alt = 1;
					break;
				// For token 34 the second token decides. A 71 defers the choice to the third
				// token, while end of input (-1), 10 and the listed follow tokens such as 95, 100
				// or 243 select alt 4. Anything else fails with ParseError 215, code 2.
				case 34:
					{
						int secondLa = input.LA(2);
						ExpectTokens(1, skipExpectations ? null : new int[] { 10, 34, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64, 68, 69, 71, 95, 100, 146, 151, 152, 153, 198, 219, 243 }, true);
						if (secondLa == 71)
						{
							int thirdLa = input.LA(3);
							ExpectTokens(2, skipExpectations ? null : new int[] { 34, 48 }, true);
							// The ResolveToken test is checked first here, so a third token that
							// matches it selects ParseComparison; only a literal 48 that does not
							// match it selects ParseStarColumn. For example, 34 71 48 goes to alt
							// 2 unless ResolveToken(3, {48}) also returns 48.
							if (thirdLa == ResolveToken(3, new int[] { 48 }))
								alt = 4;
							else if (thirdLa == 48)
								alt = 2;
							else
							{
								ParseError error = new ParseError("", 215, 6, input);
								MarkDecision(2, false);
								ReportFailure(error);
								return;
							}
						}
						else if (secondLa == -1 || secondLa == 10
							|| secondLa == ResolveToken(2, new int[] { -1, 10, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64, 68, 69, 71, 95, 100, 146, 151, 152, 153, 198, 219, 243 })
							|| (secondLa >= 42 && secondLa <= 56) || (secondLa >= 60 && secondLa <= 61)
							|| (secondLa >= 63 && secondLa <= 64) || (secondLa >= 68 && secondLa <= 69)
							|| secondLa == 95 || secondLa == 100 || secondLa == 146
							|| (secondLa >= 151 && secondLa <= 153)
							|| secondLa == 198 || secondLa == 219 || secondLa == 243)
						{
							alt = 4;
						}
						else
						{
							ParseError error = new ParseError("", 215, 2, input);
							MarkDecision(1, false);
							ReportFailure(error);
							return;
						}
					}
					break;
				// Tokens 245 and 246 require 71 next. The literal 48 is then tested before
				// ResolveToken, the reverse of the order in the 34 case, so 245 71 48 always
				// selects alt 3.
				case 245:
				case 246:
					{
						int secondLa = input.LA(2);
						ExpectTokens(1, skipExpectations ? null : new int[] { 71 }, true);
						if (secondLa == 71)
						{
							int thirdLa = input.LA(3);
							ExpectTokens(2, skipExpectations ? null : new int[] { 34, 48 }, true);
							if (thirdLa == 48)
								alt = 3;
							else if (thirdLa == ResolveToken(3, new int[] { 48 }))
								alt = 4;
							else
							{
								ParseError error = new ParseError("", 215, 7, input);
								MarkDecision(2, false);
								ReportFailure(error);
								return;
							}
						}
						else
						{
							ParseError error = new ParseError("", 215, 4, input);
							MarkDecision(1, false);
							ReportFailure(error);
							return;
						}
					}
					break;
				default:
					{
						ParseError error = new ParseError("", 215, 0, input);
						MarkDecision(-1, false);
						ReportFailure(error);
						return;
					}
			}

			switch (alt)
			{
				case 1:
					Match(input, 244, ExpressionFollow1);
					if (Failed)
						return;
					break;
				case 2:
					PushFollow(ExpressionFollow2);
					ParseStarColumn();
					LeaveFollow(-1, ExpressionFollow2);
					FollowStackPointer--;
					if (Failed)
						return;
					break;
				case 3:
					// The 245–246 range is checked again before the token is accepted. On success,
					// ErrorRecovery and Failed are cleared before tokens 71 and 48 are matched;
					// otherwise a MismatchFailure is reported and the rule returns.
					if (input.LA(1) >= 245 && input.LA(1) <= 246)
					{
						ExpectSet(1, new TokenBitSet(new ulong[] { 0UL, 128UL }));
						EmptyTokenSet();
						ErrorRecovery = false;
						Failed = false;
					}
					else
					{
						MismatchFailure mismatch = new MismatchFailure(null, input);
						ReportFailure(mismatch);
						return;
					}
					Match(input, 71, ExpressionFollow3);
					if (Failed)
						return;
					Match(input, 48, ExpressionFollow4);
					if (Failed)
						return;
					break;
				case 4:
					PushFollow(ExpressionFollow5);
					ParseComparison();
					LeaveFollow(-1, ExpressionFollow5);
					FollowStackPointer--;
					if (Failed)
						return;
					break;
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}

	/// <summary>
	/// Parses a left operand, which is either a 245/246 token followed by 71 and 34, or a
	/// ParseStatement. It then parses an optional ParseOperatorSuffix when the next token lies in
	/// 42–56, 60–61 or 63–64.
	/// </summary>
	public void ParseComparison()
	{
		try
		{
			int alt = 2;
			int firstLa = input.LA(1);
			ExpectTokens(-1, skipExpectations ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171, 245, 246 }, true);
			// The range 245–246 is tested first, so those tokens always take alt 1 even though
			// they also appear in the ResolveToken candidate set below.
			if (firstLa >= 245 && firstLa <= 246)
			{
				alt = 1;
			}
			else if (firstLa == 6 || firstLa == 12 || (firstLa >= 14 && firstLa <= 17)
				|| firstLa == 27 || firstLa == 30 || firstLa == 33
				|| firstLa == ResolveToken(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171, 245, 246 })
				|| (firstLa >= 41 && firstLa <= 44) || firstLa == 62
				|| (firstLa >= 66 && firstLa <= 68) || firstLa == 70 || firstLa == 75
				|| (firstLa >= 80 && firstLa <= 92) || firstLa == 171)
			{
				alt = 2;
			}
			else
			{
				// Tokens outside both sets fail with ParseError 216 and return before any token is
				// matched by this rule.
				ParseError error = new ParseError("", 216, 0, input);
				MarkDecision(-1, false);
				ReportFailure(error);
				return;
			}

			switch (alt)
			{
				case 1:
					if (input.LA(1) >= 245 && input.LA(1) <= 246)
					{
						ExpectSet(1, new TokenBitSet(new ulong[] { 0UL, 128UL }));
						EmptyTokenSet();
						ErrorRecovery = false;
						Failed = false;
					}
					else
					{
						MismatchFailure mismatch = new MismatchFailure(null, input);
						ReportFailure(mismatch);
						return;
					}
					Match(input, 71, ComparisonFollow1);
					if (Failed)
						return;
					Match(input, 34, ComparisonFollow2);
					if (Failed)
						return;
					break;
				case 2:
					PushFollow(ComparisonFollow3);
					ParseStatement();
					LeaveFollow(-1, ComparisonFollow3);
					FollowStackPointer--;
					if (Failed)
						return;
					break;
			}

			// For example, a left operand followed by token 50 parses the suffix, because 50 lies
			// in 42–56. Token 57 lies in no range, so the suffix is skipped and the rule ends.
			int operatorAlt = 2;
			int operatorLa = input.LA(1);
			ExpectTokens(-1, skipExpectations ? null : new int[] { 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64 }, true);
			if ((operatorLa >= 42 && operatorLa <= 56) || (operatorLa >= 60 && operatorLa <= 61) || (operatorLa >= 63 && operatorLa <= 64))
				operatorAlt = 1;
			else if (parseMode == ParseMode.Normal)
				MarkDecision(-1, true);

			if (operatorAlt == 1)
			{
				PushFollow(ComparisonFollow4);
				ParseOperatorSuffix();
				LeaveFollow(-1, ComparisonFollow4);
				FollowStackPointer--;
				if (Failed)
					return;
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}

	/// <summary>
	/// Matches token 153, then one or more value rows separated by token 95, so 153 r1 95 r2 parses
	/// two rows. Each row raises its own clause events.
	/// </summary>
	public void ParseValuesClause()
	{
		try
		{
			Match(input, 153, ValuesClauseFollow1);
			if (Failed)
				return;
			PushFollow(ValuesClauseFollow2);
			ParseValueRow();
			LeaveFollow(-1, ValuesClauseFollow2);
			FollowStackPointer--;
			if (Failed)
				return;

			while (true)
			{
				int commaAlt = 2;
				int commaLa = input.LA(1);
				ExpectTokens(-1, skipExpectations ? null : new int[] { 95 }, true);
				if (commaLa == 95)
					commaAlt = 1;
				else if (parseMode == ParseMode.Normal)
					MarkDecision(-1, true);

				if (commaAlt != 1)
					break;

				Match(input, 95, ValuesClauseFollow3);
				if (Failed)
					return;
				PushFollow(ValuesClauseFollow4);
				ParseValueRow();
				LeaveFollow(-1, ValuesClauseFollow4);
				FollowStackPointer--;
				if (Failed)
					return;
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}

	/// <summary>
	/// Parses token 68, one or more SQL expressions separated by 95, and a closing 69. After each
	/// expression, outside backtracking, it requests a SetValueClause built from that expression
	/// through CreateClause and passes the returned node to AddToClause. For example, 68 e1 95 e2
	/// 69 produces two clauses, in input order.
	/// </summary>
	public void ParseValueRow()
	{
		SqlNode value = null;

		try
		{
			Match(input, 68, ValueRowFollow1);
			if (Failed)
				return;
			PushFollow(ValueRowFollow2);
			value = ParseSqlExpression();
			LeaveFollow(-1, ValueRowFollow2);
			FollowStackPointer--;
			if (Failed)
				return;
			// Events are skipped while backtracking, so a speculative pass creates no clauses. A
			// failed ParseSqlExpression never reaches this point because of the Failed check
			// above.
			if (backtracking == 0)
			{
				SqlNode clause = RaiseEvent<SqlNode>(ParseEvent.CreateClause, new object[] { StmtClauseType.SetValueClause, value });
				RaiseEvent<SqlNode>(ParseEvent.AddToClause, new object[] { StmtClauseType.SetValueClause, clause });
			}

			while (true)
			{
				int commaAlt = 2;
				int commaLa = input.LA(1);
				ExpectTokens(-1, skipExpectations ? null : new int[] { 95 }, true);
				if (commaLa == 95)
					commaAlt = 1;
				else if (parseMode == ParseMode.Normal)
					MarkDecision(-1, true);

				if (commaAlt != 1)
					break;

				Match(input, 95, ValueRowFollow3);
				if (Failed)
					return;
				PushFollow(ValueRowFollow4);
				value = ParseSqlExpression();
				LeaveFollow(-1, ValueRowFollow4);
				FollowStackPointer--;
				if (Failed)
					return;
				if (backtracking == 0)
				{
					SqlNode clause = RaiseEvent<SqlNode>(ParseEvent.CreateClause, new object[] { StmtClauseType.SetValueClause, value });
					RaiseEvent<SqlNode>(ParseEvent.AddToClause, new object[] { StmtClauseType.SetValueClause, clause });
				}
			}

			// The closing 69 is matched only after the loop exits, so clauses for every expression
			// have already been raised when a missing 69 fails the row.
			Match(input, 69, ValueRowFollow5);
			if (Failed)
				return;
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}

	/// <summary>
	/// Matches token 255 and raises CreateClause for a Returning clause before any column is read.
	/// It then adds one Column node per identifier in a 95-separated list, so 255 a 95 b yields two
	/// Column nodes.
	/// </summary>
	public void ParseReturningClause()
	{
		string columnName = null;

		try
		{
			Match(input, 255, ReturningClauseFollow1);
			if (Failed)
				return;
			if (backtracking == 0)
				RaiseEvent<SqlNode>(ParseEvent.CreateClause, new object[] { StmtClauseType.Returning });
			PushFollow(ReturningClauseFollow2);
			columnName = ParseIdentifier();
			LeaveFollow(-1, ReturningClauseFollow2);
			FollowStackPointer--;
			if (Failed)
				return;
			if (backtracking == 0)
			{
				// CreateNode receives the identifier text returned by ParseIdentifier, and the
				// node it returns is what AddToClause attaches to the Returning clause.
				SqlNode column = RaiseEvent<SqlNode>(ParseEvent.CreateNode, new object[] { SqlNodeType.Column, columnName });
				RaiseEvent<SqlNode>(ParseEvent.AddToClause, new object[] { StmtClauseType.Returning, column });
			}

			while (true)
			{
				int commaAlt = 2;
				int commaLa = input.LA(1);
				ExpectTokens(-1, skipExpectations ? null : new int[] { 95 }, true);
				if (commaLa == 95)
					commaAlt = 1;
				else if (parseMode == ParseMode.Normal)
					MarkDecision(-1, true);

				if (commaAlt != 1)
					break;

				Match(input, 95, ReturningClauseFollow3);
				if (Failed)
					return;
				PushFollow(ReturningClauseFollow4);
				columnName = ParseIdentifier();
				LeaveFollow(-1, ReturningClauseFollow4);
				FollowStackPointer--;
				if (Failed)
					return;
				if (backtracking == 0)
				{
					SqlNode column = RaiseEvent<SqlNode>(ParseEvent.CreateNode, new object[] { SqlNodeType.Column, columnName });
					RaiseEvent<SqlNode>(ParseEvent.AddToClause, new object[] { StmtClauseType.Returning, column });
				}
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}

	/// <summary>
	/// Raises BeginStatement for Delete, matches token 247, then parses in order an optional
	/// ParseParenthesizedLimit (on token 242), the required ParseDmlTarget, and optional parts
	/// keyed by tokens 243, 152, 198 and 219. EndStatement is raised at the end of the try block,
	/// after every step has succeeded, and only outside backtracking.
	/// </summary>
	public void ParseDeleteStatement()
	{
		// BeginStatement is raised before the try block, so it is signalled even when token 247
		// then fails to match.
		if (backtracking == 0)
			SignalEvent(ParseEvent.BeginStatement, new object[] { StmtType.Delete });

		try
		{
			Match(input, 247, DeleteStatementFollow1);
			if (Failed)
				return;

			int limitAlt = 2;
			int limitLa = input.LA(1);
			ExpectTokens(-1, skipExpectations ? null : new int[] { 242 }, true);
			if (limitLa == 242)
				limitAlt = 1;
			else if (parseMode == ParseMode.Normal)
				MarkDecision(-1, true);

			if (limitAlt == 1)
			{
				PushFollow(DeleteStatementFollow2);
				ParseParenthesizedLimit();
				LeaveFollow(-1, DeleteStatementFollow2);
				FollowStackPointer--;
				if (Failed)
					return;
			}

			PushFollow(DeleteStatementFollow3);
			ParseDmlTarget();
			LeaveFollow(-1, DeleteStatementFollow3);
			FollowStackPointer--;
			if (Failed)
				return;

			// The optional checks run in sequence and each is tested once, so the input must
			// follow the order 243, 152, 198, 219. A 152 appearing before 243 skips the where part
			// and goes straight to ParseFromHeader.
			int whereAlt = 2;
			int whereLa = input.LA(1);
			ExpectTokens(-1, skipExpectations ? null : new int[] { 243 }, true);
			if (whereLa == 243)
				whereAlt = 1;
			else if (parseMode == ParseMode.Normal)
				MarkDecision(-1, true);

			if (whereAlt == 1)
			{
				PushFollow(DeleteStatementFollow4);
				ParseWhereClause();
				LeaveFollow(-1, DeleteStatementFollow4);
				FollowStackPointer--;
				if (Failed)
					return;
			}

			int fromAlt = 2;
			int fromLa = input.LA(1);
			ExpectTokens(-1, skipExpectations ? null : new int[] { 152 }, true);
			if (fromLa == 152)
				fromAlt = 1;
			else if (parseMode == ParseMode.Normal)
				MarkDecision(-1, true);

			if (fromAlt == 1)
			{
				PushFollow(DeleteStatementFollow5);
				ParseFromHeader();
				LeaveFollow(-1, DeleteStatementFollow5);
				FollowStackPointer--;
				if (Failed)
					return;
			}

			int trailingAlt = 2;
			int trailingLa = input.LA(1);
			ExpectTokens(-1, skipExpectations ? null : new int[] { 198 }, true);
			if (trailingLa == 198)
				trailingAlt = 1;
			else if (parseMode == ParseMode.Normal)
				MarkDecision(-1, true);

			if (trailingAlt == 1)
			{
				PushFollow(DeleteStatementFollow6);
				ParseTrailingClause();
				LeaveFollow(-1, DeleteStatementFollow6);
				FollowStackPointer--;
				if (Failed)
					return;
			}

			int listAlt = 2;
			int listLa = input.LA(1);
			ExpectTokens(-1, skipExpectations ? null : new int[] { 219 }, true);
			if (listLa == 219)
				listAlt = 1;
			else if (parseMode == ParseMode.Normal)
				MarkDecision(-1, true);

			if (listAlt == 1)
			{
				PushFollow(DeleteStatementFollow7);
				ParseExpressionList2();
				LeaveFollow(-1, DeleteStatementFollow7);
				FollowStackPointer--;
				if (Failed)
					return;
			}

			if (backtracking == 0)
				SignalEvent(ParseEvent.EndStatement, new object[0]);
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}

	/// <summary>
	/// Matches token 152 and an identifier. Outside backtracking, it then creates a DmlTargetClause
	/// from the identifier text and passes that clause to AddToClause through SignalEvent rather
	/// than RaiseEvent.
	/// </summary>
	public void ParseDmlTarget()
	{
		string targetName = null;

		try
		{
			Match(input, 152, DmlTargetFollow1);
			if (Failed)
				return;
			PushFollow(DmlTargetFollow2);
			targetName = ParseIdentifier();
			LeaveFollow(-1, DmlTargetFollow2);
			FollowStackPointer--;
			if (Failed)
				return;
			if (backtracking == 0)
			{
				SqlNode clause = RaiseEvent<SqlNode>(ParseEvent.CreateClause, new object[] { StmtClauseType.DmlTargetClause, targetName });
				SignalEvent(ParseEvent.AddToClause, new object[] { StmtClauseType.DmlTargetClause, clause });
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}

	/// <summary>
	/// Matches token 198 and one SQL expression. The expression's result is not kept, and no event
	/// is raised in this method.
	/// </summary>
	public void ParseOnlyExpression()
	{
		try
		{
			Match(input, 198, OnlyExpressionFollow1);
			if (Failed)
				return;
			PushFollow(OnlyExpressionFollow2);
			ParseSqlExpression();
			LeaveFollow(-1, OnlyExpressionFollow2);
			FollowStackPointer--;
			if (Failed)
				return;
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}

	/// <summary>
	/// Raises BeginStatement for Update, matches token 248 and ParseUpdateBody, then parses an
	/// optional ParseReturningClause when token 255 follows. EndStatement is raised only when every
	/// step succeeded and backtracking is zero.
	/// </summary>
	public void ParseUpdateStatement()
	{
		if (backtracking == 0)
			SignalEvent(ParseEvent.BeginStatement, new object[] { StmtType.Update });

		try
		{
			Match(input, 248, UpdateStatementFollow1);
			if (Failed)
				return;
			PushFollow(UpdateStatementFollow2);
			ParseUpdateBody();
			LeaveFollow(-1, UpdateStatementFollow2);
			FollowStackPointer--;
			if (Failed)
				return;

			int returningAlt = 2;
			int returningLa = input.LA(1);
			ExpectTokens(-1, skipExpectations ? null : new int[] { 255 }, true);
			if (returningLa == 255)
				returningAlt = 1;
			else if (parseMode == ParseMode.Normal)
				MarkDecision(-1, true);

			// The returning clause is parsed after the body, so its Returning clause events come
			// after any events raised by ParseUpdateBody.
			if (returningAlt == 1)
			{
				PushFollow(UpdateStatementFollow3);
				ParseReturningClause();
				LeaveFollow(-1, UpdateStatementFollow3);
				FollowStackPointer--;
				if (Failed)
					return;
			}

			if (backtracking == 0)
				SignalEvent(ParseEvent.EndStatement, new object[0]);
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (backtracking == 0 && parseMode == ParseMode.Normal)
				completionTracker.Complete(backtracking);
		}
	}
}
