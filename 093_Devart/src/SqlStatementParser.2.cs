/*
 * Parses the predicate and operand pieces of a SQL expression grammar. Each rule reads the next
 * token types, matches or consumes tokens, and calls sub-rules between a PushFollow and a
 * FollowPointer decrement. When Backtracking is zero, rules raise ParseEvent notifications
 * (NodeCreated, ScopeStarted, ScopeEnded) that carry the node type and its parts. Every rule
 * checks Failed after each step and returns early once it is set. A RecognitionError is reported
 * and recovered from locally. A finally block ends the rule in Tracker only outside backtracking
 * and while CompletionState is zero.
 */
using System.Collections.Generic;
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlStatementParser : ExpressionParser {

    /// <summary>
    /// Picks one of four predicate rules from one or two tokens of lookahead. Alt 1 is between, 2
    /// is like, 3 is in and 4 is is. For example, tokens 44 then 64 give alt 2 and call
    /// ParseLikePredicate, and a lone 61 gives alt 4 and calls ParseIsPredicate.
    /// </summary>
    public void ParsePredicate() {
        // While backtracking, if CheckTokens accepts an empty set and a 44 is followed by 63, 60
        // or 64, the rule returns at once. It consumes nothing and leaves Failed unchanged.
        if (Backtracking > 0 && CheckTokens(new int[0]) && Input.LA(1) == 44) {
            int next = Input.LA(2);
            if (next == 63 || next == 60 || next == 64) {
                return;
            }
        }
        try {
            try {
                // The default of 4 never survives by itself, because every case of the switch
                // below assigns alt or returns.
                int alt = 4;
                // Records the tokens that may start a predicate so they can be offered as expected
                // tokens. IgnoreExpected passes null instead of the array.
                AddExpected(-1, IgnoreExpected ? null : new int[] { 44, 60, 61, 63, 64 }, true);
                switch (Input.LA(1)) {
                    // A leading 44 does not decide the rule on its own. The second token does, so
                    // 44 63 reaches the same between rule as a bare 63, and that rule then matches
                    // the 44 itself.
                    case 44:
                        AddExpected(1, IgnoreExpected ? null : new int[] { 60, 63, 64 }, true);
                        switch (Input.LA(2)) {
                            case 60:
                                alt = 3;
                                break;
                            case 63:
                                alt = 1;
                                break;
                            case 64:
                                alt = 2;
                                break;
                            default:
                                // Any other token after 44 fails the decision. MarkExpected and
                                // RaiseError are called, and the method returns without consuming
                                // anything.
                                ParseError innerError = new ParseError("", 19, 1, Input);
                                MarkExpected(1, false);
                                RaiseError(innerError);
                                return;
                        }
                        break;
                    case 63:
                        alt = 1;
                        break;
                    case 64:
                        alt = 2;
                        break;
                    case 60:
                        alt = 3;
                        break;
                    case 61:
                        alt = 4;
                        break;
                    default:
                        ParseError error = new ParseError("", 19, 0, Input);
                        MarkExpected(-1, false);
                        RaiseError(error);
                        return;
                }
                // Each branch pushes the rule's follow set, calls the rule, tracks the follow set
                // and then decrements FollowPointer. The decrement balances PushFollow, so it must
                // run before the Failed check.
                switch (alt) {
                    case 1:
                        PushFollow(BetweenSet);
                        ParseBetweenPredicate();
                        TrackFollow(-1, BetweenSet);
                        FollowPointer--;
                        if (Failed) return;
                        break;
                    case 2:
                        PushFollow(LikeSet);
                        ParseLikePredicate();
                        TrackFollow(-1, LikeSet);
                        FollowPointer--;
                        if (Failed) return;
                        break;
                    case 3:
                        PushFollow(InSet);
                        ParseInPredicate();
                        TrackFollow(-1, InSet);
                        FollowPointer--;
                        if (Failed) return;
                        break;
                    case 4:
                        PushFollow(IsSet);
                        ParseIsPredicate();
                        TrackFollow(-1, IsSet);
                        FollowPointer--;
                        if (Failed) return;
                        break;
                }
            } catch (RecognitionError error) {
                // After reporting the error, Recover resynchronizes the input and the method
                // returns normally, so callers see no exception.
                ReportError(error);
                Recover(Input, error);
            }
        } finally {
            // Runs on every exit, including the early returns above. EndRule is called only at the
            // outermost level (Backtracking zero) and while CompletionState is zero.
            if (Backtracking == 0 && CompletionState == 0) Tracker.EndRule(Backtracking);
        }
    }

    /// <summary>
    /// Parses an operator followed by a right-hand expression. The Binary NodeCreated event,
    /// carrying the operator text, is raised before the right operand is parsed, so listeners
    /// receive the node before its right side.
    /// </summary>
    public void ParseBinaryExpression() {
        string op = null;
        try {
            try {
                PushFollow(BinaryOperatorSet);
                op = ParseOperator();
                TrackFollow(-1, BinaryOperatorSet);
                FollowPointer--;
                if (Failed) return;
                // op comes from ParseOperator. Because the event is suppressed during
                // backtracking, speculative parses create no nodes.
                if (Backtracking == 0) Raise(ParseEvent.NodeCreated, new object[] { SqlNodeType.Binary, op });
                PushFollow(LookaheadSet051);
                ParseExpression();
                TrackFollow(-1, LookaheadSet051);
                FollowPointer--;
                if (Failed) return;
            } catch (RecognitionError error) {
                ReportError(error);
                Recover(Input, error);
            }
        } finally {
            if (Backtracking == 0 && CompletionState == 0) Tracker.EndRule(Backtracking);
        }
    }

    /// <summary>
    /// Consumes one token in the range 57 to 59 and then a bracketed part. If the next token is 52
    /// or 53, it continues with a binary tail through ParseBinaryExpression.
    /// </summary>
    public void ParseOperandWithTail() {
        try {
            try {
                // The range is inclusive. For example, token 58 is consumed, while token 60 raises
                // a MismatchFailure and returns without consuming.
                if (Input.LA(1) >= 57 && Input.LA(1) <= 59) {
                    TrackFollow(1, new TokenBitSet(new ulong[] { 0ul, 16ul }));
                    Consume();
                    // After a successful consume, both flags are cleared, so the parser leaves any
                    // error-recovery state it was in.
                    ErrorRecovery = false;
                    Failed = false;
                } else {
                    RaiseError(new MismatchFailure(null, Input));
                    return;
                }
                PushFollow(LookaheadSet053);
                ParseBracketed();
                TrackFollow(-1, LookaheadSet053);
                FollowPointer--;
                if (Failed) return;
                int alt = 2;
                int next = Input.LA(1);
                AddExpected(-1, IgnoreExpected ? null : new int[] { 52, 53 }, true);
                // For any other token, alt stays 2 and the tail is skipped. When CompletionState
                // is zero, MarkExpected still records that 52 or 53 could have followed.
                if (next >= 52 && next <= 53) alt = 1; else if (CompletionState == 0) MarkExpected(-1, true);
                if (alt == 1) {
                    PushFollow(BinaryTailSet);
                    ParseBinaryExpression();
                    TrackFollow(-1, BinaryTailSet);
                    FollowPointer--;
                    if (Failed) return;
                }
            } catch (RecognitionError error) {
                ReportError(error);
                Recover(Input, error);
            }
        } finally {
            if (Backtracking == 0 && CompletionState == 0) Tracker.EndRule(Backtracking);
        }
    }

    /// <summary>
    /// Matches an optional 44, then 60, then 68, a value list, and 69. It raises an In node that
    /// carries the negation flag and whatever ParseValueList returned, which is either a query node
    /// or a list of nodes.
    /// </summary>
    public void ParseInPredicate() {
        object values = null;
        bool negated = false;
        try {
            try {
                int alt = 2;
                int next = Input.LA(1);
                AddExpected(-1, IgnoreExpected ? null : new int[] { 44 }, true);
                if (next == 44) alt = 1; else if (CompletionState == 0) MarkExpected(-1, true);
                if (alt == 1) {
                    Match(Input, 44, InCommaSet);
                    if (Failed) return;
                    // negated changes only outside backtracking, which is the only time the node
                    // is created.
                    if (Backtracking == 0) negated = true;
                }
                Match(Input, 60, LookaheadSet056);
                if (Failed) return;
                Match(Input, 68, LookaheadSet057);
                if (Failed) return;
                PushFollow(ListItemSet);
                values = ParseValueList();
                TrackFollow(-1, ListItemSet);
                FollowPointer--;
                if (Failed) return;
                Match(Input, 69, ListEndSet);
                if (Failed) return;
                if (Backtracking == 0) Raise(ParseEvent.NodeCreated, new object[] { SqlNodeType.In, negated, values });
            } catch (RecognitionError error) {
                ReportError(error);
                Recover(Input, error);
            }
        } finally {
            if (Backtracking == 0 && CompletionState == 0) Tracker.EndRule(Backtracking);
        }
    }

    /// <summary>
    /// Returns either a nested query (a SqlNode) or a List&lt;SqlNode&gt;, typed as object. The
    /// result stays null during backtracking and after any error or failed sub-rule.
    /// </summary>
    public object ParseValueList() {
        object result = null;
        SqlNode query = null;
        List<SqlNode> items = null;
        try {
            try {
                int alt = 2;
                AddExpected(-1, IgnoreExpected ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 146, 171 }, true);
                // The decision starts from the first token. 146 selects the query, 68 defers to
                // the second token, any other token accepted by IsValueListToken selects the node
                // list, and anything else is an error. Token 34 is passed to LookAheadFiltered
                // separately from the other candidates.
                int first = LookAheadFiltered(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 146, 171 }, new int[] { 34 });
                if (first == 146) {
                    alt = 1;
                } else if (first == 68) {
                    AddExpected(1, IgnoreExpected ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 146, 171 }, true);
                    int second = LookAheadFiltered(2, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 146, 171 }, new int[] { 34 });
                    if (second == 146) {
                        alt = 1;
                    } else if (second == 68) {
                        Input.LA(3);
                        if (IsNestedQueryAhead()) {
                            alt = 1;
                        } else if (IgnoreExpected || IsNodeListAhead()) {
                            alt = 2;
                        } else {
                            ParseError nestedError = new ParseError("", 22, 4, Input);
                            // When CompletionState is zero, the input is rewound to the Tracker
                            // mark one level above the current Backtracking before the error is
                            // raised.
                            if (CompletionState == 0) Rewind(Tracker.GetMark(Backtracking + 1));
                            RaiseError(nestedError);
                            return result;
                        }
                    } else if (IsValueListToken(second)) {
                        alt = 2;
                    } else {
                        ParseError innerError = new ParseError("", 22, 2, Input);
                        MarkExpected(1, false);
                        RaiseError(innerError);
                        return result;
                    }
                } else if (!IsValueListToken(first)) {
                    ParseError error = new ParseError("", 22, 0, Input);
                    MarkExpected(-1, false);
                    RaiseError(error);
                    return result;
                }
                switch (alt) {
                    case 1:
                        // The "nested" scope events bracket the query parse and are raised only
                        // outside backtracking.
                        if (Backtracking == 0) Raise(ParseEvent.ScopeStarted, new object[] { "nested" });
                        PushFollow(LookaheadSet060);
                        query = ParseQuery();
                        TrackFollow(-1, LookaheadSet060);
                        FollowPointer--;
                        if (Failed) return result;
                        if (Backtracking == 0) Raise(ParseEvent.ScopeEnded, new object[] { "nested" });
                        break;
                    case 2:
                        PushFollow(ListSet);
                        items = ParseNodeList();
                        TrackFollow(-1, ListSet);
                        FollowPointer--;
                        if (Failed) return result;
                        break;
                }
                if (Backtracking == 0) {
                    // A non-null query takes precedence. Otherwise the list is returned, and it
                    // may still be null.
                    if (query != null) result = query; else result = items;
                }
            } catch (RecognitionError error) {
                ReportError(error);
                Recover(Input, error);
            }
        } finally {
            if (Backtracking == 0 && CompletionState == 0) Tracker.EndRule(Backtracking);
        }
        return result;
    }

    /// <summary>
    /// Returns true for the listed token types and for 80 to 92 inclusive. 68 and 146 are absent
    /// because ParseValueList checks them before calling this. For example, 62 and 90 give true,
    /// and 93 gives false.
    /// </summary>
    private static bool IsValueListToken(int tokenType) {
        switch (tokenType) {
            case 6:
            case 12:
            case 14:
            case 15:
            case 16:
            case 17:
            case 27:
            case 30:
            case 33:
            case 34:
            case 41:
            case 42:
            case 43:
            case 44:
            case 62:
            case 66:
            case 67:
            case 70:
            case 75:
            case 171:
                return true;
            default:
                return tokenType >= 80 && tokenType <= 92;
        }
    }

    /// <summary>
    /// Matches 61, then an optional 44, then the literal from ParseNullLiteral2. It builds the
    /// operator text from "is" and the optional token, and raises a Unary node with that text. The
    /// returned text is null during backtracking.
    /// </summary>
    public string ParseIsPredicate() {
        string op = null;
        ParsedToken notToken = null;
        try {
            try {
                Match(Input, 61, IsOpenSet);
                if (Failed) return op;
                int alt = 2;
                int next = Input.LA(1);
                AddExpected(-1, IgnoreExpected ? null : new int[] { 44 }, true);
                if (next == 44) alt = 1; else if (CompletionState == 0) MarkExpected(-1, true);
                if (alt == 1) {
                    // The token is read with LT before Match consumes it, so the token object can
                    // be passed to FormatText. notToken stays null when no 44 is present.
                    notToken = Input.LT(1);
                    Match(Input, 44, IsNotSet);
                    if (Failed) return op;
                }
                // op is built before ParseNullLiteral2 runs, so a later failed match still returns
                // the text built so far.
                if (Backtracking == 0) op = ExpressionParser.FormatText("", new object[] { "is", notToken });
                PushFollow(IsNullSet);
                ParseNullLiteral2();
                TrackFollow(-1, IsNullSet);
                FollowPointer--;
                if (Failed) return op;
                if (Backtracking == 0) Raise(ParseEvent.NodeCreated, new object[] { SqlNodeType.Unary, op });
            } catch (RecognitionError error) {
                ReportError(error);
                Recover(Input, error);
            }
        } finally {
            if (Backtracking == 0 && CompletionState == 0) Tracker.EndRule(Backtracking);
        }
        return op;
    }

    /// <summary>
    /// Matches exactly token 62, using LookaheadSet065 for follow tracking. It has no result and
    /// raises no event.
    /// </summary>
    public void ParseNullLiteral2() {
        try {
            try {
                Match(Input, 62, LookaheadSet065);
                if (Failed) return;
            } catch (RecognitionError error) {
                ReportError(error);
                Recover(Input, error);
            }
        } finally {
            if (Backtracking == 0 && CompletionState == 0) Tracker.EndRule(Backtracking);
        }
    }

    /// <summary>
    /// Matches an optional 44 (which sets negated), then 63, a low operand, 52 and a high operand.
    /// Each operand is wrapped in "nested" scope events, and a Between node is raised with negated,
    /// low and high.
    /// </summary>
    public void ParseBetweenPredicate() {
        SqlNode low = null;
        SqlNode high = null;
        bool negated = false;
        try {
            try {
                int alt = 2;
                int next = Input.LA(1);
                AddExpected(-1, IgnoreExpected ? null : new int[] { 44 }, true);
                if (next == 44) alt = 1; else if (CompletionState == 0) MarkExpected(-1, true);
                if (alt == 1) {
                    Match(Input, 44, BetweenCommaSet);
                    if (Failed) return;
                    if (Backtracking == 0) negated = true;
                }
                Match(Input, 63, BetweenStartSet);
                if (Failed) return;
                if (Backtracking == 0) Raise(ParseEvent.ScopeStarted, new object[] { "nested" });
                PushFollow(BetweenLowSet);
                low = ParseOperand();
                TrackFollow(-1, BetweenLowSet);
                FollowPointer--;
                if (Failed) return;
                if (Backtracking == 0) Raise(ParseEvent.ScopeEnded, new object[] { "nested" });
                // Token 52 must separate the two bounds. If it is missing, Match sets Failed and
                // the rule returns without raising the Between node.
                Match(Input, 52, BetweenAndSet);
                if (Failed) return;
                if (Backtracking == 0) Raise(ParseEvent.ScopeStarted, new object[] { "nested" });
                PushFollow(BetweenHighSet);
                high = ParseOperand();
                TrackFollow(-1, BetweenHighSet);
                FollowPointer--;
                if (Failed) return;
                if (Backtracking == 0) Raise(ParseEvent.ScopeEnded, new object[] { "nested" });
                if (Backtracking == 0) Raise(ParseEvent.NodeCreated, new object[] { SqlNodeType.Between, negated, low, high });
            } catch (RecognitionError error) {
                ReportError(error);
                Recover(Input, error);
            }
        } finally {
            if (Backtracking == 0 && CompletionState == 0) Tracker.EndRule(Backtracking);
        }
    }

    /// <summary>
    /// Matches an optional 44, then 64 and a pattern operand, then an optional escape operand
    /// introduced by 65. It raises a Like node carrying negated, pattern and escape, where escape
    /// is null when no 65 follows.
    /// </summary>
    public void ParseLikePredicate() {
        SqlNode pattern = null;
        SqlNode escape = null;
        bool negated = false;
        try {
            try {
                int alt = 2;
                int next = Input.LA(1);
                AddExpected(-1, IgnoreExpected ? null : new int[] { 44 }, true);
                if (next == 44) alt = 1; else if (CompletionState == 0) MarkExpected(-1, true);
                if (alt == 1) {
                    Match(Input, 44, LikeCommaSet);
                    if (Failed) return;
                    if (Backtracking == 0) negated = true;
                }
                Match(Input, 64, LikeStartSet);
                if (Failed) return;
                if (Backtracking == 0) Raise(ParseEvent.ScopeStarted, new object[] { "nested" });
                PushFollow(LikePatternSet);
                pattern = ParseOperand();
                TrackFollow(-1, LikePatternSet);
                FollowPointer--;
                if (Failed) return;
                if (Backtracking == 0) Raise(ParseEvent.ScopeEnded, new object[] { "nested" });
                int escapeAlt = 2;
                int escapeNext = Input.LA(1);
                AddExpected(-1, IgnoreExpected ? null : new int[] { 65 }, true);
                // Any token other than 65 skips the escape clause. When CompletionState is zero,
                // 65 is still marked as an expected token at this point.
                if (escapeNext == 65) escapeAlt = 1; else if (CompletionState == 0) MarkExpected(-1, true);
                if (escapeAlt == 1) {
                    Match(Input, 65, LikeEscapeCommaSet);
                    if (Failed) return;
                    if (Backtracking == 0) Raise(ParseEvent.ScopeStarted, new object[] { "nested" });
                    PushFollow(LikeEscapeSet);
                    escape = ParseOperand();
                    TrackFollow(-1, LikeEscapeSet);
                    FollowPointer--;
                    if (Failed) return;
                    if (Backtracking == 0) Raise(ParseEvent.ScopeEnded, new object[] { "nested" });
                }
                if (Backtracking == 0) Raise(ParseEvent.NodeCreated, new object[] { SqlNodeType.Like, negated, pattern, escape });
            } catch (RecognitionError error) {
                ReportError(error);
                Recover(Input, error);
            }
        } finally {
            if (Backtracking == 0 && CompletionState == 0) Tracker.EndRule(Backtracking);
        }
    }

    /// <summary>
    /// Consumes a single token of type 66 or 67 and raises no event. Any other token raises a
    /// MismatchFailure and returns.
    /// </summary>
    public void ParseBooleanLiteral() {
        try {
            try {
                if (Input.LA(1) >= 66 && Input.LA(1) <= 67) {
                    // The follow set passed here is empty, unlike the one used in
                    // ParseOperandWithTail.
                    TrackFollow(1, new TokenBitSet(new ulong[0]));
                    Consume();
                    ErrorRecovery = false;
                    Failed = false;
                } else {
                    RaiseError(new MismatchFailure(null, Input));
                    return;
                }
            } catch (RecognitionError error) {
                ReportError(error);
                Recover(Input, error);
            }
        } finally {
            if (Backtracking == 0 && CompletionState == 0) Tracker.EndRule(Backtracking);
        }
    }
}
