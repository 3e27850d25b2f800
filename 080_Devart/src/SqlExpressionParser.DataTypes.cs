/*
 * Recognizes a SQL data-type clause from the token stream and rebuilds it as a type string, such
 * as a name followed by an optional parenthesized suffix. ParseDataType picks a family rule from
 * the first token's type. The family rules in turn call single-token matchers and optional suffix
 * rules for a length, a size, or a precision and scale, and each caller concatenates the pieces it
 * gets back. Every rule shares the SqlParserBase state: Failed is checked after each sub-call and
 * aborts with null, text is built only when BacktrackLevel is 0, and each PushFollow is paired
 * with a FollowPointer decrement. A RecognitionError is reported and recovered inside the rule
 * that caught it.
 */
using Antlr.Runtime;
using Devart.Data.Internal.Parser;

internal partial class SqlExpressionParser : SqlParserBase
{
    /// <summary>
    /// Entry rule for a data type. It chooses one of six branches from the next token and returns
    /// the branch's type text plus any size suffix, or null when the input does not fit or the
    /// parse is speculative.
    /// </summary>
    public string ParseDataType()
    {
        // The three locals stay null on every early return. Callers must read a null result
        // together with Failed or a reported error, never on its own.
        string result = null;
        string typeName = null;
        string sizeSpec = null;
        try
        {
            int alternative = 6;
            // Records every token type that can start a data type, so an error report can list
            // them. While backtracking, null is passed instead of the set. The trailing true is
            // used consistently wherever a lookahead set is recorded before a choice.
            this.TrackExpected(-1, IsBacktracking ? null : new int[]
            {
                34, 103, 104, 105, 107, 108, 109, 110, 111, 112, 113, 114, 115, 116, 117, 118, 119, 120, 121, 122,
                123, 124, 125, 126, 127, 128, 129, 131, 132, 133, 134, 135, 136, 137, 138, 139, 140, 141, 142, 143
            }, true);
            // Returns the token type to branch on, given the same first set split into two groups:
            // 103–143 and the lone 34. Types 106 and 130 are absent because they only follow other
            // tokens, in ParseFloatType and ParseCharTypeName.
            int next = this.PredictToken(1, new int[]
            {
                103, 104, 105, 107, 108, 109, 110, 111, 112, 113, 114, 115, 116, 117, 118, 119, 120, 121, 122,
                123, 124, 125, 126, 127, 128, 129, 131, 132, 133, 134, 135, 136, 137, 138, 139, 140, 141, 142, 143
            }, new int[] { 34 });
            switch (next)
            {
                // Types 103–116 are the same range ParseTypeCategory accepts, so a token routed
                // here is always one it can start on.
                case 103:
                case 104:
                case 105:
                case 107:
                case 108:
                case 109:
                case 110:
                case 111:
                case 112:
                case 113:
                case 114:
                case 115:
                case 116:
                {
                    alternative = 1;
                    break;
                }
                // Types 117–122 go to ParseStringFamilyType, whose own split is 117–119 versus
                // 120–122.
                case 117:
                case 118:
                case 119:
                case 120:
                case 121:
                case 122:
                {
                    alternative = 2;
                    break;
                }
                // These eleven types match exactly the set tracked at the start of
                // ParseNationalOrLobType. Type 130 is skipped because it only appears after 128 or
                // 129.
                case 123:
                case 124:
                case 125:
                case 126:
                case 127:
                case 128:
                case 129:
                case 131:
                case 132:
                case 133:
                case 134:
                {
                    alternative = 3;
                    break;
                }
                // Types 135–140 and 143 share a branch that reads an object name. Types 141 and
                // 142, which fall between them numerically, are sent elsewhere.
                case 135:
                case 136:
                case 137:
                case 138:
                case 139:
                case 140:
                case 143:
                {
                    alternative = 4;
                    break;
                }
                case 141:
                case 142:
                {
                    alternative = 5;
                    break;
                }
                // Type 34 is the only branch that can carry a precision-and-scale suffix at this
                // level.
                case 34:
                {
                    alternative = 6;
                    break;
                }
                default:
                {
                    // No case matched. The error is registered through SetError and the rule
                    // returns null at once, without throwing, so the catch block below is not
                    // involved.
                    NoViableAltError error = new NoViableAltError("", 75, 0, input);
                    this.TrackExpected(-1, false);
                    this.SetError(error);
                    return result;
                }
            }

            switch (alternative)
            {
                case 1:
                {
                    // PushFollow before a sub-rule and FollowPointer-- after it keep the follow
                    // stack balanced. Removing either one would shift every follow set used by
                    // later error recovery.
                    this.PushFollow(DfaStateH0);
                    typeName = this.ParseTypeCategory();
                    this.RecordFollow(-1, DfaStateH0);
                    FollowPointer--;
                    // A failed sub-rule leaves Failed set. The early return passes it up
                    // unchanged, and result is still null.
                    if (Failed)
                    {
                        return result;
                    }

                    break;
                }
                case 2:
                {
                    this.PushFollow(DfaStateH1);
                    typeName = this.ParseStringFamilyType();
                    this.RecordFollow(-1, DfaStateH1);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    break;
                }
                case 3:
                {
                    this.PushFollow(DfaStateH2);
                    typeName = this.ParseNationalOrLobType();
                    this.RecordFollow(-1, DfaStateH2);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    break;
                }
                case 4:
                {
                    this.PushFollow(DfaStateH3);
                    typeName = this.ParseObjectName();
                    this.RecordFollow(-1, DfaStateH3);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    break;
                }
                case 5:
                {
                    this.PushFollow(DfaStateH4);
                    typeName = this.ParseKeywordValue();
                    this.RecordFollow(-1, DfaStateH4);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    break;
                }
                case 6:
                {
                    this.PushFollow(DfaStateH5);
                    typeName = this.ParseQuotedName();
                    this.RecordFollow(-1, DfaStateH5);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    // The suffix is optional. It defaults to absent and is taken only when the
                    // next token is 68, which is the token ParsePrecisionAndScale matches first.
                    int sizeAlternative = 2;
                    int following = input.LA(1);
                    this.TrackExpected(-1, IsBacktracking ? null : new int[] { 68 }, true);
                    if (following == 68)
                    {
                        sizeAlternative = 1;
                    }
                    else if (ErrorMode == ErrorMode.None)
                    {
                        // The suffix was not taken. With no error mode active, the expected-token
                        // record is reset, so token 68 is not reported later as missing.
                        this.TrackExpected(-1, true);
                    }

                    if (sizeAlternative == 1)
                    {
                        this.PushFollow(DfaStateH6);
                        // Only the quoted-name branch can produce sizeSpec. In every other branch
                        // it stays null.
                        sizeSpec = this.ParsePrecisionAndScale();
                        this.RecordFollow(-1, DfaStateH6);
                        FollowPointer--;
                        if (Failed)
                        {
                            return result;
                        }
                    }

                    break;
                }
            }

            if (BacktrackLevel == 0)
            {
                // The two pieces are joined with C# string concatenation, where a null piece adds
                // nothing. A quoted name "T" with suffix "(10, 2)" gives "T(10, 2)", and "T"
                // without a suffix gives "T".
                result = typeName + sizeSpec;
            }
        }
        catch (RecognitionError ex)
        {
            // A thrown RecognitionError is reported and then recovered from. The method still
            // returns whatever result held, which is null unless the concatenation had already
            // run.
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            // Context is released only at the outermost level and only with no error mode active.
            // Speculative calls therefore leave their context in place for the level above.
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Reads token 68, a number and token 69, and returns the number wrapped in parentheses. For
    /// example, the number "8" becomes "(8)". Each of the three steps can fail and return null.
    /// </summary>
    public string ParseParenthesizedSize()
    {
        string result = null;
        string size = null;
        try
        {
            // Match checks the token type and consumes it. On a mismatch it sets Failed instead of
            // throwing, which is why Failed is tested right after.
            this.Match(input, 68, DfaStateH7);
            if (Failed)
            {
                return result;
            }

            this.PushFollow(DfaStateH8);
            size = this.ParseNumber();
            this.RecordFollow(-1, DfaStateH8);
            FollowPointer--;
            if (Failed)
            {
                return result;
            }

            this.Match(input, 69, DfaStateH9);
            if (Failed)
            {
                return result;
            }

            if (BacktrackLevel == 0)
            {
                // The result is rebuilt from the number's text rather than copied from the source
                // tokens. Spacing inside the parentheses is therefore normalized, for example "( 8
                // )" becomes "(8)".
                result = "(" + size + ")";
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Reads token 68, then either a number with an optional second number after token 95, or a
    /// single token 86, then token 69. It returns the values joined by ", " in parentheses.
    /// </summary>
    public string ParsePrecisionAndScale()
    {
        string result = null;
        string precision = null;
        string scale = null;
        try
        {
            this.Match(input, 68, DfaStateIa);
            if (Failed)
            {
                return result;
            }

            int alternative = 2;
            int next = input.LA(1);
            this.TrackExpected(-1, IsBacktracking ? null : new int[] { 12, 14, 15, 86 }, true);
            // Types 12, 14 and 15 are the lookahead that sends the parse into ParseNumber. Type 86
            // takes the one-token branch. Anything else is a no-viable-alternative error.
            if (next == 12 || next >= 14 && next <= 15)
            {
                alternative = 1;
            }
            else if (next == 86)
            {
                alternative = 2;
            }
            else
            {
                // This is reached when the token after 68 can start neither branch. The error is
                // set without throwing and null is returned.
                NoViableAltError error = new NoViableAltError("", 77, 0, input);
                this.TrackExpected(-1, false);
                this.SetError(error);
                return result;
            }

            switch (alternative)
            {
                case 1:
                {
                    this.PushFollow(DfaStateIb);
                    precision = this.ParseNumber();
                    this.RecordFollow(-1, DfaStateIb);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    // The second number is optional and is read only when token 95 follows the
                    // first one. Without it, scale stays null.
                    int scaleAlternative = 2;
                    int following = input.LA(1);
                    this.TrackExpected(-1, IsBacktracking ? null : new int[] { 95 }, true);
                    if (following == 95)
                    {
                        scaleAlternative = 1;
                    }
                    else if (ErrorMode == ErrorMode.None)
                    {
                        this.TrackExpected(-1, true);
                    }

                    if (scaleAlternative == 1)
                    {
                        // Token 95 is consumed before the second ParseNumber. If token 95 is
                        // missing here, Failed is set and the rule stops.
                        this.Match(input, 95, DfaStateIc);
                        if (Failed)
                        {
                            return result;
                        }

                        this.PushFollow(DfaStateId);
                        scale = this.ParseNumber();
                        this.RecordFollow(-1, DfaStateId);
                        FollowPointer--;
                        if (Failed)
                        {
                            return result;
                        }
                    }

                    break;
                }
                case 2:
                {
                    // In this branch only one token sits between 68 and 69, so scale is never set.
                    this.Match(input, 86, DfaStateIe);
                    if (Failed)
                    {
                        return result;
                    }

                    if (BacktrackLevel == 0)
                    {
                        // The text is read from offset -1, the token just matched, so precision
                        // holds token 86's own spelling.
                        precision = this.GetTokenText(-1);
                    }

                    break;
                }
            }

            // Both branches must close with token 69 before any text is produced.
            this.Match(input, 69, DfaStateIf);
            if (Failed)
            {
                return result;
            }

            if (BacktrackLevel == 0)
            {
                // JoinValues receives precision and scale, and scale may be null. With precision
                // "10" and scale "2", the result is "(10, 2)".
                result = "(" + SqlParserBase.JoinValues(", ", new object[] { precision, scale }) + ")";
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Has the same shape as ParseParenthesizedSize, namely 68, a number and 69, giving "(n)". It
    /// uses its own follow states, so errors are recovered against this rule's context.
    /// ParseNationalOrLobType calls it for the optional length after a character type.
    /// </summary>
    public string ParseParenthesizedLength()
    {
        string result = null;
        string length = null;
        try
        {
            this.Match(input, 68, DfaStateIg);
            if (Failed)
            {
                return result;
            }

            this.PushFollow(DfaStateIh);
            length = this.ParseNumber();
            this.RecordFollow(-1, DfaStateIh);
            FollowPointer--;
            if (Failed)
            {
                return result;
            }

            this.Match(input, 69, DfaStateIi);
            if (Failed)
            {
                return result;
            }

            if (BacktrackLevel == 0)
            {
                result = "(" + length + ")";
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Reads 68, then either a number or a single token 86, then 69, and returns that one value in
    /// parentheses. Unlike ParsePrecisionAndScale, it never reads a second value after token 95.
    /// </summary>
    public string ParseParenthesizedLengthOrMax()
    {
        string result = null;
        string length = null;
        try
        {
            this.Match(input, 68, DfaStateIj);
            if (Failed)
            {
                return result;
            }

            int alternative = 2;
            int next = input.LA(1);
            this.TrackExpected(-1, IsBacktracking ? null : new int[] { 12, 14, 15, 86 }, true);
            // The split here is the same as in ParsePrecisionAndScale: types 12, 14 and 15 lead to
            // ParseNumber, and type 86 is taken as a single token.
            if (next == 12 || next >= 14 && next <= 15)
            {
                alternative = 1;
            }
            else if (next == 86)
            {
                alternative = 2;
            }
            else
            {
                NoViableAltError error = new NoViableAltError("", 78, 0, input);
                this.TrackExpected(-1, false);
                this.SetError(error);
                return result;
            }

            switch (alternative)
            {
                case 1:
                {
                    this.PushFollow(DfaStateIk);
                    length = this.ParseNumber();
                    this.RecordFollow(-1, DfaStateIk);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    break;
                }
                case 2:
                {
                    this.Match(input, 86, DfaStateIl);
                    if (Failed)
                    {
                        return result;
                    }

                    if (BacktrackLevel == 0)
                    {
                        // The token's own text becomes the length, so token 86 spelled "X" gives
                        // "(X)".
                        length = this.GetTokenText(-1);
                    }

                    break;
                }
            }

            this.Match(input, 69, DfaStateIm);
            if (Failed)
            {
                return result;
            }

            if (BacktrackLevel == 0)
            {
                result = "(" + length + ")";
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Covers the types from 103 to 105. Types 104 and 105 go through ParseFloatType and may take a
    /// "(n)" size, while 103 is a single token with no suffix. It returns the type text followed by
    /// any size.
    /// </summary>
    public string ParseTypeWithOptionalScale()
    {
        string result = null;
        string typeName = null;
        string sizeSpec = null;
        try
        {
            int alternative = 2;
            int next = input.LA(1);
            this.TrackExpected(-1, IsBacktracking ? null : new int[] { 103, 104, 105 }, true);
            // Types 104 and 105 are grouped because ParseFloatType accepts exactly those two as
            // its first token.
            if (next >= 104 && next <= 105)
            {
                alternative = 1;
            }
            else if (next == 103)
            {
                alternative = 2;
            }
            else
            {
                NoViableAltError error = new NoViableAltError("", 80, 0, input);
                this.TrackExpected(-1, false);
                this.SetError(error);
                return result;
            }

            switch (alternative)
            {
                case 1:
                {
                    this.PushFollow(DfaStateIn);
                    typeName = this.ParseFloatType();
                    this.RecordFollow(-1, DfaStateIn);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    int sizeAlternative = 2;
                    int following = input.LA(1);
                    this.TrackExpected(-1, IsBacktracking ? null : new int[] { 68 }, true);
                    if (following == 68)
                    {
                        sizeAlternative = 1;
                    }
                    else if (ErrorMode == ErrorMode.None)
                    {
                        this.TrackExpected(-1, true);
                    }

                    if (sizeAlternative == 1)
                    {
                        this.PushFollow(DfaStateIo);
                        // The size suffix is read only after the 104/105 form, and only when token
                        // 68 follows.
                        sizeSpec = this.ParseParenthesizedSize();
                        this.RecordFollow(-1, DfaStateIo);
                        FollowPointer--;
                        if (Failed)
                        {
                            return result;
                        }
                    }

                    break;
                }
                case 2:
                {
                    this.Match(input, 103, DfaStateIp);
                    if (Failed)
                    {
                        return result;
                    }

                    if (BacktrackLevel == 0)
                    {
                        // For type 103 the returned text is the token's own spelling, and sizeSpec
                        // stays null.
                        typeName = this.GetTokenText(-1);
                    }

                    break;
                }
            }

            if (BacktrackLevel == 0)
            {
                result = typeName + sizeSpec;
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the text of a lone token 104. The two-token sequence 105 then 106 is always returned
    /// as the literal "float", whatever the source spelling.
    /// </summary>
    public string ParseFloatType()
    {
        string result = null;
        try
        {
            int alternative = 2;
            int next = input.LA(1);
            this.TrackExpected(-1, IsBacktracking ? null : new int[] { 104, 105 }, true);
            if (next == 104)
            {
                alternative = 1;
            }
            else if (next == 105)
            {
                alternative = 2;
            }
            else
            {
                NoViableAltError error = new NoViableAltError("", 81, 0, input);
                this.TrackExpected(-1, false);
                this.SetError(error);
                return result;
            }

            switch (alternative)
            {
                case 1:
                {
                    // In the single-token form, the source spelling is kept as it appears.
                    this.Match(input, 104, DfaStateIq);
                    if (Failed)
                    {
                        return result;
                    }

                    if (BacktrackLevel == 0)
                    {
                        result = this.GetTokenText(-1);
                    }

                    break;
                }
                case 2:
                {
                    this.Match(input, 105, DfaStateIr);
                    if (Failed)
                    {
                        return result;
                    }

                    // Token 106 is required after 105. If it is absent, the rule fails and the
                    // caller's Failed check aborts the whole data type.
                    this.Match(input, 106, DfaStateIs);
                    if (Failed)
                    {
                        return result;
                    }

                    if (BacktrackLevel == 0)
                    {
                        // The fixed literal is returned regardless of the spelling of tokens 105
                        // and 106.
                        result = "float";
                    }

                    break;
                }
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Splits the numeric-start types: 107–116 go to ParseExactNumericType and 103–105 go to
    /// ParseTypeWithOptionalScale. It returns the sub-rule's text unchanged.
    /// </summary>
    public string ParseTypeCategory()
    {
        string result = null;
        string typeName = null;
        try
        {
            int alternative = 2;
            int next = input.LA(1);
            this.TrackExpected(-1, IsBacktracking ? null : new int[]
            {
                103, 104, 105, 107, 108, 109, 110, 111, 112, 113, 114, 115, 116
            }, true);
            // The two ranges do not overlap and together cover the tracked set. Only a token
            // outside 103–116 reaches the error branch.
            if (next >= 107 && next <= 116)
            {
                alternative = 1;
            }
            else if (next >= 103 && next <= 105)
            {
                alternative = 2;
            }
            else
            {
                NoViableAltError error = new NoViableAltError("", 82, 0, input);
                this.TrackExpected(-1, false);
                this.SetError(error);
                return result;
            }

            switch (alternative)
            {
                case 1:
                {
                    this.PushFollow(DfaStateIt);
                    typeName = this.ParseExactNumericType();
                    this.RecordFollow(-1, DfaStateIt);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    break;
                }
                case 2:
                {
                    this.PushFollow(DfaStateIu);
                    typeName = this.ParseTypeWithOptionalScale();
                    this.RecordFollow(-1, DfaStateIu);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    break;
                }
            }

            if (BacktrackLevel == 0)
            {
                result = typeName;
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Types 107–114 are read as a single token with no suffix. Types 115 and 116 may be followed
    /// by a bracketed precision and optional scale, which is appended to the type text.
    /// </summary>
    public string ParseExactNumericType()
    {
        string result = null;
        string typeName = null;
        string precisionSpec = null;
        try
        {
            int alternative = 2;
            int next = input.LA(1);
            this.TrackExpected(-1, IsBacktracking ? null : new int[]
            {
                107, 108, 109, 110, 111, 112, 113, 114, 115, 116
            }, true);
            // Only the 115–116 branch looks for a following token 68. A parenthesis after an
            // integer-type token is left for the caller to handle or reject.
            if (next >= 107 && next <= 114)
            {
                alternative = 1;
            }
            else if (next >= 115 && next <= 116)
            {
                alternative = 2;
            }
            else
            {
                NoViableAltError error = new NoViableAltError("", 84, 0, input);
                this.TrackExpected(-1, false);
                this.SetError(error);
                return result;
            }

            switch (alternative)
            {
                case 1:
                {
                    this.PushFollow(DfaStateIv);
                    typeName = this.ParseIntegerType();
                    this.RecordFollow(-1, DfaStateIv);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    break;
                }
                case 2:
                {
                    this.PushFollow(DfaStateIw);
                    typeName = this.ParseDecimalType();
                    this.RecordFollow(-1, DfaStateIw);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    // The suffix is optional here as well. Both precision and scale come from
                    // ParseBracketedPrecisionScale, so the one-token 86 form is not accepted in
                    // this position.
                    int precisionAlternative = 2;
                    int following = input.LA(1);
                    this.TrackExpected(-1, IsBacktracking ? null : new int[] { 68 }, true);
                    if (following == 68)
                    {
                        precisionAlternative = 1;
                    }
                    else if (ErrorMode == ErrorMode.None)
                    {
                        this.TrackExpected(-1, true);
                    }

                    if (precisionAlternative == 1)
                    {
                        this.PushFollow(DfaStateIx);
                        precisionSpec = this.ParseBracketedPrecisionScale();
                        this.RecordFollow(-1, DfaStateIx);
                        FollowPointer--;
                        if (Failed)
                        {
                            return result;
                        }
                    }

                    break;
                }
            }

            if (BacktrackLevel == 0)
            {
                // For example, type text "D" with suffix "(18, 4)" gives "D(18, 4)", and "D" alone
                // stays "D".
                result = typeName + precisionSpec;
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Reads 68, a number, an optional 95 followed by a second number, then 69. It returns "(p)" or
    /// "(p, s)" through JoinValues. It is the numeric-only form of ParsePrecisionAndScale's first
    /// branch.
    /// </summary>
    public string ParseBracketedPrecisionScale()
    {
        string result = null;
        string precision = null;
        string scale = null;
        try
        {
            this.Match(input, 68, DfaStateIy);
            if (Failed)
            {
                return result;
            }

            this.PushFollow(DfaStateIz);
            precision = this.ParseNumber();
            this.RecordFollow(-1, DfaStateIz);
            FollowPointer--;
            if (Failed)
            {
                return result;
            }

            // As before, the scale is read only if token 95 follows the first number. Otherwise
            // the next token must be 69.
            int scaleAlternative = 2;
            int following = input.LA(1);
            this.TrackExpected(-1, IsBacktracking ? null : new int[] { 95 }, true);
            if (following == 95)
            {
                scaleAlternative = 1;
            }
            else if (ErrorMode == ErrorMode.None)
            {
                this.TrackExpected(-1, true);
            }

            if (scaleAlternative == 1)
            {
                this.Match(input, 95, DfaStateI0);
                if (Failed)
                {
                    return result;
                }

                this.PushFollow(DfaStateI1);
                scale = this.ParseNumber();
                this.RecordFollow(-1, DfaStateI1);
                FollowPointer--;
                if (Failed)
                {
                    return result;
                }
            }

            this.Match(input, 69, DfaStateI2);
            if (Failed)
            {
                return result;
            }

            if (BacktrackLevel == 0)
            {
                // Formatting is the same as in ParsePrecisionAndScale, so both rules produce the
                // same text for the same numbers.
                result = "(" + SqlParserBase.JoinValues(", ", new object[] { precision, scale }) + ")";
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Matches any single token in the range 107–114 and returns its text.
    /// </summary>
    public string ParseIntegerType()
    {
        string result = null;
        try
        {
            // Checks the range inline instead of calling Match, because the rule accepts a set of
            // token types rather than one.
            if (input.LA(1) >= 107 && input.LA(1) <= 114)
            {
                // Records an empty follow set for this one-token step before the token is
                // consumed.
                this.RecordFollow(1, new TokenBitSet(new ulong[0]));
                this.ConsumeToken();
                // Both flags are cleared after a successful consume, so the caller's Failed check
                // sees this step as a success.
                ErrorRecovery = false;
                Failed = false;
            }
            else
            {
                // The token is outside the range. A set-mismatch error with no set is registered
                // and null is returned, and nothing is consumed.
                MismatchedSetError error = new MismatchedSetError((TokenBitSet)null, input);
                this.SetError(error);
                return result;
            }

            if (BacktrackLevel == 0)
            {
                // The result is the source spelling of the consumed token.
                result = this.GetTokenText(-1);
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Uses the same set-match pattern as ParseIntegerType, restricted to types 115 and 116, and
    /// returns the matched token's text.
    /// </summary>
    public string ParseDecimalType()
    {
        string result = null;
        try
        {
            if (input.LA(1) >= 115 && input.LA(1) <= 116)
            {
                this.RecordFollow(1, new TokenBitSet(new ulong[0]));
                this.ConsumeToken();
                ErrorRecovery = false;
                Failed = false;
            }
            else
            {
                MismatchedSetError error = new MismatchedSetError((TokenBitSet)null, input);
                this.SetError(error);
                return result;
            }

            if (BacktrackLevel == 0)
            {
                result = this.GetTokenText(-1);
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Types 117–119 produce a bare type name. Types 120–122 may be followed by a "(n)" size, which
    /// is appended.
    /// </summary>
    public string ParseStringFamilyType()
    {
        string result = null;
        string typeName = null;
        string sizeSpec = null;
        try
        {
            int alternative = 2;
            int next = input.LA(1);
            this.TrackExpected(-1, IsBacktracking ? null : new int[] { 117, 118, 119, 120, 121, 122 }, true);
            // The first token alone decides the branch. The two ranges are contiguous and disjoint
            // within 117–122.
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
                NoViableAltError error = new NoViableAltError("", 87, 0, input);
                this.TrackExpected(-1, false);
                this.SetError(error);
                return result;
            }

            switch (alternative)
            {
                case 1:
                {
                    this.PushFollow(DfaStateI5);
                    typeName = this.ParseShortNameType();
                    this.RecordFollow(-1, DfaStateI5);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    break;
                }
                case 2:
                {
                    this.PushFollow(DfaStateI6);
                    typeName = this.ParseLongNameType();
                    this.RecordFollow(-1, DfaStateI6);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    // Only the 120–122 branch accepts a size. After a 117–119 token, a token 68 is
                    // not consumed here.
                    int sizeAlternative = 2;
                    int following = input.LA(1);
                    this.TrackExpected(-1, IsBacktracking ? null : new int[] { 68 }, true);
                    if (following == 68)
                    {
                        sizeAlternative = 1;
                    }
                    else if (ErrorMode == ErrorMode.None)
                    {
                        this.TrackExpected(-1, true);
                    }

                    if (sizeAlternative == 1)
                    {
                        this.PushFollow(DfaStateI7);
                        sizeSpec = this.ParseParenthesizedSize();
                        this.RecordFollow(-1, DfaStateI7);
                        FollowPointer--;
                        if (Failed)
                        {
                            return result;
                        }
                    }

                    break;
                }
            }

            if (BacktrackLevel == 0)
            {
                result = typeName + sizeSpec;
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Set-match for a single token in 117–119. It returns the token's text, or null with an error
    /// when the token is outside the range.
    /// </summary>
    public string ParseShortNameType()
    {
        string result = null;
        try
        {
            if (input.LA(1) >= 117 && input.LA(1) <= 119)
            {
                this.RecordFollow(1, new TokenBitSet(new ulong[0]));
                this.ConsumeToken();
                ErrorRecovery = false;
                Failed = false;
            }
            else
            {
                MismatchedSetError error = new MismatchedSetError((TokenBitSet)null, input);
                this.SetError(error);
                return result;
            }

            if (BacktrackLevel == 0)
            {
                result = this.GetTokenText(-1);
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Set-match for a single token in 120–122. It returns the token's text, or null with an error
    /// when the token is outside the range.
    /// </summary>
    public string ParseLongNameType()
    {
        string result = null;
        try
        {
            if (input.LA(1) >= 120 && input.LA(1) <= 122)
            {
                this.RecordFollow(1, new TokenBitSet(new ulong[0]));
                this.ConsumeToken();
                ErrorRecovery = false;
                Failed = false;
            }
            else
            {
                MismatchedSetError error = new MismatchedSetError((TokenBitSet)null, input);
                this.SetError(error);
                return result;
            }

            if (BacktrackLevel == 0)
            {
                result = this.GetTokenText(-1);
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Chooses among four branches for types 123–134. The branches are a character type with an
    /// optional length, a ParseTypeSpec form, a text form where a leading 123 turns the name into
    /// "ntext", and a lone token 126. It returns the type name plus any length.
    /// </summary>
    public string ParseNationalOrLobType()
    {
        string result = null;
        IToken nationalToken = null;
        string typeName = null;
        string lengthSpec = null;
        try
        {
            int alternative = 4;
            this.TrackExpected(-1, IsBacktracking ? null : new int[]
            {
                123, 124, 125, 126, 127, 128, 129, 131, 132, 133, 134
            }, true);
            // Most tokens decide the branch on their own. Types 123, 128 and 129 can start more
            // than one branch, so they need more lookahead or speculation.
            switch (input.LA(1))
            {
                case 123:
                {
                    // After 123, the second token separates the text form, where 124 follows, from
                    // the character forms, where 128 or 129 follows.
                    int second = input.LA(2);
                    this.TrackExpected(1, IsBacktracking ? null : new int[] { 124, 128, 129 }, true);
                    // A following 128 or 129 is still ambiguous. The SpeculateB8 and SpeculateCa
                    // results pick the branch, and they are tried in that order.
                    if (second >= 128 && second <= 129)
                    {
                        input.LA(3);
                        // If SpeculateB8 returns true, branch 1 wins even when SpeculateCa would
                        // also succeed.
                        if (this.SpeculateB8())
                        {
                            alternative = 1;
                            break;
                        }

                        if (this.SpeculateCa())
                        {
                            alternative = 2;
                            break;
                        }

                        // Both speculations failed, so the error is marked as raised at a deeper
                        // state than the first-token error below.
                        NoViableAltError ambiguous = new NoViableAltError("", 91, 2, input);
                        if (ErrorMode == ErrorMode.None)
                        {
                            // With no error mode active, the context stored at BacktrackLevel + 1
                            // is restored before the error is set.
                            this.RestoreContext(Contexts.Get(BacktrackLevel + 1));
                        }

                        this.SetError(ambiguous);
                        return result;
                    }

                    // The sequence 123 124 takes the text branch. Any other second token after 123
                    // is an error.
                    if (second == 124)
                    {
                        alternative = 3;
                    }
                    else
                    {
                        NoViableAltError error = new NoViableAltError("", 91, 1, input);
                        this.TrackExpected(1, false);
                        this.SetError(error);
                        return result;
                    }

                    break;
                }
                case 128:
                case 129:
                {
                    // Without a leading 123, a 128 or 129 is resolved by the same two
                    // speculations, in the same order.
                    input.LA(2);
                    if (this.SpeculateB8())
                    {
                        alternative = 1;
                    }
                    else if (this.SpeculateCa())
                    {
                        alternative = 2;
                    }
                    else
                    {
                        NoViableAltError ambiguous = new NoViableAltError("", 91, 2, input);
                        if (ErrorMode == ErrorMode.None)
                        {
                            this.RestoreContext(Contexts.Get(BacktrackLevel + 1));
                        }

                        this.SetError(ambiguous);
                        return result;
                    }

                    break;
                }
                // Token 127 can only start branch 1, where ParseCharLengthSpec accepts it
                // directly.
                case 127:
                {
                    alternative = 1;
                    break;
                }
                case 131:
                case 132:
                case 133:
                case 134:
                {
                    alternative = 2;
                    break;
                }
                case 124:
                case 125:
                {
                    alternative = 3;
                    break;
                }
                case 126:
                {
                    alternative = 4;
                    break;
                }
                default:
                {
                    NoViableAltError error = new NoViableAltError("", 91, 0, input);
                    this.TrackExpected(-1, false);
                    this.SetError(error);
                    return result;
                }
            }

            // Only branch 1 can set lengthSpec. The other branches return typeName alone.
            switch (alternative)
            {
                case 1:
                {
                    this.PushFollow(DfaStateJa);
                    typeName = this.ParseCharLengthSpec();
                    this.RecordFollow(-1, DfaStateJa);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    // The length is optional, and ParseParenthesizedLength is called only when
                    // token 68 follows the character type.
                    int lengthAlternative = 2;
                    int following = input.LA(1);
                    this.TrackExpected(-1, IsBacktracking ? null : new int[] { 68 }, true);
                    if (following == 68)
                    {
                        lengthAlternative = 1;
                    }
                    else if (ErrorMode == ErrorMode.None)
                    {
                        this.TrackExpected(-1, true);
                    }

                    if (lengthAlternative == 1)
                    {
                        this.PushFollow(DfaStateJb);
                        lengthSpec = this.ParseParenthesizedLength();
                        this.RecordFollow(-1, DfaStateJb);
                        FollowPointer--;
                        if (Failed)
                        {
                            return result;
                        }
                    }

                    break;
                }
                case 2:
                {
                    this.PushFollow(DfaStateJc);
                    typeName = this.ParseTypeSpec();
                    this.RecordFollow(-1, DfaStateJc);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    break;
                }
                case 3:
                {
                    // Branch 3 allows an optional 123 before 124, or a lone 125. Its name comes
                    // from the last token matched, unless the 123 was present.
                    int textAlternative = 2;
                    int next = input.LA(1);
                    this.TrackExpected(-1, IsBacktracking ? null : new int[] { 123, 124, 125 }, true);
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
                        NoViableAltError error = new NoViableAltError("", 90, 0, input);
                        this.TrackExpected(-1, false);
                        this.SetError(error);
                        return result;
                    }

                    switch (textAlternative)
                    {
                        case 1:
                        {
                            // This choice is nested inside textAlternative 1, because a leading
                            // 123 is allowed only before token 124 and never before 125.
                            int nationalAlternative = 2;
                            int current = input.LA(1);
                            this.TrackExpected(-1, IsBacktracking ? null : new int[] { 123 }, true);
                            if (current == 123)
                            {
                                nationalAlternative = 1;
                            }
                            else if (ErrorMode == ErrorMode.None)
                            {
                                this.TrackExpected(-1, true);
                            }

                            if (nationalAlternative == 1)
                            {
                                // The token is captured before Match consumes it. A non-null value
                                // is how the rule later knows that 123 was present.
                                nationalToken = input.LT(1);
                                this.Match(input, 123, DfaStateJd);
                                if (Failed)
                                {
                                    return result;
                                }
                            }

                            this.Match(input, 124, DfaStateJe);
                            if (Failed)
                            {
                                return result;
                            }

                            break;
                        }
                        case 2:
                        {
                            this.Match(input, 125, DfaStateJf);
                            if (Failed)
                            {
                                return result;
                            }

                            break;
                        }
                    }

                    if (BacktrackLevel == 0)
                    {
                        // The name is taken from the last token matched. For example, a lone 124
                        // or a lone 125 gives that token's own spelling.
                        typeName = this.GetTokenText(-1);
                        if (nationalToken != null)
                        {
                            // The sequence 123 124 is normalized to the literal "ntext", and the
                            // spelling of 124 is discarded.
                            typeName = "ntext";
                        }
                    }

                    break;
                }
                case 4:
                {
                    this.Match(input, 126, DfaStateJg);
                    if (Failed)
                    {
                        return result;
                    }

                    if (BacktrackLevel == 0)
                    {
                        // Token 126 is returned as spelled, and it never takes a length suffix at
                        // this level.
                        typeName = this.GetTokenText(-1);
                    }

                    break;
                }
            }

            if (BacktrackLevel == 0)
            {
                // For example, a character type "varchar" with length "(20)" gives "varchar(20)",
                // and a text form gives just its name.
                result = typeName + lengthSpec;
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns a normalized character-type name from ParseCharTypeName when the input starts with
    /// 123, 128 or 129. A lone 127 is returned as spelled.
    /// </summary>
    public string ParseCharLengthSpec()
    {
        string result = null;
        string typeName = null;
        try
        {
            int alternative = 2;
            int next = input.LA(1);
            this.TrackExpected(-1, IsBacktracking ? null : new int[] { 123, 127, 128, 129 }, true);
            // This is the same first set that led to branch 1 in ParseNationalOrLobType, split
            // between the multi-token form and token 127.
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
                NoViableAltError error = new NoViableAltError("", 92, 0, input);
                this.TrackExpected(-1, false);
                this.SetError(error);
                return result;
            }

            switch (alternative)
            {
                case 1:
                {
                    this.PushFollow(DfaStateJh);
                    typeName = this.ParseCharTypeName();
                    this.RecordFollow(-1, DfaStateJh);
                    FollowPointer--;
                    if (Failed)
                    {
                        return result;
                    }

                    break;
                }
                case 2:
                {
                    this.Match(input, 127, DfaStateJi);
                    if (Failed)
                    {
                        return result;
                    }

                    break;
                }
            }

            if (BacktrackLevel == 0)
            {
                // In the 127 branch typeName stays null, so the fallback takes the text of the
                // token just matched. In the other branch the name from ParseCharTypeName is kept.
                result = typeName ?? this.GetTokenText(-1);
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// Reads an optional 123, a required 128 or 129, and an optional 130. It maps the presence of
    /// the two optional tokens to one of four fixed names and ignores all source spellings.
    /// </summary>
    public string ParseCharTypeName()
    {
        string result = null;
        IToken nationalToken = null;
        IToken varyingToken = null;
        try
        {
            // A missing 123 is not an error. The choice defaults to skipping it, and the
            // expected-token record is reset when no error mode is active.
            int nationalAlternative = 2;
            int next = input.LA(1);
            this.TrackExpected(-1, IsBacktracking ? null : new int[] { 123 }, true);
            if (next == 123)
            {
                nationalAlternative = 1;
            }
            else if (ErrorMode == ErrorMode.None)
            {
                this.TrackExpected(-1, true);
            }

            if (nationalAlternative == 1)
            {
                nationalToken = input.LT(1);
                this.Match(input, 123, DfaStateJj);
                if (Failed)
                {
                    return result;
                }
            }

            // Types 128 and 129 are interchangeable here, because the result below does not depend
            // on which one was consumed.
            if (input.LA(1) >= 128 && input.LA(1) <= 129)
            {
                this.RecordFollow(1, new TokenBitSet(new ulong[] { 2UL, 0UL, 4UL }));
                this.ConsumeToken();
                ErrorRecovery = false;
                Failed = false;
            }
            else
            {
                MismatchedSetError error = new MismatchedSetError((TokenBitSet)null, input);
                this.SetError(error);
                return result;
            }

            // Token 130 is optional and is captured only so its presence can be tested later.
            int varyingAlternative = 2;
            int following = input.LA(1);
            this.TrackExpected(-1, IsBacktracking ? null : new int[] { 130 }, true);
            if (following == 130)
            {
                varyingAlternative = 1;
            }
            else if (ErrorMode == ErrorMode.None)
            {
                this.TrackExpected(-1, true);
            }

            if (varyingAlternative == 1)
            {
                varyingToken = input.LT(1);
                this.Match(input, 130, DfaStateJl);
                if (Failed)
                {
                    return result;
                }
            }

            if (BacktrackLevel == 0)
            {
                // With 123 and 130 both present the result is "nvarchar", and with only 123 it is
                // "nchar". With only 130 it is "varchar", and with neither it is "char". For
                // example, 123 128 130 gives "nvarchar", and 129 alone gives "char".
                if (nationalToken != null)
                    if (varyingToken != null) result = "nvarchar";
                    else result = "nchar";
                else if (varyingToken != null) result = "varchar";
                else result = "char";
            }
        }
        catch (RecognitionError ex)
        {
            this.ReportError(ex);
            this.Recover(input, ex);
        }
        finally
        {
            if (BacktrackLevel == 0 && ErrorMode == ErrorMode.None)
            {
                Contexts.Release(BacktrackLevel);
            }
        }

        return result;
    }
}
