/*
 * Parses the query part of a SQL statement by recursive descent over an ANTLR token stream.
 * ParseQuery drives ParseQueryExpression, which reads a select core or a parenthesized query and
 * may chain set operators. It then calls ParseQueryClauses, while the select-list, star-column and
 * FROM-source rules handle the pieces. Nodes come from raised parse events such as AddClauseItem,
 * CreateAliasedItem and CreateSubquery, and these are raised only when BacktrackingLevel is 0, so
 * speculative passes consume tokens without building anything. Each rule wraps sub-rule calls in
 * PushFollow, CompleteFollow and a FollowStackPointer decrement, returns early once Failed is set,
 * and commits recorded expectations in finally.
 */
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlStatementParser : ExpressionParser
{
	/// <summary>
	/// Returns the node produced by the EndStatement handler, or null while backtracking, after a
	/// sub-rule sets Failed, or after a caught RecognitionError.
	/// </summary>
	public SqlNode ParseQuery()
	{
		SqlNode result = null;
		// Raised before the try, so BeginStatement fires even when the query later fails;
		// EndStatement follows only when both sub-rules complete.
		if (BacktrackingLevel == 0) RaiseEvent(ParseEvent.BeginStatement, new object[] { StmtType.Select });
		try
		{
			// PushFollow registers the follow set that error recovery inside the sub-rule uses;
			// CompleteFollow and the pointer decrement pop it again, and skipping the decrement
			// would leave a stale set for later recovery.
			PushFollow(FollowQueryExpressionInQuery);
			ParseQueryExpression();
			CompleteFollow(-1, FollowQueryExpressionInQuery);
			FollowStackPointer--;
			// Failed marks a sub-rule that did not match; returning at once stops the pass before
			// ParseQueryClauses runs or any further event is raised.
			if (Failed) return result;

			PushFollow(FollowQueryClausesInQuery);
			ParseQueryClauses();
			CompleteFollow(-1, FollowQueryClausesInQuery);
			FollowStackPointer--;
			if (Failed) return result;

			if (BacktrackingLevel == 0) result = RaiseEvent<SqlNode>(ParseEvent.EndStatement, new object[0]);
		}
		catch (RecognitionError error)
		{
			// ReportError then Recover resynchronizes the input so the caller can go on; result
			// stays null in this case.
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			// Expectations gathered by AddExpectedTokens are committed only for a non-speculative
			// parse outside completion mode.
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
		return result;
	}

	/// <summary>
	/// Parses optional trailing parts in a fixed order: ParseOrderByClause on token 93,
	/// ParseQueryOption on 203, any number of ParseQueryModifier on 205, ParseQueryTail on 168 and
	/// ParseExpressionList2 on 219. Each is chosen by one token of lookahead, so parts out of this
	/// order stay in the input for the caller; e.g. 205 then 203 runs the modifier loop once and
	/// returns with 203 unconsumed.
	/// </summary>
	public void ParseQueryClauses()
	{
		try
		{
			int alt = 2;
			int next = input.LA(1);
			// The candidate token is recorded as expected even when absent, so it is known at this
			// position; when SkipExpectedTokens is set, null is passed instead of the list.
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 93 }, true);
			// When the optional part is absent and completion mode is off, a completion point is
			// set at the current token with true, unlike the false used before syntax errors.
			if (next == 93) alt = 1;
			else if (CompletionMode == 0) SetCompletionPoint(-1, true);
			if (alt == 1)
			{
				PushFollow(FollowOrderByInQueryClauses);
				ParseOrderByClause();
				CompleteFollow(-1, FollowOrderByInQueryClauses);
				FollowStackPointer--;
				if (Failed) return;
			}

			alt = 2;
			next = input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 203 }, true);
			if (next == 203) alt = 1;
			else if (CompletionMode == 0) SetCompletionPoint(-1, true);
			if (alt == 1)
			{
				PushFollow(FollowFirstTrailingInQueryClauses);
				ParseQueryOption();
				CompleteFollow(-1, FollowFirstTrailingInQueryClauses);
				FollowStackPointer--;
				if (Failed) return;
			}

			// Repeats while the next token is 205, so zero modifiers are allowed; each pass
			// records the expectation and completion point again.
			while (true)
			{
				alt = 2;
				next = input.LA(1);
				AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 205 }, true);
				if (next == 205) alt = 1;
				else if (CompletionMode == 0) SetCompletionPoint(-1, true);
				if (alt != 1) break;

				PushFollow(FollowRepeatedTrailingInQueryClauses);
				ParseQueryModifier();
				CompleteFollow(-1, FollowRepeatedTrailingInQueryClauses);
				FollowStackPointer--;
				if (Failed) return;
			}

			alt = 2;
			next = input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 168 }, true);
			if (next == 168) alt = 1;
			else if (CompletionMode == 0) SetCompletionPoint(-1, true);
			if (alt == 1)
			{
				PushFollow(FollowOptionalTrailingInQueryClauses);
				ParseQueryTail();
				CompleteFollow(-1, FollowOptionalTrailingInQueryClauses);
				FollowStackPointer--;
				if (Failed) return;
			}

			alt = 2;
			next = input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 219 }, true);
			if (next == 219) alt = 1;
			else if (CompletionMode == 0) SetCompletionPoint(-1, true);
			if (alt == 1)
			{
				PushFollow(FollowExpressionListInQueryClauses);
				ParseExpressionList2();
				CompleteFollow(-1, FollowExpressionListInQueryClauses);
				FollowStackPointer--;
				if (Failed) return;
			}
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Parses one query operand and any set-operator chain after it. Token 146 selects
	/// ParseSelectCore; token 68 selects a nested query, parsed by calling this method recursively
	/// between tokens 68 and 69.
	/// </summary>
	public void ParseQueryExpression()
	{
		try
		{
			int alt;
			int next = input.LA(1);
			// The first argument of AddExpectedTokens follows which lookahead token the list
			// refers to: -1 for the current token, and 1 or 2 for the second or third, as in
			// ParseSelectItem3.
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 68, 146 }, true);
			if (next == 146) alt = 1;
			else if (next == 68) alt = 2;
			else
			{
				// Any other first token is a syntax error for this rule; the completion point is
				// set with false and the method returns right after raising the error.
				ParseError error = new ParseError("", 116, 0, input);
				SetCompletionPoint(-1, false);
				RaiseRecognitionError(error);
				return;
			}

			switch (alt)
			{
				case 1:
					PushFollow(FollowSelectCoreInQueryExpression);
					ParseSelectCore();
					CompleteFollow(-1, FollowSelectCoreInQueryExpression);
					FollowStackPointer--;
					if (Failed) return;
					break;
				case 2:
					Match(input, 68, FollowOpenParenInQueryExpression);
					if (Failed) return;
					PushFollow(FollowNestedQueryInQueryExpression);
					ParseQueryExpression();
					CompleteFollow(-1, FollowNestedQueryInQueryExpression);
					FollowStackPointer--;
					if (Failed) return;
					Match(input, 69, FollowCloseParenInQueryExpression);
					if (Failed) return;
					break;
			}

			// A token in 148–150 starts a set operation. ParseUnionClause2 calls back into this
			// method, so A op B op C parses right-recursively: the second operator is handled
			// inside the call that parses B.
			int unionAlt = 2;
			int unionNext = input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 148, 149, 150 }, true);
			if (unionNext >= 148 && unionNext <= 150) unionAlt = 1;
			else if (CompletionMode == 0) SetCompletionPoint(-1, true);
			if (unionAlt == 1)
			{
				PushFollow(FollowUnionInQueryExpression);
				ParseUnionClause2();
				CompleteFollow(-1, FollowUnionInQueryExpression);
				FollowStackPointer--;
				if (Failed) return;
			}
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Parses ParseSelectDistinct, then ParseQuantifier only when the next token is 151, then
	/// ParseSelectClauses; it raises no events itself.
	/// </summary>
	public void ParseSelectCore()
	{
		try
		{
			PushFollow(FollowDistinctInSelectCore);
			ParseSelectDistinct();
			CompleteFollow(-1, FollowDistinctInSelectCore);
			FollowStackPointer--;
			if (Failed) return;

			int alt = 2;
			int next = input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 151 }, true);
			if (next == 151) alt = 1;
			else if (CompletionMode == 0) SetCompletionPoint(-1, true);
			if (alt == 1)
			{
				PushFollow(FollowQuantifierInSelectCore);
				ParseQuantifier();
				CompleteFollow(-1, FollowQuantifierInSelectCore);
				FollowStackPointer--;
				if (Failed) return;
			}

			PushFollow(FollowClausesInSelectCore);
			ParseSelectClauses();
			CompleteFollow(-1, FollowClausesInSelectCore);
			FollowStackPointer--;
			if (Failed) return;
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Parses a select list of at least one item separated by token 95, raising AddClauseItem for
	/// the select clause once per item in source order; three items give three events.
	/// </summary>
	public void ParseSelectList2()
	{
		SqlNode item = null;
		try
		{
			PushFollow(FollowFirstItemInSelectList);
			item = ParseSelectItem3();
			CompleteFollow(-1, FollowFirstItemInSelectList);
			FollowStackPointer--;
			if (Failed) return;
			// ParseSelectItem3 returns null while backtracking, which is why the event is limited
			// to level 0.
			if (BacktrackingLevel == 0) RaiseEvent(ParseEvent.AddClauseItem, new object[] { StmtClauseType.SelectClause, item });

			while (true)
			{
				int alt = 2;
				int next = input.LA(1);
				AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 95 }, true);
				if (next == 95) alt = 1;
				else if (CompletionMode == 0) SetCompletionPoint(-1, true);
				if (alt != 1) break;

				// After a separator an item is required, so a trailing 95 makes ParseSelectItem3
				// raise its syntax error.
				Match(input, 95, FollowCommaInSelectList);
				if (Failed) return;
				PushFollow(FollowNextItemInSelectList);
				item = ParseSelectItem3();
				CompleteFollow(-1, FollowNextItemInSelectList);
				FollowStackPointer--;
				if (Failed) return;
				if (BacktrackingLevel == 0) RaiseEvent(ParseEvent.AddClauseItem, new object[] { StmtClauseType.SelectClause, item });
			}
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Chooses between a star column and an expression with optional alias using up to three tokens
	/// of lookahead, then raises CreateAliasedItem with the item and alias and returns the created
	/// node, or null while backtracking or on error.
	/// </summary>
	public SqlNode ParseSelectItem3()
	{
		SqlNode result = null;
		SqlNode item = null;
		string alias = null;
		try
		{
			int alt;
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 48, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
			// Token 34 is passed to IdentifierLookAhead as a separate third argument, and the
			// branch below compares first against 34 directly.
			int first = IdentifierLookAhead(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 48, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, new int[] { 34 });

			// Token 48 on its own starts a star column.
			if (first == 48)
			{
				alt = 1;
			}
			else if (first == 34)
			{
				// With 34 first, the second token decides: 71 needs a third token, while any token
				// in the follow set below means the 34 starts an expression.
				int second = input.LA(2);
				AddExpectedTokens(1, SkipExpectedTokens ? null : new int[] { 6, 10, 15, 17, 34, 42, 43, 46, 47, 48, 49, 50, 51, 68, 69, 71, 93, 95, 100, 102, 148, 149, 150, 151, 152, 168, 198, 199, 202, 203, 205, 219, 255 }, true);
				if (second == 71)
				{
					int third = input.LA(3);
					AddExpectedTokens(2, SkipExpectedTokens ? null : new int[] { 34, 48 }, true);
					// If the third token passes the identifier lookahead the item is a qualified
					// expression; if it is 48 it is a qualified star, which ParseStarColumn turns
					// into a name such as the parts t and *.
					if (third == IdentifierLookAhead(3, new int[] { 48 })) alt = 2;
					else if (third == 48) alt = 1;
					else
					{
						// Completion point and error use depth 2, matching the third token
						// examined; the other errors in this method use depths 1 and -1.
						ParseError error = new ParseError("", 121, 4, input);
						SetCompletionPoint(2, false);
						RaiseRecognitionError(error);
						return result;
					}
				}
				else if (second == -1 || second == 6 || second == 10 || second == 15 || second == 17
					|| second == IdentifierLookAhead(2, new int[] { -1, 6, 10, 15, 17, 42, 43, 46, 47, 48, 49, 50, 51, 68, 69, 71, 93, 95, 100, 102, 148, 149, 150, 151, 152, 168, 198, 199, 202, 203, 205, 219, 255 })
					|| (second >= 42 && second <= 43) || (second >= 46 && second <= 51) || (second >= 68 && second <= 69)
					|| second == 93 || second == 95 || second == 100 || second == 102
					|| (second >= 148 && second <= 152) || second == 168 || (second >= 198 && second <= 199)
					|| (second >= 202 && second <= 203) || second == 205 || second == 219 || second == 255)
				{
					alt = 2;
				}
				else
				{
					ParseError error = new ParseError("", 121, 1, input);
					SetCompletionPoint(1, false);
					RaiseRecognitionError(error);
					return result;
				}
			}
			else if (first == 6 || first == 12 || (first >= 14 && first <= 17) || first == 27 || first == 30 || first == 33
				|| (first >= 41 && first <= 43) || first == 62 || (first >= 66 && first <= 68) || first == 75
				|| (first >= 80 && first <= 92) || first == 171)
			{
				// Any other expression-starting token goes straight to the expression branch with
				// no further lookahead.
				alt = 2;
			}
			else
			{
				ParseError error = new ParseError("", 121, 0, input);
				SetCompletionPoint(-1, false);
				RaiseRecognitionError(error);
				return result;
			}

			switch (alt)
			{
				case 1:
					PushFollow(FollowStarInSelectItem);
					item = ParseStarColumn();
					CompleteFollow(-1, FollowStarInSelectItem);
					FollowStackPointer--;
					if (Failed) return result;
					break;
				case 2:
					PushFollow(FollowExpressionInSelectItem);
					item = ParseExpression();
					CompleteFollow(-1, FollowExpressionInSelectItem);
					FollowStackPointer--;
					if (Failed) return result;

					// The alias is optional and is tried only after an expression; it starts on 6,
					// 15, 17, 100 or an identifier-like token.
					int aliasAlt = 2;
					int next = input.LA(1);
					AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 6, 15, 17, 34, 100 }, true);
					if (next == 6 || next == 15 || next == 17
						|| next == IdentifierLookAhead(1, new int[] { 6, 15, 17, 100 }) || next == 100)
						aliasAlt = 1;
					else if (CompletionMode == 0) SetCompletionPoint(-1, true);
					if (aliasAlt == 1)
					{
						PushFollow(FollowAliasInSelectItem);
						alias = ParseAliasedName();
						CompleteFollow(-1, FollowAliasInSelectItem);
						FollowStackPointer--;
						if (Failed) return result;
					}
					break;
			}

			// Raised for both branches; a star item always carries a null alias, since only the
			// expression branch parses one.
			if (BacktrackingLevel == 0) result = RaiseEvent<SqlNode>(ParseEvent.CreateAliasedItem, new object[] { StmtClauseType.SelectClause, item, alias });
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
		return result;
	}

	/// <summary>
	/// Matches token 30 and then ParseKeywordValue, raising no events.
	/// </summary>
	public void ParseKeywordClause()
	{
		try
		{
			Match(input, 30, FollowKeywordInKeywordClause);
			if (Failed) return;
			PushFollow(FollowArgumentInKeywordClause);
			ParseKeywordValue();
			CompleteFollow(-1, FollowArgumentInKeywordClause);
			FollowStackPointer--;
			if (Failed) return;
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Parses an optionally qualified star and raises CreateNode for a Column whose QualifiedName
	/// holds the qualifier text, if any, then "*"; qualifier t yields parts t and *, no qualifier
	/// yields * alone.
	/// </summary>
	public SqlNode ParseStarColumn()
	{
		SqlNode result = null;
		ParsedToken qualifier = null;
		try
		{
			int alt = 2;
			int next = input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 34 }, true);
			// The qualifier is taken only when the first token equals the IdentifierLookAhead
			// result; otherwise the star token is matched right away.
			if (next == IdentifierLookAhead(1, new int[0])) alt = 1;
			else if (CompletionMode == 0) SetCompletionPoint(-1, true);
			if (alt == 1)
			{
				// LT(1) is captured before Match consumes the token so its text is still available
				// when the name is built.
				qualifier = input.LT(1);
				Match(input, 34, FollowQualifierInStarColumn);
				if (Failed) return result;
				Match(input, 71, FollowDotInStarColumn);
				if (Failed) return result;
			}

			Match(input, 48, FollowStarTokenInStarColumn);
			if (Failed) return result;

			// The name is built only at level 0, so a speculative pass returns null.
			if (BacktrackingLevel == 0)
			{
				QualifiedName name = new QualifiedName();
				if (qualifier != null) name.Add(qualifier.GetText());
				name.Add("*");
				result = RaiseEvent<SqlNode>(ParseEvent.CreateNode, new object[] { SqlNodeType.Column, name });
			}
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
		return result;
	}

	/// <summary>
	/// Parses one set operator and its right-hand operand. At level 0 it maps the operator string
	/// to SqlUnionType and adds a new SqlUnion as a union-clause item before the operand is parsed,
	/// so the union item precedes any events from that operand.
	/// </summary>
	public void ParseUnionClause2()
	{
		string setOperator = null;
		try
		{
			PushFollow(FollowOperatorInUnion);
			setOperator = ParseSetOperator();
			CompleteFollow(-1, FollowOperatorInUnion);
			FollowStackPointer--;
			if (Failed) return;

			if (BacktrackingLevel == 0)
			{
				SqlUnionType unionType = SqlUnionType.Union;
				// Any other string, including "union", keeps the Union default.
				if (setOperator == "unionall") unionType = SqlUnionType.UnionAll;
				else if (setOperator == "except") unionType = SqlUnionType.Except;
				else if (setOperator == "intersect") unionType = SqlUnionType.Intersect;
				SqlUnion union = new SqlUnion();
				union.UnionType = unionType;
				RaiseEvent(ParseEvent.AddClauseItem, new object[] { StmtClauseType.UnionClause, union });
			}

			PushFollow(FollowQueryInUnion);
			ParseQueryExpression();
			CompleteFollow(-1, FollowQueryInUnion);
			FollowStackPointer--;
			if (Failed) return;
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Returns the operator token text lowercased, or "unionall" when token 148 is followed by 57;
	/// e.g. text Except gives "except". Returns null while backtracking or after an error.
	/// </summary>
	public string ParseSetOperator()
	{
		string result = null;
		ParsedToken operatorToken = null;
		bool isAll = false;
		try
		{
			int alt;
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 148, 149, 150 }, true);
			switch (input.LA(1))
			{
				case 148:
					alt = 1;
					break;
				case 149:
					alt = 2;
					break;
				case 150:
					alt = 3;
					break;
				default:
					ParseError error = new ParseError("", 124, 0, input);
					SetCompletionPoint(-1, false);
					RaiseRecognitionError(error);
					return result;
			}

			switch (alt)
			{
				case 1:
					operatorToken = input.LT(1);
					Match(input, 148, FollowUnionToken);
					if (Failed) return result;

					int allAlt = 2;
					int next = input.LA(1);
					AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 57 }, true);
					if (next == 57) allAlt = 1;
					else if (CompletionMode == 0) SetCompletionPoint(-1, true);
					if (allAlt == 1)
					{
						Match(input, 57, FollowAllToken);
						if (Failed) return result;
						// isAll is set only at level 0, matching the level-0 guard on building the
						// result.
						if (BacktrackingLevel == 0) isAll = true;
					}
					break;
				case 2:
					operatorToken = input.LT(1);
					Match(input, 149, FollowExceptToken);
					if (Failed) return result;
					break;
				case 3:
					operatorToken = input.LT(1);
					Match(input, 150, FollowIntersectToken);
					if (Failed) return result;
					break;
			}

			if (BacktrackingLevel == 0)
			{
				ParserToken token = operatorToken as ParserToken;
				// Lowercasing lets ParseUnionClause2 compare against lowercase literals whatever
				// the case of the input text.
				result = token.GetText().ToLower();
				// Overrides the lowercased text, because the mapping in ParseUnionClause2 expects
				// the single string "unionall".
				if (isAll) result = "unionall";
			}
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
		return result;
	}

	/// <summary>
	/// Matches token 151, then either ParseIdentifier or token 30; the identifier check comes
	/// first, so token 30 is taken only when it fails that check.
	/// </summary>
	public void ParseQuantifier()
	{
		try
		{
			Match(input, 151, FollowQuantifierToken);
			if (Failed) return;

			int alt;
			int next = input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 30, 34 }, true);
			if (next == IdentifierLookAhead(1, new int[] { 30 })) alt = 1;
			else if (next == 30) alt = 2;
			else
			{
				ParseError error = new ParseError("", 125, 0, input);
				SetCompletionPoint(-1, false);
				RaiseRecognitionError(error);
				return;
			}

			switch (alt)
			{
				case 1:
					PushFollow(FollowIdentifierInQuantifier);
					ParseIdentifier();
					CompleteFollow(-1, FollowIdentifierInQuantifier);
					FollowStackPointer--;
					if (Failed) return;
					break;
				case 2:
					Match(input, 30, FollowKeywordInQuantifier);
					if (Failed) return;
					break;
			}
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Matches token 152 and hands the rest to ParseFromClause.
	/// </summary>
	public void ParseFromHeader()
	{
		try
		{
			Match(input, 152, FollowFromToken);
			if (Failed) return;
			PushFollow(FollowFromClauseInHeader);
			ParseFromClause();
			CompleteFollow(-1, FollowFromClauseInHeader);
			FollowStackPointer--;
			if (Failed) return;
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Raises BeginFromClause, then makes exactly one ParseTableSource call and adds its node as a
	/// FROM clause item.
	/// </summary>
	public void ParseFromClause()
	{
		SqlNode source = null;
		// Raised before the try, so BeginFromClause fires even when the source then fails to
		// parse.
		if (BacktrackingLevel == 0) RaiseEvent(ParseEvent.BeginFromClause, new object[0]);
		try
		{
			PushFollow(FollowTableSourceInFromClause);
			source = ParseTableSource();
			CompleteFollow(-1, FollowTableSourceInFromClause);
			FollowStackPointer--;
			if (Failed) return;
			if (BacktrackingLevel == 0) RaiseEvent(ParseEvent.AddClauseItem, new object[] { StmtClauseType.FromClause, source });
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Matches one or more 34 tokens separated by 95 between 68 and 69; the tokens are consumed but
	/// nothing is recorded or returned, and an empty list fails at the first 34 match.
	/// </summary>
	public void ParseParenthesizedList2()
	{
		try
		{
			Match(input, 68, FollowOpenParenInList2);
			if (Failed) return;
			Match(input, 34, FollowFirstNameInList2);
			if (Failed) return;

			while (true)
			{
				int alt = 2;
				int next = input.LA(1);
				AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 95 }, true);
				if (next == 95) alt = 1;
				else if (CompletionMode == 0) SetCompletionPoint(-1, true);
				if (alt != 1) break;

				Match(input, 95, FollowCommaInList2);
				if (Failed) return;
				Match(input, 34, FollowNextNameInList2);
				if (Failed) return;
			}

			Match(input, 69, FollowCloseParenInList2);
			if (Failed) return;
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Token 68 is checked before the identifier lookahead and selects ParseDerivedTable; an
	/// identifier selects ParseNamedTable. The chosen node is returned unchanged at level 0.
	/// </summary>
	public SqlNode ParseTableReference()
	{
		SqlNode result = null;
		SqlNode table = null;
		try
		{
			int alt;
			int next = input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 34, 68 }, true);
			if (next == 68) alt = 1;
			else if (next == IdentifierLookAhead(1, new int[] { 68 })) alt = 2;
			else
			{
				ParseError error = new ParseError("", 127, 0, input);
				SetCompletionPoint(-1, false);
				RaiseRecognitionError(error);
				return result;
			}

			switch (alt)
			{
				case 1:
					PushFollow(FollowDerivedTableInTableReference);
					table = ParseDerivedTable();
					CompleteFollow(-1, FollowDerivedTableInTableReference);
					FollowStackPointer--;
					if (Failed) return result;
					break;
				case 2:
					PushFollow(FollowNamedTableInTableReference);
					table = ParseNamedTable();
					CompleteFollow(-1, FollowNamedTableInTableReference);
					FollowStackPointer--;
					if (Failed) return result;
					break;
			}

			if (BacktrackingLevel == 0) result = table;
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
		return result;
	}

	/// <summary>
	/// Parses an identifier and then parentheses that may be empty or hold a ParseNodeList; the
	/// list is parsed only when the next token can start it, otherwise 69 is matched directly.
	/// </summary>
	public void ParseSubqueryAlias()
	{
		try
		{
			PushFollow(FollowIdentifierInSubqueryAlias);
			ParseIdentifier();
			CompleteFollow(-1, FollowIdentifierInSubqueryAlias);
			FollowStackPointer--;
			if (Failed) return;
			Match(input, 68, FollowOpenParenInSubqueryAlias);
			if (Failed) return;

			int alt = 2;
			int next = input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
			if (next == 6 || next == 12 || (next >= 14 && next <= 17) || next == 27 || next == 30 || next == 33
				|| next == IdentifierLookAhead(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 })
				|| (next >= 41 && next <= 44) || next == 62 || (next >= 66 && next <= 68) || next == 70 || next == 75
				|| (next >= 80 && next <= 92) || next == 171)
				alt = 1;
			else if (CompletionMode == 0) SetCompletionPoint(-1, true);

			if (alt == 1)
			{
				PushFollow(FollowNodeListInSubqueryAlias);
				ParseNodeList();
				CompleteFollow(-1, FollowNodeListInSubqueryAlias);
				FollowStackPointer--;
				if (Failed) return;
			}

			Match(input, 69, FollowCloseParenInSubqueryAlias);
			if (Failed) return;
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Parses a table name, an optional alias on 100 or an identifier, an optional ParseTableHint
	/// on 169 and optional ParseJoinClauses, in that order. It then raises CreateAliasedItem for
	/// the FROM clause, passing the table name as a string rather than a node, plus the alias or
	/// null.
	/// </summary>
	public SqlNode ParseNamedTable()
	{
		SqlNode result = null;
		string tableName = null;
		string alias = null;
		try
		{
			PushFollow(FollowIdentifierInNamedTable);
			tableName = ParseIdentifier();
			CompleteFollow(-1, FollowIdentifierInNamedTable);
			FollowStackPointer--;
			if (Failed) return result;

			int aliasAlt = 2;
			int next = input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 34, 100 }, true);
			if (next == IdentifierLookAhead(1, new int[] { 100 }) || next == 100) aliasAlt = 1;
			else if (CompletionMode == 0) SetCompletionPoint(-1, true);
			if (aliasAlt == 1)
			{
				PushFollow(FollowAliasInNamedTable);
				alias = ParseQuotedAlias();
				CompleteFollow(-1, FollowAliasInNamedTable);
				FollowStackPointer--;
				if (Failed) return result;
			}

			int hintAlt = 2;
			next = input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 169 }, true);
			if (next == 169) hintAlt = 1;
			else if (CompletionMode == 0) SetCompletionPoint(-1, true);
			if (hintAlt == 1)
			{
				PushFollow(FollowHintInNamedTable);
				ParseTableHint();
				CompleteFollow(-1, FollowHintInNamedTable);
				FollowStackPointer--;
				if (Failed) return result;
			}

			int joinAlt = 2;
			next = input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 68, 174, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197 }, true);
			// Joins may begin with token 68, so a 68 right after the name, alias or hint is taken
			// as a join here rather than left for the caller.
			if (next == 68 || next == 174 || (next >= 180 && next <= 197)) joinAlt = 1;
			else if (CompletionMode == 0) SetCompletionPoint(-1, true);
			if (joinAlt == 1)
			{
				PushFollow(FollowJoinsInNamedTable);
				ParseJoinClauses();
				CompleteFollow(-1, FollowJoinsInNamedTable);
				FollowStackPointer--;
				if (Failed) return result;
			}

			if (BacktrackingLevel == 0) result = RaiseEvent<SqlNode>(ParseEvent.CreateAliasedItem, new object[] { StmtClauseType.FromClause, tableName, alias });
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
		return result;
	}

	/// <summary>
	/// After 68, token 146 selects ParseSubquery; an identifier or another 68 selects
	/// ParseTableSource, followed by a 69 matched in this method. Either inner node is passed to
	/// the CreateSubquery event at level 0.
	/// </summary>
	public SqlNode ParseDerivedTable()
	{
		SqlNode result = null;
		SqlNode inner = null;
		try
		{
			Match(input, 68, FollowOpenParenInDerivedTable);
			if (Failed) return result;

			int alt;
			int next = input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 34, 68, 146 }, true);
			if (next == 146) alt = 1;
			else if (next == IdentifierLookAhead(1, new int[] { 68, 146 }) || next == 68) alt = 2;
			else
			{
				ParseError error = new ParseError("", 132, 0, input);
				SetCompletionPoint(-1, false);
				RaiseRecognitionError(error);
				return result;
			}

			switch (alt)
			{
				case 1:
					PushFollow(FollowSubqueryInDerivedTable);
					inner = ParseSubquery();
					CompleteFollow(-1, FollowSubqueryInDerivedTable);
					FollowStackPointer--;
					if (Failed) return result;
					break;
				case 2:
					PushFollow(FollowTableSourceInDerivedTable);
					inner = ParseTableSource();
					CompleteFollow(-1, FollowTableSourceInDerivedTable);
					FollowStackPointer--;
					if (Failed) return result;
					Match(input, 69, FollowCloseParenInDerivedTable);
					if (Failed) return result;
					break;
			}

			if (BacktrackingLevel == 0) result = RaiseEvent<SqlNode>(ParseEvent.CreateSubquery, new object[] { inner });
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(input, error);
		}
		finally
		{
			if (BacktrackingLevel == 0 && CompletionMode == 0) ExpectationTracker.Commit(BacktrackingLevel);
		}
		return result;
	}
}
