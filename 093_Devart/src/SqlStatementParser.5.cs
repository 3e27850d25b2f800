/*
 * Recursive-descent rules for function calls, aggregate and windowed calls, expression lists,
 * ORDER BY items, OVER clauses and dotted or qualified names. Each rule picks its path by checking
 * token types through input.LA, then matches tokens or calls another rule. ParseAggregateFunction
 * leads into ParseSqlFunction and ParseOverClause, which reach ParseWildcardColumn,
 * ParseDistinctOperand and ParseNodeList. ParseCoreFunction uses ParseIdentifier and
 * ParseExpressionList. The rules share parser state: the follow stack driven by PushFollow,
 * RecordFollow and followPointer, the failed flag checked after each step, and offset and
 * cacheLevel, which gate node creation, events and cache.Set. Apart from ParseIdentifier, whose
 * finally block sets its result, rules build values, nodes and events only when offset is 0.
 */
using System.Collections.Generic;
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlStatementParser : ExpressionParser
{
	/// <summary>
	/// Parses a call whose first token is in 80–92. Tokens 80–81 are consumed directly, followed by
	/// token 68, then a wildcard or ParseCountArgument, then token 69. Tokens 82–92 go through
	/// ParseSqlFunction and may be followed by ParseOverClause when token 98 comes next. Returns
	/// the node assigned by ParseWildcardColumn or ParseSqlFunction, or null on a mismatch, a
	/// caught error or a nonzero offset.
	/// </summary>
	public SqlNode ParseAggregateFunction()
	{
		SqlNode result = null;
		SqlNode node = null;

		// Raises a CreateNode check event with AggregateFunction and the text TokenText(1) gives
		// for the upcoming token, before anything is consumed, and only when offset is 0.
		if (offset == 0) Check(ParseEvent.CreateNode, new object[] { SqlNodeType.AggregateFunction, TokenText(1) });

		try
		{
			// Both valid branches overwrite the default of 2. Any token outside 80–92 reports an
			// error and returns null before the switch is reached.
			int alternative = 2;
			int lookahead = input.LA(1);
			// Registers every token type that can begin this rule as expected at the current
			// position, unless suppressExpected is set, so an error report can list them.
			AddExpectedTokens(-1, suppressExpected ? null : new int[] { 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92 }, true);

			// The ranges 80–81 and 82–92 do not overlap, so one token of lookahead picks the
			// branch. The range 82–92 is exactly the union of the two ranges ParseSqlFunction
			// accepts.
			if (lookahead >= 80 && lookahead <= 81)
			{
				alternative = 1;
			}
			else if (lookahead >= 82 && lookahead <= 92)
			{
				alternative = 2;
			}
			else
			{
				// RecordDecision(-1, false) marks the decision as failed at the current depth
				// before the error is reported. Nothing has been consumed yet.
				ParseError error = new ParseError("", 49, 0, input);
				RecordDecision(-1, false);
				ReportRecognitionError(error);
				return result;
			}

			switch (alternative)
			{
				case 1:
				{
					// The branch accepts a range of token types, so the token is consumed directly
					// instead of through Match, which takes a single type. After that,
					// errorRecovery and failed are cleared.
					if (input.LA(1) >= 80 && input.LA(1) <= 81)
					{
						RecordFollow(1, new TokenBitSet(new ulong[] { 0ul, 16ul }));
						ConsumeToken();
						base.errorRecovery = false;
						base.failed = false;
					}
					else
					{
						MismatchFailure mismatch = new MismatchFailure(null, input);
						ReportRecognitionError(mismatch);
						return result;
					}

					// Each Match is followed by a failed check, so a mismatch stops the rule at
					// once and returns null, and the caller's own failed check then stops it too.
					Match(input, 68, LookaheadSet157);
					if (base.failed) return result;

					int argumentAlternative = 2;
					int argumentToken = input.LA(1);
					// Token 48 selects the wildcard argument, and any other listed token selects
					// ParseCountArgument. Token 34 is in the expected list, but the condition
					// below accepts it only by comparing with the value IdentifierAt returns.
					AddExpectedTokens(-1, suppressExpected ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 48, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);

					if (argumentToken == 48)
					{
						argumentAlternative = 1;
					}
					else if (argumentToken == 6 || argumentToken == 12
						|| (argumentToken >= 14 && argumentToken <= 17)
						|| argumentToken == 27 || argumentToken == 30 || argumentToken == 33
						|| argumentToken == IdentifierAt(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 48, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 })
						|| (argumentToken >= 41 && argumentToken <= 44)
						|| argumentToken == 62
						|| (argumentToken >= 66 && argumentToken <= 68)
						|| argumentToken == 70 || argumentToken == 75
						|| (argumentToken >= 80 && argumentToken <= 92)
						|| argumentToken == 171)
					{
						argumentAlternative = 2;
					}
					else
					{
						ParseError error = new ParseError("", 47, 0, input);
						RecordDecision(-1, false);
						ReportRecognitionError(error);
						return result;
					}

					switch (argumentAlternative)
					{
						case 1:
							// Each PushFollow is paired with the followPointer decrement after the
							// call. The failed check comes after the decrement, so the stack stays
							// balanced whether the sub-rule succeeds or fails.
							PushFollow(LookaheadSet158);
							node = ParseWildcardColumn();
							RecordFollow(-1, LookaheadSet158);
							followPointer--;
							if (base.failed) return result;
							break;
						case 2:
							PushFollow(LookaheadSet159);
							ParseCountArgument();
							RecordFollow(-1, LookaheadSet159);
							followPointer--;
							if (base.failed) return result;
							break;
					}

					Match(input, 69, LookaheadSet160);
					if (base.failed) return result;
					break;
				}
				case 2:
				{
					PushFollow(LookaheadSet161);
					// The function is parsed first. The decision that follows looks only at the
					// token after it.
					node = ParseSqlFunction();
					RecordFollow(-1, LookaheadSet161);
					followPointer--;
					if (base.failed) return result;

					int overAlternative = 2;
					int overToken = input.LA(1);
					AddExpectedTokens(-1, suppressExpected ? null : new int[] { 98 }, true);
					// Token 98 is optional here. When it is absent and cacheLevel is 0,
					// RecordDecision is called with true, unlike the error paths, which pass
					// false.
					if (overToken == 98) overAlternative = 1;
					else if (cacheLevel == 0) RecordDecision(-1, true);

					if (overAlternative == 1)
					{
						PushFollow(LookaheadSet162);
						ParseOverClause();
						RecordFollow(-1, LookaheadSet162);
						followPointer--;
						if (base.failed) return result;
					}
					break;
				}
			}

			// Only here, after every step succeeded, is node copied to result, so any early return
			// yields null.
			if (offset == 0) result = node;
		}
		catch (RecognitionError re)
		{
			// RecognitionError is handled locally by OnError and then ReportError. result keeps
			// its value, which is still null because it is assigned only at the end of the try.
			OnError(re);
			ReportError(input, re);
		}
		finally
		{
			// Runs on every exit, including early returns and caught errors. With both counters at
			// 0 this amounts to cache.Set(0).
			if (offset == 0 && cacheLevel == 0) cache.Set(offset);
		}
		return result;
	}

	/// <summary>
	/// Two shapes, both enclosed by tokens 68 and 69. Tokens 82–83 take a wildcard or a
	/// ParseDistinctOperand argument, while 84–92 take only ParseDistinctOperand. The leading token
	/// is consumed without building a node here, so the value returned is the argument's node.
	/// </summary>
	public SqlNode ParseSqlFunction()
	{
		SqlNode result = null;
		SqlNode node = null;

		try
		{
			int alternative = 2;
			int lookahead = input.LA(1);
			AddExpectedTokens(-1, suppressExpected ? null : new int[] { 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92 }, true);

			if (lookahead >= 82 && lookahead <= 83)
			{
				alternative = 1;
			}
			else if (lookahead >= 84 && lookahead <= 92)
			{
				alternative = 2;
			}
			else
			{
				// A token outside 82–92 reports an error at the current position and returns null
				// without consuming anything.
				ParseError error = new ParseError("", 51, 0, input);
				RecordDecision(-1, false);
				ReportRecognitionError(error);
				return result;
			}

			switch (alternative)
			{
				case 1:
				{
					if (input.LA(1) >= 82 && input.LA(1) <= 83)
					{
						RecordFollow(1, new TokenBitSet(new ulong[] { 0ul, 16ul }));
						ConsumeToken();
						base.errorRecovery = false;
						base.failed = false;
					}
					else
					{
						MismatchFailure mismatch = new MismatchFailure(null, input);
						ReportRecognitionError(mismatch);
						return result;
					}

					Match(input, 68, LookaheadSet164);
					if (base.failed) return result;

					int argumentAlternative = 2;
					int argumentToken = input.LA(1);
					// Compared with the list in ParseAggregateFunction, this one adds 57 and 147,
					// the two tokens ParseDistinctOperand checks for its leading option.
					AddExpectedTokens(-1, suppressExpected ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 48, 57, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 147, 171 }, true);

					if (argumentToken == 48)
					{
						argumentAlternative = 1;
					}
					else if (argumentToken == 6 || argumentToken == 12
						|| (argumentToken >= 14 && argumentToken <= 17)
						|| argumentToken == 27 || argumentToken == 30 || argumentToken == 33
						|| argumentToken == IdentifierAt(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 48, 57, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 147, 171 })
						|| (argumentToken >= 41 && argumentToken <= 44)
						|| argumentToken == 57 || argumentToken == 62
						|| (argumentToken >= 66 && argumentToken <= 68)
						|| argumentToken == 70 || argumentToken == 75
						|| (argumentToken >= 80 && argumentToken <= 92)
						|| argumentToken == 147 || argumentToken == 171)
					{
						argumentAlternative = 2;
					}
					else
					{
						ParseError error = new ParseError("", 50, 0, input);
						RecordDecision(-1, false);
						ReportRecognitionError(error);
						return result;
					}

					switch (argumentAlternative)
					{
						case 1:
							PushFollow(LookaheadSet165);
							node = ParseWildcardColumn();
							RecordFollow(-1, LookaheadSet165);
							followPointer--;
							if (base.failed) return result;
							break;
						case 2:
							PushFollow(LookaheadSet166);
							node = ParseDistinctOperand();
							RecordFollow(-1, LookaheadSet166);
							followPointer--;
							if (base.failed) return result;
							break;
					}

					Match(input, 69, LookaheadSet167);
					if (base.failed) return result;
					break;
				}
				case 2:
				{
					// Consumes the token directly, as the first branch does, but for the range
					// 84–92. No wildcard check follows, so a token 48 after token 68 is handed to
					// ParseDistinctOperand.
					if (input.LA(1) >= 84 && input.LA(1) <= 92)
					{
						RecordFollow(1, new TokenBitSet(new ulong[] { 0ul, 16ul }));
						ConsumeToken();
						base.errorRecovery = false;
						base.failed = false;
					}
					else
					{
						MismatchFailure mismatch = new MismatchFailure(null, input);
						ReportRecognitionError(mismatch);
						return result;
					}

					Match(input, 68, LookaheadSet169);
					if (base.failed) return result;

					PushFollow(LookaheadSet170);
					node = ParseDistinctOperand();
					RecordFollow(-1, LookaheadSet170);
					followPointer--;
					if (base.failed) return result;

					Match(input, 69, LookaheadSet171);
					if (base.failed) return result;
					break;
				}
			}

			if (offset == 0) result = node;
		}
		catch (RecognitionError re)
		{
			OnError(re);
			ReportError(input, re);
		}
		finally
		{
			if (offset == 0 && cacheLevel == 0) cache.Set(offset);
		}
		return result;
	}

	/// <summary>
	/// Matches exactly one token 48. When offset is 0 it creates a Column node named "*", and on a
	/// mismatch it returns null.
	/// </summary>
	public SqlNode ParseWildcardColumn()
	{
		SqlNode result = null;

		try
		{
			Match(input, 48, LookaheadSet172);
			if (base.failed) return result;
			if (offset == 0) result = Create<SqlNode>(ParseEvent.CreateNode, new object[] { SqlNodeType.Column, "*" });
		}
		catch (RecognitionError re)
		{
			OnError(re);
			ReportError(input, re);
		}
		finally
		{
			if (offset == 0 && cacheLevel == 0) cache.Set(offset);
		}
		return result;
	}

	/// <summary>
	/// Parses an optional leading option followed by an expression. For example, with token 57 or
	/// 147 first, the bool from ParseAllOption is applied; without either, isDistinct stays false.
	/// </summary>
	public SqlNode ParseDistinctOperand()
	{
		SqlNode result = null;
		bool isDistinct = false;
		SqlNode expression = null;

		try
		{
			int alternative = 2;
			int lookahead = input.LA(1);
			AddExpectedTokens(-1, suppressExpected ? null : new int[] { 57, 147 }, true);
			// Only 57 and 147 start the option. Any other token skips straight to ParseExpression,
			// and the default decision is recorded.
			if (lookahead == 57 || lookahead == 147) alternative = 1;
			else if (cacheLevel == 0) RecordDecision(-1, true);

			if (alternative == 1)
			{
				PushFollow(LookaheadSet173);
				isDistinct = ParseAllOption();
				RecordFollow(-1, LookaheadSet173);
				followPointer--;
				if (base.failed) return result;
			}

			PushFollow(LookaheadSet174);
			expression = ParseExpression();
			RecordFollow(-1, LookaheadSet174);
			followPointer--;
			if (base.failed) return result;

			// IsDistinct is written only when the parsed expression is a SqlAggregateFunction, and
			// other node types pass through unchanged. The flag is assigned even when no option
			// was present, in which case it becomes false.
			if (offset == 0 && expression is SqlAggregateFunction) ((SqlAggregateFunction)expression).IsDistinct = isDistinct;
			if (offset == 0) result = expression;
		}
		catch (RecognitionError re)
		{
			OnError(re);
			ReportError(input, re);
		}
		finally
		{
			if (offset == 0 && cacheLevel == 0) cache.Set(offset);
		}
		return result;
	}

	/// <summary>
	/// Parses an identifier, token 68, an expression list and token 69, then creates a CoreFunction
	/// node holding the name from ParseIdentifier and the list. With offset 0, an empty argument
	/// list arrives as an empty, non-null list.
	/// </summary>
	public SqlNode ParseCoreFunction()
	{
		SqlNode result = null;
		string functionName = null;
		List<SqlNode> arguments = null;

		try
		{
			PushFollow(LookaheadSet175);
			functionName = ParseIdentifier();
			RecordFollow(-1, LookaheadSet175);
			followPointer--;
			if (base.failed) return result;

			Match(input, 68, LookaheadSet176);
			if (base.failed) return result;

			PushFollow(LookaheadSet177);
			arguments = ParseExpressionList();
			RecordFollow(-1, LookaheadSet177);
			followPointer--;
			if (base.failed) return result;

			Match(input, 69, LookaheadSet178);
			if (base.failed) return result;

			if (offset == 0) result = Create<SqlNode>(ParseEvent.CreateNode, new object[] { SqlNodeType.CoreFunction, functionName, arguments });
		}
		catch (RecognitionError re)
		{
			OnError(re);
			ReportError(input, re);
		}
		finally
		{
			if (offset == 0 && cacheLevel == 0) cache.Set(offset);
		}
		return result;
	}

	/// <summary>
	/// Returns the parsed expressions in source order. The first expression is optional, and each
	/// further one follows token 95. No expressions give an empty list, and an offset other than 0
	/// gives null.
	/// </summary>
	public List<SqlNode> ParseExpressionList()
	{
		List<SqlNode> result = null;
		SqlNode expression = null;
		// The list is allocated before the try so both the first step and the loop can append to
		// it. It becomes result only at the end, so a failure partway through discards the entries
		// collected so far.
		List<SqlNode> expressions = new List<SqlNode>();

		try
		{
			int alternative = 2;
			int lookahead = input.LA(1);
			AddExpectedTokens(-1, suppressExpected ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);

			if (lookahead == 6 || lookahead == 12
				|| (lookahead >= 14 && lookahead <= 17)
				|| lookahead == 27 || lookahead == 30 || lookahead == 33
				|| lookahead == IdentifierAt(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 })
				|| (lookahead >= 41 && lookahead <= 44)
				|| lookahead == 62
				|| (lookahead >= 66 && lookahead <= 68)
				|| lookahead == 70 || lookahead == 75
				|| (lookahead >= 80 && lookahead <= 92)
				|| lookahead == 171)
			{
				alternative = 1;
			}
			else if (cacheLevel == 0)
			{
				RecordDecision(-1, true);
			}

			if (alternative == 1)
			{
				// Each expression is bracketed by EnterScope and LeaveScope events tagged
				// "nested". LeaveScope is raised only after the expression has been added.
				if (offset == 0) Check(ParseEvent.EnterScope, new object[] { "nested" });
				PushFollow(LookaheadSet179);
				expression = ParseExpression();
				RecordFollow(-1, LookaheadSet179);
				followPointer--;
				if (base.failed) return result;
				if (offset == 0)
				{
					expressions.Add(expression);
					Check(ParseEvent.LeaveScope, new object[] { "nested" });
				}
			}

			// Loops while the next token is 95. For a 95 b 95 c the list ends with three entries,
			// and the loop exits at the first token that is not 95.
			while (true)
			{
				int loopAlternative = 2;
				int loopToken = input.LA(1);
				AddExpectedTokens(-1, suppressExpected ? null : new int[] { 95 }, true);
				if (loopToken == 95) loopAlternative = 1;
				else if (cacheLevel == 0) RecordDecision(-1, true);

				if (loopAlternative != 1)
				{
					break;
				}

				Match(input, 95, LookaheadSet180);
				if (base.failed) return result;
				if (offset == 0) Check(ParseEvent.EnterScope, new object[] { "nested" });
				PushFollow(LookaheadSet181);
				expression = ParseExpression();
				RecordFollow(-1, LookaheadSet181);
				followPointer--;
				if (base.failed) return result;
				if (offset == 0)
				{
					expressions.Add(expression);
					Check(ParseEvent.LeaveScope, new object[] { "nested" });
				}
			}

			if (offset == 0) result = expressions;
		}
		catch (RecognitionError re)
		{
			OnError(re);
			ReportError(input, re);
		}
		finally
		{
			if (offset == 0 && cacheLevel == 0) cache.Set(offset);
		}
		return result;
	}

	/// <summary>
	/// Requires tokens 93 and 94, then one or more items separated by token 95. Each item is
	/// reported through an AddClauseNode event with OrderByClause as soon as it is parsed, so
	/// nothing is returned.
	/// </summary>
	public void ParseOrderByClause()
	{
		SqlNode item = null;

		try
		{
			Match(input, 93, OrderKeywordSet);
			if (base.failed) return;
			Match(input, 94, EmptyTokenSet);
			if (base.failed) return;

			PushFollow(OrderItemFollowSet);
			item = ParseOrderByItem();
			RecordFollow(-1, OrderItemFollowSet);
			followPointer--;
			if (base.failed) return;
			// The event fires before the next separator is examined, so items arrive in source
			// order, and earlier items are already reported if a later one fails.
			if (offset == 0) Check(ParseEvent.AddClauseNode, new object[] { StmtClauseType.OrderByClause, item });

			while (true)
			{
				int alternative = 2;
				int lookahead = input.LA(1);
				AddExpectedTokens(-1, suppressExpected ? null : new int[] { 95 }, true);
				if (lookahead == 95) alternative = 1;
				else if (cacheLevel == 0) RecordDecision(-1, true);

				if (alternative != 1)
				{
					break;
				}

				Match(input, 95, OrderCommaSet);
				if (base.failed) return;

				PushFollow(NextOrderItemFollowSet);
				item = ParseOrderByItem();
				RecordFollow(-1, NextOrderItemFollowSet);
				followPointer--;
				if (base.failed) return;
				if (offset == 0) Check(ParseEvent.AddClauseNode, new object[] { StmtClauseType.OrderByClause, item });
			}
		}
		catch (RecognitionError re)
		{
			OnError(re);
			ReportError(input, re);
		}
		finally
		{
			if (offset == 0 && cacheLevel == 0) cache.Set(offset);
		}
	}

	/// <summary>
	/// Parses a value expression with an optional trailing token 96 or 97 and creates an
	/// OrderByClause node. For example, a trailing 97 passes "desc", while a trailing 96 or no
	/// suffix passes null, so those two produce the same node.
	/// </summary>
	public SqlNode ParseOrderByItem()
	{
		SqlNode result = null;
		ParsedToken descendingToken = null;
		SqlNode expression = null;

		try
		{
			PushFollow(SortExpressionFollowSet);
			expression = ParseValueExpression();
			RecordFollow(-1, SortExpressionFollowSet);
			followPointer--;
			if (base.failed) return result;

			int alternative = 3;
			int lookahead = input.LA(1);
			AddExpectedTokens(-1, suppressExpected ? null : new int[] { 96, 97 }, true);
			if (lookahead == 96) alternative = 1;
			else if (lookahead == 97) alternative = 2;
			else if (cacheLevel == 0) RecordDecision(-1, true);

			switch (alternative)
			{
				case 1:
					Match(input, 96, AscendingSet);
					if (base.failed) return result;
					break;
				case 2:
					// The token is captured before Match consumes it. Below, only whether it is
					// non-null matters.
					descendingToken = input.LT(1);
					Match(input, 97, DescendingSet);
					if (base.failed) return result;
					break;
			}

			if (offset == 0) result = Create<SqlNode>(ParseEvent.CreateClauseNode, new object[] { StmtClauseType.OrderByClause, expression, descendingToken != null ? "desc" : null });
		}
		catch (RecognitionError re)
		{
			OnError(re);
			ReportError(input, re);
		}
		finally
		{
			if (offset == 0 && cacheLevel == 0) cache.Set(offset);
		}
		return result;
	}

	/// <summary>
	/// Matches token 98, then token 68, then an optional part led by tokens 99 and 94 that hands
	/// the rest to ParseNodeList, then token 69. No node is built here.
	/// </summary>
	public void ParseOverClause()
	{
		try
		{
			Match(input, 98, OverKeywordSet);
			if (base.failed) return;
			Match(input, 68, OverOpenSet);
			if (base.failed) return;

			int alternative = 2;
			int lookahead = input.LA(1);
			AddExpectedTokens(-1, suppressExpected ? null : new int[] { 99 }, true);
			if (lookahead == 99) alternative = 1;
			else if (cacheLevel == 0) RecordDecision(-1, true);

			if (alternative == 1)
			{
				Match(input, 99, PartitionKeywordSet);
				if (base.failed) return;
				Match(input, 94, PartitionBySet);
				if (base.failed) return;

				PushFollow(PartitionListFollowSet);
				ParseNodeList();
				RecordFollow(-1, PartitionListFollowSet);
				followPointer--;
				if (base.failed) return;
			}

			Match(input, 69, OverCloseSet);
			if (base.failed) return;
		}
		catch (RecognitionError re)
		{
			OnError(re);
			ReportError(input, re);
		}
		finally
		{
			if (offset == 0 && cacheLevel == 0) cache.Set(offset);
		}
	}

	/// <summary>
	/// Chooses among three sub-rules with up to three tokens of lookahead, switching on the value
	/// IdentifierAt returns. A 68 leads to ParseParenthesizedExpressions, a 48 to ParseStarColumn,
	/// and a 34 is resolved further.
	/// </summary>
	public void ParseSelectItem2()
	{
		try
		{
			int alternative = 3;
			AddExpectedTokens(-1, suppressExpected ? null : new int[] { 34, 48, 68 }, true);

			switch (IdentifierAt(1, new int[] { 48, 68 }, new int[] { 34 }))
			{
				case 34:
				{
					// After a 34, a following 71 then 48 selects the star path, and a following 71
					// then an identifier selects ParseIdentifier. End of input (-1) right after 34
					// also selects ParseIdentifier. Anything else is reported as an error at the
					// depth where it was found.
					int secondToken = input.LA(2);
					AddExpectedTokens(1, suppressExpected ? null : new int[] { 71 }, true);
					if (secondToken == 71)
					{
						int thirdToken = input.LA(3);
						AddExpectedTokens(2, suppressExpected ? null : new int[] { 34, 48 }, true);
						if (thirdToken == 48)
						{
							alternative = 3;
							break;
						}
						if (thirdToken == IdentifierAt(3, new int[] { 48 }))
						{
							alternative = 1;
							break;
						}
						ParseError thirdError = new ParseError("", 58, 4, input);
						RecordDecision(2, false);
						ReportRecognitionError(thirdError);
						return;
					}
					if (secondToken == -1)
					{
						alternative = 1;
					}
					else
					{
						ParseError secondError = new ParseError("", 58, 1, input);
						RecordDecision(1, false);
						ReportRecognitionError(secondError);
						return;
					}
					break;
				}
				case 68:
					alternative = 2;
					break;
				case 48:
					alternative = 3;
					break;
				default:
				{
					ParseError error = new ParseError("", 58, 0, input);
					RecordDecision(-1, false);
					ReportRecognitionError(error);
					return;
				}
			}

			// The sub-rules' return values are not kept, so this rule only consumes input and
			// reports errors.
			switch (alternative)
			{
				case 1:
					PushFollow(SelectIdentifierFollowSet);
					ParseIdentifier();
					RecordFollow(-1, SelectIdentifierFollowSet);
					followPointer--;
					if (base.failed) return;
					break;
				case 2:
					PushFollow(SelectListFollowSet);
					ParseParenthesizedExpressions();
					RecordFollow(-1, SelectListFollowSet);
					followPointer--;
					if (base.failed) return;
					break;
				case 3:
					PushFollow(SelectStarFollowSet);
					ParseStarColumn();
					RecordFollow(-1, SelectStarFollowSet);
					followPointer--;
					if (base.failed) return;
					break;
			}
		}
		catch (RecognitionError re)
		{
			OnError(re);
			ReportError(input, re);
		}
		finally
		{
			if (offset == 0 && cacheLevel == 0) cache.Set(offset);
		}
	}

	/// <summary>
	/// Returns an optional ParseName prefix joined to the text of token 34. The prefix is taken
	/// only when LA(1) equals the value IdentifierAt gives and LA(2) is 71; otherwise token 34 is
	/// matched alone.
	/// </summary>
	public string ParseDottedName()
	{
		string result = null;
		string prefix = null;

		try
		{
			int alternative = 2;
			int lookahead = input.LA(1);
			AddExpectedTokens(-1, suppressExpected ? null : new int[] { 34 }, true);

			if (lookahead == IdentifierAt(1, new int[0]))
			{
				int secondToken = input.LA(2);
				AddExpectedTokens(1, suppressExpected ? null : new int[] { 71 }, true);
				if (secondToken == 71) alternative = 1;
				else if (cacheLevel == 0) RecordDecision(1, true);
			}
			else if (cacheLevel == 0)
			{
				RecordDecision(-1, true);
			}

			if (alternative == 1)
			{
				PushFollow(DottedPrefixFollowSet);
				prefix = ParseName();
				RecordFollow(-1, DottedPrefixFollowSet);
				followPointer--;
				if (base.failed) return result;
			}

			Match(input, 34, DottedNameSet);
			if (base.failed) return result;

			// string.Concat treats a null prefix as empty, so with no prefix the result is just
			// the text TokenText(-1) gives for the matched token.
			if (offset == 0) result = string.Concat(prefix, TokenText(-1));
		}
		catch (RecognitionError re)
		{
			OnError(re);
			ReportError(input, re);
		}
		finally
		{
			if (offset == 0 && cacheLevel == 0) cache.Set(offset);
		}
		return result;
	}

	/// <summary>
	/// Has the same shape as ParseDottedName with one more optional qualifier in front. After an
	/// identifier and a 71, IsQualifierPredicate decides whether a leading ParseName is taken. The
	/// result joins the qualifier and ParseDottedName's value, either of which may be null.
	/// </summary>
	public string ParseQualifiedName()
	{
		string result = null;
		string qualifier = null;
		string name = null;

		try
		{
			int alternative = 2;
			int lookahead = input.LA(1);
			AddExpectedTokens(-1, suppressExpected ? null : new int[] { 34 }, true);

			if (lookahead == IdentifierAt(1, new int[0]))
			{
				int secondToken = input.LA(2);
				AddExpectedTokens(1, suppressExpected ? null : new int[] { 71 }, true);
				if (secondToken == 71)
				{
					input.LA(3);
					// When the predicate fails, the cached error at offset + 1 is reported, but
					// this branch does not return. alternative keeps its default of 2, and control
					// goes on to ParseDottedName.
					if (IsQualifierPredicate()) alternative = 1;
					else if (cacheLevel == 0) ReportRecognitionError(cache.ErrorAt(offset + 1));
				}
				else if (cacheLevel == 0)
				{
					RecordDecision(1, true);
				}
			}
			else if (cacheLevel == 0)
			{
				RecordDecision(-1, true);
			}

			if (alternative == 1)
			{
				PushFollow(QualifierFollowSet);
				qualifier = ParseName();
				RecordFollow(-1, QualifierFollowSet);
				followPointer--;
				if (base.failed) return result;
			}

			PushFollow(QualifiedTailFollowSet);
			name = ParseDottedName();
			RecordFollow(-1, QualifiedTailFollowSet);
			followPointer--;
			if (base.failed) return result;

			if (offset == 0) result = string.Concat(qualifier, name);
		}
		catch (RecognitionError re)
		{
			OnError(re);
			ReportError(input, re);
		}
		finally
		{
			if (offset == 0 && cacheLevel == 0) cache.Set(offset);
		}
		return result;
	}

	/// <summary>
	/// Reads one-, two- or three-part names built from token 34 separated by token 71, given a
	/// first token that passes the IdentifierAt test. For example, 34 71 34 95 has LA(4)=95 and
	/// takes branch 2; 34 71 34 71 34 has LA(4)=71 and takes branch 1; 34 95 takes branch 3.
	/// </summary>
	public string ParseIdentifier()
	{
		string result = null;

		// Paired with RestoreBackslashStringEscapes in finally, so the setting is restored on
		// every exit, including early returns and caught errors.
		this.DisableBackslashStringEscapes(false);

		try
		{
			int alternative = 3;
			int firstToken = input.LA(1);
			AddExpectedTokens(-1, suppressExpected ? null : new int[] { 34 }, true);

			if (firstToken != IdentifierAt(1, new int[0]))
			{
				ParseError firstError = new ParseError("", 61, 0, input);
				RecordDecision(-1, false);
				ReportRecognitionError(firstError);
				return result;
			}

			int secondToken = input.LA(2);
			// The same follow list is used at depths 1 and 3. A second token that is neither 71
			// nor in the list is reported as an error at depth 1.
			AddExpectedTokens(1, suppressExpected ? null : new int[] { 10, 34, 45, 68, 69, 71, 73, 93, 95, 100, 146, 148, 149, 150, 152, 153, 154, 155, 156, 157, 160, 161, 162, 163, 168, 169, 174, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199, 202, 203, 205, 219, 243, 249, 255 }, true);

			if (secondToken == 71)
			{
				int thirdToken = input.LA(3);
				AddExpectedTokens(2, suppressExpected ? null : new int[] { 34 }, true);

				if (thirdToken != IdentifierAt(3, new int[0]))
				{
					ParseError thirdError = new ParseError("", 61, 2, input);
					RecordDecision(2, false);
					ReportRecognitionError(thirdError);
					return result;
				}

				int fourthToken = input.LA(4);
				AddExpectedTokens(3, suppressExpected ? null : new int[] { 10, 34, 45, 68, 69, 71, 73, 93, 95, 100, 146, 148, 149, 150, 152, 153, 154, 155, 156, 157, 160, 161, 162, 163, 168, 169, 174, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199, 202, 203, 205, 219, 243, 249, 255 }, true);

				if (fourthToken == 71)
				{
					alternative = 1;
				}
				else if (fourthToken == -1 || fourthToken == 10
					|| fourthToken == IdentifierAt(4, new int[] { -1, 10, 45, 68, 69, 71, 73, 93, 95, 100, 146, 148, 149, 150, 152, 153, 154, 155, 156, 157, 160, 161, 162, 163, 168, 169, 174, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199, 202, 203, 205, 219, 243, 249, 255 })
					|| fourthToken == 45
					|| (fourthToken >= 68 && fourthToken <= 69)
					|| fourthToken == 73 || fourthToken == 93 || fourthToken == 95 || fourthToken == 100 || fourthToken == 146
					|| (fourthToken >= 148 && fourthToken <= 150)
					|| (fourthToken >= 152 && fourthToken <= 157)
					|| (fourthToken >= 160 && fourthToken <= 163)
					|| (fourthToken >= 168 && fourthToken <= 169)
					|| fourthToken == 174
					|| (fourthToken >= 180 && fourthToken <= 199)
					|| (fourthToken >= 202 && fourthToken <= 203)
					|| fourthToken == 205 || fourthToken == 219 || fourthToken == 243 || fourthToken == 249 || fourthToken == 255)
				{
					alternative = 2;
				}
				else
				{
					ParseError fourthError = new ParseError("", 61, 4, input);
					RecordDecision(3, false);
					ReportRecognitionError(fourthError);
					return result;
				}
			}
			else if (secondToken == -1 || secondToken == 10
				|| secondToken == IdentifierAt(2, new int[] { -1, 10, 45, 68, 69, 71, 73, 93, 95, 100, 146, 148, 149, 150, 152, 153, 154, 155, 156, 157, 160, 161, 162, 163, 168, 169, 174, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199, 202, 203, 205, 219, 243, 249, 255 })
				|| secondToken == 45
				|| (secondToken >= 68 && secondToken <= 69)
				|| secondToken == 73 || secondToken == 93 || secondToken == 95 || secondToken == 100 || secondToken == 146
				|| (secondToken >= 148 && secondToken <= 150)
				|| (secondToken >= 152 && secondToken <= 157)
				|| (secondToken >= 160 && secondToken <= 163)
				|| (secondToken >= 168 && secondToken <= 169)
				|| secondToken == 174
				|| (secondToken >= 180 && secondToken <= 199)
				|| (secondToken >= 202 && secondToken <= 203)
				|| secondToken == 205 || secondToken == 219 || secondToken == 243 || secondToken == 249 || secondToken == 255)
			{
				alternative = 3;
			}
			else
			{
				ParseError secondError = new ParseError("", 61, 1, input);
				RecordDecision(1, false);
				ReportRecognitionError(secondError);
				return result;
			}

			switch (alternative)
			{
				case 1:
					PushFollow(FirstPartFollowSet);
					ParseName();
					RecordFollow(-1, FirstPartFollowSet);
					followPointer--;
					if (base.failed) return result;

					PushFollow(SecondPartFollowSet);
					ParseName();
					RecordFollow(-1, SecondPartFollowSet);
					followPointer--;
					if (base.failed) return result;

					Match(input, 34, ThreePartNameSet);
					if (base.failed) return result;
					break;
				case 2:
					PushFollow(PrefixFollowSet);
					ParseName();
					RecordFollow(-1, PrefixFollowSet);
					followPointer--;
					if (base.failed) return result;

					Match(input, 34, TwoPartNameSet);
					if (base.failed) return result;
					break;
				case 3:
					Match(input, 34, SinglePartNameSet);
					if (base.failed) return result;
					break;
			}

			// When offset is above 0, a failure is cleared if sourceInput's next token is 71, so
			// the caller sees success and can carry on with that token.
			if (offset > 0 && base.failed && sourceInput.LA(1) == 71) base.failed = false;
		}
		catch (RecognitionError re)
		{
			OnError(re);
			ReportError(input, re);
		}
		finally
		{
			if (offset == 0 && cacheLevel == 0) cache.Set(offset);

			this.RestoreBackslashStringEscapes(true);
			// The returned value comes from GetCompleteIdentifier, not from the matched tokens,
			// and it is computed after escapes are restored.
			result = this.GetCompleteIdentifier(true, false);
		}
		return result;
	}
}
