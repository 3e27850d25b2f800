/*
 * Recursive-descent rule methods for a SQL expression grammar built on Antlr.Runtime types,
 * covering unary and primary expressions, column/parameter references, dotted object names, select
 * and order lists, bracketed conditions, literal values, sort direction, CASE-style and CAST-style
 * expressions. Each method looks at the value of cpz.bgf(1) to choose an alternative, consumes
 * expected token values with bov, and brackets every nested rule call with this.a(set), the call,
 * this.a(-1, set) and cox--, returning early whenever base.h is set afterwards. Nodes are built
 * through this.a<SqlNode>(ParseEvent.c, ...) or announced through this.b(...), and only while cov
 * is 0. Every method catches RecognitionError, passes it to bi1 and this.a(cpz, exception), and in
 * finally calls coj.cri(cov) when both cov and coi are 0.
 */
using System.Collections.Generic;
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlStatementParser : ExpressionParser {

    /// <summary>
    /// Parses one of two forms and returns nothing: an operator (values 41 to 44) followed by a
    /// ParseStatement operand, or token 70 followed by ParseBracketed.
    /// </summary>
    public void ParseUnaryExpression2() {
        string unaryOperator = null;
        try {
            try {
                // The initial 2 never survives unchanged, because each branch below assigns an
                // alternative or returns; for example, a next value of 43 selects alternative 1.
                int alternative = 2;
                int next = cpz.bgf(1);
                // The expected-value array is passed only when cok is false; with cok set, null is
                // passed instead.
                this.a(-1, cok ? null : new int[] { 41, 42, 43, 44, 70 }, true);
                if (next >= 41 && next <= 44) alternative = 1;
                else if (next == 70) alternative = 2;
                else {
                    // No listed value matched, so a ParseError carrying this rule's own code, 31,
                    // is reported and the method returns without consuming anything.
                    RecognitionError noViableAlt = new ParseError("", 31, 0, cpz);
                    this.a(-1, false);
                    this.a(noViableAlt);
                    return;
                }
                switch (alternative) {
                case 1:
                    this.a(LookaheadSet103);
                    // The operator text comes from this.f() and is kept for the event raised
                    // below.
                    unaryOperator = this.f();
                    this.a(-1, LookaheadSet103);
                    // Every sub-rule call here is followed by cox--, paired with the this.a(set)
                    // before it; dropping either side would unbalance that counter for later
                    // rules.
                    cox--;
                    if (base.h) return;
                    // The Unary event carrying the operator text is raised before the operand is
                    // parsed, so a receiver sees the operator before the operand's own events.
                    if (cov == 0) this.b(ParseEvent.c, new object[] { SqlNodeType.Unary, unaryOperator });
                    this.a(LookaheadSet104);
                    ParseStatement();
                    this.a(-1, LookaheadSet104);
                    cox--;
                    if (base.h) return;
                    break;
                case 2:
                    // Token 70 must be matched first; ParseBracketed then handles what follows it.
                    bov(cpz, 70, ExpressionStartSet);
                    if (base.h) return;
                    this.a(ExpressionTailSet);
                    ParseBracketed();
                    this.a(-1, ExpressionTailSet);
                    cox--;
                    if (base.h) return;
                    break;
                }
            } catch (RecognitionError exception) {
                // Recognition errors do not propagate out of the rule; they are recorded and
                // handed to the recovery call with the token source.
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            // This finally step runs on every exit, including the early returns inside the try.
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
    }

    /// <summary>
    /// Returns the SqlNode for a literal, a column or parameter, or a token-33 constant, and null
    /// when parsing fails or cov is nonzero.
    /// </summary>
    public SqlNode ParsePrimaryExpression() {
        SqlNode result = null;
        string constantText = null;
        SqlNode node = null;
        try {
            try {
                int alternative;
                this.a(-1, cok ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 62, 66, 67 }, true);
                // Value 34 is passed in a separate array from the others, yet the switch below
                // still sends 34 to the column-or-parameter alternative together with 27 and 30.
                int next = this.a(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 62, 66, 67 }, new int[] { 34 });
                // For example, a next value of 62 selects alternative 1 and is parsed by
                // ParseValue, while 30 selects alternative 2 and is parsed by
                // ParseColumnOrParameter.
                switch (next) {
                case 6:
                case 12:
                case 14:
                case 15:
                case 16:
                case 17:
                case 62:
                case 66:
                case 67:
                    alternative = 1;
                    break;
                case 27:
                case 30:
                case 34:
                    alternative = 2;
                    break;
                case 33:
                    alternative = 3;
                    break;
                default:
                    RecognitionError noViableAlt = new ParseError("", 32, 0, cpz);
                    this.a(-1, false);
                    this.a(noViableAlt);
                    return result;
                }
                switch (alternative) {
                case 1:
                    this.a(LookaheadSet107);
                    // ParseValue yields only text; it becomes a Constant node further down.
                    constantText = ParseValue();
                    this.a(-1, LookaheadSet107);
                    cox--;
                    if (base.h) return result;
                    break;
                case 2:
                    this.a(LookaheadSet108);
                    // This alternative already yields a finished node, so no constant wrapping
                    // applies to it.
                    node = ParseColumnOrParameter();
                    this.a(-1, LookaheadSet108);
                    cox--;
                    if (base.h) return result;
                    break;
                case 3:
                    bov(cpz, 33, ConstantSet);
                    if (base.h) return result;
                    // Alternative 3 consumes token 33 and reads its text through this.d(-1), so it
                    // ends up as a Constant node just like the ParseValue case.
                    if (cov == 0) constantText = this.d(-1);
                    break;
                }
                if (cov == 0) {
                    // constantText is set only by alternatives 1 and 3; when it is null, the node
                    // from alternative 2 passes through unchanged.
                    if (constantText != null) node = this.a<SqlNode>(ParseEvent.c, new object[] { SqlNodeType.Constant, constantText });
                    result = node;
                }
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Builds a Parameter node from a single token 27 or 30, or a Column node from a dotted object
    /// name that begins with 34.
    /// </summary>
    public SqlNode ParseColumnOrParameter() {
        SqlNode result = null;
        ParsedToken parameter = null;
        Devart.Data.Internal.Parser.StringStack objectName = null;
        try {
            try {
                int alternative = 2;
                int next = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 27, 30, 34 }, true);
                // Values 27 and 30 are tested directly; any other value is compared against the
                // result of this.a(1, {27, 30}) before the ParseError with code 34 is raised.
                if (next == 27 || next == 30) alternative = 1;
                else if (next == this.a(1, new int[] { 27, 30 })) alternative = 2;
                else {
                    RecognitionError noViableAlt = new ParseError("", 34, 0, cpz);
                    this.a(-1, false);
                    this.a(noViableAlt);
                    return result;
                }
                switch (alternative) {
                case 1: {
                        int parameterAlternative = 2;
                        int parameterNext = cpz.bgf(1);
                        this.a(-1, cok ? null : new int[] { 27, 30 }, true);
                        // Within the parameter branch, 30 and 27 are told apart only to pass a
                        // different follow set to bov; both store the same kind of token.
                        if (parameterNext == 30) parameterAlternative = 1;
                        else if (parameterNext == 27) parameterAlternative = 2;
                        else {
                            RecognitionError noViableAlt = new ParseError("", 33, 0, cpz);
                            this.a(-1, false);
                            this.a(noViableAlt);
                            return result;
                        }
                        switch (parameterAlternative) {
                        case 1:
                            // The token is captured with cpz.bhs(1) before bov consumes it, so
                            // this order must stay as it is for the captured token to be the
                            // matched one.
                            parameter = cpz.bhs(1);
                            bov(cpz, 30, ColumnSet);
                            if (base.h) return result;
                            break;
                        case 2:
                            parameter = cpz.bhs(1);
                            bov(cpz, 27, LookaheadSet111);
                            if (base.h) return result;
                            break;
                        }
                        break;
                    }
                case 2:
                    this.a(LookaheadSet112);
                    objectName = ParseObjectName();
                    this.a(-1, LookaheadSet112);
                    cox--;
                    if (base.h) return result;
                    break;
                }
                if (cov == 0) {
                    // The two alternatives are exclusive, so at most one of objectName and
                    // parameter is non-null; objectName is tested first, and the parameter node
                    // receives the token's bgy() value.
                    if (objectName != null) result = this.a<SqlNode>(ParseEvent.c, new object[] { SqlNodeType.Column, objectName });
                    else if (parameter != null) result = this.a<SqlNode>(ParseEvent.c, new object[] { SqlNodeType.Parameter, parameter.bgy() });
                }
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Reads a name of one or two parts, token 34 optionally followed by 71 and a second 34, and
    /// returns them in a StringStack in source order.
    /// </summary>
    public Devart.Data.Internal.Parser.StringStack ParseObjectName() {
        Devart.Data.Internal.Parser.StringStack result = null;
        ParsedToken first = null;
        ParsedToken second = null;
        try {
            try {
                // The first token is captured before bov consumes it; the same capture-then-match
                // order is used for the second part below.
                first = cpz.bhs(1);
                bov(cpz, 34, LookaheadSet113);
                if (base.h) return result;
                int alternative = 2;
                int next = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 71 }, true);
                if (next == 71) alternative = 1;
                else if (coi == 0) this.a(-1, true);
                if (alternative == 1) {
                    bov(cpz, 71, LookaheadSet114);
                    if (base.h) return result;
                    second = cpz.bhs(1);
                    bov(cpz, 34, LookaheadSet115);
                    if (base.h) return result;
                }
                if (cov == 0) {
                    // With input 34 71 34 the stack receives two entries, and with a lone 34 it
                    // receives one; while cov is nonzero no stack is built and null is returned.
                    result = new Devart.Data.Internal.Parser.StringStack();
                    if (first != null) result.Add(first.bgy());
                    if (second != null) result.Add(second.bgy());
                }
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Consumes token 71 and then re-enters ParseSelectList, so together they recognise a list of
    /// items separated by 71.
    /// </summary>
    public void ParseFieldList() {
        try {
            try {
                bov(cpz, 71, FieldListSet);
                if (base.h) return;
                this.a(FieldListItemSet);
                // ParseSelectList calls back into this method whenever another 71 follows, so each
                // extra item adds one level of recursion; for example, item 71 item 71 item calls
                // ParseSelectItem three times at increasing depth.
                ParseSelectList();
                this.a(-1, FieldListItemSet);
                cox--;
                if (base.h) return;
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
    }

    /// <summary>
    /// Matches token 34, after which Decider.a(cpz) decides whether a ParseCondition follows.
    /// </summary>
    public void ParseSelectItem() {
        try {
            try {
                bov(cpz, 34, LookaheadSet118);
                if (base.h) return;
                // Only alternative 1 leads to more parsing; any other value from Decider.a leaves
                // the item as the lone 34.
                int alternative = Decider.a(cpz);
                if (alternative == 1) {
                    this.a(LookaheadSet119);
                    ParseCondition();
                    this.a(-1, LookaheadSet119);
                    cox--;
                    if (base.h) return;
                }
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
    }

    /// <summary>
    /// Parses one select item and, if token 71 comes next, hands the rest of the list to
    /// ParseFieldList.
    /// </summary>
    public void ParseSelectList() {
        try {
            try {
                this.a(LookaheadSet120);
                ParseSelectItem();
                this.a(-1, LookaheadSet120);
                cox--;
                if (base.h) return;
                int alternative = 2;
                int next = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 71 }, true);
                if (next == 71) alternative = 1;
                else if (coi == 0) this.a(-1, true);
                if (alternative == 1) {
                    this.a(LookaheadSet121);
                    ParseFieldList();
                    this.a(-1, LookaheadSet121);
                    cox--;
                    if (base.h) return;
                }
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
    }

    /// <summary>
    /// Unlike ParseSelectList, each element, the first one included, must be preceded by token 71,
    /// and the method recurses into itself for each further 71.
    /// </summary>
    public void ParseOrderList() {
        try {
            try {
                bov(cpz, 71, LookaheadSet122);
                if (base.h) return;
                this.a(LookaheadSet123);
                ParseSelectItem();
                this.a(-1, LookaheadSet123);
                cox--;
                if (base.h) return;
                int alternative = 2;
                int next = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 71 }, true);
                if (next == 71) alternative = 1;
                else if (coi == 0) this.a(-1, true);
                if (alternative == 1) {
                    this.a(LookaheadSet124);
                    // This self-call is the only loop, so a list of n elements nests n calls deep.
                    ParseOrderList();
                    this.a(-1, LookaheadSet124);
                    cox--;
                    if (base.h) return;
                }
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
    }

    /// <summary>
    /// Matches token 68, an optional ParseNodeList, and then a closing token 69.
    /// </summary>
    public void ParseCondition() {
        try {
            try {
                bov(cpz, 68, ConditionSet);
                if (base.h) return;
                int alternative = 2;
                int next = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
                // The start test combines direct comparisons with one comparison against this.a(1,
                // ...); the values include those that begin ParseUnaryExpression2 (41 to 44 and
                // 70) and ParsePrimaryExpression.
                bool startsItem = next == 6 || next == 12 || (next >= 14 && next <= 17) || next == 27 || next == 30 || next == 33
                    || next == this.a(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 })
                    || (next >= 41 && next <= 44) || next == 62 || (next >= 66 && next <= 68) || next == 70 || next == 75
                    || (next >= 80 && next <= 92) || next == 171;
                if (startsItem) alternative = 1;
                else if (coi == 0) this.a(-1, true);
                if (alternative == 1) {
                    this.a(ConditionItemSet);
                    ParseNodeList();
                    this.a(-1, ConditionItemSet);
                    cox--;
                    if (base.h) return;
                }
                bov(cpz, 69, ConditionEndSet);
                if (base.h) return;
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
    }

    /// <summary>
    /// Returns the text of a single literal-like token, chosen among 6, 12, 14, 15, 16, 17, 62, 66
    /// and 67, or null on failure.
    /// </summary>
    public string ParseValue() {
        string result = null;
        try {
            try {
                int alternative;
                this.a(-1, cok ? null : new int[] { 6, 12, 14, 15, 16, 17, 62, 66, 67 }, true);
                int next = cpz.bgf(1);
                // Values 6, 15 and 17 go to ParseNullLiteral, 12 and 14 to ParseBooleanLiteral2,
                // 66 and 67 to ParseBooleanLiteral, and 16 and 62 are matched directly here.
                switch (next) {
                case 6:
                case 15:
                case 17:
                    alternative = 1;
                    break;
                case 12:
                case 14:
                    alternative = 2;
                    break;
                case 66:
                case 67:
                    alternative = 3;
                    break;
                case 16:
                    alternative = 4;
                    break;
                case 62:
                    alternative = 5;
                    break;
                default:
                    RecognitionError noViableAlt = new ParseError("", 40, 0, cpz);
                    this.a(-1, false);
                    this.a(noViableAlt);
                    return result;
                }
                switch (alternative) {
                case 1:
                    this.a(LookaheadSet128);
                    ParseNullLiteral();
                    this.a(-1, LookaheadSet128);
                    cox--;
                    if (base.h) return result;
                    break;
                case 2:
                    this.a(LookaheadSet129);
                    ParseBooleanLiteral2();
                    this.a(-1, LookaheadSet129);
                    cox--;
                    if (base.h) return result;
                    break;
                case 3:
                    this.a(LookaheadSet130);
                    ParseBooleanLiteral();
                    this.a(-1, LookaheadSet130);
                    cox--;
                    if (base.h) return result;
                    break;
                case 4:
                    bov(cpz, 16, cmd);
                    if (base.h) return result;
                    break;
                case 5:
                    bov(cpz, 62, LookaheadSet132);
                    if (base.h) return result;
                    break;
                }
                // The text is read with this.d(-1) after the alternative has consumed its token,
                // so the same line serves all five alternatives.
                if (cov == 0) result = this.d(-1);
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Accepts one token whose value is 6, 15 or 17; any other value is reported as a
    /// MismatchFailure.
    /// </summary>
    public void ParseNullLiteral() {
        try {
            try {
                // cpz.bgf(1) is evaluated once per comparison, up to three times.
                if (cpz.bgf(1) == 6 || cpz.bgf(1) == 15 || cpz.bgf(1) == 17) {
                    // The empty TokenBitSet is built from an empty ulong array; f2() follows, and
                    // then both base.g and base.h are cleared, so a caller checking base.h sees it
                    // unset after this match.
                    this.a(1, new TokenBitSet(new ulong[0]));
                    f2();
                    base.g = false;
                    base.h = false;
                } else {
                    RecognitionError mismatch = new MismatchFailure(null, cpz);
                    this.a(mismatch);
                }
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
    }

    /// <summary>
    /// Parses either the 6/15/17 form through ParseNullLiteral or a single token 30; any other
    /// value raises ParseError 41.
    /// </summary>
    public void ParseNullSuffix() {
        try {
            try {
                int alternative;
                int next = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 6, 15, 17, 30 }, true);
                if (next == 6 || next == 15 || next == 17) alternative = 1;
                else if (next == 30) alternative = 2;
                else {
                    RecognitionError noViableAlt = new ParseError("", 41, 0, cpz);
                    this.a(-1, false);
                    this.a(noViableAlt);
                    return;
                }
                switch (alternative) {
                case 1:
                    this.a(LookaheadSet134);
                    ParseNullLiteral();
                    this.a(-1, LookaheadSet134);
                    cox--;
                    if (base.h) return;
                    break;
                case 2:
                    bov(cpz, 30, LookaheadSet135);
                    if (base.h) return;
                    break;
                }
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
    }

    /// <summary>
    /// Same shape as ParseNullLiteral, but accepts only the values 12 and 14.
    /// </summary>
    public void ParseBooleanLiteral2() {
        try {
            try {
                if (cpz.bgf(1) == 12 || cpz.bgf(1) == 14) {
                    this.a(1, new TokenBitSet(new ulong[0]));
                    f2();
                    base.g = false;
                    base.h = false;
                } else {
                    RecognitionError mismatch = new MismatchFailure(null, cpz);
                    this.a(mismatch);
                }
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
    }

    /// <summary>
    /// Chooses between ParseBooleanLiteral2 for 12 or 14 and a direct match of 30; any other value
    /// raises ParseError 42.
    /// </summary>
    public void ParseBooleanTest() {
        try {
            try {
                int alternative = 2;
                int next = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 12, 14, 30 }, true);
                if (next == 12 || next == 14) alternative = 1;
                else if (next == 30) alternative = 2;
                else {
                    RecognitionError noViableAlt = new ParseError("", 42, 0, cpz);
                    this.a(-1, false);
                    this.a(noViableAlt);
                    return;
                }
                switch (alternative) {
                case 1:
                    this.a(BooleanLiteralSet);
                    ParseBooleanLiteral2();
                    this.a(-1, BooleanLiteralSet);
                    cox--;
                    if (base.h) return;
                    break;
                case 2:
                    bov(cpz, 30, BooleanTailSet);
                    if (base.h) return;
                    break;
                }
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
    }

    /// <summary>
    /// Returns true only when token 73 was matched; token 74 yields false, and so does any error.
    /// </summary>
    public bool ParseSortDirection() {
        bool result = false;
        ParsedToken firstDirection = null;
        try {
            try {
                int alternative = 2;
                int next = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 73, 74 }, true);
                if (next == 73) alternative = 1;
                else if (next == 74) alternative = 2;
                else {
                    RecognitionError noViableAlt = new ParseError("", 43, 0, cpz);
                    this.a(-1, false);
                    this.a(noViableAlt);
                    return result;
                }
                switch (alternative) {
                case 1:
                    // Only the 73 branch captures a token, so the result below depends only on
                    // which branch ran.
                    firstDirection = cpz.bhs(1);
                    bov(cpz, 73, LookaheadSet139);
                    if (base.h) return result;
                    break;
                case 2:
                    bov(cpz, 74, LookaheadSet140);
                    if (base.h) return result;
                    break;
                }
                // Because result is assigned only when cov is 0, the method returns false while
                // cov is nonzero, even after matching 73.
                if (cov == 0) result = firstDirection != null;
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Parses token 75, an optional subject, one or more condition/result pairs, an optional
    /// trailing result, and a closing 79, and then builds a Case node.
    /// </summary>
    public SqlNode ParseCaseExpression() {
        SqlNode result = null;
        SqlNode subject = null;
        SqlNode elseResult = null;
        SqlNode nested = null;
        // conditions and results stay index-aligned, because each loop pass adds one entry to each
        // while cov is 0.
        List<SqlNode> conditions = new List<SqlNode>();
        List<SqlNode> results = new List<SqlNode>();
        try {
            try {
                bov(cpz, 75, CaseStartSet);
                if (base.h) return result;
                int subjectAlternative = 2;
                int next = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
                // The subject start set follows ParseCondition's but omits 44 and 70, so those
                // values never begin a subject.
                bool startsSubject = next == 6 || next == 12 || (next >= 14 && next <= 17) || next == 27 || next == 30 || next == 33
                    || next == this.a(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 })
                    || (next >= 41 && next <= 43) || next == 62 || (next >= 66 && next <= 68) || next == 75
                    || (next >= 80 && next <= 92) || next == 171;
                if (startsSubject) subjectAlternative = 1;
                else if (coi == 0) this.a(-1, true);
                if (subjectAlternative == 1) {
                    // Each nested part is bracketed by this.b(ParseEvent.e, "nested") before it
                    // and this.a<SqlNode>(ParseEvent.f, "nested") after it, which retrieves the
                    // part's node; the two calls must stay paired.
                    if (cov == 0) this.b(ParseEvent.e, new object[] { "nested" });
                    this.a(CaseSubjectSet);
                    this.m();
                    this.a(-1, CaseSubjectSet);
                    cox--;
                    if (base.h) return result;
                    if (cov == 0) subject = this.a<SqlNode>(ParseEvent.f, new object[] { "nested" });
                }
                int whenCount = 0;
                // The loop continues while token 76 is next; whenCount counts finished pairs so
                // the exit below can require at least one.
                while (true) {
                    int whenAlternative = 2;
                    int whenNext = cpz.bgf(1);
                    this.a(-1, cok ? null : new int[] { 76 }, true);
                    if (whenNext == 76) whenAlternative = 1;
                    else if (coi == 0) this.a(-1, true);
                    if (whenAlternative == 1) {
                        bov(cpz, 76, CaseWhenSet);
                        if (base.h) return result;
                        if (cov == 0) this.b(ParseEvent.e, new object[] { "nested" });
                        this.a(CaseWhenConditionSet);
                        // The condition part is parsed with this.o(), while the subject and result
                        // parts use this.m().
                        this.o();
                        this.a(-1, CaseWhenConditionSet);
                        cox--;
                        if (base.h) return result;
                        if (cov == 0) {
                            nested = this.a<SqlNode>(ParseEvent.f, new object[] { "nested" });
                            conditions.Add(nested);
                        }
                        // The bracket for the result opens before token 77 is matched, and it is
                        // closed only after this.m() returns.
                        if (cov == 0) this.b(ParseEvent.e, new object[] { "nested" });
                        bov(cpz, 77, CaseThenSet);
                        if (base.h) return result;
                        this.a(CaseResultSet);
                        this.m();
                        this.a(-1, CaseResultSet);
                        cox--;
                        if (base.h) return result;
                        if (cov == 0) {
                            nested = this.a<SqlNode>(ParseEvent.f, new object[] { "nested" });
                            results.Add(nested);
                        }
                    } else {
                        // Leaving after at least one pair is normal; for example, 75 76 x 77 y 79
                        // runs the loop once, and whenCount reaches 1 before the break.
                        if (whenCount >= 1) {
                            break;
                        }
                        // With no pair at all, the method sets base.h and returns when cov is
                        // nonzero; otherwise it reports an Antlr.Runtime.ag error with code 45.
                        if (cov > 0) {
                            base.h = true;
                            return result;
                        }
                        RecognitionError earlyExit = new Antlr.Runtime.ag(45, cpz);
                        this.a(earlyExit);
                        return result;
                    }
                    whenCount++;
                }
                int elseAlternative = 2;
                int elseNext = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 78 }, true);
                // Token 78 starts the optional trailing result; without it, elseResult stays null.
                if (elseNext == 78) elseAlternative = 1;
                else if (coi == 0) this.a(-1, true);
                if (elseAlternative == 1) {
                    bov(cpz, 78, CaseElseSet);
                    if (base.h) return result;
                    if (cov == 0) this.b(ParseEvent.e, new object[] { "nested" });
                    this.a(CaseElseResultSet);
                    this.m();
                    this.a(-1, CaseElseResultSet);
                    cox--;
                    if (base.h) return result;
                    if (cov == 0) elseResult = this.a<SqlNode>(ParseEvent.f, new object[] { "nested" });
                }
                bov(cpz, 79, CaseEndSet);
                if (base.h) return result;
                // subject and elseResult may be null in the Case node, while the two lists hold
                // one entry per pair.
                if (cov == 0) result = this.a<SqlNode>(ParseEvent.c, new object[] { SqlNodeType.Case, subject, conditions, results, elseResult });
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Parses the fixed sequence 171, 68, an operand from this.o(), 100, a type-name token 34 and
    /// 69, and then builds a Cast node.
    /// </summary>
    public SqlNode ParseCastExpression() {
        SqlNode result = null;
        ParsedToken typeName = null;
        SqlNode operand = null;
        try {
            try {
                bov(cpz, 171, CastStartSet);
                if (base.h) return result;
                bov(cpz, 68, CastAsSet);
                if (base.h) return result;
                this.a(CastOperandSet);
                operand = this.o();
                this.a(-1, CastOperandSet);
                cox--;
                if (base.h) return result;
                bov(cpz, 100, CastTypeSet);
                if (base.h) return result;
                // The type-name token is captured before bov(34) consumes it, so these two lines
                // must keep this order.
                typeName = cpz.bhs(1);
                bov(cpz, 34, CastTypeNameSet);
                if (base.h) return result;
                bov(cpz, 69, CastEndSet);
                if (base.h) return result;
                // The Cast node receives the operand node and the type name's bgy() value, and
                // only when cov is 0; otherwise null is returned.
                if (cov == 0) result = this.a<SqlNode>(ParseEvent.c, new object[] { SqlNodeType.Cast, operand, typeName.bgy() });
            } catch (RecognitionError exception) {
                bi1(exception);
                this.a(cpz, exception);
            }
        } finally {
            if (cov == 0 && coi == 0) coj.cri(cov);
        }
        return result;
    }
}
