/*
 * Recursive-descent rules built on the ANTLR runtime recognize these forms: condition lists, an
 * insert statement with its target and row source, and a top or limit clause. Every rule has the
 * same shape. It chooses an alternative from one or two lookahead tokens and records the expected
 * tokens for completion. It then matches tokens and calls nested rules between a PushFollow and a
 * FollowStackPointer decrement, returning as soon as Failed is set. Statement and clause events,
 * captured text and returned strings are produced only when Backtracking is 0, so speculative
 * passes emit nothing. Each rule reports and recovers from a RecognitionError itself, and in its
 * finally block releases the completion tracker when Backtracking is 0 and Mode is
 * CompletionMode.None.
 */
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlStatementParser : ExpressionParser
{
	/// <summary>
	/// Accepts token 219, then token 68, then one or more ParseCondition2 items separated by token
	/// 95, and finally token 69. It returns nothing and raises no events, so it only validates
	/// input and feeds expected-token data. Example: 219 68 c 95 c 69 runs the loop body once.
	/// </summary>
	public void ParseExpressionList2()
	{
		try
		{
			Match(Input, 219, FollowExpressionList2_1);
			// A set Failed flag makes the rule return at once without reading further tokens; the
			// same check follows every Match and nested call below.
			if (Failed)
				return;
			Match(Input, 68, FollowExpressionList2_2);
			if (Failed)
				return;
			// The follow set is pushed before the nested rule and popped right after it, before
			// Failed is tested, so the follow stack stays balanced even when the nested rule
			// fails.
			PushFollow(FollowExpressionList2_3);
			ParseCondition2();
			AddExpectedSet(-1, FollowExpressionList2_3);
			FollowStackPointer--;
			if (Failed)
				return;

			while (true)
			{
				int alt = 2;
				int lookahead = Input.LA(1);
				// Expected tokens are recorded before deciding so completion can offer token 95 at
				// this point; when SkipExpectedTokens is set, null is passed and no array is
				// allocated.
				AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 95 }, true);
				// Token 95 continues the list and any other token ends it; outside completion
				// mode, the not-taken branch is passed to MarkDecision with true, while the error
				// paths pass false.
				if (lookahead == 95)
					alt = 1;
				else if (Mode == CompletionMode.None)
					MarkDecision(-1, true);

				if (alt != 1)
					break;

				Match(Input, 95, FollowExpressionList2_4);
				if (Failed)
					return;
				PushFollow(FollowExpressionList2_5);
				ParseCondition2();
				AddExpectedSet(-1, FollowExpressionList2_5);
				FollowStackPointer--;
				if (Failed)
					return;
			}

			// The closing token 69 is required after the loop, so a list that ends any other way
			// fails here.
			Match(Input, 69, FollowExpressionList2_6);
			if (Failed)
				return;
		}
		catch (RecognitionError error)
		{
			// The error is reported and then recovered from inside the rule, so the exception
			// never reaches the caller.
			ReportError(error);
			Recover(Input, error);
		}
		finally
		{
			// This runs on every exit, including the early returns on Failed, but releases only at
			// the outermost level and outside completion mode.
			if (Backtracking == 0 && Mode == CompletionMode.None)
				CompletionTracker.Release(Backtracking);
		}
	}

	/// <summary>
	/// One token of lookahead selects one of 18 forms, each starting with a distinct token. An
	/// unknown start token raises a no-viable-alternative ParseError before anything is consumed.
	/// The initial value 18 is always replaced or the method returns.
	/// </summary>
	public void ParseCondition2()
	{
		try
		{
			int alt = 18;
			// The recorded list holds exactly the 18 leading tokens the switch tests, so
			// completion offers the same set the switch accepts.
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 93, 164, 165, 166, 220, 221, 222, 223, 224, 226, 229, 230, 232, 233, 234, 236, 237, 238 }, true);
			switch (Input.LA(1))
			{
				case 165:
					alt = 1;
					break;
				case 93:
					alt = 2;
					break;
				case 220:
					alt = 3;
					break;
				case 166:
					alt = 4;
					break;
				case 164:
					alt = 5;
					break;
				case 221:
					alt = 6;
					break;
				case 222:
					alt = 7;
					break;
				case 223:
					alt = 8;
					break;
				case 224:
					alt = 9;
					break;
				case 226:
					alt = 10;
					break;
				case 229:
					alt = 11;
					break;
				case 230:
					alt = 12;
					break;
				case 232:
					alt = 13;
					break;
				case 233:
					alt = 14;
					break;
				case 234:
					alt = 15;
					break;
				case 236:
					alt = 16;
					break;
				case 237:
					alt = 17;
					break;
				case 238:
					alt = 18;
					break;
				default:
					// Any token not in the list marks the decision as failed and raises the error,
					// then returns, leaving the input where it was.
					ParseError noViableAlt = new ParseError("", 188, 0, Input);
					MarkDecision(-1, false);
					RaiseError(noViableAlt);
					return;
			}

			switch (alt)
			{
				case 1:
					Match(Input, 165, FollowCondition2_1);
					if (Failed)
						return;
					// After token 165, the next token must be 148, 157 or 199. That token set is
					// accepted through AddExpectedSet and EmptyTokenSet, and ErrorRecovery and
					// Failed are cleared; any other token raises a MismatchFailure.
					if (Input.LA(1) == 148 || Input.LA(1) == 157 || Input.LA(1) == 199)
					{
						AddExpectedSet(1, new TokenBitSet(new ulong[] { 2ul }));
						EmptyTokenSet();
						ErrorRecovery = false;
						Failed = false;
					}
					else
					{
						MismatchFailure mismatch = new MismatchFailure(null, Input);
						RaiseError(mismatch);
						return;
					}
					break;
				case 2:
					Match(Input, 93, FollowCondition2_2);
					if (Failed)
						return;
					Match(Input, 199, FollowCondition2_3);
					if (Failed)
						return;
					break;
				case 3:
					Match(Input, 220, FollowCondition2_4);
					if (Failed)
						return;
					Match(Input, 148, FollowCondition2_5);
					if (Failed)
						return;
					break;
				case 4:
					Match(Input, 166, FollowCondition2_6);
					if (Failed)
						return;
					// This set is narrower than the one after token 165: only 148 or 157 may
					// follow token 166, so 199 raises a MismatchFailure here.
					if (Input.LA(1) == 148 || Input.LA(1) == 157)
					{
						AddExpectedSet(1, new TokenBitSet(new ulong[] { 2ul }));
						EmptyTokenSet();
						ErrorRecovery = false;
						Failed = false;
					}
					else
					{
						MismatchFailure mismatch = new MismatchFailure(null, Input);
						RaiseError(mismatch);
						return;
					}
					break;
				case 5:
					Match(Input, 164, FollowCondition2_7);
					if (Failed)
						return;
					Match(Input, 157, FollowCondition2_8);
					if (Failed)
						return;
					break;
				case 6:
					Match(Input, 221, FollowCondition2_9);
					if (Failed)
						return;
					Match(Input, 14, FollowCondition2_10);
					if (Failed)
						return;
					break;
				case 7:
					Match(Input, 222, FollowCondition2_11);
					if (Failed)
						return;
					Match(Input, 93, FollowCondition2_12);
					if (Failed)
						return;
					break;
				case 8:
					Match(Input, 223, FollowCondition2_13);
					if (Failed)
						return;
					Match(Input, 14, FollowCondition2_14);
					if (Failed)
						return;
					break;
				case 9:
					Match(Input, 224, FollowCondition2_15);
					if (Failed)
						return;
					Match(Input, 168, FollowCondition2_16);
					if (Failed)
						return;

					// After 224 168, either token 225 alone or a parenthesized
					// ParseQualifiedNameList must follow; any other token raises its own no-viable
					// error. Example: 224 168 68 30 225 69 takes the second branch.
					int listAlt = 2;
					int listLookahead = Input.LA(1);
					AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 68, 225 }, true);
					if (listLookahead == 225)
						listAlt = 1;
					else if (listLookahead == 68)
						listAlt = 2;
					else
					{
						ParseError noViableAlt = new ParseError("", 184, 0, Input);
						MarkDecision(-1, false);
						RaiseError(noViableAlt);
						return;
					}

					switch (listAlt)
					{
						case 1:
							Match(Input, 225, FollowCondition2_17);
							if (Failed)
								return;
							break;
						case 2:
							Match(Input, 68, FollowCondition2_18);
							if (Failed)
								return;
							PushFollow(FollowCondition2_19);
							ParseQualifiedNameList();
							AddExpectedSet(-1, FollowCondition2_19);
							FollowStackPointer--;
							if (Failed)
								return;
							Match(Input, 69, FollowCondition2_20);
							if (Failed)
								return;
							break;
					}
					break;
				case 10:
					Match(Input, 226, FollowCondition2_21);
					if (Failed)
						return;
					// A range test accepts exactly tokens 227 and 228 after token 226.
					if (Input.LA(1) >= 227 && Input.LA(1) <= 228)
					{
						AddExpectedSet(1, new TokenBitSet(new ulong[] { 2ul }));
						EmptyTokenSet();
						ErrorRecovery = false;
						Failed = false;
					}
					else
					{
						MismatchFailure mismatch = new MismatchFailure(null, Input);
						RaiseError(mismatch);
						return;
					}
					break;
				case 11:
					Match(Input, 229, FollowCondition2_22);
					if (Failed)
						return;
					break;
				case 12:
					Match(Input, 230, FollowCondition2_23);
					if (Failed)
						return;
					Match(Input, 231, FollowCondition2_24);
					if (Failed)
						return;
					break;
				case 13:
					Match(Input, 232, FollowCondition2_25);
					if (Failed)
						return;
					Match(Input, 231, FollowCondition2_26);
					if (Failed)
						return;
					break;
				case 14:
					Match(Input, 233, FollowCondition2_27);
					if (Failed)
						return;
					Match(Input, 231, FollowCondition2_28);
					if (Failed)
						return;
					break;
				case 15:
					Match(Input, 234, FollowCondition2_29);
					if (Failed)
						return;
					Match(Input, 235, FollowCondition2_30);
					if (Failed)
						return;
					break;
				case 16:
					Match(Input, 236, FollowCondition2_31);
					if (Failed)
						return;
					PushFollow(FollowCondition2_32);
					// After token 236, the rest of this form is delegated to ParseBooleanLiteral2.
					ParseBooleanLiteral2();
					AddExpectedSet(-1, FollowCondition2_32);
					FollowStackPointer--;
					if (Failed)
						return;
					break;
				case 17:
					Match(Input, 237, FollowCondition2_33);
					if (Failed)
						return;
					Match(Input, 231, FollowCondition2_34);
					if (Failed)
						return;
					PushFollow(FollowCondition2_35);
					// After 237 and 231, a value from ParseValue completes this form.
					ParseValue();
					AddExpectedSet(-1, FollowCondition2_35);
					FollowStackPointer--;
					if (Failed)
						return;
					break;
				case 18:
					Match(Input, 238, FollowCondition2_36);
					if (Failed)
						return;
					Match(Input, 239, FollowCondition2_37);
					if (Failed)
						return;
					Match(Input, 68, FollowCondition2_38);
					if (Failed)
						return;
					PushFollow(FollowCondition2_39);
					ParseIdentifier();
					AddExpectedSet(-1, FollowCondition2_39);
					FollowStackPointer--;
					if (Failed)
						return;

					// After 238 239 68 and an identifier, token 95 starts an optional run of
					// column options; without it the form goes straight to the closing token 69.
					int optionsAlt = 2;
					int optionsLookahead = Input.LA(1);
					AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 95 }, true);
					if (optionsLookahead == 95)
						optionsAlt = 1;
					else if (Mode == CompletionMode.None)
						MarkDecision(-1, true);

					if (optionsAlt == 1)
					{
						Match(Input, 95, FollowCondition2_40);
						if (Failed)
							return;
						PushFollow(FollowCondition2_41);
						ParseColumnOption();
						AddExpectedSet(-1, FollowCondition2_41);
						FollowStackPointer--;
						if (Failed)
							return;

						// The loop continues while the next token is 95 or lies in the range 175
						// to 197, so it may stop after the first option. Example: 95 a 95 b c 69
						// reads option a, then b after a separator, then c with no separator.
						while (true)
						{
							int loopAlt = 2;
							int loopLookahead = Input.LA(1);
							AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 95, 175, 176, 177, 178, 179, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197 }, true);
							if (loopLookahead == 95 || loopLookahead >= 175 && loopLookahead <= 197)
								loopAlt = 1;
							else if (Mode == CompletionMode.None)
								MarkDecision(-1, true);

							if (loopAlt != 1)
								break;

							int commaAlt = 2;
							int commaLookahead = Input.LA(1);
							AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 95 }, true);
							if (commaLookahead == 95)
								commaAlt = 1;
							else if (Mode == CompletionMode.None)
								MarkDecision(-1, true);

							// Between later options the 95 separator is optional; the loop test
							// has already confirmed that an option or a separator is next.
							if (commaAlt == 1)
							{
								Match(Input, 95, FollowCondition2_42);
								if (Failed)
									return;
							}

							PushFollow(FollowCondition2_43);
							ParseColumnOption();
							AddExpectedSet(-1, FollowCondition2_43);
							FollowStackPointer--;
							if (Failed)
								return;
						}
					}

					// Token 69 closes the form whether or not options were read.
					Match(Input, 69, FollowCondition2_44);
					if (Failed)
						return;
					break;
			}
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(Input, error);
		}
		finally
		{
			if (Backtracking == 0 && Mode == CompletionMode.None)
				CompletionTracker.Release(Backtracking);
		}
	}

	/// <summary>
	/// Accepts token 30 followed by either token 225 or token 45 with a ParseValue, then any number
	/// of further items, each introduced by 95 and 30. Example: 30 225 95 30 45 v gives two items.
	/// An item that starts with neither 225 nor 45 raises a no-viable error.
	/// </summary>
	public void ParseQualifiedNameList()
	{
		try
		{
			Match(Input, 30, FollowQualifiedNameList_1);
			if (Failed)
				return;

			int alt = 2;
			int lookahead = Input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 45, 225 }, true);
			if (lookahead == 225)
				alt = 1;
			else if (lookahead == 45)
				alt = 2;
			else
			{
				ParseError noViableAlt = new ParseError("", 189, 0, Input);
				MarkDecision(-1, false);
				RaiseError(noViableAlt);
				return;
			}

			switch (alt)
			{
				case 1:
					Match(Input, 225, FollowQualifiedNameList_2);
					if (Failed)
						return;
					break;
				case 2:
					Match(Input, 45, FollowQualifiedNameList_3);
					if (Failed)
						return;
					PushFollow(FollowQualifiedNameList_4);
					ParseValue();
					AddExpectedSet(-1, FollowQualifiedNameList_4);
					FollowStackPointer--;
					if (Failed)
						return;
					break;
			}

			// Each pass needs token 95; any other token ends the list, leaving the caller to check
			// the next token.
			while (true)
			{
				int loopAlt = 2;
				int loopLookahead = Input.LA(1);
				AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 95 }, true);
				if (loopLookahead == 95)
					loopAlt = 1;
				else if (Mode == CompletionMode.None)
					MarkDecision(-1, true);

				if (loopAlt != 1)
					break;

				Match(Input, 95, FollowQualifiedNameList_5);
				if (Failed)
					return;
				Match(Input, 30, FollowQualifiedNameList_6);
				if (Failed)
					return;

				int itemAlt = 2;
				int itemLookahead = Input.LA(1);
				AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 45, 225 }, true);
				if (itemLookahead == 225)
					itemAlt = 1;
				else if (itemLookahead == 45)
					itemAlt = 2;
				else
				{
					ParseError noViableAlt = new ParseError("", 190, 0, Input);
					MarkDecision(-1, false);
					RaiseError(noViableAlt);
					return;
				}

				switch (itemAlt)
				{
					case 1:
						Match(Input, 225, FollowQualifiedNameList_7);
						if (Failed)
							return;
						break;
					case 2:
						Match(Input, 45, FollowQualifiedNameList_8);
						if (Failed)
							return;
						PushFollow(FollowQualifiedNameList_9);
						ParseValue();
						AddExpectedSet(-1, FollowQualifiedNameList_9);
						FollowStackPointer--;
						if (Failed)
							return;
						break;
				}
			}
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(Input, error);
		}
		finally
		{
			if (Backtracking == 0 && Mode == CompletionMode.None)
				CompletionTracker.Release(Backtracking);
		}
	}

	/// <summary>
	/// Raises StatementStart with StmtType.Insert before the try, so listeners get it even if the
	/// first Match fails. It then matches token 240, parses the target with ParseDmlTarget2 and the
	/// rows with ParseFromSource, and parses an optional ParseReturningClause when token 255
	/// follows.
	/// </summary>
	public void ParseInsertStatement()
	{
		if (Backtracking == 0)
			RaiseEvent(ParseEvent.StatementStart, new object[] { StmtType.Insert });
		try
		{
			Match(Input, 240, FollowInsertStatement_1);
			if (Failed)
				return;
			PushFollow(FollowInsertStatement_2);
			ParseDmlTarget2();
			AddExpectedSet(-1, FollowInsertStatement_2);
			FollowStackPointer--;
			if (Failed)
				return;
			PushFollow(FollowInsertStatement_3);
			ParseFromSource();
			AddExpectedSet(-1, FollowInsertStatement_3);
			FollowStackPointer--;
			if (Failed)
				return;

			int alt = 2;
			int lookahead = Input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 255 }, true);
			if (lookahead == 255)
				alt = 1;
			else if (Mode == CompletionMode.None)
				MarkDecision(-1, true);

			if (alt == 1)
			{
				PushFollow(FollowInsertStatement_4);
				ParseReturningClause();
				AddExpectedSet(-1, FollowInsertStatement_4);
				FollowStackPointer--;
				if (Failed)
					return;
			}

			// StatementEnd is reached only when every step succeeds; a return on Failed or a
			// caught RecognitionError skips it.
			if (Backtracking == 0)
				RaiseEvent(ParseEvent.StatementEnd, new object[0]);
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(Input, error);
		}
		finally
		{
			if (Backtracking == 0 && Mode == CompletionMode.None)
				CompletionTracker.Release(Backtracking);
		}
	}

	/// <summary>
	/// Requires token 242 and chooses the form by the second token: 14 leads to ParseTopCount and
	/// 68 to ParseParenthesizedLimit, and any other second token raises an error. Example: 242 68 e
	/// 69 174 241 takes the parenthesized form with the ties suffix.
	/// </summary>
	public string ParseTopClause()
	{
		string result = null;
		string text = null;
		try
		{
			int alt = 2;
			int lookahead = Input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 242 }, true);
			if (lookahead == 242)
			{
				// Two tokens of lookahead are needed because both forms begin with token 242; the
				// expected tokens are recorded at depth 1.
				int secondLookahead = Input.LA(2);
				AddExpectedTokens(1, SkipExpectedTokens ? null : new int[] { 14, 68 }, true);
				if (secondLookahead == 68)
					alt = 2;
				else if (secondLookahead == 14)
					alt = 1;
				else
				{
					ParseError noViableAlt = new ParseError("", 194, 1, Input);
					MarkDecision(1, false);
					RaiseError(noViableAlt);
					return result;
				}
			}
			else
			{
				ParseError noViableAlt = new ParseError("", 194, 0, Input);
				MarkDecision(-1, false);
				RaiseError(noViableAlt);
				return result;
			}

			switch (alt)
			{
				case 1:
					PushFollow(FollowTopClause_1);
					text = ParseTopCount();
					AddExpectedSet(-1, FollowTopClause_1);
					FollowStackPointer--;
					if (Failed)
						return result;
					break;
				case 2:
					PushFollow(FollowTopClause_2);
					text = ParseParenthesizedLimit();
					AddExpectedSet(-1, FollowTopClause_2);
					FollowStackPointer--;
					if (Failed)
						return result;

					int tiesAlt = 2;
					int tiesLookahead = Input.LA(1);
					AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 174 }, true);
					if (tiesLookahead == 174)
						tiesAlt = 1;
					else if (Mode == CompletionMode.None)
						MarkDecision(-1, true);

					if (tiesAlt == 1)
					{
						Match(Input, 174, FollowTopClause_3);
						if (Failed)
							return result;
						Match(Input, 241, FollowTopClause_4);
						if (Failed)
							return result;
						// The ties suffix is added outside the captured text by passing the
						// captured limit text with the words with and ties to JoinWith using a
						// space. ParseTopCount captures the suffix instead.
						if (Backtracking == 0)
							text = ExpressionParser.JoinWith(" ", new object[] { text, "with", "ties" });
					}
					break;
			}

			// The result is set only at the outermost level, so backtracking calls and caught
			// errors return null.
			if (Backtracking == 0)
				result = text;
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(Input, error);
		}
		finally
		{
			if (Backtracking == 0 && Mode == CompletionMode.None)
				CompletionTracker.Release(Backtracking);
		}
		return result;
	}

	/// <summary>
	/// Captures the source text of token 242, token 14 and an optional 174 241 pair and returns it.
	/// Because the pair lies inside the capture, ParseTopClause adds nothing to this form.
	/// </summary>
	public string ParseTopCount()
	{
		string result = null;
		try
		{
			// Capture starts only at the outermost level, matching the guarded EndCapture below;
			// during backtracking no text is collected and null is returned.
			if (Backtracking == 0)
				BeginCapture();
			Match(Input, 242, FollowTopCount_1);
			if (Failed)
				return result;
			Match(Input, 14, FollowTopCount_2);
			if (Failed)
				return result;

			int alt = 2;
			int lookahead = Input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 174 }, true);
			if (lookahead == 174)
				alt = 1;
			else if (Mode == CompletionMode.None)
				MarkDecision(-1, true);

			if (alt == 1)
			{
				Match(Input, 174, FollowTopCount_3);
				if (Failed)
					return result;
				Match(Input, 241, FollowTopCount_4);
				if (Failed)
					return result;
			}

			if (Backtracking == 0)
			{
				EndCapture(true);
				result = GetCapturedText(true, true);
			}
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(Input, error);
		}
		finally
		{
			if (Backtracking == 0 && Mode == CompletionMode.None)
				CompletionTracker.Release(Backtracking);
		}
		return result;
	}

	/// <summary>
	/// Captures and returns the text of token 242, token 68, a full ParseExpression and token 69.
	/// While backtracking, null is returned.
	/// </summary>
	public string ParseParenthesizedLimit()
	{
		string result = null;
		try
		{
			if (Backtracking == 0)
				BeginCapture();
			Match(Input, 242, FollowParenthesizedLimit_1);
			if (Failed)
				return result;
			Match(Input, 68, FollowParenthesizedLimit_2);
			if (Failed)
				return result;
			PushFollow(FollowParenthesizedLimit_3);
			ParseExpression();
			AddExpectedSet(-1, FollowParenthesizedLimit_3);
			FollowStackPointer--;
			if (Failed)
				return result;
			Match(Input, 69, FollowParenthesizedLimit_4);
			if (Failed)
				return result;

			if (Backtracking == 0)
			{
				EndCapture(true);
				result = GetCapturedText(true, true);
			}
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(Input, error);
		}
		finally
		{
			if (Backtracking == 0 && Mode == CompletionMode.None)
				CompletionTracker.Release(Backtracking);
		}
		return result;
	}

	/// <summary>
	/// Parses an optional token 151 and then a table source. At the outermost level it asks
	/// listeners to create a DmlTargetClause from the returned name and then passes that clause to
	/// AddClause.
	/// </summary>
	public void ParseDmlTarget2()
	{
		string tableName = null;
		try
		{
			int alt = 2;
			int lookahead = Input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 151 }, true);
			if (lookahead == 151)
				alt = 1;
			else if (Mode == CompletionMode.None)
				MarkDecision(-1, true);

			if (alt == 1)
			{
				Match(Input, 151, FollowDmlTarget2_1);
				if (Failed)
					return;
			}

			PushFollow(FollowDmlTarget2_2);
			tableName = ParseTableSource();
			AddExpectedSet(-1, FollowDmlTarget2_2);
			FollowStackPointer--;
			if (Failed)
				return;

			if (Backtracking == 0)
			{
				// CreateClause returns the SqlNode that AddClause then receives, so the two events
				// must stay in this order.
				SqlNode clause = RaiseEvent<SqlNode>(ParseEvent.CreateClause, new object[] { StmtClauseType.DmlTargetClause, tableName });
				RaiseEvent(ParseEvent.AddClause, new object[] { StmtClauseType.DmlTargetClause, clause });
			}
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(Input, error);
		}
		finally
		{
			if (Backtracking == 0 && Mode == CompletionMode.None)
				CompletionTracker.Release(Backtracking);
		}
	}

	/// <summary>
	/// Returns a table name from either an identifier, optionally followed by parenthesized names,
	/// or a single token 30. The name is returned only at the outermost level.
	/// </summary>
	public string ParseTableSource()
	{
		string result = null;
		string text = null;
		try
		{
			int alt = 2;
			int lookahead = Input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 30, 34 }, true);
			// The identifier test runs first, so when LA(1) equals the value
			// GetIdentifierLookahead returns, the first branch is taken before the plain token-30
			// branch is tried.
			if (lookahead == GetIdentifierLookahead(1, new int[] { 30 }))
				alt = 1;
			else if (lookahead == 30)
				alt = 2;
			else
			{
				ParseError noViableAlt = new ParseError("", 198, 0, Input);
				MarkDecision(-1, false);
				RaiseError(noViableAlt);
				return result;
			}

			switch (alt)
			{
				case 1:
					PushFollow(FollowTableSource_1);
					text = ParseIdentifier();
					AddExpectedSet(-1, FollowTableSource_1);
					FollowStackPointer--;
					if (Failed)
						return result;

					int namesAlt = 2;
					int namesLookahead = Input.LA(1);
					AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 174 }, true);
					if (namesLookahead == 174)
						namesAlt = 1;
					else if (Mode == CompletionMode.None)
						MarkDecision(-1, true);

					// When token 174 follows the identifier, ParseParenthesizedNames is parsed,
					// but its content is not kept, so the returned text is only the identifier.
					if (namesAlt == 1)
					{
						PushFollow(FollowTableSource_2);
						ParseParenthesizedNames();
						AddExpectedSet(-1, FollowTableSource_2);
						FollowStackPointer--;
						if (Failed)
							return result;
					}
					break;
				case 2:
					Match(Input, 30, FollowTableSource_3);
					if (Failed)
						return result;
					// GetTokenText(-1) reads the token just consumed by the Match above.
					if (Backtracking == 0)
						text = GetTokenText(-1);
					break;
			}

			if (Backtracking == 0)
				result = text;
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(Input, error);
		}
		finally
		{
			if (Backtracking == 0 && Mode == CompletionMode.None)
				CompletionTracker.Release(Backtracking);
		}
		return result;
	}

	/// <summary>
	/// Accepts token 174, token 68, a ParseColumnNameList and token 69, in that order, and returns
	/// nothing.
	/// </summary>
	public void ParseParenthesizedNames()
	{
		try
		{
			Match(Input, 174, FollowParenthesizedNames_1);
			if (Failed)
				return;
			Match(Input, 68, FollowParenthesizedNames_2);
			if (Failed)
				return;
			PushFollow(FollowParenthesizedNames_3);
			ParseColumnNameList();
			AddExpectedSet(-1, FollowParenthesizedNames_3);
			FollowStackPointer--;
			if (Failed)
				return;
			Match(Input, 69, FollowParenthesizedNames_4);
			if (Failed)
				return;
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(Input, error);
		}
		finally
		{
			if (Backtracking == 0 && Mode == CompletionMode.None)
				CompletionTracker.Release(Backtracking);
		}
	}

	/// <summary>
	/// Chooses between two row-source shapes. The first is a parenthesized ParseSetClause, an
	/// optional where clause and a row producer. The second is an optional where clause and a row
	/// producer. The row producer is ParseValuesClause for token 153, ParseQuery for token 68, and
	/// for token 146 either ParseQuery or ParseQuerySpecification, depending on predicates.
	/// </summary>
	public void ParseFromSource()
	{
		try
		{
			int alt = 2;
			int lookahead = Input.LA(1);
			AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 68, 146, 153, 243 }, true);
			// A leading token 68 is ambiguous, so the second token decides. An identifier there
			// selects the set-clause shape, while 68 or 146 selects the plain shape. Example: 68
			// name takes the first shape; 68 68 takes the second, whose row decision then chooses
			// ParseQuery.
			if (lookahead == 68)
			{
				int secondLookahead = Input.LA(2);
				AddExpectedTokens(1, SkipExpectedTokens ? null : new int[] { 34, 68, 146 }, true);
				if (secondLookahead == GetIdentifierLookahead(2, new int[] { 68, 146 }))
					alt = 1;
				else if (secondLookahead == 68 || secondLookahead == 146)
					alt = 2;
				else
				{
					ParseError noViableAlt = new ParseError("", 203, 1, Input);
					MarkDecision(1, false);
					RaiseError(noViableAlt);
					return;
				}
			}
			else if (lookahead == 146 || lookahead == 153 || lookahead == 243)
			{
				// A leading 146, 153 or 243 can only start the plain shape.
				alt = 2;
			}
			else
			{
				ParseError noViableAlt = new ParseError("", 203, 0, Input);
				MarkDecision(-1, false);
				RaiseError(noViableAlt);
				return;
			}

			switch (alt)
			{
				case 1:
					PushFollow(FollowFromSource_1);
					ParseSetClause();
					AddExpectedSet(-1, FollowFromSource_1);
					FollowStackPointer--;
					if (Failed)
						return;

					int whereAlt = 2;
					int whereLookahead = Input.LA(1);
					AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 243 }, true);
					if (whereLookahead == 243)
						whereAlt = 1;
					else if (Mode == CompletionMode.None)
						MarkDecision(-1, true);

					if (whereAlt == 1)
					{
						PushFollow(FollowFromSource_2);
						ParseWhereClause();
						AddExpectedSet(-1, FollowFromSource_2);
						FollowStackPointer--;
						if (Failed)
							return;
					}

					// The row-producer decision starts at 3, but every path either sets it or
					// returns with an error.
					int sourceAlt = 3;
					AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 68, 146, 153 }, true);
					int sourceLookahead = Input.LA(1);
					switch (sourceLookahead)
					{
						case 146:
							Input.LA(2);
							// For token 146, IsQueryAhead1 is tried first. When it fails and
							// SkipExpectedTokens is set, ParseQuerySpecification is chosen without
							// running IsQuerySpecificationAhead1.
							if (IsQueryAhead1())
							{
								sourceAlt = 2;
								break;
							}
							if (SkipExpectedTokens || IsQuerySpecificationAhead1())
							{
								sourceAlt = 3;
								break;
							}
							// When both predicates reject token 146, completion state is restored
							// from the snapshot one level deeper before the error is raised. The
							// other error paths call MarkDecision instead.
							ParseError noViableAlt = new ParseError("", 200, 2, Input);
							if (Mode == CompletionMode.None)
								RestoreCompletion(CompletionTracker.GetSnapshot(Backtracking + 1));
							RaiseError(noViableAlt);
							return;
						case 68:
							sourceAlt = 2;
							break;
						default:
							if (sourceLookahead == 153)
								sourceAlt = 1;
							else
							{
								ParseError noViableSource = new ParseError("", 200, 0, Input);
								MarkDecision(-1, false);
								RaiseError(noViableSource);
								return;
							}
							break;
					}

					switch (sourceAlt)
					{
						case 1:
							PushFollow(FollowFromSource_3);
							ParseValuesClause();
							AddExpectedSet(-1, FollowFromSource_3);
							FollowStackPointer--;
							if (Failed)
								return;
							break;
						case 2:
							PushFollow(FollowFromSource_4);
							ParseQuery();
							AddExpectedSet(-1, FollowFromSource_4);
							FollowStackPointer--;
							if (Failed)
								return;
							break;
						case 3:
							PushFollow(FollowFromSource_5);
							ParseQuerySpecification();
							AddExpectedSet(-1, FollowFromSource_5);
							FollowStackPointer--;
							if (Failed)
								return;
							break;
					}
					break;
				case 2:
					// This branch repeats the first one without the set clause, using the second
					// predicate pair and its own error numbers.
					int filterAlt = 2;
					int filterLookahead = Input.LA(1);
					AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 243 }, true);
					if (filterLookahead == 243)
						filterAlt = 1;
					else if (Mode == CompletionMode.None)
						MarkDecision(-1, true);

					if (filterAlt == 1)
					{
						PushFollow(FollowFromSource_6);
						ParseWhereClause();
						AddExpectedSet(-1, FollowFromSource_6);
						FollowStackPointer--;
						if (Failed)
							return;
					}

					int rowsAlt = 3;
					AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 68, 146, 153 }, true);
					int rowsLookahead = Input.LA(1);
					switch (rowsLookahead)
					{
						case 146:
							Input.LA(2);
							if (IsQueryAhead2())
							{
								rowsAlt = 2;
								break;
							}
							if (SkipExpectedTokens || IsQuerySpecificationAhead2())
							{
								rowsAlt = 3;
								break;
							}
							ParseError noViableAlt = new ParseError("", 202, 2, Input);
							if (Mode == CompletionMode.None)
								RestoreCompletion(CompletionTracker.GetSnapshot(Backtracking + 1));
							RaiseError(noViableAlt);
							return;
						case 68:
							rowsAlt = 2;
							break;
						default:
							if (rowsLookahead == 153)
								rowsAlt = 1;
							else
							{
								ParseError noViableRows = new ParseError("", 202, 0, Input);
								MarkDecision(-1, false);
								RaiseError(noViableRows);
								return;
							}
							break;
					}

					switch (rowsAlt)
					{
						case 1:
							PushFollow(FollowFromSource_7);
							ParseValuesClause();
							AddExpectedSet(-1, FollowFromSource_7);
							FollowStackPointer--;
							if (Failed)
								return;
							break;
						case 2:
							PushFollow(FollowFromSource_8);
							ParseQuery();
							AddExpectedSet(-1, FollowFromSource_8);
							FollowStackPointer--;
							if (Failed)
								return;
							break;
						case 3:
							PushFollow(FollowFromSource_9);
							ParseQuerySpecification();
							AddExpectedSet(-1, FollowFromSource_9);
							FollowStackPointer--;
							if (Failed)
								return;
							break;
					}
					break;
			}
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(Input, error);
		}
		finally
		{
			if (Backtracking == 0 && Mode == CompletionMode.None)
				CompletionTracker.Release(Backtracking);
		}
	}

	/// <summary>
	/// Accepts token 68, one or more identifiers separated by token 95, and then token 69. At the
	/// outermost level, each identifier becomes a Column node wrapped in its own SetFieldClause and
	/// passed to AddClause.
	/// </summary>
	public void ParseSetClause()
	{
		string columnName = null;
		try
		{
			Match(Input, 68, FollowSetClause_1);
			if (Failed)
				return;
			PushFollow(FollowSetClause_2);
			columnName = ParseIdentifier();
			AddExpectedSet(-1, FollowSetClause_2);
			FollowStackPointer--;
			if (Failed)
				return;

			if (Backtracking == 0)
			{
				// Node, clause and add events run in sequence because each uses the SqlNode
				// returned by the one before. Repeated names each get their own clause, since
				// nothing merges them.
				SqlNode column = RaiseEvent<SqlNode>(ParseEvent.CreateNode, new object[] { SqlNodeType.Column, columnName });
				SqlNode clause = RaiseEvent<SqlNode>(ParseEvent.CreateClause, new object[] { StmtClauseType.SetFieldClause, column });
				RaiseEvent<SqlNode>(ParseEvent.AddClause, new object[] { StmtClauseType.SetFieldClause, clause });
			}

			while (true)
			{
				int alt = 2;
				int lookahead = Input.LA(1);
				AddExpectedTokens(-1, SkipExpectedTokens ? null : new int[] { 95 }, true);
				if (lookahead == 95)
					alt = 1;
				else if (Mode == CompletionMode.None)
					MarkDecision(-1, true);

				if (alt != 1)
					break;

				Match(Input, 95, FollowSetClause_3);
				if (Failed)
					return;
				PushFollow(FollowSetClause_4);
				columnName = ParseIdentifier();
				AddExpectedSet(-1, FollowSetClause_4);
				FollowStackPointer--;
				if (Failed)
					return;

				if (Backtracking == 0)
				{
					SqlNode column = RaiseEvent<SqlNode>(ParseEvent.CreateNode, new object[] { SqlNodeType.Column, columnName });
					SqlNode clause = RaiseEvent<SqlNode>(ParseEvent.CreateClause, new object[] { StmtClauseType.SetFieldClause, column });
					RaiseEvent<SqlNode>(ParseEvent.AddClause, new object[] { StmtClauseType.SetFieldClause, clause });
				}
			}

			// The closing token 69 is required; an empty list is rejected earlier because the
			// first identifier is mandatory.
			Match(Input, 69, FollowSetClause_5);
			if (Failed)
				return;
		}
		catch (RecognitionError error)
		{
			ReportError(error);
			Recover(Input, error);
		}
		finally
		{
			if (Backtracking == 0 && Mode == CompletionMode.None)
				CompletionTracker.Release(Backtracking);
		}
	}
}
