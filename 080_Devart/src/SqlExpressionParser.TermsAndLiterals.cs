/*
 * Parses the smallest pieces of a SQL expression: values, unary and operator tails, terms, column
 * and parameter references, names of one or more parts, alias clauses, literals and a yes/no flag.
 * Each method reads the token type at lookahead 1 from `cpa`, picks an alternative by token
 * number, and either matches a token with `bof` or hands off to another Parse method. Results are
 * built through the `f.Create` factory, and only when `base.cnv` is zero. `ParseValue` and
 * `ParseTerm` sit at the top and pass down to `ParseColumnOrParameter`, `ParseQualifiedName` and
 * `ParseLiteral`. Every method catches `RecognitionError`, passes it to `bid` and then `a`, and in
 * `finally` calls `cnk.cqj` when `cnv` and `cnj` are both zero.
 */
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlExpressionParser : SqlParserBase
{
    /// <summary>
    /// Returns a value node chosen by the next token. Token 34 goes to `ParseCoreFunction`, tokens
    /// 80 through 92 to `ParseAggregateFunction`, 75 to `ParseCaseExpression` and 171 to
    /// `ParseCastExpression`. Null is returned when no alternative fits, when `h` is set after the
    /// sub-rule, when `cnv` is nonzero, or when a recognition error is caught.
    /// </summary>
    public SqlNode ParseValue()
    {
        SqlNode result = null;
        SqlNode sqlNode = null;
        try
        {
            // The starting value 4 is overwritten by every case of the first switch that reaches
            // the second switch; the default case returns before `num` is read.
            int num = 4;
            // This list holds the 16 tokens that can start a value; it is the union of the two
            // arrays passed in the next call. When `cnl` is true, null is passed instead of the
            // list.
            this.a(-1, (base.cnl ? null : new int[]
            {
                34,
                75,
                80,
                81,
                82,
                83,
                84,
                85,
                86,
                87,
                88,
                89,
                90,
                91,
                92,
                171
            }), true);
            // The switch runs on the value returned by this call. Its first array holds the 15
            // start tokens other than 34, and its second array holds 34 alone.
            switch (this.a(1, new int[]
            {
                75,
                80,
                81,
                82,
                83,
                84,
                85,
                86,
                87,
                88,
                89,
                90,
                91,
                92,
                171
            }, new int[]
            {
                34
            }))
            {
                // Token 34 keeps alternative 4, `ParseCoreFunction`.
                case 34:
                    num = 4;
                    break;
                // The thirteen token numbers 80 to 92 all lead to the same alternative,
                // `ParseAggregateFunction`.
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
                    num = 1;
                    break;
                case 75:
                    num = 2;
                    break;
                case 171:
                    num = 3;
                    break;
                // For any other token, this builds a `NoViableAltError` with decision number 30
                // over the current stream and returns null. No sub-rule is entered.
                default:
                {
                    NoViableAltError ex = new NoViableAltError("", 30, 0, this.cpa);
                    this.a(-1, false);
                    this.a(ex);
                    return result;
                }
            }
            // Each case brackets one sub-rule the same way: `a(state)` before it, then `a(-1,
            // state)` and `cnx--` after it. For example, lookahead 75 gives `num` 2, which runs
            // `ParseCaseExpression`.
            switch (num)
            {
                case 1:
                    ((BaseRecognizer)this).a(DfaStateCjw);
                    sqlNode = this.ParseAggregateFunction();
                    this.a(-1, DfaStateCjw);
                    base.cnx--;
                    // If `h` is set after the sub-rule, the method returns null and drops the node
                    // the sub-rule produced.
                    if (base.h)
                    {
                        return result;
                    }
                    break;
                case 2:
                    ((BaseRecognizer)this).a(DfaStateCjx);
                    sqlNode = this.ParseCaseExpression();
                    this.a(-1, DfaStateCjx);
                    base.cnx--;
                    if (base.h)
                    {
                        return result;
                    }
                    break;
                case 3:
                    ((BaseRecognizer)this).a(DfaStateCjy);
                    sqlNode = this.ParseCastExpression();
                    this.a(-1, DfaStateCjy);
                    base.cnx--;
                    if (base.h)
                    {
                        return result;
                    }
                    break;
                case 4:
                    ((BaseRecognizer)this).a(DfaStateCjz);
                    sqlNode = this.ParseCoreFunction();
                    this.a(-1, DfaStateCjz);
                    base.cnx--;
                    if (base.h)
                    {
                        return result;
                    }
                    break;
            }
            // The node is handed back only when `cnv` is zero. With a nonzero `cnv`, a successful
            // parse still returns null.
            if (base.cnv == 0)
            {
                result = sqlNode;
            }
        }
        catch (RecognitionError error)
        {
            // On a caught error, `result` stays null and the error goes first to `bid`, then to
            // `a` together with the stream.
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            // This block runs on every exit path, including the early returns above, so the `cqj`
            // call happens whether parsing succeeded or not.
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
        return result;
    }

    /// <summary>
    /// Parses a sign operator and then the expression after it. Nothing is returned: the operator
    /// text is passed to `b` with `f.Create` and `SqlNodeType.Unary`.
    /// </summary>
    public void ParseUnaryOperation()
    {
        string text = null;
        try
        {
            ((BaseRecognizer)this).a(DfaStateCka);
            text = this.ParseSignOperator();
            this.a(-1, DfaStateCka);
            base.cnx--;
            if (base.h)
            {
                return;
            }
            if (base.cnv == 0)
            {
                // This call comes after the operator and before the operand, so `b` receives the
                // operator text before `ParseExpression` runs. If `ParseSignOperator` returned
                // null, null is passed as the text.
                this.b(Devart.Data.Internal.Parser.f.Create, new object[]
                {
                    SqlNodeType.Unary,
                    text
                });
            }
            ((BaseRecognizer)this).a(DfaStateCkb);
            // The operand is parsed even when `cnv` is nonzero; only the `b` call above is skipped
            // in that case.
            this.ParseExpression();
            this.a(-1, DfaStateCkb);
            base.cnx--;
            if (base.h)
            {
                return;
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
    }

    /// <summary>
    /// Chooses between two tails by lookahead. Tokens 41 to 44 give an operator string from
    /// `ParseSignedOperand`, passed as Unary to `b`, followed by `ParseCondition`. Token 70 is
    /// matched and then followed by `ParseParenthesizedNode`.
    /// </summary>
    public void ParseOperatorTail()
    {
        string text = null;
        try
        {
            // The starting value 2 is overwritten on both branches that go on; the error branch
            // returns first.
            int num = 2;
            int num2 = this.cpa.LA(1);
            this.a(-1, (base.cnl ? null : new int[]
            {
                41,
                42,
                43,
                44,
                70
            }), true);
            // This range test covers the four tokens 41, 42, 43 and 44, all of which select
            // alternative 1.
            if (num2 >= 41 && num2 <= 44)
            {
                num = 1;
            }
            else if (num2 == 70)
            {
                num = 2;
            }
            else
            {
                // Any token other than 41 to 44 or 70 raises decision 31 and returns with nothing
                // consumed by this method.
                NoViableAltError ex = new NoViableAltError("", 31, 0, this.cpa);
                this.a(-1, false);
                this.a(ex);
                return;
            }
            switch (num)
            {
                case 1:
                {
                    ((BaseRecognizer)this).a(DfaStateCkc);
                    text = this.ParseSignedOperand();
                    this.a(-1, DfaStateCkc);
                    base.cnx--;
                    if (base.h)
                    {
                        return;
                    }
                    if (base.cnv == 0)
                    {
                        // As in `ParseUnaryOperation`, the Unary call is made between the operator
                        // and the following rule, and only when `cnv` is zero.
                        this.b(Devart.Data.Internal.Parser.f.Create, new object[]
                        {
                            SqlNodeType.Unary,
                            text
                        });
                    }
                    ((BaseRecognizer)this).a(DfaStateCkd);
                    this.ParseCondition();
                    this.a(-1, DfaStateCkd);
                    base.cnx--;
                    if (base.h)
                    {
                        return;
                    }
                    break;
                }
                case 2:
                {
                    // Token 70 is matched with `DfaStateCke` before `ParseParenthesizedNode` runs.
                    // If `h` is set after this match, the method returns without calling that
                    // rule.
                    base.bof(this.cpa, 70, DfaStateCke);
                    if (base.h)
                    {
                        return;
                    }
                    ((BaseRecognizer)this).a(DfaStateCkf);
                    this.ParseParenthesizedNode();
                    this.a(-1, DfaStateCkf);
                    base.cnx--;
                    if (base.h)
                    {
                        return;
                    }
                    break;
                }
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
    }

    /// <summary>
    /// Returns a term node. Literal tokens give text through `ParseLiteral`; tokens 27, 30 and 34
    /// give a node through `ParseColumnOrParameter`; token 33 is matched directly and its text
    /// taken from `d(-1)`. Any text is then wrapped as a Constant node.
    /// </summary>
    public SqlNode ParseTerm()
    {
        SqlNode result = null;
        string text = null;
        SqlNode sqlNode = null;
        try
        {
            // The starting value 3 is overwritten by every case that reaches the second switch.
            int num = 3;
            // This lists the 13 tokens that can start a term.
            this.a(-1, (base.cnl ? null : new int[]
            {
                6,
                12,
                14,
                15,
                16,
                17,
                27,
                30,
                33,
                34,
                62,
                66,
                67
            }), true);
            // The switch runs on this call's result. The first array holds the 12 start tokens
            // other than 34, and the second holds 34 alone.
            switch (this.a(1, new int[]
            {
                6,
                12,
                14,
                15,
                16,
                17,
                27,
                30,
                33,
                62,
                66,
                67
            }, new int[]
            {
                34
            }))
            {
                // These nine tokens (6, 12, 14, 15, 16, 17, 62, 66, 67) are exactly the tokens
                // `ParseLiteral` accepts.
                case 6:
                case 12:
                case 14:
                case 15:
                case 16:
                case 17:
                case 62:
                case 66:
                case 67:
                    num = 1;
                    break;
                // Tokens 27, 30 and 34 all go to `ParseColumnOrParameter`, which tells them apart
                // again with its own lookahead test.
                case 27:
                case 30:
                case 34:
                    num = 2;
                    break;
                case 33:
                    num = 3;
                    break;
                // An unmatched token raises decision 32 and returns null.
                default:
                {
                    NoViableAltError ex = new NoViableAltError("", 32, 0, this.cpa);
                    this.a(-1, false);
                    this.a(ex);
                    return result;
                }
            }
            switch (num)
            {
                case 1:
                {
                    ((BaseRecognizer)this).a(DfaStateCkg);
                    text = this.ParseLiteral();
                    this.a(-1, DfaStateCkg);
                    base.cnx--;
                    if (base.h)
                    {
                        return result;
                    }
                    break;
                }
                case 2:
                {
                    ((BaseRecognizer)this).a(DfaStateCkh);
                    sqlNode = this.ParseColumnOrParameter();
                    this.a(-1, DfaStateCkh);
                    base.cnx--;
                    if (base.h)
                    {
                        return result;
                    }
                    break;
                }
                case 3:
                {
                    // Token 33 is matched against `ColumnNameSet`. When `cnv` is zero, its text
                    // from `d(-1)` becomes the constant text.
                    base.bof(this.cpa, 33, ColumnNameSet);
                    if (base.h)
                    {
                        return result;
                    }
                    if (base.cnv == 0)
                    {
                        text = this.d(-1);
                    }
                    break;
                }
            }
            if (base.cnv == 0)
            {
                // `text` is non-null only in alternatives 1 and 3. In alternative 2, `sqlNode`
                // comes from `ParseColumnOrParameter` and is returned unchanged. For example,
                // token 62 gives literal text from `ParseLiteral`, which becomes a Constant node
                // carrying that text. If `text` is null in a literal alternative, `sqlNode` is
                // still null and null is returned.
                if (text != null)
                {
                    sqlNode = this.a<SqlNode>(Devart.Data.Internal.Parser.f.Create, new object[]
                    {
                        SqlNodeType.Constant,
                        text
                    });
                }
                result = sqlNode;
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
        return result;
    }

    /// <summary>
    /// Returns a Parameter node built from the text of token 30 or 27, or a Column node built from
    /// the parts returned by `ParseQualifiedName`. It returns null on no viable alternative, when
    /// `h` is set, on a caught error, or when `cnv` is nonzero.
    /// </summary>
    public SqlNode ParseColumnOrParameter()
    {
        SqlNode result = null;
        IToken token = null;
        Devart.Data.Internal.Parser.StringStack g = null;
        try
        {
            // The starting value 2 means the qualified-name path, which the second branch of the
            // test below also selects.
            int num = 2;
            int num3 = this.cpa.LA(1);
            this.a(-1, (base.cnl ? null : new int[]
            {
                27,
                30,
                34
            }), true);
            // Tokens 27 and 30 take the parameter path directly.
            if (num3 == 27 || num3 == 30)
            {
                num = 1;
            }
            else if (num3 == this.a(1, new int[]
            {
                27,
                30
            }))
            {
                num = 2;
            }
            else
            {
                // When neither test matches, decision 34 is raised and null returned.
                NoViableAltError ex = new NoViableAltError("", 34, 0, this.cpa);
                this.a(-1, false);
                this.a(ex);
                return result;
            }
            switch (num)
            {
                case 1:
                {
                    // The inner decision repeats the 27/30 test to pick which of the two tokens to
                    // match. Token 30 comes first as alternative 1.
                    int num2 = 2;
                    int num4 = this.cpa.LA(1);
                    this.a(-1, (base.cnl ? null : new int[]
                    {
                        27,
                        30
                    }), true);
                    if (num4 == 30)
                    {
                        num2 = 1;
                    }
                    else if (num4 == 27)
                    {
                        num2 = 2;
                    }
                    else
                    {
                        // An inner mismatch raises decision 33 and returns null.
                        NoViableAltError ex2 = new NoViableAltError("", 33, 0, this.cpa);
                        this.a(-1, false);
                        this.a(ex2);
                        return result;
                    }
                    switch (num2)
                    {
                        case 1:
                        {
                            // The token at position 1 is fetched before `bof` is called with type
                            // 30, so `token.Text` can later feed the Parameter node.
                            token = this.cpa.bg4(1);
                            base.bof(this.cpa, 30, DfaStateCkj);
                            if (base.h)
                            {
                                return result;
                            }
                            break;
                        }
                        case 2:
                        {
                            // The same capture is made for token 27, matched against
                            // `ColonParameterSet`.
                            token = this.cpa.bg4(1);
                            base.bof(this.cpa, 27, ColonParameterSet);
                            if (base.h)
                            {
                                return result;
                            }
                            break;
                        }
                    }
                    break;
                }
                case 2:
                {
                    ((BaseRecognizer)this).a(DfaStateCkl);
                    g = this.ParseQualifiedName();
                    this.a(-1, DfaStateCkl);
                    base.cnx--;
                    if (base.h)
                    {
                        return result;
                    }
                    break;
                }
            }
            if (base.cnv == 0)
            {
                // The name parts are tested first, and `g` is only set on the qualified-name path.
                // When `g` is null, the captured token gives a Parameter node. If neither is set,
                // `result` stays null.
                if (g != null)
                {
                    result = this.a<SqlNode>(Devart.Data.Internal.Parser.f.Create, new object[]
                    {
                        SqlNodeType.Column,
                        g
                    });
                }
                else
                {
                    if (token != null)
                    {
                        result = this.a<SqlNode>(Devart.Data.Internal.Parser.f.Create, new object[]
                        {
                            SqlNodeType.Parameter,
                            token.Text
                        });
                    }
                }
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
        return result;
    }

    /// <summary>
    /// Parses a name of one or two parts: token 34 (or 35, quoted), and optionally token 71 followed by a second
    /// such token. For example, an input of the form "a.b" yields a g object holding two parts, added
    /// in order.
    /// </summary>
    public Devart.Data.Internal.Parser.StringStack ParseQualifiedName()
    {
        // Returns null on any early return, on a caught error, or when `cnv` is nonzero. Only the
        // success path with `cnv` zero allocates the `StringStack`.
        Devart.Data.Internal.Parser.StringStack result = null;
        IToken t = null;
        IToken t2 = null;
        try
        {
            // The first part's token is fetched before it is matched, so its text is still
            // available after the match.
            t = this.cpa.bg4(1);
            // The expected type is chosen from the lookahead: 35 when the next token is 35,
            // otherwise 34. This lets either kind stand as a part.
            base.bof(this.cpa, this.cpa.LA(1) == 35 ? 35 : 34, DfaStateCkm);
            if (base.h)
            {
                return result;
            }
            int num = 2;
            int num2 = this.cpa.LA(1);
            this.a(-1, (base.cnl ? null : new int[]
            {
                71
            }), true);
            // Only token 71 after the first part starts a second part; there is no loop, so at
            // most two parts are read.
            if (num2 == 71)
            {
                num = 1;
            }
            else
            {
                // With no 71 following and `cnj` zero, `a(-1, true)` is called and the name ends
                // after one part.
                if (base.cnj == 0)
                {
                    this.a(-1, true);
                }
            }
            int num3 = num;
            if (num3 == 1)
            {
                base.bof(this.cpa, 71, DfaStateCkn);
                if (base.h)
                {
                    return result;
                }
                // The second part's token is fetched only after 71 has matched, so `t2` stays null
                // for a one-part name.
                t2 = this.cpa.bg4(1);
                base.bof(this.cpa, this.cpa.LA(1) == 35 ? 35 : 34, DfaStateCko);
                if (base.h)
                {
                    return result;
                }
            }
            if (base.cnv == 0)
            {
                // Parts are added only when their tokens were captured, so a one-part name yields
                // a single entry.
                result = new Devart.Data.Internal.Parser.StringStack();
                if (t != null)
                {
                    result.Add(t.Text);
                }
                if (t2 != null)
                {
                    result.Add(t2.Text);
                }
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
        return result;
    }

    /// <summary>
    /// Matches token 71 and then calls `ParseNameChain`. Because `ParseNameChain` calls back here
    /// when another 71 follows, the two methods together consume a name, then any run of
    /// 71-and-name pairs.
    /// </summary>
    public void ParseMemberAccess()
    {
        try
        {
            // If token 71 cannot be matched and `h` is set, the method returns before any name is
            // parsed.
            base.bof(this.cpa, 71, DfaStateCkp);
            if (base.h)
            {
                return;
            }
            ((BaseRecognizer)this).a(DfaStateCkq);
            this.ParseNameChain();
            this.a(-1, DfaStateCkq);
            base.cnx--;
            if (base.h)
            {
                return;
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
    }

    /// <summary>
    /// Matches token 34, then asks `Helper.a(cpa)` whether an alias clause follows. Only the result
    /// 1 leads into `ParseAliasClause`; any other value ends the rule after the single token.
    /// </summary>
    public void ParseIdentifierSuffix()
    {
        try
        {
            base.bof(this.cpa, 34, DfaStateCkr);
            if (base.h)
            {
                return;
            }
            int num = 2;
            // The starting value 2 is replaced by the helper's answer before it is tested.
            num = this.Helper.a(this.cpa);
            if (num == 1)
            {
                ((BaseRecognizer)this).a(AliasTokenSet);
                this.ParseAliasClause();
                this.a(-1, AliasTokenSet);
                base.cnx--;
                if (base.h)
                {
                    return;
                }
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
    }

    /// <summary>
    /// Parses one identifier with an optional alias through `ParseIdentifierSuffix`. If token 71
    /// follows, it continues through `ParseMemberAccess`, which comes back here for the next
    /// segment; each extra segment adds one level to the call depth.
    /// </summary>
    public void ParseNameChain()
    {
        try
        {
            ((BaseRecognizer)this).a(DfaStateCkt);
            this.ParseIdentifierSuffix();
            this.a(-1, DfaStateCkt);
            base.cnx--;
            if (base.h)
            {
                return;
            }
            int num = 2;
            int num2 = this.cpa.LA(1);
            this.a(-1, (base.cnl ? null : new int[]
            {
                71
            }), true);
            // Token 71 is the only token that continues the chain.
            if (num2 == 71)
            {
                num = 1;
            }
            else
            {
                // With no 71 and `cnj` zero, `a(-1, true)` is called and the chain ends here.
                if (base.cnj == 0)
                {
                    this.a(-1, true);
                }
            }
            int num3 = num;
            if (num3 == 1)
            {
                ((BaseRecognizer)this).a(DfaStateCku);
                this.ParseMemberAccess();
                this.a(-1, DfaStateCku);
                base.cnx--;
                if (base.h)
                {
                    return;
                }
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
    }

    /// <summary>
    /// Like `ParseNameChain`, but it starts by matching token 71, and it recurses into itself
    /// instead of going through `ParseMemberAccess`. For example, the sequence 71 34 71 34 produces
    /// two nested calls, each matching one 71 and one identifier.
    /// </summary>
    public void ParseNameChainTail()
    {
        try
        {
            base.bof(this.cpa, 71, DfaStateCkv);
            if (base.h)
            {
                return;
            }
            ((BaseRecognizer)this).a(DfaStateCkw);
            this.ParseIdentifierSuffix();
            this.a(-1, DfaStateCkw);
            base.cnx--;
            if (base.h)
            {
                return;
            }
            int num = 2;
            int num2 = this.cpa.LA(1);
            this.a(-1, (base.cnl ? null : new int[]
            {
                71
            }), true);
            // Another 71 after the identifier triggers the recursive call. Any other token ends
            // the tail, and `a(-1, true)` is called first when `cnj` is zero.
            if (num2 == 71)
            {
                num = 1;
            }
            else
            {
                if (base.cnj == 0)
                {
                    this.a(-1, true);
                }
            }
            int num3 = num;
            if (num3 == 1)
            {
                ((BaseRecognizer)this).a(DfaStateCkx);
                this.ParseNameChainTail();
                this.a(-1, DfaStateCkx);
                base.cnx--;
                if (base.h)
                {
                    return;
                }
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
    }

    /// <summary>
    /// Matches token 68, optionally runs `bi()`, then requires token 69. For example, 68 directly
    /// followed by 69 skips `bi()` and matches 69 at once.
    /// </summary>
    public void ParseAliasClause()
    {
        try
        {
            base.bof(this.cpa, 68, AliasKeywordSet);
            if (base.h)
            {
                return;
            }
            int num = 2;
            int num2 = this.cpa.LA(1);
            // This list holds the 34 tokens that may follow 68, including 68 itself and 34.
            this.a(-1, (base.cnl ? null : new int[]
            {
                6,
                12,
                14,
                15,
                16,
                17,
                27,
                30,
                33,
                34,
                41,
                42,
                43,
                44,
                62,
                66,
                67,
                68,
                70,
                75,
                80,
                81,
                82,
                83,
                84,
                85,
                86,
                87,
                88,
                89,
                90,
                91,
                92,
                171
            }), true);
            // Tokens 6, 12, 14 through 17, 27, 30 and 33 select the optional part without further
            // tests.
            switch (num2)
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
                    num = 1;
                    break;
                default:
                    // For other tokens, the lookahead is compared with the value from `a(1, …)`,
                    // and also tested against 41 to 44, 62, 66 to 68, 70, 75, 80 to 92 and 171.
                    // Token 34 is in the list above but not in any of these explicit checks.
                    if (num2 == this.a(1, new int[]
                    {
                        6,
                        12,
                        14,
                        15,
                        16,
                        17,
                        27,
                        30,
                        33,
                        41,
                        42,
                        43,
                        44,
                        62,
                        66,
                        67,
                        68,
                        70,
                        75,
                        80,
                        81,
                        82,
                        83,
                        84,
                        85,
                        86,
                        87,
                        88,
                        89,
                        90,
                        91,
                        92,
                        171
                    }) || (num2 >= 41 && num2 <= 44) || num2 == 62 || (num2 >= 66 && num2 <= 68) || num2 == 70 || num2 == 75 || (num2 >= 80 && num2 <= 92) || num2 == 171)
                    {
                        num = 1;
                    }
                    else if (base.cnj == 0)
                    {
                        // When no test selects the optional part and `cnj` is zero, `a(-1, true)`
                        // is called and `bi()` is skipped.
                        this.a(-1, true);
                    }
                    break;
            }
            switch (num)
            {
                case 1:
                    ((BaseRecognizer)this).a(DfaStateCkz);
                    this.bi();
                    this.a(-1, DfaStateCkz);
                    base.cnx--;
                    if (base.h)
                    {
                        return;
                    }
                    break;
            }
            // Token 69 is required on both paths, whether or not `bi()` ran.
            base.bof(this.cpa, 69, AliasClosingSet);
            if (base.h)
            {
                return;
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
    }

    /// <summary>
    /// Returns the literal's text, taken from `d(-1)` after the chosen branch and only when `cnv`
    /// is zero. Tokens 6, 15 and 17 go to `ParseNullLiteral`, 12 and 14 to `ParseBooleanLiteral2`,
    /// 66 and 67 to `ParseBooleanLiteral`, and 16 and 62 are matched directly.
    /// </summary>
    public string ParseLiteral()
    {
        string result = null;
        try
        {
            // The starting value 5 is overwritten in every case that reaches the second switch.
            int num = 5;
            this.a(-1, (base.cnl ? null : new int[]
            {
                6,
                12,
                14,
                15,
                16,
                17,
                62,
                66,
                67
            }), true);
            switch (this.cpa.LA(1))
            {
                case 6:
                case 15:
                case 17:
                {
                    num = 1;
                    break;
                }
                case 12:
                case 14:
                {
                    num = 2;
                    break;
                }
                case 16:
                {
                    num = 4;
                    break;
                }
                case 66:
                case 67:
                {
                    num = 3;
                    break;
                }
                case 62:
                {
                    num = 5;
                    break;
                }
                default:
                {
                    // An unmatched token raises decision 40 and returns null.
                    NoViableAltError ex = new NoViableAltError("", 40, 0, this.cpa);
                    this.a(-1, false);
                    this.a(ex);
                    return result;
                }
            }
            switch (num)
            {
                case 1:
                {
                    ((BaseRecognizer)this).a(DfaStateClb);
                    this.ParseNullLiteral();
                    this.a(-1, DfaStateClb);
                    base.cnx--;
                    if (base.h)
                    {
                        return result;
                    }
                    break;
                }
                case 2:
                {
                    ((BaseRecognizer)this).a(DfaStateClc);
                    this.ParseBooleanLiteral2();
                    this.a(-1, DfaStateClc);
                    base.cnx--;
                    if (base.h)
                    {
                        return result;
                    }
                    break;
                }
                case 3:
                {
                    ((BaseRecognizer)this).a(DfaStateCld);
                    this.ParseBooleanLiteral();
                    this.a(-1, DfaStateCld);
                    base.cnx--;
                    if (base.h)
                    {
                        return result;
                    }
                    break;
                }
                case 4:
                {
                    // Token 16 is matched on its own, with no sub-rule and no call to `cnx--`.
                    base.bof(this.cpa, 16, DfaStateCle);
                    if (base.h)
                    {
                        return result;
                    }
                    break;
                }
                case 5:
                {
                    base.bof(this.cpa, 62, DfaStateClf);
                    if (base.h)
                    {
                        return result;
                    }
                    break;
                }
            }
            if (base.cnv == 0)
            {
                // This runs after every successful branch. For example, with token 66,
                // `ParseBooleanLiteral` runs first and the text is read afterwards.
                result = this.d(-1);
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
        return result;
    }

    /// <summary>
    /// Accepts any one of tokens 6, 15 and 17 in a single step and builds no node. Any other token
    /// leads to a `MismatchedSetError` created with a null set, which is passed to `a`.
    /// </summary>
    public void ParseNullLiteral()
    {
        try
        {
            if (this.cpa.LA(1) == 6 || this.cpa.LA(1) == 15 || this.cpa.LA(1) == 17)
            {
                // A `TokenBitSet` built from an empty `ulong` array is passed here.
                this.a(1, new TokenBitSet(new ulong[0]));
                this.f2();
                // `g` and `h` are cleared after the step, so a caller's `h` check after this rule
                // does not return early.
                base.g = false;
                base.h = false;
            }
            else
            {
                MismatchedSetError ex = new MismatchedSetError(null, this.cpa);
                this.a(ex);
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
    }

    /// <summary>
    /// Accepts 6, 15 or 17 through `ParseNullLiteral`, or matches token 30 directly; nothing is
    /// returned. Any other token raises decision 41.
    /// </summary>
    public void ParseSimpleLiteralOrMarker()
    {
        try
        {
            int num = 2;
            int num2 = this.cpa.LA(1);
            this.a(-1, (base.cnl ? null : new int[]
            {
                6,
                15,
                17,
                30
            }), true);
            // The token is first tested against 6, 15 and 17, and only then against 30.
            switch (num2)
            {
                case 6:
                case 15:
                case 17:
                    num = 1;
                    break;
                default:
                    if (num2 == 30)
                    {
                        num = 2;
                    }
                    else
                    {
                        NoViableAltError ex = new NoViableAltError("", 41, 0, this.cpa);
                        this.a(-1, false);
                        this.a(ex);
                        return;
                    }
                    break;
            }
            switch (num)
            {
                case 1:
                    ((BaseRecognizer)this).a(DfaStateClh);
                    this.ParseNullLiteral();
                    this.a(-1, DfaStateClh);
                    base.cnx--;
                    if (base.h)
                    {
                        return;
                    }
                    break;
                case 2:
                    base.bof(this.cpa, 30, DfaStateCli);
                    if (base.h)
                    {
                        return;
                    }
                    break;
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
    }

    /// <summary>
    /// Same shape as `ParseNullLiteral`, but for tokens 12 and 14: one step, then `g` and `h` are
    /// cleared, and a `MismatchedSetError` is raised for any other token.
    /// </summary>
    public void ParseBooleanLiteral2()
    {
        try
        {
            if (this.cpa.LA(1) == 12 || this.cpa.LA(1) == 14)
            {
                this.a(1, new TokenBitSet(new ulong[0]));
                this.f2();
                base.g = false;
                base.h = false;
            }
            else
            {
                MismatchedSetError ex = new MismatchedSetError(null, this.cpa);
                this.a(ex);
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
    }

    /// <summary>
    /// Accepts 12 or 14 through `ParseBooleanLiteral2`, or matches token 30 directly. Any other
    /// token raises decision 42 and returns.
    /// </summary>
    public void ParseLiteralOrMarker()
    {
        try
        {
            int num = 2;
            int num2 = this.cpa.LA(1);
            this.a(-1, (base.cnl ? null : new int[]
            {
                12,
                14,
                30
            }), true);
            if (num2 == 12 || num2 == 14)
            {
                num = 1;
            }
            else
            {
                if (num2 == 30)
                {
                    num = 2;
                }
                else
                {
                    NoViableAltError ex = new NoViableAltError("", 42, 0, this.cpa);
                    this.a(-1, false);
                    this.a(ex);
                    return;
                }
            }
            switch (num)
            {
                case 1:
                    ((BaseRecognizer)this).a(DfaStateClk);
                    this.ParseBooleanLiteral2();
                    this.a(-1, DfaStateClk);
                    base.cnx--;
                    if (base.h)
                    {
                        return;
                    }
                    break;
                case 2:
                    base.bof(this.cpa, 30, DfaStateCll);
                    if (base.h)
                    {
                        return;
                    }
                    break;
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
    }

    /// <summary>
    /// Returns true when token 73 is matched, and false when 74 is matched. It also returns false
    /// on no viable alternative (decision 43), on a caught error, or when `cnv` is nonzero.
    /// </summary>
    public bool ParseOptionalFlag()
    {
        bool result = false;
        IToken token = null;
        try
        {
            int num = 2;
            int num2 = this.cpa.LA(1);
            this.a(-1, (base.cnl ? null : new int[]
            {
                73,
                74
            }), true);
            if (num2 == 73)
            {
                num = 1;
            }
            else
            {
                if (num2 == 74)
                {
                    num = 2;
                }
                else
                {
                    NoViableAltError ex = new NoViableAltError("", 43, 0, this.cpa);
                    this.a(-1, false);
                    this.a(ex);
                    return result;
                }
            }
            switch (num)
            {
                case 1:
                    // Only the 73 branch captures a token. The 74 branch leaves `token` null, and
                    // that null is what produces false.
                    token = this.cpa.bg4(1);
                    base.bof(this.cpa, 73, DfaStateClm);
                    if (base.h)
                    {
                        return result;
                    }
                    break;
                case 2:
                    base.bof(this.cpa, 74, DfaStateCln);
                    if (base.h)
                    {
                        return result;
                    }
                    break;
            }
            if (base.cnv == 0)
            {
                // For example, lookahead 74 leaves `token` null and gives false, while 73 gives
                // true. If `cnv` is nonzero, `result` keeps its initial false either way.
                result = (token != null);
            }
        }
        catch (RecognitionError error)
        {
            base.bid(error);
            ((BaseRecognizer)this).a(this.cpa, error);
        }
        finally
        {
            if (base.cnv == 0 && base.cnj == 0)
            {
                base.cnk.cqj(base.cnv);
            }
        }
        return result;
    }
}
