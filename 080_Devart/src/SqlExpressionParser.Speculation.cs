/*
 * Parses a parenthesised procedure argument list and provides the small rule wrappers and
 * speculative probes that the parser's alternative prediction relies on. ParseProcArgs matches
 * token type 68, then an optional comparison expression, then any number of further expressions
 * each preceded by token type 95, and finally token type 69. It creates and adds one
 * ProcArgsClause per parsed argument, but only when it is not backtracking. Each ParseXx wrapper
 * brackets one rule call with a follow-state push and pop. Each SpeculateXx method runs a wrapper
 * with Backtracking raised, rewinds the input and reports success, and HandleParseError uses
 * SpeculateAs to pick a prediction state.
 */
using System;
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlExpressionParser : SqlParserBase {
    /// <summary>
    /// Example trace: the tokens 68, expression, 95, expression, 69 produce two ProcArgsClause
    /// nodes in input order, while 68 followed directly by 69 produces none.
    /// </summary>
    public void ParseProcArgs() {
        SqlNode argument = null;
        try {
            try {
                Match(Input, 68, DfaStateWi);
                // Each Failed check returns at once, so no later token is consumed or action run
                // after a step has failed.
                if (Failed) return;
                // The value 2 means the first argument is skipped; it becomes 1 only when the
                // lookahead token is in the listed starting set.
                int alternative = 2;
                int next = Input.LA(1);
                // The expected-token set is recorded for diagnostics, and null is passed instead
                // when expectations are disabled.
                TrackExpected(-1, ExpectationsDisabled ? null : new int[]{6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171}, true);
                if (next == 6 || next == 12 || (next >= 14 && next <= 17) || next == 27 || next == 30 || next == 33
                    || next == PickToken(1, new int[]{6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171})
                    || (next >= 41 && next <= 44) || next == 62 || (next >= 66 && next <= 68) || next == 70 || next == 75
                    || (next >= 80 && next <= 92) || next == 171) {
                    alternative = 1;
                } else if (ExpectationMode == 0) {
                    TrackExpected(-1, true);
                }
                if (alternative == 1) {
                    // PushFollow, TrackFollow and the FollowStackPointer decrement must stay
                    // paired around the call so the follow stack is balanced for the next rule.
                    PushFollow(DfaStateWj);
                    argument = ParseComparisonExpression();
                    TrackFollow(-1, DfaStateWj);
                    FollowStackPointer--;
                    if (Failed) return;
                    // Clauses are built only at Backtracking 0, so a speculative pass over the
                    // same tokens adds nothing to the tree.
                    if (Backtracking == 0) {
                        // The clause is created from the parsed argument first and then added
                        // under the same clause type, so both actions must keep the same
                        // StmtClauseType.
                        SqlNode clause = RunAction<SqlNode>(ParserActionKind.CreateClause, new object[]{StmtClauseType.ProcArgsClause, argument});
                        RunAction<SqlNode>(ParserActionKind.AddClause, new object[]{StmtClauseType.ProcArgsClause, clause});
                    }
                }
                // Each pass needs token type 95 followed by a full comparison expression, and any
                // other lookahead ends the loop.
                while (true) {
                    int loopAlternative = 2;
                    int lookahead = Input.LA(1);
                    TrackExpected(-1, ExpectationsDisabled ? null : new int[]{95}, true);
                    if (lookahead == 95) {
                        loopAlternative = 1;
                    } else if (ExpectationMode == 0) {
                        TrackExpected(-1, true);
                    }
                    if (loopAlternative != 1) {
                        break;
                    }
                    Match(Input, 95, DfaStateWk);
                    if (Failed) return;
                    PushFollow(DfaStateWl);
                    argument = ParseComparisonExpression();
                    TrackFollow(-1, DfaStateWl);
                    FollowStackPointer--;
                    if (Failed) return;
                    if (Backtracking == 0) {
                        SqlNode clause = RunAction<SqlNode>(ParserActionKind.CreateClause, new object[]{StmtClauseType.ProcArgsClause, argument});
                        RunAction<SqlNode>(ParserActionKind.AddClause, new object[]{StmtClauseType.ProcArgsClause, clause});
                    }
                }
                // The list must close with token type 69, whether or not any argument was parsed.
                Match(Input, 69, DfaStateWm);
                if (Failed) return;
            } catch (RecognitionError error) {
                ReportError(error);
                Recover(Input, error);
            }
        } finally {
            // Tracing runs only for a real parse outside expectation mode, so speculative passes
            // leave no trace entry here.
            if (Backtracking == 0 && ExpectationMode == 0) Tracer.Trace(Backtracking);
        }
    }

    /// <summary>
    /// The BeginNested action runs before the query expression is parsed, and only outside
    /// backtracking, so speculation does not open a nested scope.
    /// </summary>
    public void ParseNested() {
        if (Backtracking == 0) {
            RunAction(ParserActionKind.BeginNested, new object[]{"nested"});
        }
        PushFollow(DfaStateWn);
        ParseQueryExpression();
        TrackFollow(-1, DfaStateWn);
        FollowStackPointer--;
    }

    /// <summary>
    /// Each wrapper below calls exactly one rule between a push of its own follow state and the
    /// matching pop.
    /// </summary>
    public void ParseBi() {
        PushFollow(DfaStateWo);
        ParseOperandList();
        TrackFollow(-1, DfaStateWo);
        FollowStackPointer--;
    }

    public void ParseAi() {
        PushFollow(DfaStateWp);
        ParseValue();
        TrackFollow(-1, DfaStateWp);
        FollowStackPointer--;
    }

    public void ParseAl() {
        PushFollow(DfaStateWq);
        ParseTerm();
        TrackFollow(-1, DfaStateWq);
        FollowStackPointer--;
    }

    public void ParseAs() {
        PushFollow(DfaStateWr);
        ParseAliasClause();
        TrackFollow(-1, DfaStateWr);
        FollowStackPointer--;
    }

    public void ParseBe() {
        PushFollow(DfaStateWs);
        ParsePrimaryExpression();
        TrackFollow(-1, DfaStateWs);
        FollowStackPointer--;
    }

    /// <summary>
    /// Parses a character length spec and then a parenthesised length only when the next token is
    /// type 68.
    /// </summary>
    public void ParseB8() {
        PushFollow(DfaStateWt);
        ParseCharLengthSpec();
        TrackFollow(-1, DfaStateWt);
        FollowStackPointer--;
        // When the length spec has already failed, the optional part is not attempted.
        if (Failed) return;
        int alternative = 2;
        int next = Input.LA(1);
        TrackExpected(-1, ExpectationsDisabled ? null : new int[]{68}, true);
        if (next == 68) {
            alternative = 1;
        } else if (ExpectationMode == 0) {
            TrackExpected(-1, true);
        }
        // Any lookahead other than type 68 ends the rule with only the length spec consumed.
        if (alternative != 1) return;
        PushFollow(DfaStateWu);
        ParseParenthesizedLength();
        TrackFollow(-1, DfaStateWu);
        FollowStackPointer--;
    }

    public void ParseCa() {
        PushFollow(DfaStateWv);
        ParseTypeSpec();
        TrackFollow(-1, DfaStateWv);
        FollowStackPointer--;
    }

    public void ParseCn() {
        PushFollow(DfaStateWw);
        ParseQueryExpression();
        TrackFollow(-1, DfaStateWw);
        FollowStackPointer--;
    }

    public void ParseEr() {
        PushFollow(DfaStateWx);
        ParseOrderByClause3();
        TrackFollow(-1, DfaStateWx);
        FollowStackPointer--;
    }

    /// <summary>
    /// This wrapper parses the same rule as ParseCn and differs only in the follow state it pushes.
    /// </summary>
    public void ParseCnAlt() {
        PushFollow(DfaStateWy);
        ParseQueryExpression();
        TrackFollow(-1, DfaStateWy);
        FollowStackPointer--;
    }

    /// <summary>
    /// This wrapper parses the same rule as ParseEr and differs only in the follow state it pushes.
    /// </summary>
    public void ParseErAlt() {
        PushFollow(DfaStateWz);
        ParseOrderByClause3();
        TrackFollow(-1, DfaStateWz);
        FollowStackPointer--;
    }

    /// <summary>
    /// Every Speculate method follows this shape: raise Backtracking, remember the input index, run
    /// one wrapper, read Failed, then rewind and restore.
    /// </summary>
    public bool SpeculateErAlt() {
        // A raised Backtracking level suppresses the tree-building actions inside the wrapper, so
        // a probe leaves only its boolean result.
        Backtracking++;
        int start = Input.Index();
        Tracer.Trace("synpred454", start, Backtracking);
        try {
            ParseErAlt();
        } catch (RecognitionError error) {
            // Exceptions are written to standard error and swallowed, so the result depends only
            // on the Failed flag.
            Console.Error.WriteLine("impossible: " + error);
        }
        bool success = !Failed;
        Tracer.Trace(Failed, Backtracking);
        // Seeking back to the saved index lets the real parse start again from the same token the
        // probe began at.
        Input.Seek2(start);
        Backtracking--;
        // Clearing Failed keeps a failed probe from looking like a failure of the caller's rule.
        Failed = false;
        return success;
    }

    /// <summary>
    /// This probe succeeds when the input at the current position parses as a type spec.
    /// </summary>
    public bool SpeculateCa() {
        Backtracking++;
        int start = Input.Index();
        Tracer.Trace("synpred212", start, Backtracking);
        try {
            ParseCa();
        } catch (RecognitionError error) {
            Console.Error.WriteLine("impossible: " + error);
        }
        bool success = !Failed;
        Tracer.Trace(Failed, Backtracking);
        Input.Seek2(start);
        Backtracking--;
        Failed = false;
        return success;
    }

    /// <summary>
    /// This probe succeeds when the input at the current position parses as a value.
    /// </summary>
    public bool SpeculateAi() {
        Backtracking++;
        int start = Input.Index();
        Tracer.Trace("synpred71", start, Backtracking);
        try {
            ParseAi();
        } catch (RecognitionError error) {
            Console.Error.WriteLine("impossible: " + error);
        }
        bool success = !Failed;
        Tracer.Trace(Failed, Backtracking);
        Input.Seek2(start);
        Backtracking--;
        Failed = false;
        return success;
    }

    public bool SpeculateCnAlt() {
        Backtracking++;
        int start = Input.Index();
        Tracer.Trace("synpred453", start, Backtracking);
        try {
            ParseCnAlt();
        } catch (RecognitionError error) {
            Console.Error.WriteLine("impossible: " + error);
        }
        bool success = !Failed;
        Tracer.Trace(Failed, Backtracking);
        Input.Seek2(start);
        Backtracking--;
        Failed = false;
        return success;
    }

    public bool SpeculateCn() {
        Backtracking++;
        int start = Input.Index();
        Tracer.Trace("synpred448", start, Backtracking);
        try {
            ParseCn();
        } catch (RecognitionError error) {
            Console.Error.WriteLine("impossible: " + error);
        }
        bool success = !Failed;
        Tracer.Trace(Failed, Backtracking);
        Input.Seek2(start);
        Backtracking--;
        Failed = false;
        return success;
    }

    /// <summary>
    /// This probe succeeds when a char length spec, with its optional parenthesised length, parses
    /// here.
    /// </summary>
    public bool SpeculateB8() {
        Backtracking++;
        int start = Input.Index();
        Tracer.Trace("synpred211", start, Backtracking);
        try {
            ParseB8();
        } catch (RecognitionError error) {
            Console.Error.WriteLine("impossible: " + error);
        }
        bool success = !Failed;
        Tracer.Trace(Failed, Backtracking);
        Input.Seek2(start);
        Backtracking--;
        Failed = false;
        return success;
    }

    public bool SpeculateBe() {
        Backtracking++;
        int start = Input.Index();
        Tracer.Trace("synpred149", start, Backtracking);
        try {
            ParseBe();
        } catch (RecognitionError error) {
            Console.Error.WriteLine("impossible: " + error);
        }
        bool success = !Failed;
        Tracer.Trace(Failed, Backtracking);
        Input.Seek2(start);
        Backtracking--;
        Failed = false;
        return success;
    }

    /// <summary>
    /// This probe is the one HandleParseError consults to choose a prediction state.
    /// </summary>
    public bool SpeculateAs() {
        Backtracking++;
        int start = Input.Index();
        Tracer.Trace("synpred93", start, Backtracking);
        try {
            ParseAs();
        } catch (RecognitionError error) {
            Console.Error.WriteLine("impossible: " + error);
        }
        bool success = !Failed;
        Tracer.Trace(Failed, Backtracking);
        Input.Seek2(start);
        Backtracking--;
        Failed = false;
        return success;
    }

    public bool SpeculateAl() {
        Backtracking++;
        int start = Input.Index();
        Tracer.Trace("synpred72", start, Backtracking);
        try {
            ParseAl();
        } catch (RecognitionError error) {
            Console.Error.WriteLine("impossible: " + error);
        }
        bool success = !Failed;
        Tracer.Trace(Failed, Backtracking);
        Input.Seek2(start);
        Backtracking--;
        Failed = false;
        return success;
    }

    public bool SpeculateBi() {
        Backtracking++;
        int start = Input.Index();
        Tracer.Trace("synpred64", start, Backtracking);
        try {
            ParseBi();
        } catch (RecognitionError error) {
            Console.Error.WriteLine("impossible: " + error);
        }
        bool success = !Failed;
        Tracer.Trace(Failed, Backtracking);
        Input.Seek2(start);
        Backtracking--;
        Failed = false;
        return success;
    }

    /// <summary>
    /// Because ParseNested guards its action with Backtracking, running it in this probe builds no
    /// nested scope.
    /// </summary>
    public bool SpeculateNested() {
        Backtracking++;
        int start = Input.Index();
        Tracer.Trace("synpred63", start, Backtracking);
        try {
            ParseNested();
        } catch (RecognitionError error) {
            Console.Error.WriteLine("impossible: " + error);
        }
        bool success = !Failed;
        Tracer.Trace(Failed, Backtracking);
        Input.Seek2(start);
        Backtracking--;
        Failed = false;
        return success;
    }

    public bool SpeculateEr() {
        Backtracking++;
        int start = Input.Index();
        Tracer.Trace("synpred449", start, Backtracking);
        try {
            ParseEr();
        } catch (RecognitionError error) {
            Console.Error.WriteLine("impossible: " + error);
        }
        bool success = !Failed;
        Tracer.Trace(Failed, Backtracking);
        Input.Seek2(start);
        Backtracking--;
        Failed = false;
        return success;
    }

    /// <summary>
    /// Creates the AlternativeSelector for this parser and routes its special-state transitions to
    /// HandleParseError.
    /// </summary>
    private void InitHelper() {
        Helper = new AlternativeSelector(this);
        Helper.SpecialStateTransition = new Dfa.SpecialStateTransitionHandler(HandleParseError);
    }

    /// <summary>
    /// Returns the next prediction state for a special DFA state, or signals that no alternative
    /// fits.
    /// </summary>
    protected internal int HandleParseError(Dfa dfa, int state, IIntStream input) {
        int originalState = state;
        // Only state 0 is resolved here: it becomes 4 when the alias-clause probe succeeds and 2
        // otherwise.
        if (state == 0) {
            input.LA(1);
            // The marker taken here is released after the probe, and the probe rewinds to its own
            // start index.
            int marker = input.Mark();
            input.Reset();
            state = -1;
            if (SpeculateAs()) {
                state = 4;
            } else {
                state = 2;
            }
            input.Release(marker);
            if (state >= 0) return state;
        }
        // While speculating, a dead end sets Failed and returns -1 instead of throwing, so the
        // enclosing probe just reports failure.
        if (Backtracking > 0) {
            Failed = true;
            return -1;
        }
        // Outside backtracking the dead end becomes a NoViableAltError for decision 36 carrying
        // the original state, which is passed to the DFA and then thrown.
        NoViableAltError error = new NoViableAltError(dfa.Description(), 36, originalState, input);
        dfa.Error(error);
        throw error;
    }
}
