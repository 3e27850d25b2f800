/*
 * Recognizes data type names and SELECT statements from a stream of numbered tokens, with one
 * public method per grammar rule. Single-token rules check the next token's type against a range
 * and return its text. Composite rules look ahead to pick an alternative, call smaller rules with
 * a follow set pushed around each call, and join the returned strings into a type name. The SELECT
 * rules build no strings; they raise parse events and finally query CompleteStatement for the
 * SqlNode. Every rule builds results only at BacktrackingLevel zero, returns early once Failed is
 * set, recovers from RecognitionError and calls Listener.ExitRule in finally.
 */
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlStatementParser : ExpressionParser
{
    /// <summary>
    /// Accepts one token whose type lies in 107 to 114 and returns its text, or reports a mismatch
    /// and returns null. ParseBoolToken, ParseUnsignedToken, ParseRangeToken, ParseDateToken and
    /// ParseTimeToken share this shape with other ranges.
    /// </summary>
    public string ParseSignToken()
    {
        string text = null;
        try
        {
            try
            {
                // PeekType(1) is the type of the next token, and a range test lets this one rule
                // accept all eight types.
                if (TokenStream.PeekType(1) >= 107 && TokenStream.PeekType(1) <= 114)
                {
                    // The TrackSet call here gets an empty TokenBitSet. ErrorRecovery and Failed
                    // are then cleared, so a success after an earlier error leaves the parser
                    // non-failed for the caller's Failed check.
                    TrackSet(1, new TokenBitSet(new ulong[0]));
                    EmptyTokenSet();
                    ErrorRecovery = false;
                    Failed = false;
                }
                else
                {
                    // On a mismatch the method returns null at once, but the finally block still
                    // runs, so ExitRule stays paired with this rule.
                    ReportFailure(new MismatchFailure((TokenBitSet)null, TokenStream));
                    return text;
                }
                // Text is read only when BacktrackingLevel is zero; at any deeper level the method
                // checks the token and returns null.
                if (BacktrackingLevel == 0)
                    text = GetText(-1);
            }
            catch (RecognitionError error)
            {
                // A RecognitionError is reported and then passed to Recover with the stream. The
                // method then returns whatever text was already set, which is null unless GetText
                // had already run.
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            // ExitRule is skipped while BacktrackingLevel or RecoveryMode is non-zero, so the
            // listener sees exits only when both are zero.
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return text;
    }

    /// <summary>
    /// Same pattern as ParseSignToken for token types 115 and 116: the token's text at backtracking
    /// level zero, or null on a mismatch.
    /// </summary>
    public string ParseBoolToken()
    {
        string text = null;
        try
        {
            try
            {
                if (TokenStream.PeekType(1) >= 115 && TokenStream.PeekType(1) <= 116)
                {
                    TrackSet(1, new TokenBitSet(new ulong[0]));
                    EmptyTokenSet();
                    ErrorRecovery = false;
                    Failed = false;
                }
                else
                {
                    ReportFailure(new MismatchFailure((TokenBitSet)null, TokenStream));
                    return text;
                }
                if (BacktrackingLevel == 0)
                    text = GetText(-1);
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return text;
    }

    /// <summary>
    /// Reads a character type written either as one token from 117 to 119, or as one token from 120
    /// to 122 optionally followed by an operand from ParseParenthesizedOperand. Returns the name
    /// with the operand text appended.
    /// </summary>
    public string ParseCharType()
    {
        string result = null;
        string typeName = null;
        string size = null;
        try
        {
            try
            {
                // The initial 2 is only a default: each accepting branch below sets alternative,
                // and the unmatched branch returns before the switch.
                int alternative = 2;
                int next = TokenStream.PeekType(1);
                // TrackLookahead gets the token types this decision can see, or null when
                // LookaheadTrackingDisabled is set, so the array is only built while tracking is
                // on.
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 117, 118, 119, 120, 121, 122 }, true);
                if (next >= 117 && next <= 119)
                {
                    alternative = 1;
                }
                else if (next >= 120 && next <= 122)
                {
                    alternative = 2;
                }
                else
                {
                    // Neither range fits. EndDecision is called with false here, while the
                    // optional-element checks below pass true when they skip an element. Then the
                    // failure is reported and null returned.
                    ParseError error = new ParseError("", 87, 0, TokenStream);
                    EndDecision(-1, false);
                    ReportFailure(error);
                    return result;
                }

                switch (alternative)
                {
                    case 1:
                        // The follow set is pushed before the nested rule. FollowStackPointer is
                        // decremented right after it, before the Failed check, so an early return
                        // never leaves a stale entry on the follow stack.
                        PushFollow(FollowUnsignedTokenInCharType);
                        typeName = ParseUnsignedToken();
                        TrackSet(-1, FollowUnsignedTokenInCharType);
                        FollowStackPointer--;
                        if (Failed) return result;
                        break;
                    case 2:
                    {
                        PushFollow(FollowRangeTokenInCharType);
                        typeName = ParseRangeToken();
                        TrackSet(-1, FollowRangeTokenInCharType);
                        FollowStackPointer--;
                        if (Failed) return result;

                        // hasSize uses 1 for present and 2 for absent. The operand is tried only
                        // when the next token is 68, so the name alone is a complete match.
                        int hasSize = 2;
                        int following = TokenStream.PeekType(1);
                        TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 68 }, true);
                        if (following == 68)
                            hasSize = 1;
                        else if (RecoveryMode == 0)
                            EndDecision(-1, true);

                        if (hasSize == 1)
                        {
                            PushFollow(FollowParenthesizedOperandInCharType);
                            size = ParseParenthesizedOperand();
                            TrackSet(-1, FollowParenthesizedOperandInCharType);
                            FollowStackPointer--;
                            if (Failed) return result;
                        }
                        break;
                    }
                }
                // string.Concat treats null as empty, so with no operand the result is just the
                // name; for example, name "x" with a null size gives "x".
                if (BacktrackingLevel == 0)
                    result = string.Concat(typeName, size);
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return result;
    }

    /// <summary>
    /// Token rule for types 117 to 119, used as the first alternative of ParseCharType; it returns
    /// the token's text or null.
    /// </summary>
    public string ParseUnsignedToken()
    {
        string text = null;
        try
        {
            try
            {
                if (TokenStream.PeekType(1) >= 117 && TokenStream.PeekType(1) <= 119)
                {
                    TrackSet(1, new TokenBitSet(new ulong[0]));
                    EmptyTokenSet();
                    ErrorRecovery = false;
                    Failed = false;
                }
                else
                {
                    ReportFailure(new MismatchFailure((TokenBitSet)null, TokenStream));
                    return text;
                }
                if (BacktrackingLevel == 0)
                    text = GetText(-1);
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return text;
    }

    /// <summary>
    /// Token rule for types 120 to 122, the only form in ParseCharType that may take a trailing
    /// operand.
    /// </summary>
    public string ParseRangeToken()
    {
        string text = null;
        try
        {
            try
            {
                if (TokenStream.PeekType(1) >= 120 && TokenStream.PeekType(1) <= 122)
                {
                    TrackSet(1, new TokenBitSet(new ulong[0]));
                    EmptyTokenSet();
                    ErrorRecovery = false;
                    Failed = false;
                }
                else
                {
                    ReportFailure(new MismatchFailure((TokenBitSet)null, TokenStream));
                    return text;
                }
                if (BacktrackingLevel == 0)
                    text = GetText(-1);
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return text;
    }

    /// <summary>
    /// Picks one of four type families from the next one or two tokens and returns a type name;
    /// only the first family can have an operand appended. Family 1 goes through ParseCharDataType
    /// and family 2 through ParseNumericType2. Family 3 handles tokens 123, 124 and 125 inline, and
    /// family 4 takes token 126 alone.
    /// </summary>
    public string ParseDataType()
    {
        string result = null;
        ParsedToken nationalToken = null;
        string typeName = null;
        string size = null;
        try
        {
            try
            {
                // alternative starts at 4, but every accepting case of the switch below sets it
                // and every other case returns.
                int alternative = 4;
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 123, 124, 125, 126, 127, 128, 129, 131, 132, 133, 134 }, true);
                switch (TokenStream.PeekType(1))
                {
                    // A leading 123 alone does not fix the family, so the second token is
                    // examined.
                    case 123:
                    {
                        int second = TokenStream.PeekType(2);
                        TrackLookahead(1, LookaheadTrackingDisabled ? null : new int[] { 124, 128, 129 }, true);
                        // When the second token is 128 or 129, the character and numeric families
                        // are both possible, so the predicates decide. IsCharTypeAhead is tried
                        // first, so if both would hold the character family wins.
                        if (second >= 128 && second <= 129)
                        {
                            TokenStream.PeekType(3);
                            if (IsCharTypeAhead())
                            {
                                alternative = 1;
                                break;
                            }
                            if (IsNumericTypeAhead())
                            {
                                alternative = 2;
                                break;
                            }
                            // Neither predicate held. When RecoveryMode is zero, the stream is
                            // rewound to a mark taken from the listener; then the failure is
                            // reported and null returned.
                            ParseError predicateError = new ParseError("", 91, 2, TokenStream);
                            if (RecoveryMode == 0)
                                Rewind(Listener.Mark(BacktrackingLevel + 1));
                            ReportFailure(predicateError);
                            return result;
                        }
                        // 123 followed by 124 selects the text family, which this method handles
                        // inline as alternative 3.
                        if (second == 124)
                        {
                            alternative = 3;
                        }
                        else
                        {
                            // A second token other than 124, 128 or 129 ends the decision with an
                            // error. EndDecision gets 1 rather than -1 here, matching the
                            // TrackLookahead call made for the second token.
                            ParseError secondTokenError = new ParseError("", 91, 1, TokenStream);
                            EndDecision(1, false);
                            ReportFailure(secondTokenError);
                            return result;
                        }
                        break;
                    }
                    // A leading 128 or 129 is resolved with the same predicate order as after 123:
                    // character first, numeric second.
                    case 128:
                    case 129:
                    {
                        TokenStream.PeekType(2);
                        if (IsCharTypeAhead())
                        {
                            alternative = 1;
                        }
                        else if (IsNumericTypeAhead())
                        {
                            alternative = 2;
                        }
                        else
                        {
                            ParseError predicateError = new ParseError("", 91, 2, TokenStream);
                            if (RecoveryMode == 0)
                                Rewind(Listener.Mark(BacktrackingLevel + 1));
                            ReportFailure(predicateError);
                            return result;
                        }
                        break;
                    }
                    // The remaining leading tokens map to one family without more lookahead; for
                    // example, 133 gives alternative 2 and 125 gives alternative 3.
                    case 127:
                        alternative = 1;
                        break;
                    case 131:
                    case 132:
                    case 133:
                    case 134:
                        alternative = 2;
                        break;
                    case 124:
                    case 125:
                        alternative = 3;
                        break;
                    case 126:
                        alternative = 4;
                        break;
                    default:
                    {
                        ParseError error = new ParseError("", 91, 0, TokenStream);
                        EndDecision(-1, false);
                        ReportFailure(error);
                        return result;
                    }
                }

                switch (alternative)
                {
                    case 1:
                    {
                        // Family 1: ParseCharDataType supplies the name, and an operand from
                        // ParseWrappedOperand is appended when the next token is 68.
                        PushFollow(FollowCharDataTypeInDataType);
                        typeName = ParseCharDataType();
                        TrackSet(-1, FollowCharDataTypeInDataType);
                        FollowStackPointer--;
                        if (Failed) return result;

                        int hasSize = 2;
                        int following = TokenStream.PeekType(1);
                        TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 68 }, true);
                        if (following == 68)
                            hasSize = 1;
                        else if (RecoveryMode == 0)
                            EndDecision(-1, true);

                        if (hasSize == 1)
                        {
                            PushFollow(FollowWrappedOperandInDataType);
                            size = ParseWrappedOperand();
                            TrackSet(-1, FollowWrappedOperandInDataType);
                            FollowStackPointer--;
                            if (Failed) return result;
                        }
                        break;
                    }
                    case 2:
                        // Family 2: the whole string comes from ParseNumericType2, including any
                        // operand it read, so size stays null here.
                        PushFollow(FollowNumericTypeInDataType);
                        typeName = ParseNumericType2();
                        TrackSet(-1, FollowNumericTypeInDataType);
                        FollowStackPointer--;
                        if (Failed) return result;
                        break;
                    case 3:
                    {
                        // Family 3 decides again on the current token: 123 or 124 takes the path
                        // with an optional leading 123, while 125 is matched alone.
                        int textAlternative = 2;
                        int next = TokenStream.PeekType(1);
                        TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 123, 124, 125 }, true);
                        if (next >= 123 && next <= 124)
                        {
                            textAlternative = 1;
                        }
                        else if (next == 125)
                        {
                            textAlternative = 2;
                        }
                        else
                        {
                            ParseError textError = new ParseError("", 90, 0, TokenStream);
                            EndDecision(-1, false);
                            ReportFailure(textError);
                            return result;
                        }

                        switch (textAlternative)
                        {
                            case 1:
                            {
                                // When the optional 123 is present, its token is kept in
                                // nationalToken, which later overrides the name.
                                int hasNational = 2;
                                int first = TokenStream.PeekType(1);
                                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 123 }, true);
                                if (first == 123)
                                    hasNational = 1;
                                else if (RecoveryMode == 0)
                                    EndDecision(-1, true);

                                if (hasNational == 1)
                                {
                                    nationalToken = TokenStream.PeekToken(1);
                                    Match(TokenStream, 123, FollowNationalInDataType);
                                    if (Failed) return result;
                                }
                                // Token 124 is required after the optional 123, and the Failed
                                // check after Match stops the rule if it is missing.
                                Match(TokenStream, 124, FollowTextInDataType);
                                if (Failed) return result;
                                break;
                            }
                            case 2:
                                Match(TokenStream, 125, FollowLargeTypeInDataType);
                                if (Failed) return result;
                                break;
                        }
                        // The name defaults to the text that GetText(-1) returns. When a 123 was
                        // captured, the literal "ntext" replaces it: 123 then 124 yields "ntext",
                        // while 124 alone yields its own text.
                        if (BacktrackingLevel == 0)
                        {
                            typeName = GetText(-1);
                            if (nationalToken != null)
                                typeName = "ntext";
                        }
                        break;
                    }
                    case 4:
                        // Family 4 is the single token 126, returned as its own text.
                        Match(TokenStream, 126, FollowSimpleTypeInDataType);
                        if (Failed) return result;
                        if (BacktrackingLevel == 0)
                            typeName = GetText(-1);
                        break;
                }
                // Only alternative 1 can set size, so for the other families the result equals
                // typeName.
                if (BacktrackingLevel == 0)
                    result = string.Concat(typeName, size);
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return result;
    }

    /// <summary>
    /// Returns a character type name. Tokens 123, 128 and 129 go to ParseNCharDataType, which
    /// builds a fixed name; token 127 is matched directly and its text is used.
    /// </summary>
    public string ParseCharDataType()
    {
        string result = null;
        string typeName = null;
        try
        {
            try
            {
                int alternative = 2;
                int next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 123, 127, 128, 129 }, true);
                if (next == 123 || next >= 128 && next <= 129)
                {
                    alternative = 1;
                }
                else if (next == 127)
                {
                    alternative = 2;
                }
                else
                {
                    ParseError error = new ParseError("", 92, 0, TokenStream);
                    EndDecision(-1, false);
                    ReportFailure(error);
                    return result;
                }

                switch (alternative)
                {
                    case 1:
                        PushFollow(FollowNCharDataTypeInCharDataType);
                        typeName = ParseNCharDataType();
                        TrackSet(-1, FollowNCharDataTypeInCharDataType);
                        FollowStackPointer--;
                        if (Failed) return result;
                        break;
                    case 2:
                        Match(TokenStream, 127, FollowCharKeywordInCharDataType);
                        if (Failed) return result;
                        break;
                }
                // The ?? takes the delegated name when there is one. Otherwise it falls back to
                // GetText(-1), which is how the 127 path gets its result.
                if (BacktrackingLevel == 0)
                    result = typeName ?? GetText(-1);
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return result;
    }

    /// <summary>
    /// Parses an optional 123, then 128 or 129, then an optional 130, and maps which optional
    /// tokens appeared to one of four fixed names. The text of the 128 or 129 token itself is never
    /// used.
    /// </summary>
    public string ParseNCharDataType()
    {
        string result = null;
        ParsedToken nationalToken = null;
        ParsedToken varyingToken = null;
        try
        {
            try
            {
                int hasNational = 2;
                int first = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 123 }, true);
                if (first == 123)
                    hasNational = 1;
                else if (RecoveryMode == 0)
                    EndDecision(-1, true);

                // nationalToken is captured before Match; its being non-null is the only record
                // that 123 was present.
                if (hasNational == 1)
                {
                    nationalToken = TokenStream.PeekToken(1);
                    Match(TokenStream, 123, FollowNationalInNCharDataType);
                    if (Failed) return result;
                }

                // The middle token is required, and 128 and 129 are treated alike, so only the
                // optional tokens around it change the result.
                if (TokenStream.PeekType(1) >= 128 && TokenStream.PeekType(1) <= 129)
                {
                    TrackSet(1, new TokenBitSet(new ulong[] { 2UL, 0UL, 4UL }));
                    EmptyTokenSet();
                    ErrorRecovery = false;
                    Failed = false;
                }
                else
                {
                    ReportFailure(new MismatchFailure((TokenBitSet)null, TokenStream));
                    return result;
                }

                int hasVarying = 2;
                int next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 130 }, true);
                if (next == 130)
                    hasVarying = 1;
                else if (RecoveryMode == 0)
                    EndDecision(-1, true);

                // varyingToken, like nationalToken, is kept only as a presence flag for the name
                // chosen below.
                if (hasVarying == 1)
                {
                    varyingToken = TokenStream.PeekToken(1);
                    Match(TokenStream, 130, FollowVaryingInNCharDataType);
                    if (Failed) return result;
                }

                // For example: 123 128 130 yields "nvarchar", 123 129 yields "nchar", 129 130
                // yields "varchar", and 128 alone yields "char".
                if (BacktrackingLevel == 0)
                {
                    if (nationalToken != null)
                        result = varyingToken != null ? "nvarchar" : "nchar";
                    else
                        result = varyingToken != null ? "varchar" : "char";
                }
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return result;
    }

    /// <summary>
    /// Parses a numeric or binary type name with an optional trailing operand. Tokens 131 to 133
    /// are taken directly, with the operand read by ParseGroupedTypeOperand. Tokens 123, 128, 129
    /// and 134 go through ParseBinaryType, with the operand read by ParseWrappedOperand.
    /// </summary>
    public string ParseNumericType2()
    {
        string result = null;
        string size = null;
        string typeName = null;
        try
        {
            try
            {
                int alternative = 2;
                int next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 123, 128, 129, 131, 132, 133, 134 }, true);
                // The two token sets do not overlap, so one token of lookahead fixes the
                // alternative; 134 belongs to the second set even though it sits next to 131 to
                // 133.
                if (next >= 131 && next <= 133)
                {
                    alternative = 1;
                }
                else if (next == 123 || (next >= 128 && next <= 129 || next == 134))
                {
                    alternative = 2;
                }
                else
                {
                    ParseError error = new ParseError("", 97, 0, TokenStream);
                    EndDecision(-1, false);
                    ReportFailure(error);
                    return result;
                }

                switch (alternative)
                {
                    case 1:
                    {
                        if (TokenStream.PeekType(1) >= 131 && TokenStream.PeekType(1) <= 133)
                        {
                            TrackSet(1, new TokenBitSet(new ulong[] { 2UL, 16UL }));
                            EmptyTokenSet();
                            ErrorRecovery = false;
                            Failed = false;
                        }
                        else
                        {
                            ReportFailure(new MismatchFailure((TokenBitSet)null, TokenStream));
                            return result;
                        }
                        // The name is read right after the 131 to 133 token is accepted, before
                        // any operand is parsed.
                        if (BacktrackingLevel == 0)
                            typeName = GetText(-1);

                        int hasSize = 2;
                        int following = TokenStream.PeekType(1);
                        TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 68 }, true);
                        if (following == 68)
                            hasSize = 1;
                        else if (RecoveryMode == 0)
                            EndDecision(-1, true);

                        if (hasSize == 1)
                        {
                            PushFollow(FollowGroupedTypeOperandInNumericType);
                            size = ParseGroupedTypeOperand();
                            TrackSet(-1, FollowGroupedTypeOperandInNumericType);
                            FollowStackPointer--;
                            if (Failed) return result;
                        }
                        break;
                    }
                    case 2:
                    {
                        PushFollow(FollowBinaryTypeInNumericType);
                        typeName = ParseBinaryType();
                        TrackSet(-1, FollowBinaryTypeInNumericType);
                        FollowStackPointer--;
                        if (Failed) return result;

                        // The binary path repeats the operand check: only a next token of 68
                        // starts an operand, otherwise the name stands alone.
                        int hasSize = 2;
                        int following = TokenStream.PeekType(1);
                        TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 68 }, true);
                        if (following == 68)
                            hasSize = 1;
                        else if (RecoveryMode == 0)
                            EndDecision(-1, true);

                        if (hasSize == 1)
                        {
                            PushFollow(FollowWrappedOperandInNumericType);
                            size = ParseWrappedOperand();
                            TrackSet(-1, FollowWrappedOperandInNumericType);
                            FollowStackPointer--;
                            if (Failed) return result;
                        }
                        break;
                    }
                }
                // Concat joins name and operand; for example, name "n" with operand text "(5)"
                // gives "n(5)". The operand text is whatever the nested rule returned.
                if (BacktrackingLevel == 0)
                    result = string.Concat(typeName, size);
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return result;
    }

    /// <summary>
    /// Returns a binary name for token 134, optionally followed by 130. Tokens 123, 128 and 129 go
    /// to ParseNCharDataType, so its character names can also come back from this rule.
    /// </summary>
    public string ParseBinaryType()
    {
        string result = null;
        string typeName = null;
        try
        {
            try
            {
                int alternative = 2;
                int next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 123, 128, 129, 134 }, true);
                if (next == 134)
                {
                    alternative = 1;
                }
                else if (next == 123 || next >= 128 && next <= 129)
                {
                    alternative = 2;
                }
                else
                {
                    ParseError error = new ParseError("", 99, 0, TokenStream);
                    EndDecision(-1, false);
                    ReportFailure(error);
                    return result;
                }

                switch (alternative)
                {
                    case 1:
                    {
                        Match(TokenStream, 134, FollowBinaryInBinaryType);
                        if (Failed) return result;
                        // The 134 token's own text is the name unless 130 follows, in which case
                        // the literal "varbinary" replaces it. So 134 alone yields its text, and
                        // 134 130 yields "varbinary".
                        if (BacktrackingLevel == 0)
                            typeName = GetText(-1);

                        int hasVarying = 2;
                        int following = TokenStream.PeekType(1);
                        TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 130 }, true);
                        if (following == 130)
                            hasVarying = 1;
                        else if (RecoveryMode == 0)
                            EndDecision(-1, true);

                        if (hasVarying == 1)
                        {
                            Match(TokenStream, 130, FollowVaryingInBinaryType);
                            if (Failed) return result;
                            if (BacktrackingLevel == 0)
                                typeName = "varbinary";
                        }
                        break;
                    }
                    case 2:
                        PushFollow(FollowNCharDataTypeInBinaryType);
                        typeName = ParseNCharDataType();
                        TrackSet(-1, FollowNCharDataTypeInBinaryType);
                        FollowStackPointer--;
                        if (Failed) return result;
                        break;
                }
                // At backtracking level zero the result is whichever name the chosen alternative
                // produced.
                if (BacktrackingLevel == 0)
                    result = typeName;
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return result;
    }

    /// <summary>
    /// Accepts either one token from 135 to 140, returned as its text, or a 143-led definition
    /// parsed by ParseColumnDefinition, whose string is passed through unchanged.
    /// </summary>
    public string ParseIntervalType()
    {
        string result = null;
        string typeName = null;
        try
        {
            try
            {
                int alternative = 2;
                int next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 135, 136, 137, 138, 139, 140, 143 }, true);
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
                    ParseError error = new ParseError("", 100, 0, TokenStream);
                    EndDecision(-1, false);
                    ReportFailure(error);
                    return result;
                }

                switch (alternative)
                {
                    case 1:
                        PushFollow(FollowDateTokenInIntervalType);
                        ParseDateToken();
                        TrackSet(-1, FollowDateTokenInIntervalType);
                        FollowStackPointer--;
                        if (Failed) return result;
                        // ParseDateToken returns nothing, so the text is read here with
                        // GetText(-1) once it returns.
                        if (BacktrackingLevel == 0)
                            typeName = GetText(-1);
                        break;
                    case 2:
                        PushFollow(FollowColumnDefinitionInIntervalType);
                        typeName = ParseColumnDefinition();
                        TrackSet(-1, FollowColumnDefinitionInIntervalType);
                        FollowStackPointer--;
                        if (Failed) return result;
                        break;
                }
                if (BacktrackingLevel == 0)
                    result = typeName;
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return result;
    }

    /// <summary>
    /// Token rule for 135 to 140 that only checks the token. Unlike the other token rules it
    /// returns no text, leaving ParseIntervalType to read it.
    /// </summary>
    public void ParseDateToken()
    {
        try
        {
            try
            {
                if (TokenStream.PeekType(1) >= 135 && TokenStream.PeekType(1) <= 140)
                {
                    TrackSet(1, new TokenBitSet(new ulong[0]));
                    EmptyTokenSet();
                    ErrorRecovery = false;
                    Failed = false;
                }
                else
                {
                    ReportFailure(new MismatchFailure((TokenBitSet)null, TokenStream));
                    return;
                }
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
    }

    /// <summary>
    /// Token rule for 141 and 142: returns the token's text at backtracking level zero, or null on
    /// a mismatch.
    /// </summary>
    public string ParseTimeToken()
    {
        string text = null;
        try
        {
            try
            {
                if (TokenStream.PeekType(1) >= 141 && TokenStream.PeekType(1) <= 142)
                {
                    TrackSet(1, new TokenBitSet(new ulong[0]));
                    EmptyTokenSet();
                    ErrorRecovery = false;
                    Failed = false;
                }
                else
                {
                    ReportFailure(new MismatchFailure((TokenBitSet)null, TokenStream));
                    return text;
                }
                if (BacktrackingLevel == 0)
                    text = GetText(-1);
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return text;
    }

    /// <summary>
    /// Parses token 143, then optionally 68, an optional 144 or 145, an identifier and 69. Returns
    /// the 143 token's text, extended with the parenthesized part when an identifier was read.
    /// </summary>
    public string ParseColumnDefinition()
    {
        string result = null;
        ParsedToken typeToken = null;
        ParsedToken qualifierToken = null;
        string identifier = null;
        try
        {
            try
            {
                // The first token is captured before Match so that GetText(typeToken) can fetch
                // its text at the end, after more tokens have been matched.
                typeToken = TokenStream.PeekToken(1);
                Match(TokenStream, 143, FollowTypeNameInColumnDefinition);
                if (Failed) return result;

                int hasArguments = 2;
                int next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 68 }, true);
                if (next == 68)
                    hasArguments = 1;
                else if (RecoveryMode == 0)
                    EndDecision(-1, true);

                // Once 68 is taken, the identifier and the closing 69 become required; only the
                // qualifier inside stays optional.
                if (hasArguments == 1)
                {
                    Match(TokenStream, 68, FollowOpenParenInColumnDefinition);
                    if (Failed) return result;

                    int hasQualifier = 2;
                    int following = TokenStream.PeekType(1);
                    TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 144, 145 }, true);
                    // 144 and 145 are the only optional tokens inside the parentheses; any other
                    // token goes straight to the identifier.
                    if (following >= 144 && following <= 145)
                        hasQualifier = 1;
                    else if (RecoveryMode == 0)
                        EndDecision(-1, true);

                    if (hasQualifier == 1)
                    {
                        // qualifierToken is saved before the set check and stays null when no
                        // qualifier is present.
                        qualifierToken = TokenStream.PeekToken(1);
                        if (TokenStream.PeekType(1) >= 144 && TokenStream.PeekType(1) <= 145)
                        {
                            TrackSet(1, new TokenBitSet(new ulong[] { 17179869184UL }));
                            EmptyTokenSet();
                            ErrorRecovery = false;
                            Failed = false;
                        }
                        else
                        {
                            ReportFailure(new MismatchFailure((TokenBitSet)null, TokenStream));
                            return result;
                        }
                    }

                    PushFollow(FollowIdentifierInColumnDefinition);
                    identifier = ParseIdentifier();
                    TrackSet(-1, FollowIdentifierInColumnDefinition);
                    FollowStackPointer--;
                    if (Failed) return result;

                    // A missing closing 69 fails the rule, and null is returned.
                    Match(TokenStream, 69, FollowCloseParenInColumnDefinition);
                    if (Failed) return result;
                }

                if (BacktrackingLevel == 0)
                {
                    // An empty or null identifier falls back to the plain type text, so a
                    // parenthesized part whose identifier came back empty is dropped. Otherwise
                    // the pieces are joined with only the literal spaces and parentheses given,
                    // and JoinText decides how qualifierToken, a token object or null, is
                    // rendered.
                    if (!string.IsNullOrEmpty(identifier))
                        result = ExpressionParser.JoinText(string.Empty, new object[] { GetText(typeToken), " (", qualifierToken, " ", identifier, ")" });
                    else
                        result = GetText(typeToken);
                }
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return result;
    }

    /// <summary>
    /// Returns the text of a required 34 token, prefixed by the string from ParseName when the
    /// lookahead shows a prefix.
    /// </summary>
    public string ParseQualifiedName3()
    {
        string result = null;
        string prefix = null;
        try
        {
            try
            {
                int hasPrefix = 2;
                int next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 34 }, true);
                // The prefix path needs two conditions: the next token equals the type
                // LookupTokenType gives for position 1, and the token after it is 71. Failing
                // either leaves hasPrefix at 2.
                if (next == LookupTokenType(1, new int[0]))
                {
                    int second = TokenStream.PeekType(2);
                    TrackLookahead(1, LookaheadTrackingDisabled ? null : new int[] { 71 }, true);
                    if (second == 71)
                        hasPrefix = 1;
                    else if (RecoveryMode == 0)
                        EndDecision(1, true);
                }
                else if (RecoveryMode == 0)
                {
                    EndDecision(-1, true);
                }

                if (hasPrefix == 1)
                {
                    PushFollow(FollowNameInQualifiedName);
                    prefix = ParseName();
                    TrackSet(-1, FollowNameInQualifiedName);
                    FollowStackPointer--;
                    if (Failed) return result;
                }

                // Token 34 is required whether or not a prefix was parsed.
                Match(TokenStream, 34, FollowIdentifierInQualifiedName);
                if (Failed) return result;

                // A null prefix adds nothing to Concat, so without a prefix the result is the 34
                // token's text alone.
                if (BacktrackingLevel == 0)
                    result = string.Concat(prefix, GetText(-1));
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return result;
    }

    /// <summary>
    /// Matches the leading 146 token, an optional 57 or 147 quantifier, and then the select list.
    /// It raises SetQuantifier with "distinct" when the quantifier was 147.
    /// </summary>
    public void ParseSelectDistinct()
    {
        bool isDistinct = false;
        try
        {
            try
            {
                // If 146 does not match, the rule stops before any quantifier or list is parsed.
                Match(TokenStream, 146, FollowSelectInSelectDistinct);
                if (Failed) return;

                int hasOption = 2;
                int next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 57, 147 }, true);
                if (next == 57 || next == 147)
                    hasOption = 1;
                else if (RecoveryMode == 0)
                    EndDecision(-1, true);

                if (hasOption == 1)
                {
                    PushFollow(FollowAllOptionInSelectDistinct);
                    isDistinct = ParseAllOption();
                    TrackSet(-1, FollowAllOptionInSelectDistinct);
                    FollowStackPointer--;
                    if (Failed) return;
                }

                // The event is raised before ParseSelectList2 runs, so listeners get the
                // quantifier ahead of any events the list parse raises. A 57 quantifier raises
                // nothing, just as no quantifier at all.
                if (BacktrackingLevel == 0 && isDistinct)
                    RaiseEvent(ParseEvent.SetQuantifier, new object[] { "distinct" });

                // The select list is parsed whether or not a quantifier was present.
                PushFollow(FollowSelectListInSelectDistinct);
                ParseSelectList2();
                TrackSet(-1, FollowSelectListInSelectDistinct);
                FollowStackPointer--;
                if (Failed) return;
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
    }

    /// <summary>
    /// Matches exactly one of 57 or 147. It returns true only for 147 at backtracking level zero;
    /// 57 and every failure return false.
    /// </summary>
    public bool ParseAllOption()
    {
        bool isDistinct = false;
        try
        {
            try
            {
                int alternative = 2;
                int next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 57, 147 }, true);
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
                    // Neither 57 nor 147 is next, so the failure is reported and false returned;
                    // the caller only reaches this rule when one of them was seen.
                    ParseError error = new ParseError("", 105, 0, TokenStream);
                    EndDecision(-1, false);
                    ReportFailure(error);
                    return isDistinct;
                }

                switch (alternative)
                {
                    case 1:
                        Match(TokenStream, 57, FollowAllInAllOption);
                        if (Failed) return isDistinct;
                        break;
                    case 2:
                        Match(TokenStream, 147, FollowDistinctInAllOption);
                        if (Failed) return isDistinct;
                        if (BacktrackingLevel == 0)
                            isDistinct = true;
                        break;
                }
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return isDistinct;
    }

    /// <summary>
    /// Parses up to four optional sections, each entered only when the next token is its leading
    /// type: 152, then 198, then 199, then 202. Each is checked once in this fixed order, so a
    /// section written after a later one is not parsed here and is left for the caller.
    /// </summary>
    public void ParseSelectClauses()
    {
        try
        {
            try
            {
                int hasFrom = 2;
                int next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 152 }, true);
                if (next == 152)
                    hasFrom = 1;
                else if (RecoveryMode == 0)
                    EndDecision(-1, true);

                if (hasFrom == 1)
                {
                    PushFollow(FollowFromHeaderInSelectClauses);
                    ParseFromHeader();
                    TrackSet(-1, FollowFromHeaderInSelectClauses);
                    FollowStackPointer--;
                    if (Failed) return;
                }

                int hasWhere = 2;
                // next is reused for each check, so every optional section is decided on the token
                // left after the previous section finished.
                next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 198 }, true);
                if (next == 198)
                    hasWhere = 1;
                else if (RecoveryMode == 0)
                    EndDecision(-1, true);

                if (hasWhere == 1)
                {
                    PushFollow(FollowWhereInSelectClauses);
                    ParseWhereClause();
                    TrackSet(-1, FollowWhereInSelectClauses);
                    FollowStackPointer--;
                    if (Failed) return;
                }

                int hasGroupBy = 2;
                next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 199 }, true);
                if (next == 199)
                    hasGroupBy = 1;
                else if (RecoveryMode == 0)
                    EndDecision(-1, true);

                if (hasGroupBy == 1)
                {
                    PushFollow(FollowGroupByInSelectClauses);
                    ParseGroupByClause();
                    TrackSet(-1, FollowGroupByInSelectClauses);
                    FollowStackPointer--;
                    if (Failed) return;
                }

                int hasOrder = 2;
                next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 202 }, true);
                if (next == 202)
                    hasOrder = 1;
                else if (RecoveryMode == 0)
                    EndDecision(-1, true);

                if (hasOrder == 1)
                {
                    PushFollow(FollowOrderInSelectClauses);
                    ParseOrderClause();
                    TrackSet(-1, FollowOrderInSelectClauses);
                    FollowStackPointer--;
                    if (Failed) return;
                }
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
    }

    /// <summary>
    /// Raises BeginStatement with StmtType.Select, parses the from clauses and then the query
    /// clauses, and returns the SqlNode obtained by querying CompleteStatement.
    /// </summary>
    public SqlNode ParseSelectStatement()
    {
        SqlNode statement = null;
        // BeginStatement is raised before the try, so it fires even when the rest of the statement
        // fails and null is returned.
        if (BacktrackingLevel == 0)
            RaiseEvent(ParseEvent.BeginStatement, new object[] { StmtType.Select });
        try
        {
            try
            {
                PushFollow(FollowFromClausesInSelectStatement);
                ParseFromClauses();
                TrackSet(-1, FollowFromClausesInSelectStatement);
                FollowStackPointer--;
                if (Failed) return statement;

                PushFollow(FollowQueryClausesInSelectStatement);
                ParseQueryClauses();
                TrackSet(-1, FollowQueryClausesInSelectStatement);
                FollowStackPointer--;
                if (Failed) return statement;

                // The node is fetched only if both parts passed without Failed and
                // BacktrackingLevel is zero; otherwise the method returns null.
                if (BacktrackingLevel == 0)
                    statement = QueryEvent<SqlNode>(ParseEvent.CompleteStatement, new object[0]);
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
        return statement;
    }

    /// <summary>
    /// Parses one select unit, made of the quantifier and list followed by the optional sections.
    /// It continues into ParseUnionClause when the next token is 148, 149 or 150.
    /// </summary>
    public void ParseFromClauses()
    {
        try
        {
            try
            {
                PushFollow(FollowSelectDistinctInFromClauses);
                ParseSelectDistinct();
                TrackSet(-1, FollowSelectDistinctInFromClauses);
                FollowStackPointer--;
                if (Failed) return;

                PushFollow(FollowSelectClausesInFromClauses);
                ParseSelectClauses();
                TrackSet(-1, FollowSelectClausesInFromClauses);
                FollowStackPointer--;
                if (Failed) return;

                int hasUnion = 2;
                int next = TokenStream.PeekType(1);
                TrackLookahead(-1, LookaheadTrackingDisabled ? null : new int[] { 148, 149, 150 }, true);
                if (next >= 148 && next <= 150)
                    hasUnion = 1;
                else if (RecoveryMode == 0)
                    EndDecision(-1, true);

                // ParseUnionClause calls back into ParseFromClauses, so a chain of n set operators
                // nests n levels deep, with each level handling the next unit.
                if (hasUnion == 1)
                {
                    PushFollow(FollowUnionClauseInFromClauses);
                    ParseUnionClause();
                    TrackSet(-1, FollowUnionClauseInFromClauses);
                    FollowStackPointer--;
                    if (Failed) return;
                }
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
    }

    /// <summary>
    /// Reads a set operator and raises AddClause with an SqlUnion of the matching SqlUnionType. It
    /// then parses the right-hand select through ParseFromClauses.
    /// </summary>
    public void ParseUnionClause()
    {
        string setOperator = null;
        try
        {
            try
            {
                PushFollow(FollowSetOperatorInUnionClause);
                setOperator = ParseSetOperator();
                TrackSet(-1, FollowSetOperatorInUnionClause);
                FollowStackPointer--;
                if (Failed) return;

                if (BacktrackingLevel == 0)
                {
                    // The operator string is compared against three exact lowercase spellings; any
                    // other value, including null, leaves the type as Union. For example, "except"
                    // yields Except.
                    SqlUnionType unionType = SqlUnionType.Union;
                    if (setOperator == "unionall")
                        unionType = SqlUnionType.UnionAll;
                    else if (setOperator == "except")
                        unionType = SqlUnionType.Except;
                    else if (setOperator == "intersect")
                        unionType = SqlUnionType.Intersect;

                    SqlUnion union = new SqlUnion();
                    union.UnionType = unionType;
                    // AddClause is raised before the right-hand unit is parsed, so for A op1 B op2
                    // C the clause for op1 is added before any events from B or op2.
                    RaiseEvent(ParseEvent.AddClause, new object[] { StmtClauseType.UnionClause, union });
                }

                PushFollow(FollowFromClausesInUnionClause);
                ParseFromClauses();
                TrackSet(-1, FollowFromClausesInUnionClause);
                FollowStackPointer--;
                if (Failed) return;
            }
            catch (RecognitionError error)
            {
                ReportError(error);
                Recover(TokenStream, error);
            }
        }
        finally
        {
            if (BacktrackingLevel == 0 && RecoveryMode == 0)
                Listener.ExitRule(BacktrackingLevel);
        }
    }
}
