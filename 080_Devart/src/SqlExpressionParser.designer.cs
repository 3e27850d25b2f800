using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlExpressionParser : SqlParserBase
{
    public string ParseTypeSpec()
    {
        string result = null;
        string lengthText = null;
        string typeName = null;
        try
        {
            try
            {
                int alternative = 2;
                int next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 123, 128, 129, 131, 132, 133, 134 }, true);
                if (next >= 131 && next <= 133)
                {
                    alternative = 1;
                }
                else if (next == 123 || (next >= 128 && next <= 129) || next == 134)
                {
                    alternative = 2;
                }
                else
                {
                    NoViableAltError error = new NoViableAltError("", 97, 0, Input);
                    SkipAlternative(-1, false);
                    ReportParseError(error);
                    return result;
                }
                switch (alternative)
                {
                    case 1:
                        if (Input.LA(1) >= 131 && Input.LA(1) <= 133)
                        {
                            RecordMatchedSet(1, new TokenBitSet(new ulong[] { 2ul, 16ul }));
                            Consume();
                            ErrorRecovery = false;
                            Failed = false;
                        }
                        else
                        {
                            ReportParseError(new MismatchedSetError(null, Input));
                            return result;
                        }
                        if (Backtracking == 0)
                        {
                            typeName = TokenText(-1);
                        }
                        next = Input.LA(1);
                        TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 68 }, true);
                        if (next == 68)
                        {
                            PushFollow(DfaStateJn);
                            lengthText = ParseParenthesizedLengthOrMax();
                            AfterRule(-1, DfaStateJn);
                            FollowDepth--;
                            if (Failed) return result;
                        }
                        else if (CompletionState == 0)
                        {
                            SkipAlternative(-1, true);
                        }
                        break;
                    case 2:
                        PushFollow(DfaStateJo);
                        typeName = ParseBinaryType();
                        AfterRule(-1, DfaStateJo);
                        FollowDepth--;
                        if (Failed) return result;
                        next = Input.LA(1);
                        TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 68 }, true);
                        if (next == 68)
                        {
                            PushFollow(DfaStateJp);
                            lengthText = ParseParenthesizedLength();
                            AfterRule(-1, DfaStateJp);
                            FollowDepth--;
                            if (Failed) return result;
                        }
                        else if (CompletionState == 0)
                        {
                            SkipAlternative(-1, true);
                        }
                        break;
                }
                if (Backtracking == 0)
                {
                    result = string.Concat(typeName, lengthText);
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
        return result;
    }

    public string ParseBinaryType()
    {
        string result = null;
        string typeName = null;
        try
        {
            try
            {
                int alternative = 2;
                int next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 123, 128, 129, 134 }, true);
                if (next == 134)
                {
                    alternative = 1;
                }
                else if (next == 123 || (next >= 128 && next <= 129))
                {
                    alternative = 2;
                }
                else
                {
                    NoViableAltError error = new NoViableAltError("", 99, 0, Input);
                    SkipAlternative(-1, false);
                    ReportParseError(error);
                    return result;
                }
                switch (alternative)
                {
                    case 1:
                        Match(Input, 134, DfaStateJq);
                        if (Failed) return result;
                        if (Backtracking == 0)
                        {
                            typeName = TokenText(-1);
                        }
                        next = Input.LA(1);
                        TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 130 }, true);
                        if (next == 130)
                        {
                            Match(Input, 130, DfaStateJr);
                            if (Failed) return result;
                            if (Backtracking == 0)
                            {
                                typeName = "varbinary";
                            }
                        }
                        else if (CompletionState == 0)
                        {
                            SkipAlternative(-1, true);
                        }
                        break;
                    case 2:
                        PushFollow(DfaStateJs);
                        typeName = ParseCharTypeName();
                        AfterRule(-1, DfaStateJs);
                        FollowDepth--;
                        if (Failed) return result;
                        break;
                }
                if (Backtracking == 0)
                {
                    result = typeName;
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
        return result;
    }

    public string ParseObjectName()
    {
        string result = null;
        string name = null;
        try
        {
            try
            {
                int alternative = 2;
                int next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 135, 136, 137, 138, 139, 140, 143 }, true);
                if (next >= 135 && next <= 140)
                {
                    alternative = 1;
                }
                else if (next == 143)
                {
                    alternative = 2;
                }
                else
                {
                    NoViableAltError error = new NoViableAltError("", 100, 0, Input);
                    SkipAlternative(-1, false);
                    ReportParseError(error);
                    return result;
                }
                switch (alternative)
                {
                    case 1:
                        PushFollow(DfaStateJt);
                        ParseSimpleLiteral();
                        AfterRule(-1, DfaStateJt);
                        FollowDepth--;
                        if (Failed) return result;
                        if (Backtracking == 0)
                        {
                            name = TokenText(-1);
                        }
                        break;
                    case 2:
                        PushFollow(DfaStateJu);
                        name = ParseConvertFunction();
                        AfterRule(-1, DfaStateJu);
                        FollowDepth--;
                        if (Failed) return result;
                        break;
                }
                if (Backtracking == 0)
                {
                    result = name;
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
        return result;
    }

    public void ParseSimpleLiteral()
    {
        try
        {
            try
            {
                if (Input.LA(1) >= 135 && Input.LA(1) <= 140)
                {
                    RecordMatchedSet(1, new TokenBitSet(new ulong[0]));
                    Consume();
                    ErrorRecovery = false;
                    Failed = false;
                }
                else
                {
                    ReportParseError(new MismatchedSetError(null, Input));
                    return;
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
    }

    public string ParseKeywordValue()
    {
        string result = null;
        try
        {
            try
            {
                if (Input.LA(1) >= 141 && Input.LA(1) <= 142)
                {
                    RecordMatchedSet(1, new TokenBitSet(new ulong[0]));
                    Consume();
                    ErrorRecovery = false;
                    Failed = false;
                }
                else
                {
                    ReportParseError(new MismatchedSetError(null, Input));
                    return result;
                }
                if (Backtracking == 0)
                {
                    result = TokenText(-1);
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
        return result;
    }

    public string ParseConvertFunction()
    {
        string result = null;
        IToken typeToken = null;
        IToken modifierToken = null;
        string argument = null;
        try
        {
            try
            {
                typeToken = Input.LT(1);
                Match(Input, 143, DfaStateJx);
                if (Failed) return result;
                int next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 68 }, true);
                if (next == 68)
                {
                    Match(Input, 68, DfaStateJy);
                    if (Failed) return result;
                    next = Input.LA(1);
                    TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 144, 145 }, true);
                    if (next >= 144 && next <= 145)
                    {
                        modifierToken = Input.LT(1);
                        if (Input.LA(1) >= 144 && Input.LA(1) <= 145)
                        {
                            RecordMatchedSet(1, new TokenBitSet(new ulong[] { 17179869184ul }));
                            Consume();
                            ErrorRecovery = false;
                            Failed = false;
                        }
                        else
                        {
                            ReportParseError(new MismatchedSetError(null, Input));
                            return result;
                        }
                    }
                    else if (CompletionState == 0)
                    {
                        SkipAlternative(-1, true);
                    }
                    PushFollow(DfaStateJ0);
                    argument = ParseTypeArgument();
                    AfterRule(-1, DfaStateJ0);
                    FollowDepth--;
                    if (Failed) return result;
                    Match(Input, 69, DfaStateJ1);
                    if (Failed) return result;
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }
                if (Backtracking == 0)
                {
                    if (!string.IsNullOrEmpty(argument))
                    {
                        result = SqlParserBase.JoinText(string.Empty, new object[] { TokenText(typeToken), " (", modifierToken, " ", argument, ")" });
                    }
                    else
                    {
                        result = TokenText(typeToken);
                    }
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
        return result;
    }

    public string ParseQuotedName()
    {
        string result = null;
        string prefix = null;
        try
        {
            try
            {
                bool hasPrefix = false;
                int next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 34 }, true);
                if (next == LookupTokenType(1, new int[0]))
                {
                    int second = Input.LA(2);
                    TrackExpectedTokens(1, SuppressCompletion ? null : new[] { 71 }, true);
                    if (second == 71)
                    {
                        hasPrefix = true;
                    }
                    else if (CompletionState == 0)
                    {
                        SkipAlternative(1, true);
                    }
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }
                if (hasPrefix)
                {
                    PushFollow(DfaStateJ2);
                    prefix = ParseStringPrefix();
                    AfterRule(-1, DfaStateJ2);
                    FollowDepth--;
                    if (Failed) return result;
                }
                Match(Input, 34, DfaStateJ3);
                if (Failed) return result;
                if (Backtracking == 0)
                {
                    result = string.Concat(prefix, TokenText(-1));
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
        return result;
    }

    public void ParseSelectHead()
    {
        bool isDistinct = false;
        try
        {
            try
            {
                Match(Input, 146, DfaStateJ4);
                if (Failed) return;
                int next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 57, 147 }, true);
                if (next == 57 || next == 147)
                {
                    PushFollow(DfaStateJ5);
                    isDistinct = ParseAllQuantifier();
                    AfterRule(-1, DfaStateJ5);
                    FollowDepth--;
                    if (Failed) return;
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }
                if (Backtracking == 0)
                {
                    if (isDistinct)
                    {
                        ExecuteCommand(ParserCommand.SetModifier, new object[] { "distinct" });
                    }
                }
                PushFollow(DfaStateJ6);
                ParseSelectList();
                AfterRule(-1, DfaStateJ6);
                FollowDepth--;
                if (Failed) return;
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
    }

    public bool ParseAllQuantifier()
    {
        bool isDistinct = false;
        try
        {
            try
            {
                int alternative = 2;
                int next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 57, 147 }, true);
                if (next == 57)
                {
                    alternative = 1;
                }
                else if (next == 147)
                {
                    alternative = 2;
                }
                else
                {
                    NoViableAltError error = new NoViableAltError("", 105, 0, Input);
                    SkipAlternative(-1, false);
                    ReportParseError(error);
                    return isDistinct;
                }
                switch (alternative)
                {
                    case 1:
                        Match(Input, 57, DfaStateJ7);
                        if (Failed) return isDistinct;
                        break;
                    case 2:
                        Match(Input, 147, DfaStateJ8);
                        if (Failed) return isDistinct;
                        if (Backtracking == 0)
                        {
                            isDistinct = true;
                        }
                        break;
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
        return isDistinct;
    }

    public void ParseQueryClauses()
    {
        try
        {
            try
            {
                int next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 152 }, true);
                if (next == 152)
                {
                    PushFollow(DfaStateJ9);
                    ParseFromClauseKeyword();
                    AfterRule(-1, DfaStateJ9);
                    FollowDepth--;
                    if (Failed) return;
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }

                next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 198 }, true);
                if (next == 198)
                {
                    PushFollow(DfaStateKa);
                    ParseWhereClause();
                    AfterRule(-1, DfaStateKa);
                    FollowDepth--;
                    if (Failed) return;
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }

                next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 199 }, true);
                if (next == 199)
                {
                    PushFollow(DfaStateKb);
                    ParseGroupByClause();
                    AfterRule(-1, DfaStateKb);
                    FollowDepth--;
                    if (Failed) return;
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }

                next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 202 }, true);
                if (next == 202)
                {
                    PushFollow(DfaStateKc);
                    ParseHavingClause();
                    AfterRule(-1, DfaStateKc);
                    FollowDepth--;
                    if (Failed) return;
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
    }

    public SqlNode ParseSelectStatement()
    {
        SqlNode retNode = null;
        if (Backtracking == 0)
        {
            ExecuteCommand(ParserCommand.BeginStatement, new object[] { StmtType.Select });
        }
        try
        {
            try
            {
                PushFollow(DfaStateKd);
                ParseSelectCore();
                AfterRule(-1, DfaStateKd);
                FollowDepth--;
                if (Failed) return retNode;
                PushFollow(DfaStateKe);
                ParseQueryTail();
                AfterRule(-1, DfaStateKe);
                FollowDepth--;
                if (Failed) return retNode;
                if (Backtracking == 0)
                {
                    retNode = GetResult<SqlNode>(ParserCommand.Result, new object[0]);
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
        return retNode;
    }

    public void ParseSelectCore()
    {
        try
        {
            try
            {
                PushFollow(DfaStateKf);
                ParseSelectHead();
                AfterRule(-1, DfaStateKf);
                FollowDepth--;
                if (Failed) return;
                PushFollow(DfaStateKg);
                ParseQueryClauses();
                AfterRule(-1, DfaStateKg);
                FollowDepth--;
                if (Failed) return;
                int next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 148, 149, 150 }, true);
                if (next >= 148 && next <= 150)
                {
                    PushFollow(DfaStateKh);
                    ParseUnionClause();
                    AfterRule(-1, DfaStateKh);
                    FollowDepth--;
                    if (Failed) return;
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
    }

    public void ParseUnionClause()
    {
        string setOperator = null;
        try
        {
            try
            {
                PushFollow(DfaStateKi);
                setOperator = ParseSetOperator();
                AfterRule(-1, DfaStateKi);
                FollowDepth--;
                if (Failed) return;
                if (Backtracking == 0)
                {
                    SqlUnionType unionType = SqlUnionType.Union;
                    if (setOperator == "unionall")
                    {
                        unionType = SqlUnionType.UnionAll;
                    }
                    else if (setOperator == "except")
                    {
                        unionType = SqlUnionType.Except;
                    }
                    else if (setOperator == "intersect")
                    {
                        unionType = SqlUnionType.Intersect;
                    }
                    SqlUnion union = new SqlUnion();
                    union.UnionType = unionType;
                    ExecuteCommand(ParserCommand.AddClause, new object[] { StmtClauseType.UnionClause, union });
                }
                PushFollow(DfaStateKj);
                ParseSelectCore();
                AfterRule(-1, DfaStateKj);
                FollowDepth--;
                if (Failed) return;
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
    }

    public SqlNode ParseQueryExpression()
    {
        SqlNode retNode = null;
        if (Backtracking == 0)
        {
            ExecuteCommand(ParserCommand.BeginStatement, new object[] { StmtType.Select });
        }
        try
        {
            try
            {
                PushFollow(DfaStateKk);
                ParseFromItem();
                AfterRule(-1, DfaStateKk);
                FollowDepth--;
                if (Failed) return retNode;
                PushFollow(DfaStateKl);
                ParseQueryTail();
                AfterRule(-1, DfaStateKl);
                FollowDepth--;
                if (Failed) return retNode;
                if (Backtracking == 0)
                {
                    retNode = GetResult<SqlNode>(ParserCommand.Result, new object[0]);
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
        return retNode;
    }

    public void ParseQueryTail()
    {
        try
        {
            try
            {
                int next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 93 }, true);
                if (next == 93)
                {
                    PushFollow(DfaStateKm);
                    ParseOrderByClause();
                    AfterRule(-1, DfaStateKm);
                    FollowDepth--;
                    if (Failed) return;
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }

                next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 203 }, true);
                if (next == 203)
                {
                    PushFollow(DfaStateKn);
                    ParseLimitClause();
                    AfterRule(-1, DfaStateKn);
                    FollowDepth--;
                    if (Failed) return;
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }

                while (true)
                {
                    next = Input.LA(1);
                    TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 205 }, true);
                    if (next != 205)
                    {
                        if (CompletionState == 0)
                        {
                            SkipAlternative(-1, true);
                        }
                        break;
                    }
                    PushFollow(DfaStateKo);
                    ParseRepeatedOption();
                    AfterRule(-1, DfaStateKo);
                    FollowDepth--;
                    if (Failed) return;
                }

                next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 168 }, true);
                if (next == 168)
                {
                    PushFollow(DfaStateKp);
                    ParseOffsetClause();
                    AfterRule(-1, DfaStateKp);
                    FollowDepth--;
                    if (Failed) return;
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }

                next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 219 }, true);
                if (next == 219)
                {
                    PushFollow(DfaStateKq);
                    ParseParenthesizedList3();
                    AfterRule(-1, DfaStateKq);
                    FollowDepth--;
                    if (Failed) return;
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
    }

    public void ParseFromItem()
    {
        try
        {
            try
            {
                int alternative = 2;
                int next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 68, 146 }, true);
                if (next == 146)
                {
                    alternative = 1;
                }
                else if (next == 68)
                {
                    alternative = 2;
                }
                else
                {
                    NoViableAltError error = new NoViableAltError("", 116, 0, Input);
                    SkipAlternative(-1, false);
                    ReportParseError(error);
                    return;
                }
                switch (alternative)
                {
                    case 1:
                        PushFollow(DfaStateKr);
                        ParseJoinedTable2();
                        AfterRule(-1, DfaStateKr);
                        FollowDepth--;
                        if (Failed) return;
                        break;
                    case 2:
                        Match(Input, 68, DfaStateKs);
                        if (Failed) return;
                        PushFollow(DfaStateKt);
                        ParseFromItem();
                        AfterRule(-1, DfaStateKt);
                        FollowDepth--;
                        if (Failed) return;
                        Match(Input, 69, DfaStateKu);
                        if (Failed) return;
                        break;
                }
                next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 148, 149, 150 }, true);
                if (next >= 148 && next <= 150)
                {
                    PushFollow(DfaStateKv);
                    ParseUnionClause2();
                    AfterRule(-1, DfaStateKv);
                    FollowDepth--;
                    if (Failed) return;
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
    }

    public void ParseJoinedTable2()
    {
        try
        {
            try
            {
                PushFollow(DfaStateKw);
                ParseSelectHead();
                AfterRule(-1, DfaStateKw);
                FollowDepth--;
                if (Failed) return;
                int next = Input.LA(1);
                TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 151 }, true);
                if (next == 151)
                {
                    PushFollow(DfaStateKx);
                    ParseOrderByClause2();
                    AfterRule(-1, DfaStateKx);
                    FollowDepth--;
                    if (Failed) return;
                }
                else if (CompletionState == 0)
                {
                    SkipAlternative(-1, true);
                }
                PushFollow(DfaStateKy);
                ParseQueryClauses();
                AfterRule(-1, DfaStateKy);
                FollowDepth--;
                if (Failed) return;
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
    }

    public void ParseSelectList()
    {
        SqlNode item = null;
        try
        {
            try
            {
                PushFollow(DfaStateKz);
                item = ParseSelectStatement2();
                AfterRule(-1, DfaStateKz);
                FollowDepth--;
                if (Failed) return;
                if (Backtracking == 0)
                {
                    ExecuteCommand(ParserCommand.AddClause, new object[] { StmtClauseType.SelectClause, item });
                }
                while (true)
                {
                    int next = Input.LA(1);
                    TrackExpectedTokens(-1, SuppressCompletion ? null : new[] { 95 }, true);
                    if (next != 95)
                    {
                        if (CompletionState == 0)
                        {
                            SkipAlternative(-1, true);
                        }
                        break;
                    }
                    Match(Input, 95, DfaStateK0);
                    if (Failed) return;
                    PushFollow(DfaStateK1);
                    item = ParseSelectStatement2();
                    AfterRule(-1, DfaStateK1);
                    FollowDepth--;
                    if (Failed) return;
                    if (Backtracking == 0)
                    {
                        ExecuteCommand(ParserCommand.AddClause, new object[] { StmtClauseType.SelectClause, item });
                    }
                }
            }
            catch (RecognitionError e)
            {
                ReportError(e);
                Recover(Input, e);
            }
        }
        finally
        {
            if (Backtracking == 0 && CompletionState == 0)
            {
                CompletionTracker.Commit(Backtracking);
            }
        }
    }
}
