/*
 * Rule methods that check a token stream cpa one step at a time. Each method peeks at upcoming
 * token types with LA, picks an alternative by comparing them with fixed type numbers, matches
 * expected types through bof, and calls into other rule methods. After each match or sub-rule call
 * the method returns at once if h is set. Each sub-rule call is wrapped by BaseRecognizer's a with
 * a DfaState field, a matching a(-1, field) call and a cnx decrement. Work beyond matching runs
 * only when cnv is 0: ParseInsertStatement issues BeginStatement and EndStatement around its
 * parts, ParseDmlTarget creates and adds a DmlTargetClause from the name ParseTableName returns,
 * and the limit rules return text.
 */
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlExpressionParser : SqlParserBase
{
    /// <summary>
    /// Entry rule: expects token type 95 first, then hands the rest to ParseTopStatement. It has no
    /// alternatives of its own, so the only check on the first token is the bof call with 95.
    /// </summary>
    public void ParseStatements()
    {
        try
        {
            // Matching 95 comes before the sub-rule call; when h is set after it, the method
            // returns without entering ParseTopStatement.
            this.bof(this.cpa, 95, DfaStateQw);
            if (this.h)
            {
                return;
            }
            ((BaseRecognizer)this).a(this.DfaStateQx);
            // Keep the DfaStateQx pair and the cnx decrement together with this call; each call
            // site in these methods uses its own DfaState field in the same three positions.
            this.ParseTopStatement();
            this.a(-1, this.DfaStateQx);
            this.cnx--;
            if (this.h)
            {
                return;
            }
        }
        catch (RecognitionError re)
        {
            // A RecognitionError from the steps above goes first to bid and then to the
            // recognizer's a with the stream; the method then ends normally, so the caller sees no
            // exception from here.
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            // This finally step runs on every exit, including early returns on h and caught
            // errors; ((!cnj) ? 1 : 0) != 0 is just !cnj, and cqj receives cnv, which is 0
            // whenever the call happens.
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
    }
    /// <summary>
    /// Chooses between two statement shapes from the next token type alone: 134, 214 or 215 lead to
    /// ParseTableSource2, 216 leads to ParseSortOption, and anything else produces a
    /// NoViableAltError built with 179.
    /// </summary>
    public void ParseTopStatement()
    {
        try
        {
            int alt = 2;
            // The next token type is read before the a(-1, ...) call below, and the decision uses
            // this saved value rather than reading the stream again.
            int lookahead = this.cpa.LA(1);
            // The array lists the token types this decision accepts; when cnl is set, null is
            // passed instead of the array.
            this.a(-1, ((!this.cnl) ? new int[]
            {
                134,
                214,
                215,
                216
            } : null), true);
            // Example: a next token of 215 passes the 214..215 range test and selects alternative
            // 1; 216 falls to the else branch and selects alternative 2; 100 reaches the error
            // path.
            if (lookahead == 134 || (lookahead >= 214 && lookahead <= 215))
            {
                alt = 1;
            }
            else
            {
                if (lookahead != 216)
                {
                    // No alternative fits: the error is built with 179, 0 and the stream, a(-1,
                    // false) is called, the error is passed to a, and the method returns before
                    // either sub-rule runs.
                    NoViableAltError exception = new NoViableAltError("", 179, 0, this.cpa);
                    this.a(-1, false);
                    this.a(exception);
                    return;
                }
                alt = 2;
            }
            switch (alt)
            {
                case 1:
                    ((BaseRecognizer)this).a(this.DfaStateQy);
                    this.ParseTableSource2();
                    this.a(-1, this.DfaStateQy);
                    this.cnx--;
                    if (this.h)
                    {
                        return;
                    }
                    break;
                case 2:
                    ((BaseRecognizer)this).a(this.DfaStateQz);
                    this.ParseSortOption();
                    this.a(-1, this.DfaStateQz);
                    this.cnx--;
                    if (this.h)
                    {
                        return;
                    }
                    break;
            }
        }
        catch (RecognitionError re)
        {
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
    }
    /// <summary>
    /// Reads one of three forms chosen by the next token type: 134 followed by 213, 214 alone, or
    /// 215 optionally followed by ParseParenthesizedList. Unlike ParseTopStatement, the lookahead
    /// here is read after the a(-1, ...) call.
    /// </summary>
    public void ParseTableSource2()
    {
        try
        {
            // alt starts at 3, but each case below assigns it and the default case returns, so the
            // initial value never decides the branch.
            int alt = 3;
            this.a(-1, ((!this.cnl) ? new int[]
            {
                134,
                214,
                215
            } : null), true);
            switch (this.cpa.LA(1))
            {
                case 134:
                    alt = 1;
                    break;
                case 214:
                    alt = 2;
                    break;
                case 215:
                    alt = 3;
                    break;
                default:
                {
                    NoViableAltError exception = new NoViableAltError("", 181, 0, this.cpa);
                    this.a(-1, false);
                    this.a(exception);
                    return;
                }
            }
            switch (alt)
            {
                case 1:
                    // Alternative 1 is a fixed two-token sequence; the 213 match is attempted only
                    // if h stayed clear after matching 134.
                    this.bof(this.cpa, 134, DfaStateQ0);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 213, DfaStateQ1);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                case 2:
                    this.bof(this.cpa, 214, DfaStateQ2);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                case 3:
                    this.bof(this.cpa, 215, DfaStateQ3);
                    if (this.h)
                    {
                        return;
                    }
                    // The list after 215 is optional: only a next token of 68 enters
                    // ParseParenthesizedList; any other token leaves listAlt at 2 and, when cnj is
                    // false, calls a(-1, true) instead of raising an error.
                    int listAlt = 2;
                    int listLookahead = this.cpa.LA(1);
                    this.a(-1, ((!this.cnl) ? new int[]
                    {
                        68
                    } : null), true);
                    if (listLookahead == 68)
                    {
                        listAlt = 1;
                    }
                    else if (!this.cnj)
                    {
                        this.a(-1, true);
                    }
                    if (listAlt == 1)
                    {
                        ((BaseRecognizer)this).a(this.DfaStateQ4);
                        this.ParseParenthesizedList();
                        this.a(-1, this.DfaStateQ4);
                        this.cnx--;
                        if (this.h)
                        {
                            return;
                        }
                    }
                    break;
            }
        }
        catch (RecognitionError re)
        {
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
    }
    /// <summary>
    /// Matches token 216 and then an optional single token of type 217 or 218. Example: 216 217
    /// takes the set branch; 216 followed by any other type ends after 216 with no error raised
    /// here.
    /// </summary>
    public void ParseSortOption()
    {
        try
        {
            this.bof(this.cpa, 216, DfaStateQ5);
            if (this.h)
            {
                return;
            }
            int alt = 2;
            int lookahead = this.cpa.LA(1);
            this.a(-1, ((!this.cnl) ? new int[]
            {
                217,
                218
            } : null), true);
            // 217 and 218 are adjacent, so one range test covers both accepted types.
            if (lookahead >= 217 && lookahead <= 218)
            {
                alt = 1;
            }
            else if (!this.cnj)
            {
                this.a(-1, true);
            }
            if (alt == 1)
            {
                // The range is tested again on the live stream before matching; outside it a
                // MismatchedSetError is passed to a and the method returns.
                if (this.cpa.LA(1) < 217 || this.cpa.LA(1) > 218)
                {
                    MismatchedSetError value = new MismatchedSetError(null, this.cpa);
                    this.a(value);
                    return;
                }
                else
                {
                    // The set token is matched through a with position 1 and a TokenBitSet, then
                    // f2 is called and g and h are cleared, so h is false when this branch
                    // finishes.
                    this.a(1, new TokenBitSet(new ulong[0]));
                    this.f2();
                    this.g = false;
                    this.h = false;
                }
            }
        }
        catch (RecognitionError re)
        {
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
    }
    /// <summary>
    /// Reads token 219, token 68, then one or more ParseExpressionTerm calls separated by token 95,
    /// and closes with 69. Example: 219 68 T 95 T 69 runs ParseExpressionTerm twice, and the loop
    /// stops when the token after the second term is 69 rather than 95.
    /// </summary>
    public void ParseParenthesizedList3()
    {
        try
        {
            this.bof(this.cpa, 219, DfaStateQ7);
            if (this.h)
            {
                return;
            }
            this.bof(this.cpa, 68, DfaStateQ8);
            if (this.h)
            {
                return;
            }
            ((BaseRecognizer)this).a(this.DfaStateQ9);
            this.ParseExpressionTerm();
            this.a(-1, this.DfaStateQ9);
            this.cnx--;
            if (this.h)
            {
                return;
            }
            // Each pass decides from a fresh one-token lookahead; a next token other than 95 ends
            // the loop, and the closing 69 is then matched outside it.
            while (true)
            {
                int alt = 2;
                int lookahead = this.cpa.LA(1);
                this.a(-1, ((!this.cnl) ? new int[]
                {
                    95
                } : null), true);
                if (lookahead == 95)
                {
                    alt = 1;
                }
                else if (!this.cnj)
                {
                    this.a(-1, true);
                }
                if (alt != 1)
                {
                    break;
                }
                this.bof(this.cpa, 95, DfaStateRa);
                if (this.h)
                {
                    return;
                }
                ((BaseRecognizer)this).a(this.DfaStateRb);
                this.ParseExpressionTerm();
                this.a(-1, this.DfaStateRb);
                this.cnx--;
                if (this.h)
                {
                    return;
                }
            }
            this.bof(this.cpa, 69, DfaStateRc);
            if (this.h)
            {
                return;
            }
        }
        catch (RecognitionError re)
        {
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
    }
    /// <summary>
    /// Dispatches on 18 leading token types, one per alternative, to a short fixed sequence;
    /// several alternatives add a nested choice, an optional part or a sub-rule call. Any other
    /// leading type produces a NoViableAltError built with 188.
    /// </summary>
    public void ParseExpressionTerm()
    {
        try
        {
            // alt begins at 18, but every listed case assigns it and the default returns, so the
            // initial value never decides the branch.
            int alt = 18;
            this.a(-1, ((!this.cnl) ? new int[]
            {
                93,
                164,
                165,
                166,
                220,
                221,
                222,
                223,
                224,
                226,
                229,
                230,
                232,
                233,
                234,
                236,
                237,
                238
            } : null), true);
            // Case order here differs from the alternative numbering: 165 is alternative 1 and 93
            // alternative 2, so the numbers in the second switch follow this mapping, not the
            // token order.
            switch (this.cpa.LA(1))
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
                {
                    NoViableAltError exception = new NoViableAltError("", 188, 0, this.cpa);
                    this.a(-1, false);
                    this.a(exception);
                    return;
                }
            }
            switch (alt)
            {
                // After 165 the next token must be 148, 157 or 199, tested directly on the stream;
                // it is matched as a set through a and f2 with g and h cleared, and any other
                // token gives a MismatchedSetError.
                case 1:
                    this.bof(this.cpa, 165, DfaStateRd);
                    if (this.h)
                    {
                        return;
                    }
                    if (this.cpa.LA(1) == 148 || this.cpa.LA(1) == 157 || this.cpa.LA(1) == 199)
                    {
                        this.a(1, new TokenBitSet(new ulong[]
                        {
                            2uL
                        }));
                        this.f2();
                        this.g = false;
                        this.h = false;
                    }
                    else
                    {
                        MismatchedSetError value = new MismatchedSetError(null, this.cpa);
                        this.a(value);
                        return;
                    }
                    break;
                // Alternatives 2, 3, 5, 6, 7, 8, 12, 13, 14 and 15 are plain two-token sequences
                // matched one after the other, with an early return after each when h is set.
                case 2:
                    this.bof(this.cpa, 93, DfaStateRf);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 199, DfaStateRg);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                case 3:
                    this.bof(this.cpa, 220, DfaStateRh);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 148, DfaStateRi);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                // Alternative 4 has the same shape as alternative 1 but accepts only 148 or 157
                // after 166; 199 is not in its set.
                case 4:
                    this.bof(this.cpa, 166, DfaStateRj);
                    if (this.h)
                    {
                        return;
                    }
                    if (this.cpa.LA(1) == 148 || this.cpa.LA(1) == 157)
                    {
                        this.a(1, new TokenBitSet(new ulong[]
                        {
                            2uL
                        }));
                        this.f2();
                        this.g = false;
                        this.h = false;
                    }
                    else
                    {
                        MismatchedSetError value2 = new MismatchedSetError(null, this.cpa);
                        this.a(value2);
                        return;
                    }
                    break;
                case 5:
                    this.bof(this.cpa, 164, DfaStateRl);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 157, DfaStateRm);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                case 6:
                    this.bof(this.cpa, 221, DfaStateRn);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 14, DfaStateRo);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                case 7:
                    this.bof(this.cpa, 222, DfaStateRp);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 93, DfaStateRq);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                case 8:
                    this.bof(this.cpa, 223, DfaStateRr);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 14, DfaStateRs);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                // Alternative 9 matches 224 and 168, then needs either 225 alone or ParseSortItems
                // between 68 and 69; any other next token produces a NoViableAltError built with
                // 184, so this part is not optional.
                case 9:
                    this.bof(this.cpa, 224, DfaStateRt);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 168, DfaStateRu);
                    if (this.h)
                    {
                        return;
                    }
                    int listAlt = 2;
                    int listLookahead = this.cpa.LA(1);
                    this.a(-1, ((!this.cnl) ? new int[]
                    {
                        68,
                        225
                    } : null), true);
                    if (listLookahead == 225)
                    {
                        listAlt = 1;
                    }
                    else if (listLookahead == 68)
                    {
                        listAlt = 2;
                    }
                    else
                    {
                        NoViableAltError exception = new NoViableAltError("", 184, 0, this.cpa);
                        this.a(-1, false);
                        this.a(exception);
                        return;
                    }
                    switch (listAlt)
                    {
                        case 1:
                            this.bof(this.cpa, 225, DfaStateRv);
                            if (this.h)
                            {
                                return;
                            }
                            break;
                        case 2:
                            this.bof(this.cpa, 68, DfaStateRw);
                            if (this.h)
                            {
                                return;
                            }
                            ((BaseRecognizer)this).a(this.DfaStateRx);
                            this.ParseSortItems();
                            this.a(-1, this.DfaStateRx);
                            this.cnx--;
                            if (this.h)
                            {
                                return;
                            }
                            this.bof(this.cpa, 69, DfaStateRy);
                            if (this.h)
                            {
                                return;
                            }
                            break;
                    }
                    break;
                // Alternative 10 requires a token in 227..228 after 226; unlike alternatives 1 and
                // 4, the failure test comes first and the match follows it.
                case 10:
                    this.bof(this.cpa, 226, DfaStateRz);
                    if (this.h)
                    {
                        return;
                    }
                    if (this.cpa.LA(1) < 227 || this.cpa.LA(1) > 228)
                    {
                        MismatchedSetError value3 = new MismatchedSetError(null, this.cpa);
                        this.a(value3);
                        return;
                    }
                    this.a(1, new TokenBitSet(new ulong[]
                    {
                        2uL
                    }));
                    this.f2();
                    this.g = false;
                    this.h = false;
                    break;
                // Alternative 11 is the only single-token alternative in this rule.
                case 11:
                    this.bof(this.cpa, 229, DfaStateR1);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                case 12:
                    this.bof(this.cpa, 230, DfaStateR2);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 231, DfaStateR3);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                case 13:
                    this.bof(this.cpa, 232, DfaStateR4);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 231, DfaStateR5);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                case 14:
                    this.bof(this.cpa, 233, DfaStateR6);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 231, DfaStateR7);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                case 15:
                    this.bof(this.cpa, 234, DfaStateR8);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 235, DfaStateR9);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                // Alternatives 16 and 17 each end in a sub-rule: 236 is followed by
                // ParseBooleanLiteral2, and 237 231 by ParseComparisonExpression.
                case 16:
                    this.bof(this.cpa, 236, DfaStateSa);
                    if (this.h)
                    {
                        return;
                    }
                    ((BaseRecognizer)this).a(this.DfaStateSb);
                    this.ParseBooleanLiteral2();
                    this.a(-1, this.DfaStateSb);
                    this.cnx--;
                    if (this.h)
                    {
                        return;
                    }
                    break;
                case 17:
                    this.bof(this.cpa, 237, DfaStateSc);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 231, DfaStateSd);
                    if (this.h)
                    {
                        return;
                    }
                    ((BaseRecognizer)this).a(this.DfaStateSe);
                    this.ParseComparisonExpression();
                    this.a(-1, this.DfaStateSe);
                    this.cnx--;
                    if (this.h)
                    {
                        return;
                    }
                    break;
                // Alternative 18 matches 238, 239 and 68, then bd, then an optional argument tail,
                // and closes with 69 whether or not the tail was present.
                case 18:
                    this.bof(this.cpa, 238, DfaStateSf);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 239, DfaStateSg);
                    if (this.h)
                    {
                        return;
                    }
                    this.bof(this.cpa, 68, DfaStateSh);
                    if (this.h)
                    {
                        return;
                    }
                    ((BaseRecognizer)this).a(this.DfaStateSi);
                    this.bd();
                    this.a(-1, this.DfaStateSi);
                    this.cnx--;
                    if (this.h)
                    {
                        return;
                    }
                    // The tail is entered only when the token after bd is 95; then 95 and one
                    // ParseOperand are required before the repeat loop starts.
                    int argAlt = 2;
                    int argLookahead = this.cpa.LA(1);
                    this.a(-1, ((!this.cnl) ? new int[]
                    {
                        95
                    } : null), true);
                    if (argLookahead == 95)
                    {
                        argAlt = 1;
                    }
                    else if (!this.cnj)
                    {
                        this.a(-1, true);
                    }
                    if (argAlt == 1)
                    {
                        this.bof(this.cpa, 95, DfaStateSj);
                        if (this.h)
                        {
                            return;
                        }
                        ((BaseRecognizer)this).a(this.DfaStateSk);
                        this.ParseOperand();
                        this.a(-1, this.DfaStateSk);
                        this.cnx--;
                        if (this.h)
                        {
                            return;
                        }
                        // The loop continues while the next token is 95 or in 175..197. Example:
                        // after an operand, a next token of 180 starts another ParseOperand with
                        // no 95 matched, while a 95 is matched first and an operand follows it.
                        while (true)
                        {
                            int loopAlt = 2;
                            int loopLookahead = this.cpa.LA(1);
                            this.a(-1, ((!this.cnl) ? new int[]
                            {
                                95,
                                175,
                                176,
                                177,
                                178,
                                179,
                                180,
                                181,
                                182,
                                183,
                                184,
                                185,
                                186,
                                187,
                                188,
                                189,
                                190,
                                191,
                                192,
                                193,
                                194,
                                195,
                                196,
                                197
                            } : null), true);
                            if (loopLookahead == 95 || (loopLookahead >= 175 && loopLookahead <= 197))
                            {
                                loopAlt = 1;
                            }
                            else if (!this.cnj)
                            {
                                this.a(-1, true);
                            }
                            if (loopAlt != 1)
                            {
                                break;
                            }
                            // Inside the loop the 95 is optional and matched only when present, so
                            // separated and unseparated operands are both accepted until a token
                            // outside the loop set, such as 69, appears.
                            int commaAlt = 2;
                            int commaLookahead = this.cpa.LA(1);
                            this.a(-1, ((!this.cnl) ? new int[]
                            {
                                95
                            } : null), true);
                            if (commaLookahead == 95)
                            {
                                commaAlt = 1;
                            }
                            else if (!this.cnj)
                            {
                                this.a(-1, true);
                            }
                            if (commaAlt == 1)
                            {
                                this.bof(this.cpa, 95, DfaStateSl);
                                if (this.h)
                                {
                                    return;
                                }
                            }
                            ((BaseRecognizer)this).a(this.DfaStateSm);
                            this.ParseOperand();
                            this.a(-1, this.DfaStateSm);
                            this.cnx--;
                            if (this.h)
                            {
                                return;
                            }
                        }
                    }
                    // Closing 69 for alternative 18, reached after the optional tail or directly
                    // after bd.
                    this.bof(this.cpa, 69, DfaStateSn);
                    if (this.h)
                    {
                        return;
                    }
                    break;
            }
        }
        catch (RecognitionError re)
        {
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
    }
    /// <summary>
    /// Reads a list of items, each starting with token 30 followed by either 225 alone or 45 and a
    /// ParseComparisonExpression; items are separated by 95, and each separator must be followed by
    /// a new 30. Example: 30 225 95 30 45 C ends after C when the next token is not 95.
    /// </summary>
    public void ParseSortItems()
    {
        try
        {
            this.bof(this.cpa, 30, DfaStateSo);
            if (this.h)
            {
                return;
            }
            int alt = 2;
            int lookahead = this.cpa.LA(1);
            this.a(-1, ((!this.cnl) ? new int[]
            {
                45,
                225
            } : null), true);
            // The first item's second token must be 225 or 45; anything else produces a
            // NoViableAltError built with 189, while the same failure in later items uses 190.
            if (lookahead == 225)
            {
                alt = 1;
            }
            else if (lookahead == 45)
            {
                alt = 2;
            }
            else
            {
                NoViableAltError exception = new NoViableAltError("", 189, 0, this.cpa);
                this.a(-1, false);
                this.a(exception);
                return;
            }
            switch (alt)
            {
                case 1:
                    this.bof(this.cpa, 225, DfaStateSp);
                    if (this.h)
                    {
                        return;
                    }
                    break;
                case 2:
                    this.bof(this.cpa, 45, DfaStateSq);
                    if (this.h)
                    {
                        return;
                    }
                    ((BaseRecognizer)this).a(this.DfaStateSr);
                    this.ParseComparisonExpression();
                    this.a(-1, this.DfaStateSr);
                    this.cnx--;
                    if (this.h)
                    {
                        return;
                    }
                    break;
            }
            // The loop body repeats the first item's logic in full, so a change to the item shape
            // has to be made both above and inside this loop.
            while (true)
            {
                int loopAlt = 2;
                int loopLookahead = this.cpa.LA(1);
                this.a(-1, ((!this.cnl) ? new int[]
                {
                    95
                } : null), true);
                if (loopLookahead == 95)
                {
                    loopAlt = 1;
                }
                else if (!this.cnj)
                {
                    this.a(-1, true);
                }
                if (loopAlt != 1)
                {
                    break;
                }
                this.bof(this.cpa, 95, DfaStateSs);
                if (this.h)
                {
                    return;
                }
                this.bof(this.cpa, 30, DfaStateSt);
                if (this.h)
                {
                    return;
                }
                int itemAlt = 2;
                int itemLookahead = this.cpa.LA(1);
                this.a(-1, ((!this.cnl) ? new int[]
                {
                    45,
                    225
                } : null), true);
                if (itemLookahead == 225)
                {
                    itemAlt = 1;
                }
                else if (itemLookahead == 45)
                {
                    itemAlt = 2;
                }
                else
                {
                    NoViableAltError exception2 = new NoViableAltError("", 190, 0, this.cpa);
                    this.a(-1, false);
                    this.a(exception2);
                    return;
                }
                switch (itemAlt)
                {
                    case 1:
                        this.bof(this.cpa, 225, DfaStateSu);
                        if (this.h)
                        {
                            return;
                        }
                        break;
                    case 2:
                        this.bof(this.cpa, 45, DfaStateSv);
                        if (this.h)
                        {
                            return;
                        }
                        ((BaseRecognizer)this).a(this.DfaStateSw);
                        this.ParseComparisonExpression();
                        this.a(-1, this.DfaStateSw);
                        this.cnx--;
                        if (this.h)
                        {
                            return;
                        }
                        break;
                }
            }
        }
        catch (RecognitionError re)
        {
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
    }
    /// <summary>
    /// Parses an insert: token 240, ParseDmlTarget, ParseFromClause3, then ez only when the next
    /// token is 255. When cnv is 0 the parse is wrapped by BeginStatement with StmtType.Insert and
    /// EndStatement, both passed to b.
    /// </summary>
    public void ParseInsertStatement()
    {
        // BeginStatement is issued before the try, so it happens even if matching 240 fails, while
        // EndStatement sits at the end of the try and is reached only when every step completed
        // without an early return or caught error.
        if (this.cnv == 0)
        {
            this.b(ParserAction.BeginStatement, new object[]
            {
                StmtType.Insert
            });
        }
        try
        {
            this.bof(this.cpa, 240, DfaStateSx);
            if (this.h)
            {
                return;
            }
            ((BaseRecognizer)this).a(this.DfaStateSy);
            // ParseDmlTarget runs between BeginStatement and ParseFromClause3; with cnv at 0 it
            // adds the DmlTargetClause at this point.
            this.ParseDmlTarget();
            this.a(-1, this.DfaStateSy);
            this.cnx--;
            if (this.h)
            {
                return;
            }
            ((BaseRecognizer)this).a(this.DfaStateSz);
            this.ParseFromClause3();
            this.a(-1, this.DfaStateSz);
            this.cnx--;
            if (this.h)
            {
                return;
            }
            // The trailing part is optional: only a next token of 255 calls ez; otherwise a(-1,
            // true) is called when cnj is false and the method moves on to EndStatement.
            int alt = 2;
            int lookahead = this.cpa.LA(1);
            this.a(-1, ((!this.cnl) ? new int[]
            {
                255
            } : null), true);
            if (lookahead == 255)
            {
                alt = 1;
            }
            else if (!this.cnj)
            {
                this.a(-1, true);
            }
            if (alt == 1)
            {
                ((BaseRecognizer)this).a(this.DfaStateS0);
                this.ez();
                this.a(-1, this.DfaStateS0);
                this.cnx--;
                if (this.h)
                {
                    return;
                }
            }
            if (this.cnv == 0)
            {
                this.b(ParserAction.EndStatement, new object[0]);
            }
        }
        catch (RecognitionError re)
        {
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
    }
    /// <summary>
    /// Returns the text of a limit clause. Both forms begin with 242, so the choice needs two
    /// tokens of lookahead: a second token of 14 selects ParseLimitCount, 68 selects
    /// ParseLimitExpression. The result is null when cnv is not 0, a check fails, or h causes an
    /// early return.
    /// </summary>
    public string ParseLimitClause()
    {
        string result = null;
        string text = null;
        try
        {
            int alt = 2;
            int lookahead = this.cpa.LA(1);
            this.a(-1, ((!this.cnl) ? new int[]
            {
                242
            } : null), true);
            // Example: tokens 242 68 give alternative 2 and 242 14 give alternative 1; 242
            // followed by another type builds the error with 194 and 1, and a first token other
            // than 242 builds it with 194 and 0.
            if (lookahead == 242)
            {
                int lookahead2 = this.cpa.LA(2);
                // This call passes 1 rather than -1, matching the second lookahead position
                // checked here; the failure path below likewise calls a(1, false).
                this.a(1, ((!this.cnl) ? new int[]
                {
                    14,
                    68
                } : null), true);
                if (lookahead2 == 68)
                {
                    alt = 2;
                }
                else if (lookahead2 == 14)
                {
                    alt = 1;
                }
                else
                {
                    NoViableAltError exception = new NoViableAltError("", 194, 1, this.cpa);
                    this.a(1, false);
                    this.a(exception);
                    return result;
                }
            }
            else
            {
                NoViableAltError exception2 = new NoViableAltError("", 194, 0, this.cpa);
                this.a(-1, false);
                this.a(exception2);
                return result;
            }
            switch (alt)
            {
                // In alternative 1 the optional 174 241 pair is handled inside ParseLimitCount, so
                // its text is used as returned.
                case 1:
                    ((BaseRecognizer)this).a(this.DfaStateS1);
                    text = this.ParseLimitCount();
                    this.a(-1, this.DfaStateS1);
                    this.cnx--;
                    if (this.h)
                    {
                        return result;
                    }
                    break;
                case 2:
                    ((BaseRecognizer)this).a(this.DfaStateS2);
                    text = this.ParseLimitExpression();
                    this.a(-1, this.DfaStateS2);
                    this.cnx--;
                    if (this.h)
                    {
                        return result;
                    }
                    // In alternative 2 the 174 241 pair follows the closing 69 of
                    // ParseLimitExpression and is matched here instead.
                    int tiesAlt = 2;
                    int tiesLookahead = this.cpa.LA(1);
                    this.a(-1, ((!this.cnl) ? new int[]
                    {
                        174
                    } : null), true);
                    if (tiesLookahead == 174)
                    {
                        tiesAlt = 1;
                    }
                    else if (!this.cnj)
                    {
                        this.a(-1, true);
                    }
                    if (tiesAlt == 1)
                    {
                        this.bof(this.cpa, 174, DfaStateS3);
                        if (this.h)
                        {
                            return result;
                        }
                        this.bof(this.cpa, 241, DfaStateS4);
                        if (this.h)
                        {
                            return result;
                        }
                        // With cnv at 0, the expression text, "with" and "ties" are passed with
                        // the separator " " to SqlParserBase.a, and its result replaces text;
                        // otherwise text keeps ParseLimitExpression's value, which is null when
                        // cnv is not 0.
                        if (this.cnv == 0)
                        {
                            text = SqlParserBase.a(" ", new object[]
                            {
                                text,
                                "with",
                                "ties"
                            });
                        }
                    }
                    break;
            }
            // result is assigned only here, after a full match with cnv at 0; every earlier return
            // hands back the initial null.
            if (this.cnv == 0)
            {
                result = text;
            }
        }
        catch (RecognitionError re)
        {
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
        return result;
    }
    /// <summary>
    /// Matches 242 and 14, then an optional 174 241 pair, and returns the string from a(true, true)
    /// when cnv is 0. f3 runs before the first match and e(true) before the result is built, both
    /// only when cnv is 0.
    /// </summary>
    public string ParseLimitCount()
    {
        string result = null;
        try
        {
            if (this.cnv == 0)
            {
                this.f3();
            }
            this.bof(this.cpa, 242, DfaStateS5);
            if (this.h)
            {
                return result;
            }
            this.bof(this.cpa, 14, DfaStateS6);
            if (this.h)
            {
                return result;
            }
            int alt = 2;
            int lookahead = this.cpa.LA(1);
            this.a(-1, ((!this.cnl) ? new int[]
            {
                174
            } : null), true);
            // Example: 242 14 174 241 takes the optional branch and matches all four tokens; 242
            // 14 followed by 69 skips it without error.
            if (lookahead == 174)
            {
                alt = 1;
            }
            else if (!this.cnj)
            {
                this.a(-1, true);
            }
            if (alt == 1)
            {
                this.bof(this.cpa, 174, DfaStateS7);
                if (this.h)
                {
                    return result;
                }
                this.bof(this.cpa, 241, DfaStateS8);
                if (this.h)
                {
                    return result;
                }
            }
            if (this.cnv == 0)
            {
                this.e(true);
                result = this.a(true, true);
            }
        }
        catch (RecognitionError re)
        {
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
        return result;
    }
    /// <summary>
    /// Same shape as ParseLimitCount, but the body is 68, ParseExpression2 and 69 instead of 14,
    /// and the 174 241 pair is left to the caller. A failed match or an h return yields null
    /// because result is set only at the end.
    /// </summary>
    public string ParseLimitExpression()
    {
        string result = null;
        try
        {
            if (this.cnv == 0)
            {
                this.f3();
            }
            this.bof(this.cpa, 242, DfaStateS9);
            if (this.h)
            {
                return result;
            }
            this.bof(this.cpa, 68, DfaStateTa);
            if (this.h)
            {
                return result;
            }
            ((BaseRecognizer)this).a(this.DfaStateTb);
            this.ParseExpression2();
            this.a(-1, this.DfaStateTb);
            this.cnx--;
            if (this.h)
            {
                return result;
            }
            this.bof(this.cpa, 69, DfaStateTc);
            if (this.h)
            {
                return result;
            }
            if (this.cnv == 0)
            {
                this.e(true);
                result = this.a(true, true);
            }
        }
        catch (RecognitionError re)
        {
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
        return result;
    }
    /// <summary>
    /// Reads an optional 151 and a table name; then, when cnv is 0, passes CreateClause with
    /// DmlTargetClause and the name to a&lt;SqlNode&gt;, and hands the returned node to b with
    /// AddClause.
    /// </summary>
    public void ParseDmlTarget()
    {
        string text = null;
        try
        {
            int alt = 2;
            int lookahead = this.cpa.LA(1);
            this.a(-1, ((!this.cnl) ? new int[]
            {
                151
            } : null), true);
            if (lookahead == 151)
            {
                alt = 1;
            }
            else if (!this.cnj)
            {
                this.a(-1, true);
            }
            // Token 151 is optional; without it, a(-1, true) is called when cnj is false and the
            // table name is read directly.
            if (alt == 1)
            {
                this.bof(this.cpa, 151, DfaStateTd);
                if (this.h)
                {
                    return;
                }
            }
            ((BaseRecognizer)this).a(this.DfaStateTe);
            text = this.ParseTableName();
            this.a(-1, this.DfaStateTe);
            this.cnx--;
            if (this.h)
            {
                return;
            }
            if (this.cnv == 0)
            {
                SqlNode arg = this.a<SqlNode>(ParserAction.CreateClause, new object[]
                {
                    StmtClauseType.DmlTargetClause,
                    text
                });
                this.b(ParserAction.AddClause, new object[]
                {
                    StmtClauseType.DmlTargetClause,
                    arg
                });
            }
        }
        catch (RecognitionError re)
        {
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
    }
    /// <summary>
    /// Returns a table name by one of two paths: alternative 1 reads it through bd and may be
    /// followed by ParseIdentifierList2, while alternative 2 matches a single token 30 and takes
    /// its text from d(-1).
    /// </summary>
    public string ParseTableName()
    {
        string result = null;
        string text = null;
        try
        {
            int alt = 2;
            int lookahead = this.cpa.LA(1);
            this.a(-1, ((!this.cnl) ? new int[]
            {
                30,
                34
            } : null), true);
            // Alternative 1 is chosen when the next type equals the value returned by a(1, {30});
            // because this test comes first, it wins even when that value is 30, and only
            // otherwise does a plain 30 select alternative 2. Any other type gives a
            // NoViableAltError built with 198.
            if (lookahead == this.a(1, new int[]
            {
                30
            }))
            {
                alt = 1;
            }
            else
            {
                if (lookahead != 30)
                {
                    NoViableAltError exception = new NoViableAltError("", 198, 0, this.cpa);
                    this.a(-1, false);
                    this.a(exception);
                    return result;
                }
                alt = 2;
            }
            switch (alt)
            {
                case 1:
                    ((BaseRecognizer)this).a(this.DfaStateTf);
                    text = this.bd();
                    this.a(-1, this.DfaStateTf);
                    this.cnx--;
                    if (this.h)
                    {
                        return result;
                    }
                    // The identifier list after bd is optional and starts with 174; its result is
                    // not captured, so text holds only what bd returned.
                    int listAlt = 2;
                    int listLookahead = this.cpa.LA(1);
                    this.a(-1, ((!this.cnl) ? new int[]
                    {
                        174
                    } : null), true);
                    if (listLookahead == 174)
                    {
                        listAlt = 1;
                    }
                    else if (!this.cnj)
                    {
                        this.a(-1, true);
                    }
                    if (listAlt == 1)
                    {
                        ((BaseRecognizer)this).a(this.DfaStateTg);
                        this.ParseIdentifierList2();
                        this.a(-1, this.DfaStateTg);
                        this.cnx--;
                        if (this.h)
                        {
                            return result;
                        }
                    }
                    break;
                case 2:
                    this.bof(this.cpa, 30, DfaStateTh);
                    if (this.h)
                    {
                        return result;
                    }
                    // d(-1) is called only when cnv is 0, so in alternative 2 text stays null
                    // otherwise.
                    if (this.cnv == 0)
                    {
                        text = this.d(-1);
                    }
                    break;
            }
            if (this.cnv == 0)
            {
                result = text;
            }
        }
        catch (RecognitionError re)
        {
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
        return result;
    }
    /// <summary>
    /// Matches 174 and 68, runs dm, and closes with 69; every part is required once this rule is
    /// entered, and ParseTableName enters it only when 174 is next.
    /// </summary>
    public void ParseIdentifierList2()
    {
        try
        {
            this.bof(this.cpa, 174, DfaStateTi);
            if (this.h)
            {
                return;
            }
            this.bof(this.cpa, 68, DfaStateTj);
            if (this.h)
            {
                return;
            }
            ((BaseRecognizer)this).a(this.DfaStateTk);
            this.dm();
            this.a(-1, this.DfaStateTk);
            this.cnx--;
            if (this.h)
            {
                return;
            }
            this.bof(this.cpa, 69, DfaStateTl);
            if (this.h)
            {
                return;
            }
        }
        catch (RecognitionError re)
        {
            this.bid(re);
            ((BaseRecognizer)this).a(this.cpa, re);
        }
        finally
        {
            if ((this.cnv == 0 && ((!this.cnj) ? 1 : 0) != 0))
            {
                this.cnk.cqj(this.cnv);
            }
        }
    }
}
