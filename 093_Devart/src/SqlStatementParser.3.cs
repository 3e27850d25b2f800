/*
 * Parses operands, terms and bracketed sub-forms from a token stream: each method chooses one
 * branch by inspecting upcoming token numbers, calls the sub-rule for that branch, then returns
 * the node or passes it on through a ParseEvent. ParseStatement and ParseOperand send input to a
 * prefix path, to ParseBinaryTerm, or to a nested form that starts at token 68. ParseBinaryTerm
 * then chooses between ParsePrimary and ParsePrimaryExpression, using up to four tokens of
 * lookahead and the fr/fx checks when token 34 comes first. ParseUnaryExpression and ParseOperand
 * call each other, so prefix branches nest once per step. Every method shares the same catch and
 * finally steps and produces results only while cov is zero; a failed choice goes through the two
 * ReportNoViable helpers and leaves the result null.
 */
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlStatementParser : ExpressionParser
{
    /// <summary>
    /// Returns the node from ParsePrimary (alt2 = 1) or ParsePrimaryExpression (alt2 = 2) when cov
    /// is zero, else null. Most first tokens decide the choice at once, but token 34 needs tokens
    /// two to four. Example: 34 then 10 takes alternative 2, because 10 passes
    /// IsBinaryTermContinuation; 34, 71, x, 71 takes alternative 1 as long as the depth-3 check in
    /// the 71 branch passes.
    /// </summary>
    public SqlNode ParseBinaryTerm()
    {
        SqlNode retval = null;
        SqlNode constant = null;
        try
        {
            int alt2 = 0;
            // With cok set the set argument is null; otherwise the array is exactly the union of
            // the case labels in the switch below, 34 included.
            this.a(-1, cok ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 62, 66, 67, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
            // Token 34 is passed in its own array, and it is the only depth-1 label that needs
            // further lookahead.
            int LA2_1 = this.a(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 62, 66, 67, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, new int[] { 34 });
            switch ( LA2_1 )
            {
            // These labels, together with 34, are exactly the tokens ParsePrimary's own switch
            // accepts, so the choice is final for them.
            case 75 : 
            case 80 : 
            case 81 : 
            case 82 : 
            case 83 : 
            case 84 : 
            case 85 : 
            case 86 : 
            case 87 : 
            case 88 : 
            case 89 : 
            case 90 : 
            case 91 : 
            case 92 : 
            case 171 : 
                alt2 = 1;
                break;

            // None of these tokens appear in ParsePrimary's switch, so they can only go to
            // alternative 2.
            case 6 : 
            case 12 : 
            case 14 : 
            case 15 : 
            case 16 : 
            case 17 : 
            case 27 : 
            case 30 : 
            case 33 : 
            case 62 : 
            case 66 : 
            case 67 : 
                alt2 = 2;
                break;

            // Token 34 starts both alternatives, so the second token decides: 71 and 68 need
            // deeper checks, any continuation token picks alternative 2, and any other token fails
            // with decision 27, state 2, depth 1.
            case 34 : 
                {
                    this.a(1, cok ? null : new int[] { 6, 10, 15, 17, 34, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64, 65, 68, 69, 71, 73, 76, 77, 78, 79, 93, 95, 96, 97, 100, 102, 146, 148, 149, 150, 151, 152, 153, 154, 155, 156, 157, 160, 161, 162, 163, 168, 172, 174, 175, 176, 177, 178, 179, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199, 202, 203, 204, 205, 219, 243, 255 }, true);
                    int LA2_2 = this.a(2, new int[] { -1, 6, 10, 15, 17, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64, 65, 68, 69, 71, 73, 76, 77, 78, 79, 93, 95, 96, 97, 100, 102, 146, 148, 149, 150, 151, 152, 153, 154, 155, 156, 157, 160, 161, 162, 163, 168, 172, 174, 175, 176, 177, 178, 179, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199, 202, 203, 204, 205, 219, 243, 255 }, new int[] { 34 });
                    if ( LA2_2 == 71 )
                    {
                        // The depth-3 value read through cpz.bgf must equal the value from a(3,
                        // ...). A mismatch fails with state 4 at depth 2 before token 4 is looked
                        // at.
                        int LA2_65 = cpz.bgf(3);
                        this.a(2, cok ? null : new int[] { 34 }, true);
                        if ( LA2_65 != this.a(3, new int[0]) )
                        {
                            this.ReportNoViableAlternative(27, 4, 2);
                            return retval;
                        }

                        this.a(3, cok ? null : new int[] { 6, 10, 15, 17, 34, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64, 65, 68, 69, 71, 73, 76, 77, 78, 79, 93, 95, 96, 97, 100, 102, 146, 148, 149, 150, 151, 152, 153, 154, 155, 156, 157, 160, 161, 162, 163, 168, 172, 174, 175, 176, 177, 178, 179, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199, 202, 203, 204, 205, 219, 243, 255 }, true);
                        // At depth 4, 71 picks alternative 1, 68 falls through to the predicates,
                        // a continuation token picks alternative 2, and anything else fails with
                        // state 6 at depth 3.
                        int LA2_14 = this.a(4, new int[] { -1, 6, 10, 15, 17, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64, 65, 68, 69, 71, 73, 76, 77, 78, 79, 93, 95, 96, 97, 100, 102, 146, 148, 149, 150, 151, 152, 153, 154, 155, 156, 157, 160, 161, 162, 163, 168, 172, 174, 175, 176, 177, 178, 179, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199, 202, 203, 204, 205, 219, 243, 255 }, new int[] { 34 });
                        if ( LA2_14 == 71 )
                        {
                            alt2 = 1;
                        }
                        else if ( LA2_14 == 68 )
                        {
                            cpz.bgf(5);
                            // fr is tested first, so when fr and fx would both hold, alternative 1
                            // wins. With cok set, alternative 2 is taken without calling fx. If
                            // neither check passes, state 8 is reported.
                            if ( this.fr() )
                            {
                                alt2 = 1;
                            }
                            else if ( cok || this.fx() )
                            {
                                alt2 = 2;
                            }
                            else
                            {
                                this.ReportNoViableAlternativeAfterPredicates(27, 8);
                                return retval;
                            }
                        }
                        else if ( IsBinaryTermContinuation(LA2_14) )
                        {
                            alt2 = 2;
                        }
                        else
                        {
                            this.ReportNoViableAlternative(27, 6, 3);
                            return retval;
                        }
                    }
                    else if ( LA2_2 == 68 )
                    {
                        // Second token 68: the third token decides. Most listed labels pick
                        // alternative 1, 146 alone picks alternative 2, another 68 goes to the
                        // predicates, and anything else fails with state 5 at depth 2.
                        this.a(2, cok ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 69, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 95, 146, 171 }, true);
                        int LA2_8 = this.a(3, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 69, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 95, 146, 171 }, new int[] { 34 });
                        switch ( LA2_8 )
                        {
                        case 6 : 
                        case 12 : 
                        case 14 : 
                        case 15 : 
                        case 16 : 
                        case 17 : 
                        case 27 : 
                        case 30 : 
                        case 33 : 
                        case 34 : 
                        case 41 : 
                        case 42 : 
                        case 43 : 
                        case 44 : 
                        case 62 : 
                        case 66 : 
                        case 67 : 
                        case 69 : 
                        case 70 : 
                        case 75 : 
                        case 80 : 
                        case 81 : 
                        case 82 : 
                        case 83 : 
                        case 84 : 
                        case 85 : 
                        case 86 : 
                        case 87 : 
                        case 88 : 
                        case 89 : 
                        case 90 : 
                        case 91 : 
                        case 92 : 
                        case 95 : 
                        case 171 : 
                            alt2 = 1;
                            break;

                        case 68 : 
                            cpz.bgf(4);
                            // Same predicate order as the depth-4 case, but a failure here reports
                            // state 7.
                            if ( this.fr() )
                            {
                                alt2 = 1;
                            }
                            else if ( cok || this.fx() )
                            {
                                alt2 = 2;
                            }
                            else
                            {
                                this.ReportNoViableAlternativeAfterPredicates(27, 7);
                                return retval;
                            }
                            break;

                        case 146 : 
                            alt2 = 2;
                            break;

                        default : 
                            this.ReportNoViableAlternative(27, 5, 2);
                            return retval;
                        }
                    }
                    else if ( IsBinaryTermContinuation(LA2_2) )
                    {
                        alt2 = 2;
                    }
                    else
                    {
                        this.ReportNoViableAlternative(27, 2, 1);
                        return retval;
                    }
                }
                break;
            }

            // alt2 stays 0 only when the depth-1 switch matched no label, because that switch has
            // no default. This is reported as state 0 with depth -1.
            if ( alt2 == 0 )
            {
                this.ReportNoViableAlternative(27, 0, -1);
                return retval;
            }

            switch ( alt2 )
            {
            // Each branch has the same frame: BaseRecognizer.a with a set, the sub-rule call,
            // a(-1, same set), a cox decrement, then an early return of null if base.h is set. The
            // other methods below repeat this frame around every sub-rule call.
            case 1 : 
                ((BaseRecognizer)this).a(BinaryTermOpenSet);
                constant = this.ParsePrimary();
                this.a(-1, BinaryTermOpenSet);
                cox--;
                if ( base.h )
                {
                    return retval;
                }
                break;

            case 2 : 
                ((BaseRecognizer)this).a(BinaryTermCloseSet);
                constant = this.ParsePrimaryExpression();
                this.a(-1, BinaryTermCloseSet);
                cox--;
                if ( base.h )
                {
                    return retval;
                }
                break;
            }

            // The chosen node becomes the result only when cov is zero; otherwise null is returned
            // even after a successful parse.
            if ( cov == 0 )
            {
                retval = constant;
            }
        }
        catch ( RecognitionError re )
        {
            this.bi1(re);
            ((BaseRecognizer)this).a((TokenSource)cpz, re);
        }
        finally
        {
            // Runs on every exit, the early returns included, and calls coj.cri only when both cov
            // and coi are zero.
            if ( cov == 0 && (int)coi == 0 ) { coj.cri(cov); }
        }
        return retval;
    }

    /// <summary>
    /// There are three paths: tokens 41 to 43 go to ParseUnaryExpression, the first tokens of
    /// ParseBinaryTerm go to ParseBinaryTerm, and 68 goes to ParseNestedExpression. retval is never
    /// assigned, so a non-null node reaches the caller only through the ParseEvent.g call at the
    /// end.
    /// </summary>
    public SqlNode ParseOperand()
    {
        SqlNode retval = null;
        SqlNode c = null;
        try
        {
            int alt3 = 0;
            // The array is the union of the three case groups below, with 34 included.
            this.a(-1, cok ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
            int LA3_1 = this.a(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, new int[] { 34 });
            switch ( LA3_1 )
            {
            // ParseUnaryExpression ends with a call back into ParseOperand, so the two methods
            // recurse once each time this branch is taken.
            case 41 : 
            case 42 : 
            case 43 : 
                alt3 = 1;
                break;

            // This group is exactly the first-token set of ParseBinaryTerm, including the 34 that
            // method resolves with deeper lookahead.
            case 6 : 
            case 12 : 
            case 14 : 
            case 15 : 
            case 16 : 
            case 17 : 
            case 27 : 
            case 30 : 
            case 33 : 
            case 34 : 
            case 62 : 
            case 66 : 
            case 67 : 
            case 75 : 
            case 80 : 
            case 81 : 
            case 82 : 
            case 83 : 
            case 84 : 
            case 85 : 
            case 86 : 
            case 87 : 
            case 88 : 
            case 89 : 
            case 90 : 
            case 91 : 
            case 92 : 
            case 171 : 
                alt3 = 2;
                break;

            case 68 : 
                alt3 = 3;
                break;

            // Any other token fails decision 28, state 0, and null is returned.
            default : 
                this.ReportNoViableAlternative(28, 0, -1);
                return retval;
            }

            switch ( alt3 )
            {
            case 1 : 
                ((BaseRecognizer)this).a(LookaheadSet079);
                // ParseUnaryExpression returns nothing, so c stays null and this branch raises no
                // ParseEvent.g here.
                this.ParseUnaryExpression();
                this.a(-1, LookaheadSet079);
                cox--;
                if ( base.h )
                {
                    return retval;
                }
                break;

            case 2 : 
                ((BaseRecognizer)this).a(LookaheadSet080);
                c = this.ParseBinaryTerm();
                this.a(-1, LookaheadSet080);
                cox--;
                if ( base.h )
                {
                    return retval;
                }
                break;

            case 3 : 
                ((BaseRecognizer)this).a(LookaheadSet081);
                c = this.ParseNestedExpression();
                this.a(-1, LookaheadSet081);
                cox--;
                if ( base.h )
                {
                    return retval;
                }
                break;
            }

            // The null check skips the event for the unary branch and for a sub-rule that left c
            // null.
            if ( cov == 0 && c != null )
            {
                this.b(ParseEvent.g, new object[] { c });
            }
        }
        catch ( RecognitionError re )
        {
            this.bi1(re);
            ((BaseRecognizer)this).a((TokenSource)cpz, re);
        }
        finally
        {
            if ( cov == 0 && (int)coi == 0 ) { coj.cri(cov); }
        }
        return retval;
    }

    /// <summary>
    /// Same three-way shape as ParseOperand under decision 29, except that 44 and 70 join the
    /// prefix group, ParseUnaryExpression2 replaces ParseUnaryExpression, and ParseNestedSelect
    /// handles token 68. A non-null node is raised as ParseEvent.g, and nothing is returned.
    /// </summary>
    public void ParseStatement()
    {
        SqlNode node = null;
        try
        {
            int alt4 = 0;
            this.a(-1, cok ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
            int LA4_1 = this.a(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, new int[] { 34 });
            switch ( LA4_1 )
            {
            case 41 : 
            case 42 : 
            case 43 : 
            case 44 : 
            case 70 : 
                alt4 = 1;
                break;

            case 6 : 
            case 12 : 
            case 14 : 
            case 15 : 
            case 16 : 
            case 17 : 
            case 27 : 
            case 30 : 
            case 33 : 
            case 34 : 
            case 62 : 
            case 66 : 
            case 67 : 
            case 75 : 
            case 80 : 
            case 81 : 
            case 82 : 
            case 83 : 
            case 84 : 
            case 85 : 
            case 86 : 
            case 87 : 
            case 88 : 
            case 89 : 
            case 90 : 
            case 91 : 
            case 92 : 
            case 171 : 
                alt4 = 2;
                break;

            // Token 68 leads here to ParseNestedSelect, whereas ParseOperand sends the same token
            // to ParseNestedExpression.
            case 68 : 
                alt4 = 3;
                break;

            default : 
                this.ReportNoViableAlternative(29, 0, -1);
                return;
            }

            switch ( alt4 )
            {
            case 1 : 
                ((BaseRecognizer)this).a(LookaheadSet082);
                this.ParseUnaryExpression2();
                this.a(-1, LookaheadSet082);
                cox--;
                if ( base.h )
                {
                    return;
                }
                break;

            case 2 : 
                ((BaseRecognizer)this).a(LookaheadSet083);
                node = this.ParseBinaryTerm();
                this.a(-1, LookaheadSet083);
                cox--;
                if ( base.h )
                {
                    return;
                }
                break;

            case 3 : 
                ((BaseRecognizer)this).a(LookaheadSet084);
                node = this.ParseNestedSelect();
                this.a(-1, LookaheadSet084);
                cox--;
                if ( base.h )
                {
                    return;
                }
                break;
            }

            // node is only assigned by the second and third branches, so the first branch never
            // raises the event here.
            if ( cov == 0 && node != null )
            {
                this.b(ParseEvent.g, new object[] { node });
            }
        }
        catch ( RecognitionError re )
        {
            this.bi1(re);
            ((BaseRecognizer)this).a((TokenSource)cpz, re);
        }
        finally
        {
            if ( cov == 0 && (int)coi == 0 ) { coj.cri(cov); }
        }
    }

    /// <summary>
    /// Passes token 68 to bov, then makes a framed call to ParseNullLiteral, then passes token 69
    /// to bov. It stops after the first step that leaves base.h set. Nothing is built or raised
    /// here.
    /// </summary>
    public void ParseParenthesizedList()
    {
        try
        {
            this.bov(cpz, 68, LookaheadSet085);
            if ( base.h )
            {
                return;
            }

            ((BaseRecognizer)this).a(LookaheadSet086);
            this.ParseNullLiteral();
            this.a(-1, LookaheadSet086);
            cox--;
            if ( base.h )
            {
                return;
            }

            this.bov(cpz, 69, LookaheadSet087);
            if ( base.h )
            {
                return;
            }
        }
        catch ( RecognitionError re )
        {
            this.bi1(re);
            ((BaseRecognizer)this).a((TokenSource)cpz, re);
        }
        finally
        {
            if ( cov == 0 && (int)coi == 0 ) { coj.cri(cov); }
        }
    }

    /// <summary>
    /// Token 68, ParseQuery, token 69; when cov is zero, the query node is handed to
    /// a&lt;SqlNode&gt; with ParseEvent.m, and the result of that call is returned.
    /// </summary>
    public SqlNode ParseBracketed()
    {
        SqlNode retval = null;
        SqlNode node = null;
        try
        {
            this.bov(cpz, 68, BracketOpenSet);
            if ( base.h )
            {
                return retval;
            }

            ((BaseRecognizer)this).a(BracketBodySet);
            // node is kept only for the ParseEvent.m call; an early return at any later step
            // leaves retval null.
            node = this.ParseQuery();
            this.a(-1, BracketBodySet);
            cox--;
            if ( base.h )
            {
                return retval;
            }

            this.bov(cpz, 69, BracketCloseSet);
            if ( base.h )
            {
                return retval;
            }

            if ( cov == 0 )
            {
                retval = this.a<SqlNode>(ParseEvent.m, new object[] { node });
            }
        }
        catch ( RecognitionError re )
        {
            this.bi1(re);
            ((BaseRecognizer)this).a((TokenSource)cpz, re);
        }
        finally
        {
            if ( cov == 0 && (int)coi == 0 ) { coj.cri(cov); }
        }
        return retval;
    }

    /// <summary>
    /// Raises ParseEvent.e with "nested" before the try, so that event fires even when the body
    /// later fails. ParseEvent.f with the same tag, whose result is returned, is raised only after
    /// token 69 is handled and cov is zero. Between the two events come token 68, the framed call
    /// to m, and token 69.
    /// </summary>
    public SqlNode ParseNestedExpression()
    {
        SqlNode retval = null;
        this.b(ParseEvent.e, new object[] { "nested" });
        try
        {
            this.bov(cpz, 68, LookaheadSet091);
            if ( base.h )
            {
                return retval;
            }

            ((BaseRecognizer)this).a(LookaheadSet092);
            this.m();
            this.a(-1, LookaheadSet092);
            cox--;
            if ( base.h )
            {
                return retval;
            }

            this.bov(cpz, 69, LookaheadSet093);
            if ( base.h )
            {
                return retval;
            }

            if ( cov == 0 )
            {
                retval = this.a<SqlNode>(ParseEvent.f, new object[] { "nested" });
            }
        }
        catch ( RecognitionError re )
        {
            this.bi1(re);
            ((BaseRecognizer)this).a((TokenSource)cpz, re);
        }
        finally
        {
            if ( cov == 0 && (int)coi == 0 ) { coj.cri(cov); }
        }
        return retval;
    }

    /// <summary>
    /// Same frame as ParseNestedExpression, including the "nested" tag on both events, but it calls
    /// o where that method calls m. ParseStatement reaches this method on token 68.
    /// </summary>
    public SqlNode ParseNestedSelect()
    {
        SqlNode retval = null;
        this.b(ParseEvent.e, new object[] { "nested" });
        try
        {
            this.bov(cpz, 68, LookaheadSet094);
            if ( base.h )
            {
                return retval;
            }

            ((BaseRecognizer)this).a(LookaheadSet095);
            this.o();
            this.a(-1, LookaheadSet095);
            cox--;
            if ( base.h )
            {
                return retval;
            }

            this.bov(cpz, 69, LookaheadSet096);
            if ( base.h )
            {
                return retval;
            }

            if ( cov == 0 )
            {
                retval = this.a<SqlNode>(ParseEvent.f, new object[] { "nested" });
            }
        }
        catch ( RecognitionError re )
        {
            this.bi1(re);
            ((BaseRecognizer)this).a((TokenSource)cpz, re);
        }
        finally
        {
            if ( cov == 0 && (int)coi == 0 ) { coj.cri(cov); }
        }
        return retval;
    }

    /// <summary>
    /// Dispatches on one token: 80 to 92 go to ParseAggregateFunction, 75 to ParseCaseExpression,
    /// 171 to ParseCastExpression and 34 to ParseCoreFunction. Anything else fails decision 30,
    /// state 0. These are exactly the tokens for which ParseBinaryTerm can pick alternative 1.
    /// </summary>
    public SqlNode ParsePrimary()
    {
        SqlNode retval = null;
        SqlNode c = null;
        try
        {
            // The starting value 4 is never read as-is, because every path through the switch
            // below either assigns alt5 or returns.
            int alt5 = 4;
            this.a(-1, cok ? null : new int[] { 34, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
            switch ( this.a(1, new int[] { 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, new int[] { 34 }) )
            {
            case 80 : 
            case 81 : 
            case 82 : 
            case 83 : 
            case 84 : 
            case 85 : 
            case 86 : 
            case 87 : 
            case 88 : 
            case 89 : 
            case 90 : 
            case 91 : 
            case 92 : 
                alt5 = 1;
                break;

            case 75 : 
                alt5 = 2;
                break;

            case 171 : 
                alt5 = 3;
                break;

            // When reached from ParseBinaryTerm, 34 arrives here only after the deeper lookahead
            // there has chosen alternative 1.
            case 34 : 
                alt5 = 4;
                break;

            default : 
                this.ReportNoViableAlternative(30, 0, -1);
                return retval;
            }

            switch ( alt5 )
            {
            case 1 : 
                ((BaseRecognizer)this).a(LookaheadSet097);
                c = this.ParseAggregateFunction();
                this.a(-1, LookaheadSet097);
                cox--;
                if ( base.h )
                {
                    return retval;
                }
                break;

            case 2 : 
                ((BaseRecognizer)this).a(LookaheadSet098);
                c = this.ParseCaseExpression();
                this.a(-1, LookaheadSet098);
                cox--;
                if ( base.h )
                {
                    return retval;
                }
                break;

            case 3 : 
                ((BaseRecognizer)this).a(LookaheadSet099);
                c = this.ParseCastExpression();
                this.a(-1, LookaheadSet099);
                cox--;
                if ( base.h )
                {
                    return retval;
                }
                break;

            case 4 : 
                ((BaseRecognizer)this).a(LookaheadSet100);
                c = this.ParseCoreFunction();
                this.a(-1, LookaheadSet100);
                cox--;
                if ( base.h )
                {
                    return retval;
                }
                break;
            }

            // As in ParseBinaryTerm, c is returned only when cov is zero.
            if ( cov == 0 )
            {
                retval = c;
            }
        }
        catch ( RecognitionError re )
        {
            this.bi1(re);
            ((BaseRecognizer)this).a((TokenSource)cpz, re);
        }
        finally
        {
            if ( cov == 0 && (int)coi == 0 ) { coj.cri(cov); }
        }
        return retval;
    }

    /// <summary>
    /// Takes the string from e and raises ParseEvent.c with SqlNodeType.Unary and that string
    /// before parsing the operand. The operand is then parsed by ParseOperand, which raises its own
    /// node later through ParseEvent.g.
    /// </summary>
    public void ParseUnaryExpression()
    {
        string op = null;
        try
        {
            ((BaseRecognizer)this).a(LookaheadSet101);
            op = this.e();
            this.a(-1, LookaheadSet101);
            cox--;
            if ( base.h )
            {
                return;
            }

            // The event is skipped when cov is nonzero, but ParseOperand is still called
            // afterwards.
            if ( cov == 0 )
            {
                this.b(ParseEvent.c, new object[] { SqlNodeType.Unary, op });
            }

            ((BaseRecognizer)this).a(LookaheadSet102);
            this.ParseOperand();
            this.a(-1, LookaheadSet102);
            cox--;
            if ( base.h )
            {
                return;
            }
        }
        catch ( RecognitionError re )
        {
            this.bi1(re);
            ((BaseRecognizer)this).a((TokenSource)cpz, re);
        }
        finally
        {
            if ( cov == 0 && (int)coi == 0 ) { coj.cri(cov); }
        }
    }

    /// <summary>
    /// True for the tokens that, after a leading 34, pick ParsePrimaryExpression at depth 2 or 4.
    /// The set equals the depth-2 and depth-4 arrays in ParseBinaryTerm minus 68 and 71, which are
    /// tested before this is called, plus 34, which those calls list in a separate array. It also
    /// accepts -1. Example: 150 lies in 148 to 157, so 34 followed by 150 picks alternative 2,
    /// while 71 returns false.
    /// </summary>
    private static bool IsBinaryTermContinuation(int token)
    {
        return token == -1 || token == 6 || token == 10 || token == 15 || token == 17 || token == 34
            || ( token >= 42 && token <= 56 ) || token == 60 || token == 61 || ( token >= 63 && token <= 65 )
            || token == 69 || token == 73 || ( token >= 76 && token <= 79 ) || token == 93
            || ( token >= 95 && token <= 97 ) || token == 100 || token == 102 || token == 146
            || ( token >= 148 && token <= 157 ) || ( token >= 160 && token <= 163 ) || token == 168 || token == 172
            || ( token >= 174 && token <= 199 ) || ( token >= 202 && token <= 205 )
            || token == 219 || token == 243 || token == 255;
    }

    /// <summary>
    /// Builds a ParseError with an empty message, the decision, the state and cpz, calls a with the
    /// lookahead depth and false, then passes the error to a. Decisions 27 to 30 belong to
    /// ParseBinaryTerm, ParseOperand, ParseStatement and ParsePrimary, and the state number shows
    /// which check failed.
    /// </summary>
    private void ReportNoViableAlternative(int decision, int decisionState, int lookaheadDepth)
    {
        RecognitionError error = new ParseError("", decision, decisionState, (TokenSource)cpz);
        this.a(lookaheadDepth, false);
        this.a(error);
    }

    /// <summary>
    /// Used only when the fr and fx checks both fail. It takes no depth, and before reporting it
    /// calls a with coj.b(cov + 1), but only when coi is zero.
    /// </summary>
    private void ReportNoViableAlternativeAfterPredicates(int decision, int decisionState)
    {
        RecognitionError error = new ParseError("", decision, decisionState, (TokenSource)cpz);
        if ( (int)coi == 0 )
        {
            this.a(coj.b(cov + 1));
        }
        this.a(error);
    }
}
