/*
 * Recursive-descent rules that recognise a statement tail and the nested expression lists it
 * contains. The tail is an optional ParseSetClause part, then an optional token-243 condition,
 * then either a values clause, a query expression or the token-146 form. Each rule chooses an
 * alternative by peeking up to three tokens ahead and records the tokens it expected through
 * ExpectTokens; when nothing matches it marks completion and raises NoViableAltError. Sub-rule
 * calls share one follow stack and the Failed flag. Every rule reports and recovers from
 * RecognitionError, and in finally releases its CompletionTracker entry only at BacktrackingLevel
 * 0 in Normal mode.
 */
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlExpressionParser : SqlParserBase
{
	public void ParseFromClause3()
	{
		try
		{
			int alternative;
			int la1 = input.LA(1);
			// Expectations are recorded before branching, so they are registered on the failing
			// paths too; when ExpectationsDisabled is set, null is passed instead of the token
			// set.
			ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 68, 146, 153, 243 }, true);
			if (la1 == 68)
			{
				int la2 = input.LA(2);
				ExpectTokens(1, ExpectationsDisabled ? null : new int[] { 34, 68, 146 }, true);
				// The CompletionLA comparison is tested before the plain check for 68 or 146, so
				// when both hold, alternative 1 (the one that starts with ParseSetClause) wins.
				if (la2 == CompletionLA(2, new int[] { 68, 146 }))
				{
					alternative = 1;
				}
				else if (la2 == 68 || la2 == 146)
				{
					alternative = 2;
				}
				else
				{
					// Token 68 followed by any other token fails here; the offset 1 given to
					// MarkCompletion matches the offset used in the ExpectTokens call for LA(2).
					NoViableAltError nestedError = new NoViableAltError("", 203, 1, input);
					MarkCompletion(1, false);
					RaiseError(nestedError);
					return;
				}
			}
			else if (la1 == 146 || la1 == 153 || la1 == 243)
			{
				// Tokens 146, 153 and 243 can only start alternative 2, so one token of lookahead
				// is enough.
				alternative = 2;
			}
			else
			{
				// Any other first token fails at once, before this rule consumes anything.
				NoViableAltError error = new NoViableAltError("", 203, 0, input);
				MarkCompletion(-1, false);
				RaiseError(error);
				return;
			}

			// Both alternatives parse the same tail: an optional token-243 condition, then one
			// source form. Alternative 1 first consumes ParseSetClause, and each branch uses its
			// own follow states and speculation helpers.
			if (alternative == 1)
			{
				// Each sub-rule call pushes a follow set, runs, checks that set, then pops it by
				// decrementing FollowStackPointer; a missing pop would leave a stale set on the
				// shared stack for later calls.
				PushFollow(DfaStateTm);
				ParseSetClause();
				ExpectFollow(-1, DfaStateTm);
				FollowStackPointer--;
				// Returning at once on Failed stops this rule from consuming more tokens after a
				// sub-rule failed without throwing.
				if (Failed) return;

				int whereLa = input.LA(1);
				ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 243 }, true);
				if (whereLa == 243)
				{
					PushFollow(DfaStateTn);
					ParseWhereCondition();
					ExpectFollow(-1, DfaStateTn);
					FollowStackPointer--;
					if (Failed) return;
				}
				else if (ParseMode == ParserMode.Normal)
				{
					MarkCompletion(-1, true);
				}

				// The starting value 3 is never read: every case of the switch below either
				// assigns sourceAlternative or returns.
				int sourceAlternative = 3;
				ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 68, 146, 153 }, true);
				int sourceLa = input.LA(1);
				switch (sourceLa)
				{
					case 146:
						input.LA(2);
						// Token 146 alone does not decide the form, so speculation does.
						// SpeculateCn selects ParseQueryExpression; otherwise SpeculateEr selects
						// ParseOrderByClause3, and that second test is skipped when expectations
						// are disabled.
						if (SpeculateCn())
						{
							sourceAlternative = 2;
						}
						else if (ExpectationsDisabled || SpeculateEr())
						{
							sourceAlternative = 3;
						}
						else
						{
							NoViableAltError speculationError = new NoViableAltError("", 200, 2, input);
							// In Normal mode the error marker is taken from the tracker at
							// BacktrackingLevel + 1 before the error is raised.
							if (ParseMode == ParserMode.Normal) SetErrorMarker(CompletionTracker.GetMarker(BacktrackingLevel + 1));
							RaiseError(speculationError);
							return;
						}
						break;
					// Example: token 68 goes straight to ParseQueryExpression without speculation,
					// and token 153 goes to ParseValuesClause.
					case 68:
						sourceAlternative = 2;
						break;
					case 153:
						sourceAlternative = 1;
						break;
					default:
						NoViableAltError sourceError = new NoViableAltError("", 200, 0, input);
						MarkCompletion(-1, false);
						RaiseError(sourceError);
						return;
				}

				switch (sourceAlternative)
				{
					case 1:
						PushFollow(DfaStateTo);
						ParseValuesClause();
						ExpectFollow(-1, DfaStateTo);
						FollowStackPointer--;
						if (Failed) return;
						break;
					case 2:
						PushFollow(DfaStateTp);
						ParseQueryExpression();
						ExpectFollow(-1, DfaStateTp);
						FollowStackPointer--;
						if (Failed) return;
						break;
					case 3:
						PushFollow(DfaStateTq);
						ParseOrderByClause3();
						ExpectFollow(-1, DfaStateTq);
						FollowStackPointer--;
						if (Failed) return;
						break;
				}
			}
			else
			{
				// This is the same sequence as the first branch without the preceding
				// ParseSetClause. It uses the Alt speculation helpers and the follow states
				// DfaStateTr through DfaStateTu.
				int whereLa = input.LA(1);
				ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 243 }, true);
				if (whereLa == 243)
				{
					PushFollow(DfaStateTr);
					ParseWhereCondition();
					ExpectFollow(-1, DfaStateTr);
					FollowStackPointer--;
					if (Failed) return;
				}
				else if (ParseMode == ParserMode.Normal)
				{
					MarkCompletion(-1, true);
				}

				int sourceAlternative = 3;
				ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 68, 146, 153 }, true);
				int sourceLa = input.LA(1);
				switch (sourceLa)
				{
					case 146:
						input.LA(2);
						if (SpeculateCnAlt())
						{
							sourceAlternative = 2;
						}
						else if (ExpectationsDisabled || SpeculateErAlt())
						{
							sourceAlternative = 3;
						}
						else
						{
							NoViableAltError speculationError = new NoViableAltError("", 202, 2, input);
							if (ParseMode == ParserMode.Normal) SetErrorMarker(CompletionTracker.GetMarker(BacktrackingLevel + 1));
							RaiseError(speculationError);
							return;
						}
						break;
					case 68:
						sourceAlternative = 2;
						break;
					case 153:
						sourceAlternative = 1;
						break;
					default:
						NoViableAltError sourceError = new NoViableAltError("", 202, 0, input);
						MarkCompletion(-1, false);
						RaiseError(sourceError);
						return;
				}

				switch (sourceAlternative)
				{
					case 1:
						PushFollow(DfaStateTs);
						ParseValuesClause();
						ExpectFollow(-1, DfaStateTs);
						FollowStackPointer--;
						if (Failed) return;
						break;
					case 2:
						PushFollow(DfaStateTt);
						ParseQueryExpression();
						ExpectFollow(-1, DfaStateTt);
						FollowStackPointer--;
						if (Failed) return;
						break;
					case 3:
						PushFollow(DfaStateTu);
						ParseOrderByClause3();
						ExpectFollow(-1, DfaStateTu);
						FollowStackPointer--;
						if (Failed) return;
						break;
				}
			}
		}
		catch (RecognitionError re)
		{
			// A RecognitionError is reported and handed to Recover instead of propagating, so the
			// caller continues after this rule returns.
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			// Only a non-speculative call in Normal mode releases the tracker entry; calls made
			// while BacktrackingLevel is above 0 leave it in place.
			if (BacktrackingLevel == 0 && ParseMode == ParserMode.Normal) CompletionTracker.Release(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Parses token 68, an identifier, any number of further identifiers each preceded by token 95,
	/// and then token 69. One SetFieldClause is added per identifier; for example, 68 a 95 b 69
	/// adds clauses for columns a and b in that order.
	/// </summary>
	public void ParseSetClause()
	{
		string name = null;
		try
		{
			Match(input, 68, DfaStateTv);
			if (Failed) return;
			PushFollow(DfaStateTw);
			name = ParseIdentifier();
			ExpectFollow(-1, DfaStateTw);
			FollowStackPointer--;
			if (Failed) return;
			// Nodes are built only at BacktrackingLevel 0, so speculative passes over the same
			// tokens add no clauses.
			if (BacktrackingLevel == 0)
			{
				// The identifier becomes a Column expression, which is wrapped in a SetFieldClause
				// and then added; the result of AddClause is not used.
				SqlNode column = Execute<SqlNode>(ParserAction.CreateExpression, new object[] { SqlNodeType.Column, name });
				SqlNode clause = Execute<SqlNode>(ParserAction.CreateClause, new object[] { StmtClauseType.SetFieldClause, column });
				Execute<SqlNode>(ParserAction.AddClause, new object[] { StmtClauseType.SetFieldClause, clause });
			}

			while (true)
			{
				int la = input.LA(1);
				ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 95 }, true);
				// Any token other than 95 ends the list, and token 69 is then required.
				if (la != 95)
				{
					if (ParseMode == ParserMode.Normal) MarkCompletion(-1, true);
					break;
				}

				Match(input, 95, DfaStateTx);
				if (Failed) return;
				PushFollow(DfaStateTy);
				name = ParseIdentifier();
				ExpectFollow(-1, DfaStateTy);
				FollowStackPointer--;
				if (Failed) return;
				if (BacktrackingLevel == 0)
				{
					SqlNode column = Execute<SqlNode>(ParserAction.CreateExpression, new object[] { SqlNodeType.Column, name });
					SqlNode clause = Execute<SqlNode>(ParserAction.CreateClause, new object[] { StmtClauseType.SetFieldClause, column });
					Execute<SqlNode>(ParserAction.AddClause, new object[] { StmtClauseType.SetFieldClause, clause });
				}
			}

			Match(input, 69, DfaStateTz);
			if (Failed) return;
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (BacktrackingLevel == 0 && ParseMode == ParserMode.Normal) CompletionTracker.Release(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Parses token 243 and an expression list, then an optional token-151 part, then an optional
	/// second token 243 with another expression list.
	/// </summary>
	public void ParseWhereCondition()
	{
		try
		{
			Match(input, 243, DfaStateT0);
			if (Failed) return;
			PushFollow(DfaStateT1);
			ParseExpressionList2();
			ExpectFollow(-1, DfaStateT1);
			FollowStackPointer--;
			if (Failed) return;

			int betweenLa = input.LA(1);
			ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 151 }, true);
			if (betweenLa == 151)
			{
				Match(input, 151, BetweenSet);
				if (Failed) return;

				int valueAlternative;
				int valueLa = input.LA(1);
				ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 30, 34 }, true);
				// The identifier path is chosen when CompletionLA matches, and it is tested first,
				// so token 30 is matched literally only when that check fails.
				if (valueLa == CompletionLA(1, new int[] { 30 }))
				{
					valueAlternative = 1;
				}
				else if (valueLa == 30)
				{
					valueAlternative = 2;
				}
				else
				{
					NoViableAltError error = new NoViableAltError("", 205, 0, input);
					MarkCompletion(-1, false);
					RaiseError(error);
					return;
				}

				switch (valueAlternative)
				{
					case 1:
						PushFollow(BetweenValueSet);
						ParseIdentifier();
						ExpectFollow(-1, BetweenValueSet);
						FollowStackPointer--;
						if (Failed) return;
						break;
					case 2:
						Match(input, 30, DfaStateT4);
						if (Failed) return;
						break;
				}

				// hasArguments stays false unless both lookahead tests below pass.
				bool hasArguments = false;
				int argumentsLa = input.LA(1);
				ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 68 }, true);
				if (argumentsLa == 68)
				{
					int la2 = input.LA(2);
					ExpectTokens(1, ExpectationsDisabled ? null : new int[] { 34 }, true);
					// The argument list is taken only when the second token equals CompletionLA(2)
					// with an empty candidate set; otherwise token 68 is left unconsumed for the
					// caller.
					if (la2 == CompletionLA(2, new int[0]))
					{
						hasArguments = true;
					}
					else if (ParseMode == ParserMode.Normal)
					{
						MarkCompletion(1, true);
					}
				}
				else if (ParseMode == ParserMode.Normal)
				{
					MarkCompletion(-1, true);
				}

				if (hasArguments)
				{
					PushFollow(ComparisonSet);
					ParseArgumentList();
					ExpectFollow(-1, ComparisonSet);
					FollowStackPointer--;
					if (Failed) return;
				}
			}
			else if (ParseMode == ParserMode.Normal)
			{
				MarkCompletion(-1, true);
			}

			// Example: for 243 x 243 y, x is parsed as the first list, the optional 151 part is
			// skipped with a completion mark, and y is parsed as the second list.
			int nextLa = input.LA(1);
			ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 243 }, true);
			if (nextLa == 243)
			{
				Match(input, 243, ConditionEndSet);
				if (Failed) return;
				PushFollow(ConditionNextSet);
				ParseExpressionList2();
				ExpectFollow(-1, ConditionNextSet);
				FollowStackPointer--;
				if (Failed) return;
			}
			else if (ParseMode == ParserMode.Normal)
			{
				MarkCompletion(-1, true);
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (BacktrackingLevel == 0 && ParseMode == ParserMode.Normal) CompletionTracker.Release(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Parses token 146, a select list and a grouped condition. It then parses a filter clause if
	/// token 198 follows, and ParseParenthesizedList3 if token 219 follows.
	/// </summary>
	public void ParseOrderByClause3()
	{
		try
		{
			Match(input, 146, DfaStateT8);
			if (Failed) return;
			PushFollow(DfaStateT9);
			ParseSelectList();
			ExpectFollow(-1, DfaStateT9);
			FollowStackPointer--;
			if (Failed) return;
			PushFollow(DfaStateUa);
			ParseGroupedCondition();
			ExpectFollow(-1, DfaStateUa);
			FollowStackPointer--;
			if (Failed) return;

			int filterLa = input.LA(1);
			ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 198 }, true);
			if (filterLa == 198)
			{
				PushFollow(DfaStateUb);
				ParseFilterClause();
				ExpectFollow(-1, DfaStateUb);
				FollowStackPointer--;
				if (Failed) return;
			}
			else if (ParseMode == ParserMode.Normal)
			{
				MarkCompletion(-1, true);
			}

			int listLa = input.LA(1);
			ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 219 }, true);
			if (listLa == 219)
			{
				PushFollow(DfaStateUc);
				ParseParenthesizedList3();
				ExpectFollow(-1, DfaStateUc);
				FollowStackPointer--;
				if (Failed) return;
			}
			else if (ParseMode == ParserMode.Normal)
			{
				MarkCompletion(-1, true);
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (BacktrackingLevel == 0 && ParseMode == ParserMode.Normal) CompletionTracker.Release(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Requires tokens 152 and 68, then one statement rule, token 69 and an alias, then an
	/// identifier list if token 68 follows.
	/// </summary>
	public void ParseGroupedCondition()
	{
		try
		{
			Match(input, 152, DfaStateUd);
			if (Failed) return;
			Match(input, 68, DfaStateUe);
			if (Failed) return;

			int alternative;
			ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 240, 247, 248 }, true);
			// Token 240 selects ParseInsertStatement, 248 selects ParseUpdateStatement and 247
			// selects ParseDeleteStatement; any other token fails the rule after 152 and 68 have
			// been matched.
			switch (input.LA(1))
			{
				case 240:
					alternative = 1;
					break;
				case 248:
					alternative = 2;
					break;
				case 247:
					alternative = 3;
					break;
				default:
					NoViableAltError error = new NoViableAltError("", 211, 0, input);
					MarkCompletion(-1, false);
					RaiseError(error);
					return;
			}

			switch (alternative)
			{
				case 1:
					PushFollow(DfaStateUf);
					ParseInsertStatement();
					ExpectFollow(-1, DfaStateUf);
					FollowStackPointer--;
					if (Failed) return;
					break;
				case 2:
					PushFollow(DfaStateUg);
					ParseUpdateStatement();
					ExpectFollow(-1, DfaStateUg);
					FollowStackPointer--;
					if (Failed) return;
					break;
				case 3:
					PushFollow(DfaStateUh);
					ParseDeleteStatement();
					ExpectFollow(-1, DfaStateUh);
					FollowStackPointer--;
					if (Failed) return;
					break;
			}

			// Token 69 is required directly after the chosen statement rule returns.
			Match(input, 69, DfaStateUi);
			if (Failed) return;
			PushFollow(DfaStateUj);
			ParseAlias();
			ExpectFollow(-1, DfaStateUj);
			FollowStackPointer--;
			if (Failed) return;

			int columnsLa = input.LA(1);
			ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 68 }, true);
			if (columnsLa == 68)
			{
				PushFollow(DfaStateUk);
				ParseIdentifierList();
				ExpectFollow(-1, DfaStateUk);
				FollowStackPointer--;
				if (Failed) return;
			}
			else if (ParseMode == ParserMode.Normal)
			{
				MarkCompletion(-1, true);
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (BacktrackingLevel == 0 && ParseMode == ParserMode.Normal) CompletionTracker.Release(BacktrackingLevel);
		}
	}

	/// <summary>
	/// Parses one or more ParseTerm2 items separated by token 95, stopping at the first token that
	/// is not 95.
	/// </summary>
	public void ParseExpressionList2()
	{
		try
		{
			PushFollow(DfaStateUl);
			ParseTerm2();
			ExpectFollow(-1, DfaStateUl);
			FollowStackPointer--;
			if (Failed) return;

			while (true)
			{
				int la = input.LA(1);
				ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 95 }, true);
				if (la != 95)
				{
					if (ParseMode == ParserMode.Normal) MarkCompletion(-1, true);
					break;
				}

				Match(input, 95, DfaStateUm);
				if (Failed) return;
				PushFollow(DfaStateUn);
				ParseTerm2();
				ExpectFollow(-1, DfaStateUn);
				FollowStackPointer--;
				if (Failed) return;
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (BacktrackingLevel == 0 && ParseMode == ParserMode.Normal) CompletionTracker.Release(BacktrackingLevel);
		}
	}

	public void ParseTerm2()
	{
		try
		{
			PushFollow(DfaStateUo);
			ParseFactor();
			ExpectFollow(-1, DfaStateUo);
			FollowStackPointer--;
			if (Failed) return;

			int aliasLa = input.LA(1);
			ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 34, 100 }, true);
			// An alias is parsed when the token is 100 or equals the CompletionLA result;
			// otherwise the term ends after the factor.
			if (aliasLa == CompletionLA(1, new int[] { 100 }) || aliasLa == 100)
			{
				PushFollow(DfaStateUp);
				ParseAlias();
				ExpectFollow(-1, DfaStateUp);
				FollowStackPointer--;
				if (Failed) return;
			}
			else if (ParseMode == ParserMode.Normal)
			{
				MarkCompletion(-1, true);
			}
		}
		catch (RecognitionError re)
		{
			ReportError(re);
			Recover(input, re);
		}
		finally
		{
			if (BacktrackingLevel == 0 && ParseMode == ParserMode.Normal) CompletionTracker.Release(BacktrackingLevel);
		}
	}

	public void ParseFactor()
	{
		try
		{
			// Alternative 1 matches token 244, 2 calls ParseColumnList, 3 matches 245 or 246
			// followed by 71 and 48, and 4 calls ParseSimpleFactor.
			int alternative = 4;
			ExpectTokens(-1, ExpectationsDisabled ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 48, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171, 244, 245, 246 }, true);
			// The switch dispatches on the value CompletionLA returns for position 1 rather than
			// on raw input.LA(1); token 34 is passed to it separately from the main token set.
			int la1 = CompletionLA(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 48, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171, 244, 245, 246 }, new int[] { 34 });

			switch (la1)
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
					alternative = 4;
					break;
				case 48:
					alternative = 2;
					break;
				case 244:
					alternative = 1;
					break;
				case 245:
				case 246:
				{
					// Tokens 245 and 246 need token 71 next. A following 48 then selects
					// alternative 3, and the CompletionLA match selects alternative 4; for
					// example, 245 71 48 is consumed entirely by alternative 3.
					int la2 = input.LA(2);
					ExpectTokens(1, ExpectationsDisabled ? null : new int[] { 71 }, true);
					if (la2 != 71)
					{
						NoViableAltError error = new NoViableAltError("", 215, 4, input);
						MarkCompletion(1, false);
						RaiseError(error);
						return;
					}

					int la3 = input.LA(3);
					ExpectTokens(2, ExpectationsDisabled ? null : new int[] { 34, 48 }, true);
					if (la3 == 48)
					{
						alternative = 3;
					}
					else if (la3 == CompletionLA(3, new int[] { 48 }))
					{
						alternative = 4;
					}
					else
					{
						NoViableAltError error = new NoViableAltError("", 215, 7, input);
						MarkCompletion(2, false);
						RaiseError(error);
						return;
					}
					break;
				}
				case 34:
				{
					int la2 = input.LA(2);
					ExpectTokens(1, ExpectationsDisabled ? null : new int[] { 10, 34, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64, 68, 69, 71, 95, 100, 146, 151, 152, 153, 198, 219, 243 }, true);
					// When 34 is followed by 71 and 48, ParseColumnList is chosen, but the
					// CompletionLA check is tested first and selects alternative 4. When 34 is
					// followed by end of input (-1) or any listed follow token, ParseSimpleFactor
					// is chosen.
					if (la2 == 71)
					{
						int la3 = input.LA(3);
						ExpectTokens(2, ExpectationsDisabled ? null : new int[] { 34, 48 }, true);
						if (la3 == CompletionLA(3, new int[] { 48 }))
						{
							alternative = 4;
						}
						else if (la3 == 48)
						{
							alternative = 2;
						}
						else
						{
							NoViableAltError error = new NoViableAltError("", 215, 6, input);
							MarkCompletion(2, false);
							RaiseError(error);
							return;
						}
					}
					else if (la2 == -1 || la2 == 10
						|| la2 == CompletionLA(2, new int[] { -1, 10, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64, 68, 69, 71, 95, 100, 146, 151, 152, 153, 198, 219, 243 })
						|| (la2 >= 42 && la2 <= 56)
						|| (la2 >= 60 && la2 <= 61)
						|| (la2 >= 63 && la2 <= 64)
						|| (la2 >= 68 && la2 <= 69)
						|| la2 == 95 || la2 == 100 || la2 == 146
						|| (la2 >= 151 && la2 <= 153)
						|| la2 == 198 || la2 == 219 || la2 == 243)
					{
						alternative = 4;
					}
					else
					{
						NoViableAltError error = new NoViableAltError("", 215, 2, input);
						MarkCompletion(1, false);
						RaiseError(error);
						return;
					}
					break;
				}
				default:
				{
					NoViableAltError error = new NoViableAltError("", 215, 0, input);
					MarkCompletion(-1, false);
					RaiseError(error);
					return;
				}
			}

			switch (alternative)
			{
				case 1:
					Match(input, 244, DfaStateUq);
					if (Failed) return;
					break;
				case 2:
					PushFollow(DfaStateUr);
					ParseColumnList();
					ExpectFollow(-1, DfaStateUr);
					FollowStackPointer--;
					if (Failed) return;
					break;
				case 3:
					// The current token is checked again against the 245 to 246 range before it is
					// consumed; after consuming, ErrorRecovery and Failed are cleared.
					if (input.LA(1) >= 245 && input.LA(1) <= 246)
					{
						ExpectFollow(1, new TokenBitSet(new ulong[] { 0UL, 128UL }));
						ConsumeToken();
						ErrorRecovery = false;
						Failed = false;
					}
					else
					{
						MismatchedSetError error = new MismatchedSetError(null, input);
						RaiseError(error);
						return;
					}
					Match(input, 71, DfaStateUt);
					if (Failed) return;
					Match(input, 48, DfaStateUu);
					if (Failed) return;
					break;
				case 4:
					PushFollow(DfaStateUv);
					ParseSimpleFactor();
					ExpectFollow(-1, DfaStateUv);
					FollowStackPointer--;
					if (Failed) return;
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
			if (BacktrackingLevel == 0 && ParseMode == ParserMode.Normal) CompletionTracker.Release(BacktrackingLevel);
		}
	}
}
