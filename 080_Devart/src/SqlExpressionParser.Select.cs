internal partial class SqlExpressionParser : Devart.Data.Internal.Parser.SqlParserBase
{
    /// <summary>
    /// Chooses between two forms of a select item using up to three tokens of lookahead. Alt 1 goes
    /// to ParseColumnList. Alt 2 parses an expression with ParseExpression2 and then an optional
    /// alias. Both paths end in one CreateClause node of type SelectClause, built from the parsed
    /// node x and the alias a. If the decision finds no viable alternative, or a sub-rule sets
    /// failed, the method returns r while it is still default.
    /// </summary>
    public Devart.Data.Expressions.SqlNode ParseSelectStatement2()
    {
        Devart.Data.Expressions.SqlNode r = default;
        Devart.Data.Expressions.SqlNode x = default;
        string a = default;
        try
        {
            // alt2 starts at 2, so only the paths that need the column list overwrite it with 1;
            // every other path either sets 2 explicitly or leaves the method early.
            int alt2 = 2;
            // The candidate-token array is allocated only when skipExpectedTokens is false;
            // otherwise null is passed. The same guard is used for every ExpectTokens call in this
            // file.
            ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 48, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
            // Token 34 is passed in its own array, apart from the other first tokens. It is also
            // the only first token that needs more lookahead in the branches below.
            int la1 = LookAhead(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 48, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, new int[] { 34 });
            // A leading 48 commits to the column list at once, without looking further.
            if (la1 == 48)
            {
                alt2 = 1;
            }
            else if (la1 == 34)
            {
                // With 34 first, the second token decides: 71 still needs a third token, while any
                // token in the long set below commits to the expression form.
                int la2 = input.LA(2);
                ExpectTokens(1, skipExpectedTokens ? null : new int[] { 6, 10, 15, 17, 34, 42, 43, 46, 47, 48, 49, 50, 51, 68, 69, 71, 93, 95, 100, 102, 148, 149, 150, 151, 152, 168, 198, 199, 202, 203, 205, 219, 255 }, true);
                // Worked example: the tokens 34, 71, 48 reach the la3 == 48 test and pick alt 1,
                // which is the same 34, 71, 48 sequence that ParseColumnList matches.
                if (la2 == 71)
                {
                    int la3 = input.LA(3);
                    ExpectTokens(2, skipExpectedTokens ? null : new int[] { 34, 48 }, true);
                    // The CompletionToken comparison is tested before the plain 48 test, so when
                    // both hold, alt 2 (the expression) wins.
                    if (la3 == CompletionToken(3, new int[] { 48 }))
                    {
                        alt2 = 2;
                    }
                    else if (la3 == 48)
                    {
                        alt2 = 1;
                    }
                    else
                    {
                        // The error carries decision 121 with state 4. This separates it from the
                        // states 1 and 0 used by the other two no-viable-alternative exits of this
                        // decision.
                        Antlr.Runtime.NoViableAltError nvae = new Antlr.Runtime.NoViableAltError("", 121, 4, input);
                        MarkError(2, false);
                        RaiseError(nvae);
                        return r;
                    }
                }
                else if (la2 == -1 || la2 == 6 || la2 == 10 || la2 == 15 || la2 == 17
                    || la2 == CompletionToken(2, new int[] { -1, 6, 10, 15, 17, 42, 43, 46, 47, 48, 49, 50, 51, 68, 69, 71, 93, 95, 100, 102, 148, 149, 150, 151, 152, 168, 198, 199, 202, 203, 205, 219, 255 })
                    || (la2 >= 42 && la2 <= 43) || (la2 >= 46 && la2 <= 51) || (la2 >= 68 && la2 <= 69)
                    || la2 == 93 || la2 == 95 || la2 == 100 || la2 == 102
                    || (la2 >= 148 && la2 <= 152) || la2 == 168 || (la2 >= 198 && la2 <= 199) || (la2 >= 202 && la2 <= 203)
                    || la2 == 205 || la2 == 219 || la2 == 255)
                {
                    // Any listed second token, -1 included, means the leading 34 begins an
                    // expression. For example, 34 followed by 95 picks alt 2.
                    alt2 = 2;
                }
                else
                {
                    Antlr.Runtime.NoViableAltError nvae = new Antlr.Runtime.NoViableAltError("", 121, 1, input);
                    MarkError(1, false);
                    RaiseError(nvae);
                    return r;
                }
            }
            else if (la1 == 6 || la1 == 12 || (la1 >= 14 && la1 <= 17) || la1 == 27 || la1 == 30 || la1 == 33
                || (la1 >= 41 && la1 <= 43) || la1 == 62 || (la1 >= 66 && la1 <= 68) || la1 == 75
                || (la1 >= 80 && la1 <= 92) || la1 == 171)
            {
                // These first tokens go straight to the expression alternative; only 34 and 48
                // needed special handling above.
                alt2 = 2;
            }
            else
            {
                // State 0 marks that the first token fits neither alternative, so MarkError gets
                // -1 rather than a lookahead depth.
                Antlr.Runtime.NoViableAltError nvae = new Antlr.Runtime.NoViableAltError("", 121, 0, input);
                MarkError(-1, false);
                RaiseError(nvae);
                return r;
            }

            switch (alt2)
            {
                case 1:
                {
                    // Every sub-rule call in this file is wrapped the same way. PushFollow comes
                    // before the call; LeaveRule and a followStackPointer decrement come after;
                    // then a check of failed returns at once.
                    PushFollow(ColumnListRule);
                    x = ParseColumnList();
                    LeaveRule(-1, ColumnListRule);
                    followStackPointer--;
                    // On failure r is still default, so no SelectClause node is created for a
                    // partial column list.
                    if (failed)
                        return r;
                    break;
                }
                case 2:
                {
                    PushFollow(DfaStateK3);
                    x = ParseExpression2();
                    LeaveRule(-1, DfaStateK3);
                    followStackPointer--;
                    if (failed)
                        return r;
                    // The alias is optional: alt1 starts at 2, which means "no alias", and a stays
                    // null unless the branch below runs.
                    int alt1 = 2;
                    int la = input.LA(1);
                    ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 6, 15, 17, 34, 100 }, true);
                    // An alias is parsed only when the next token is 6, 15, 17 or 100, or matches
                    // the CompletionToken comparison. For any other token the alias is skipped;
                    // MarkError is called only when errorRecovery is zero.
                    if (la == 6 || la == 15 || la == 17 || la == CompletionToken(1, new int[] { 6, 15, 17, 100 }) || la == 100)
                    {
                        alt1 = 1;
                    }
                    else
                    {
                        if ((int)errorRecovery == 0)
                            MarkError(-1, true);
                    }

                    if (alt1 == 1)
                    {
                        PushFollow(AliasRule);
                        a = ParseOptionalAlias();
                        LeaveRule(-1, AliasRule);
                        followStackPointer--;
                        if (failed)
                            return r;
                    }

                    break;
                }
            }

            // The node is built only when backtracking is zero. During a speculative pass r stays
            // default and no tree is produced.
            if (backtracking == 0)
            {
                // In the column-list path a is never assigned, so the clause receives a null
                // alias.
                r = CreateNode<Devart.Data.Expressions.SqlNode>(Devart.Data.Internal.Parser.ParserAction.CreateClause, new object[] { Devart.Data.Internal.Parser.StmtClauseType.SelectClause, x, a });
            }
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            // A recognition error is reported and the input recovered inside this rule. The caller
            // then gets r as it stood, which is default unless the node was already made.
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            // The finally block runs on every exit, including the early returns on failed. Even
            // so, the memo is stored only outside backtracking and error recovery.
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }

        return r;
    }

    /// <summary>
    /// Matches token 198 and then hands the rest to ParseWhereSearchCondition. This rule builds no
    /// node and applies no action itself.
    /// </summary>
    public void ParseWhereClause()
    {
        try
        {
            // Match reports a mismatch through the failed flag, so each Match in this file is
            // followed by an immediate return when it is set.
            Match(input, 198, DfaStateK5);
            if (failed)
                return;
            PushFollow(DfaStateK6);
            ParseWhereSearchCondition();
            LeaveRule(-1, DfaStateK6);
            followStackPointer--;
            if (failed)
                return;
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }
    }

    /// <summary>
    /// Parses an optional qualifier, which is token 34 followed by 71, and then a mandatory 48. It
    /// returns a Column node whose name parts come from a StringStack.
    /// </summary>
    public Devart.Data.Expressions.SqlNode ParseColumnList()
    {
        Devart.Data.Expressions.SqlNode r = default;
        Antlr.Runtime.IToken a = default;
        try
        {
            // alt4 defaults to 2, which skips the qualifier and goes straight to matching 48.
            int alt4 = 2;
            int la = input.LA(1);
            ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 34 }, true);
            // The qualifier branch is chosen only when la equals the CompletionToken result for an
            // empty candidate set; otherwise MarkError runs unless errorRecovery is already set.
            if (la == CompletionToken(1, new int[0]))
            {
                alt4 = 1;
            }
            else
            {
                if ((int)errorRecovery == 0)
                    MarkError(-1, true);
            }

            if (alt4 == 1)
            {
                // The token is captured before it is matched so its text can be read afterwards.
                // When the branch is skipped, a stays null and the column has no owner part.
                a = input.LT(1);
                Match(input, 34, DfaStateK7);
                if (failed)
                    return r;
                Match(input, 71, DfaStateK8);
                if (failed)
                    return r;
            }

            Match(input, 48, DfaStateK9);
            if (failed)
                return r;
            if (backtracking == 0)
            {
                // With a qualifier the column name is the qualifier text followed by "*", and
                // without one it is just "*"; the StringStack keeps the qualifier apart as the column's owner.
                var o = new Devart.Data.Internal.Parser.StringStack();
                if (a != null)
                {
                    o.Add(a.Text);
                }

                o.Add("*");
                // Worked example: a qualifier t yields the stack t then "*", while no qualifier
                // yields only "*". In both cases the node type is Column.
                r = CreateNode<Devart.Data.Expressions.SqlNode>(Devart.Data.Internal.Parser.ParserAction.CreateNode, new object[] { Devart.Data.Expressions.SqlNodeType.Column, o });
            }
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }

        return r;
    }

    /// <summary>
    /// Reads a set operator, turns it into a SqlUnionType, and adds a UnionClause carrying a new
    /// SqlUnion through ApplyAction. It then parses the following item with ParseFromItem. The
    /// clause is added before ParseFromItem runs, so a failure in that item leaves the union clause
    /// already applied.
    /// </summary>
    public void ParseUnionClause2()
    {
        string unionType = default;
        try
        {
            PushFollow(DfaStateLa);
            unionType = ParseSetOperator();
            LeaveRule(-1, DfaStateLa);
            followStackPointer--;
            if (failed)
                return;
            if (backtracking == 0)
            {
                var type = Devart.Data.Expressions.SqlUnionType.Union;
                // Mapping of the string from ParseSetOperator: "unionall" gives UnionAll, "except"
                // gives Except, and "intersect" gives Intersect. Any other value, "union" or null
                // included, leaves Union.
                if (unionType == "unionall")
                    type = Devart.Data.Expressions.SqlUnionType.UnionAll;
                else if (unionType == "except")
                    type = Devart.Data.Expressions.SqlUnionType.Except;
                else if (unionType == "intersect")
                    type = Devart.Data.Expressions.SqlUnionType.Intersect;
                var union = new Devart.Data.Expressions.SqlUnion();
                union.UnionType = type;
                // This runs only outside backtracking. Speculative parses therefore never add
                // union clauses.
                ApplyAction(Devart.Data.Internal.Parser.ParserAction.AddClause, new object[] { Devart.Data.Internal.Parser.StmtClauseType.UnionClause, union });
            }

            PushFollow(DfaStateLb);
            ParseFromItem();
            LeaveRule(-1, DfaStateLb);
            followStackPointer--;
            if (failed)
                return;
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }
    }

    /// <summary>
    /// Accepts one of tokens 148, 149 or 150. Token 148 may be followed by 57, matched as
    /// AllKeyword. The result is the operator token's text lowercased, or "unionall" when 57 was
    /// matched. ParseUnionClause2 compares this string with fixed lowercase words.
    /// </summary>
    public string ParseSetOperator()
    {
        string r = default;
        Antlr.Runtime.IToken union = default;
        bool b = default;
        try
        {
            // The switch on LA(1) below always reassigns alt6 or returns, so its initial value 3
            // is never used as chosen.
            int alt6 = 3;
            ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 148, 149, 150 }, true);
            switch (input.LA(1))
            {
                case 148:
                {
                    alt6 = 1;
                    break;
                }
                case 149:
                {
                    alt6 = 2;
                    break;
                }
                case 150:
                {
                    alt6 = 3;
                    break;
                }
                default:
                {
                    // Decision 124 has one state, 0, since only the first token is looked at.
                    Antlr.Runtime.NoViableAltError nvae = new Antlr.Runtime.NoViableAltError("", 124, 0, input);
                    MarkError(-1, false);
                    RaiseError(nvae);
                    return r;
                }
            }

            switch (alt6)
            {
                case 1:
                {
                    // Each branch captures the operator token before matching it, so the text can
                    // be read once the match succeeds.
                    union = input.LT(1);
                    Match(input, 148, DfaStateLc);
                    if (failed)
                        return r;
                    int alt5 = 2;
                    int la = input.LA(1);
                    ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 57 }, true);
                    // A 57 after 148 is optional; without it, b stays false and the plain token
                    // text is returned.
                    if (la == 57)
                    {
                        alt5 = 1;
                    }
                    else
                    {
                        if ((int)errorRecovery == 0)
                            MarkError(-1, true);
                    }

                    if (alt5 == 1)
                    {
                        Match(input, 57, AllKeyword);
                        if (failed)
                            return r;
                        // b is set only outside backtracking, just like the result string that
                        // depends on it.
                        if (backtracking == 0)
                            b = true;
                    }

                    break;
                }
                case 2:
                {
                    union = input.LT(1);
                    Match(input, 149, DfaStateLe);
                    if (failed)
                        return r;
                    break;
                }
                case 3:
                {
                    union = input.LT(1);
                    Match(input, 150, DfaStateLf);
                    if (failed)
                        return r;
                    break;
                }
            }

            if (backtracking == 0)
            {
                var tn = union as Devart.Data.Internal.Parser.SqlToken;
                // Lowercasing uses the invariant culture, so the result does not depend on the
                // current culture. For example, text "INTERSECT" becomes "intersect", which
                // ParseUnionClause2 maps to Intersect.
                r = tn.Text.ToLowerInvariant();
                // When the optional 57 was matched, "unionall" replaces the text whatever the
                // operator token said, and ParseUnionClause2 maps it to UnionAll.
                if (b)
                    r = "unionall";
            }
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }

        return r;
    }

    /// <summary>
    /// Matches token 151 and then either a qualified name or a single token 30. Nothing is returned
    /// or applied here.
    /// </summary>
    public void ParseOrderByClause2()
    {
        try
        {
            Match(input, 151, DfaStateLg);
            if (failed)
                return;
            int alt7 = 2;
            int la = input.LA(1);
            ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 30, 34 }, true);
            // The CompletionToken test comes first, so when la is 30 and that comparison also
            // holds, ParseQualifiedName is chosen rather than a bare match of 30.
            if (la == CompletionToken(1, new int[] { 30 }))
            {
                alt7 = 1;
            }
            else if (la == 30)
            {
                alt7 = 2;
            }
            else
            {
                // Decision 125, state 0: the token after 151 fits neither alternative.
                Antlr.Runtime.NoViableAltError nvae = new Antlr.Runtime.NoViableAltError("", 125, 0, input);
                MarkError(-1, false);
                RaiseError(nvae);
                return;
            }

            switch (alt7)
            {
                case 1:
                {
                    PushFollow(DfaStateLh);
                    ParseQualifiedName();
                    LeaveRule(-1, DfaStateLh);
                    followStackPointer--;
                    if (failed)
                        return;
                    break;
                }
                case 2:
                {
                    Match(input, 30, DfaStateLi);
                    if (failed)
                        return;
                    break;
                }
            }
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }
    }

    /// <summary>
    /// Matches token 152 and then delegates the table part to ParseFromClause2.
    /// </summary>
    public void ParseFromClauseKeyword()
    {
        try
        {
            Match(input, 152, DfaStateLj);
            if (failed)
                return;
            PushFollow(DfaStateLk);
            ParseFromClause2();
            LeaveRule(-1, DfaStateLk);
            followStackPointer--;
            if (failed)
                return;
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }
    }

    /// <summary>
    /// Applies BeginScope and parses one table reference with ParseTableReference. The result is
    /// added as a FromClause with AddClause. BeginScope runs before the try block, so the scope is
    /// begun even when the table reference fails. This method applies no other scope action.
    /// </summary>
    public void ParseFromClause2()
    {
        Devart.Data.Expressions.SqlNode f = default;
        if (backtracking == 0)
            ApplyAction(Devart.Data.Internal.Parser.ParserAction.BeginScope, new object[0]);
        try
        {
            PushFollow(DfaStateLl);
            f = ParseTableReference();
            LeaveRule(-1, DfaStateLl);
            followStackPointer--;
            if (failed)
                return;
            if (backtracking == 0)
            {
                // This step is reached only when ParseTableReference did not set failed; a
                // recognition error skips it through the catch block.
                ApplyAction(Devart.Data.Internal.Parser.ParserAction.AddClause, new object[] { Devart.Data.Internal.Parser.StmtClauseType.FromClause, f });
            }
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }
    }

    /// <summary>
    /// Matches 68, then 34, then zero or more pairs of 95 and 34, then 69. For example, 68 34 95 34
    /// 69 runs the loop body once. Nothing is returned.
    /// </summary>
    public void ParseIdentifierList()
    {
        try
        {
            Match(input, 68, DfaStateLm);
            if (failed)
                return;
            Match(input, 34, DfaStateLn);
            if (failed)
                return;
            while (true)
            {
                // alt8 is reset on every pass, so one non-95 token ends the loop.
                int alt8 = 2;
                int la = input.LA(1);
                ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 95 }, true);
                if (la == 95)
                {
                    alt8 = 1;
                }
                else
                {
                    // Leaving the loop is normal here. MarkError is still called when
                    // errorRecovery is zero, and then token 69 is required.
                    if ((int)errorRecovery == 0)
                        MarkError(-1, true);
                }

                if (alt8 != 1)
                    break;
                // Each 95 must be followed by 34, so a trailing 95 before 69 makes the following
                // Match fail.
                Match(input, 95, CommaToken2);
                if (failed)
                    return;
                Match(input, 34, DfaStateLp);
                if (failed)
                    return;
            }

            Match(input, 69, CloseParenToken);
            if (failed)
                return;
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }
    }

    /// <summary>
    /// Picks the parenthesized form when the next token is 68, and the joined-table form when the
    /// CompletionToken comparison holds. It returns the chosen sub-rule's node unchanged.
    /// </summary>
    public Devart.Data.Expressions.SqlNode ParseTableSource()
    {
        Devart.Data.Expressions.SqlNode r = default;
        Devart.Data.Expressions.SqlNode x = default;
        try
        {
            int alt9 = 2;
            int la = input.LA(1);
            ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 34, 68 }, true);
            // 68 is tested first, so a 68 always takes the parenthesized form even if the
            // CompletionToken comparison would also hold.
            if (la == 68)
            {
                alt9 = 1;
            }
            else if (la == CompletionToken(1, new int[] { 68 }))
            {
                alt9 = 2;
            }
            else
            {
                // Decision 127, state 0: neither form fits the first token.
                Antlr.Runtime.NoViableAltError nvae = new Antlr.Runtime.NoViableAltError("", 127, 0, input);
                MarkError(-1, false);
                RaiseError(nvae);
                return r;
            }

            switch (alt9)
            {
                case 1:
                {
                    PushFollow(DfaStateLr);
                    x = ParseParenthesizedTable();
                    LeaveRule(-1, DfaStateLr);
                    followStackPointer--;
                    if (failed)
                        return r;
                    break;
                }
                case 2:
                {
                    PushFollow(DfaStateLs);
                    x = ParseJoinedTable();
                    LeaveRule(-1, DfaStateLs);
                    followStackPointer--;
                    if (failed)
                        return r;
                    break;
                }
            }

            // x is copied to r only outside backtracking, so a speculative parse returns default.
            if (backtracking == 0)
                r = x;
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }

        return r;
    }

    /// <summary>
    /// Matches a qualified name, then 68, then an optional argument list, then 69. The argument
    /// list is parsed only when the next token is in the listed set. Token 69 is not in that set,
    /// so name, 68 and 69 give an empty argument list.
    /// </summary>
    public void ParseSubquerySource()
    {
        try
        {
            PushFollow(DfaStateLt);
            ParseQualifiedName();
            LeaveRule(-1, DfaStateLt);
            followStackPointer--;
            if (failed)
                return;
            Match(input, 68, DfaStateLu);
            if (failed)
                return;
            int alt10 = 2;
            int la = input.LA(1);
            ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
            if (la == 6 || la == 12 || (la >= 14 && la <= 17) || la == 27 || la == 30 || la == 33
                || la == CompletionToken(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 })
                || (la >= 41 && la <= 44) || la == 62 || (la >= 66 && la <= 68) || la == 70 || la == 75
                || (la >= 80 && la <= 92) || la == 171)
            {
                alt10 = 1;
            }
            else
            {
                if ((int)errorRecovery == 0)
                    MarkError(-1, true);
            }

            if (alt10 == 1)
            {
                PushFollow(DfaStateLv);
                ParseArgumentList();
                LeaveRule(-1, DfaStateLv);
                followStackPointer--;
                if (failed)
                    return;
            }

            Match(input, 69, CloseParenGroupToken);
            if (failed)
                return;
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }
    }

    /// <summary>
    /// Parses a table name, then three optional parts in a fixed order: an alias, a column
    /// definition introduced by 169, and a select item. Only the name and the alias b are passed to
    /// the FromClause node; the results of the other two parts are not captured.
    /// </summary>
    public Devart.Data.Expressions.SqlNode ParseJoinedTable()
    {
        Devart.Data.Expressions.SqlNode r = default;
        string name = default;
        string b = default;
        try
        {
            PushFollow(DfaStateLx);
            name = ParseTableName();
            LeaveRule(-1, DfaStateLx);
            followStackPointer--;
            if (failed)
                return r;
            int alt11 = 2;
            int la = input.LA(1);
            ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 34, 100 }, true);
            // An alias is taken on token 100 or on the CompletionToken comparison; otherwise b
            // stays null.
            if (la == CompletionToken(1, new int[] { 100 }) || la == 100)
            {
                alt11 = 1;
            }
            else
            {
                if ((int)errorRecovery == 0)
                    MarkError(-1, true);
            }

            if (alt11 == 1)
            {
                PushFollow(DfaStateLy);
                b = ParseTableAlias();
                LeaveRule(-1, DfaStateLy);
                followStackPointer--;
                if (failed)
                    return r;
            }

            int alt12 = 2;
            la = input.LA(1);
            ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 169 }, true);
            if (la == 169)
            {
                alt12 = 1;
            }
            else
            {
                if ((int)errorRecovery == 0)
                    MarkError(-1, true);
            }

            if (alt12 == 1)
            {
                PushFollow(DfaStateLz);
                ParseColumnDefinition();
                LeaveRule(-1, DfaStateLz);
                followStackPointer--;
                if (failed)
                    return r;
            }

            int alt13 = 2;
            la = input.LA(1);
            ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 68, 174, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197 }, true);
            // For example, token 185 lies inside the range 180 to 197, so it starts the select
            // item; so do 68 and 174.
            if (la == 68 || la == 174 || (la >= 180 && la <= 197))
            {
                alt13 = 1;
            }
            else
            {
                if ((int)errorRecovery == 0)
                    MarkError(-1, true);
            }

            if (alt13 == 1)
            {
                PushFollow(DfaStateL0);
                ParseSelectItem();
                LeaveRule(-1, DfaStateL0);
                followStackPointer--;
                if (failed)
                    return r;
            }

            if (backtracking == 0)
            {
                // b may be null here when no alias was parsed.
                r = CreateNode<Devart.Data.Expressions.SqlNode>(Devart.Data.Internal.Parser.ParserAction.CreateClause, new object[] { Devart.Data.Internal.Parser.StmtClauseType.FromClause, name, b });
            }
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }

        return r;
    }

    /// <summary>
    /// After 68, token 146 leads to ParseAliasedTable, while 68 or the CompletionToken comparison
    /// leads to a table reference followed by 69. Either result is wrapped by CreateParenthesized.
    /// The aliased branch matches no 69 here, because ParseAliasedTable matches its own 69 after
    /// the select statement.
    /// </summary>
    public Devart.Data.Expressions.SqlNode ParseParenthesizedTable()
    {
        Devart.Data.Expressions.SqlNode r = default;
        Devart.Data.Expressions.SqlNode x = default;
        try
        {
            Match(input, 68, DfaStateL1);
            if (failed)
                return r;
            int alt19 = 2;
            int la = input.LA(1);
            ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 34, 68, 146 }, true);
            if (la == 146)
            {
                alt19 = 1;
            }
            else if (la == CompletionToken(1, new int[] { 68, 146 }) || la == 68)
            {
                alt19 = 2;
            }
            else
            {
                // Decision 132, state 0: the token after the opening 68 starts neither branch.
                Antlr.Runtime.NoViableAltError nvae = new Antlr.Runtime.NoViableAltError("", 132, 0, input);
                MarkError(-1, false);
                RaiseError(nvae);
                return r;
            }

            switch (alt19)
            {
                case 1:
                {
                    PushFollow(AliasedTableRule);
                    x = ParseAliasedTable();
                    LeaveRule(-1, AliasedTableRule);
                    followStackPointer--;
                    if (failed)
                        return r;
                    break;
                }
                case 2:
                {
                    PushFollow(DfaStateL3);
                    x = ParseTableReference();
                    LeaveRule(-1, DfaStateL3);
                    followStackPointer--;
                    if (failed)
                        return r;
                    Match(input, 69, CloseParenSourceToken);
                    if (failed)
                        return r;
                    break;
                }
            }

            if (backtracking == 0)
            {
                r = CreateNode<Devart.Data.Expressions.SqlNode>(Devart.Data.Internal.Parser.ParserAction.CreateParenthesized, new object[] { x });
            }
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }

        return r;
    }

    /// <summary>
    /// Matches 153, an expression pair list, 69, a table alias and an identifier list, in that
    /// order. The alias string is discarded and no node or action is produced.
    /// </summary>
    public void ParseJoinClause()
    {
        try
        {
            Match(input, 153, DfaStateL5);
            if (failed)
                return;
            PushFollow(DfaStateL6);
            ParseExpressionPairList();
            LeaveRule(-1, DfaStateL6);
            followStackPointer--;
            if (failed)
                return;
            Match(input, 69, DfaStateL7);
            if (failed)
                return;
            PushFollow(DfaStateL8);
            ParseTableAlias();
            LeaveRule(-1, DfaStateL8);
            followStackPointer--;
            if (failed)
                return;
            PushFollow(DfaStateL9);
            ParseIdentifierList();
            LeaveRule(-1, DfaStateL9);
            followStackPointer--;
            if (failed)
                return;
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }
    }

    /// <summary>
    /// Parses exactly two expression pairs separated by 95; there is no loop, so a third pair is
    /// not accepted here.
    /// </summary>
    public void ParseExpressionPairList()
    {
        try
        {
            PushFollow(DfaStateMa);
            ParseExpressionPair();
            LeaveRule(-1, DfaStateMa);
            followStackPointer--;
            if (failed)
                return;
            Match(input, 95, DfaStateMb);
            if (failed)
                return;
            PushFollow(DfaStateMc);
            ParseExpressionPair();
            LeaveRule(-1, DfaStateMc);
            followStackPointer--;
            if (failed)
                return;
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }
    }

    /// <summary>
    /// Matches 68, an expression, 95, a second expression, then 69. Both expression results are
    /// discarded.
    /// </summary>
    public void ParseExpressionPair()
    {
        try
        {
            Match(input, 68, DfaStateMd);
            if (failed)
                return;
            PushFollow(DfaStateMe);
            ParseExpression2();
            LeaveRule(-1, DfaStateMe);
            followStackPointer--;
            if (failed)
                return;
            Match(input, 95, DfaStateMf);
            if (failed)
                return;
            PushFollow(DfaStateMg);
            ParseExpression2();
            LeaveRule(-1, DfaStateMg);
            followStackPointer--;
            if (failed)
                return;
            Match(input, 69, ClosePairToken);
            if (failed)
                return;
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }
    }

    /// <summary>
    /// Parses a select statement through ParseSelectStatement and requires 69 after it, then an
    /// optional alias. With an alias, the statement is wrapped by CreateAlias; without one, the
    /// statement node is returned as is.
    /// </summary>
    public Devart.Data.Expressions.SqlNode ParseAliasedTable()
    {
        Devart.Data.Expressions.SqlNode r = default;
        Devart.Data.Expressions.SqlNode ts = default;
        string a = default;
        try
        {
            PushFollow(DfaStateMi);
            ts = ParseSelectStatement();
            LeaveRule(-1, DfaStateMi);
            followStackPointer--;
            if (failed)
                return r;
            Match(input, 69, CloseTableToken);
            if (failed)
                return r;
            int alt20 = 2;
            int la = input.LA(1);
            ExpectTokens(-1, skipExpectedTokens ? null : new int[] { 34, 100 }, true);
            // The alias test is the same as in ParseJoinedTable: token 100 or the CompletionToken
            // comparison.
            if (la == CompletionToken(1, new int[] { 100 }) || la == 100)
            {
                alt20 = 1;
            }
            else
            {
                if ((int)errorRecovery == 0)
                    MarkError(-1, true);
            }

            if (alt20 == 1)
            {
                PushFollow(DfaStateMk);
                a = ParseTableAlias();
                LeaveRule(-1, DfaStateMk);
                followStackPointer--;
                if (failed)
                    return r;
            }

            if (backtracking == 0)
            {
                // The null test decides between wrapping and passing through. A skipped alias
                // branch leaves a null, so ts is returned unchanged.
                if ((object)a != null)
                {
                    r = CreateNode<Devart.Data.Expressions.SqlNode>(Devart.Data.Internal.Parser.ParserAction.CreateAlias, new object[] { ts, a });
                }
                else
                {
                    r = ts;
                }
            }
        }
        catch (Antlr.Runtime.RecognitionError e)
        {
            ReportError(e);
            Recover(input, e);
        }
        finally
        {
            if (backtracking == 0 && (int)errorRecovery == 0)
                ruleMemo.Store(backtracking);
        }

        return r;
    }
}
