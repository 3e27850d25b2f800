/*
 * Recursive-descent rules of SqlStatementParser for names, separated lists, parenthesized groups
 * and type specifiers, each reading token numbers from cpz through bgf(1) lookahead and bov calls.
 * The rules call one another. ParseTypeSpecifier dispatches to ParseBitType, ParseCharType,
 * ParseDataType, ParseIntervalType, ParseTimeToken or ParseQualifiedName3, and ParseBitType in
 * turn reaches ParseIntegerType, ParseNumericType, ParseFloatType and ParseDecimalType, whose
 * string results are concatenated upward. All rules share the same state: after each token check
 * or nested call they test base.h and return at once, they only build results while cov is 0, and
 * every nested rule call is followed by cox--. Every method passes a RecognitionError to bi1 and
 * then the base recognizer, and its finally block calls coj.cri(cov) when cov and coi are both 0.
 */
using System;
using System.Collections.Generic;
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlStatementParser : ExpressionParser
{
    /// <summary>
    /// Expects token 34, takes the result from this.d(-1) right after it, then expects token 71.
    /// Because the result is set before the second check, a failure on token 71 still returns the
    /// text taken from this.d(-1) rather than null.
    /// </summary>
    public String ParseName()
    {
        String result = null;
        try
        {
            // When base.h is set after this check the method returns null, because nothing has
            // been assigned to result yet.
            bov(cpz, 34, gs);
            if (base.h)
                return result;
            // The result is only built when cov is 0; otherwise the tokens are still matched but
            // the method returns null.
            if (cov == 0)
                result = this.d(-1);
            bov(cpz, 71, gt);
            if (base.h)
                return result;
        }
        catch (RecognitionError e)
        {
            // bi1 receives the error first, then the base recognizer's a is called with the token
            // source and the same error. The method then falls through and returns whatever result
            // held when the error arose.
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            // A finally block runs on every exit path, including early returns on base.h and
            // caught errors, but coj.cri is called only when both cov and coi are 0.
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Reads one ParseIdentifier, then more ParseIdentifier calls, each preceded by token 95,
    /// stopping at the first lookahead that is not 95. Nothing is collected or returned here.
    /// </summary>
    public void ParseExpressionListWithSeparators()
    {
        try
        {
            ((BaseRecognizer)this).a(gu);
            // The nested call sits between a(gu) before it and a(-1, gu) after it, with the same
            // gu value on both sides, and is followed by cox--.
            ParseIdentifier();
            this.a(-1, gu);
            cox--;
            if (base.h)
                return;

            // Loop rule: alt starts at 2 and becomes 1 only when the next token is 95. For input
            // identifier, 95, identifier, 95, identifier the body runs twice and the loop exits on
            // the third lookahead.
            while (true)
            {
                int alt = 2;
                int lookahead = cpz.bgf(1);
                // When cok is true, null is passed here in place of the one-element set holding
                // 95.
                this.a(-1, cok ? null : new int[] { 95 }, true);
                // Any lookahead other than 95 leaves alt at 2 and ends the loop; in that case the
                // extra this.a(-1, true) call is made only when coi is 0.
                if (lookahead == 95)
                    alt = 1;
                else if ((int)coi == 0)
                    this.a(-1, true);
                if (alt != 1)
                    break;

                // Token 95 is checked before the next element; a failure here returns before
                // ParseIdentifier is tried.
                bov(cpz, 95, gv);
                if (base.h)
                    return;
                ((BaseRecognizer)this).a(gw);
                ParseIdentifier();
                this.a(-1, gw);
                cox--;
                if (base.h)
                    return;
            }
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
    }

    /// <summary>
    /// Same loop shape as ParseExpressionListWithSeparators, but each element is a
    /// ParseQualifiedName, with gx passed around the first element and gz around each one after a
    /// token 95.
    /// </summary>
    public void ParseValueListWithSeparators()
    {
        try
        {
            ((BaseRecognizer)this).a(gx);
            ParseQualifiedName();
            this.a(-1, gx);
            cox--;
            if (base.h)
                return;

            while (true)
            {
                int alt = 2;
                int lookahead = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 95 }, true);
                // Only lookahead 95 continues the list; an empty list is not accepted because the
                // first ParseQualifiedName runs unconditionally.
                if (lookahead == 95)
                    alt = 1;
                else if ((int)coi == 0)
                    this.a(-1, true);
                if (alt != 1)
                    break;

                bov(cpz, 95, gy);
                if (base.h)
                    return;
                ((BaseRecognizer)this).a(gz);
                ParseQualifiedName();
                this.a(-1, gz);
                cox--;
                if (base.h)
                    return;
            }
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
    }

    /// <summary>
    /// Matches token 68, a ParseNodeList, then token 69, and hands back the inner list unchanged.
    /// If base.h is set after the token 69 check, the list already parsed is dropped and null is
    /// returned.
    /// </summary>
    public List<SqlNode> ParseParenthesizedNodeList()
    {
        List<SqlNode> result = null;
        List<SqlNode> nl = null;
        try
        {
            bov(cpz, 68, g0);
            if (base.h)
                return result;
            ((BaseRecognizer)this).a(g1);
            // nl receives whatever ParseNodeList returns, which is null when that rule returned
            // early.
            nl = ParseNodeList();
            this.a(-1, g1);
            cox--;
            if (base.h)
                return result;
            bov(cpz, 69, g2);
            if (base.h)
                return result;
            // nl is copied to result only here, after both surrounding tokens have been checked.
            if (cov == 0)
                result = nl;
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Collects one or more nodes from this.o(), separated by token 95, into a new list. Each node
    /// is added only when cov is 0, and the list is returned only if the loop ends without an early
    /// return.
    /// </summary>
    public List<SqlNode> ParseNodeList()
    {
        List<SqlNode> result = null;
        SqlNode n = null;
        // nl is created before the try, so it exists even when the first this.o() call fails,
        // though it is not returned in that case.
        List<SqlNode> nl = new List<SqlNode>();
        try
        {
            // The ParseEvent.e call before each element and the ParseEvent.f call after it both
            // carry the tag "nested" and are made only when cov is 0. On an early return after
            // this.o(), the f call for that element is skipped.
            if (cov == 0)
                this.b(ParseEvent.e, new object[] { "nested" });
            ((BaseRecognizer)this).a(g3);
            // Each node comes from this.o(), placed between the g3 calls and followed by cox--
            // like the other nested rules.
            n = this.o();
            this.a(-1, g3);
            cox--;
            if (base.h)
                return result;
            if (cov == 0)
            {
                // Example: three nodes joined by two 95 tokens give a list of three, in input
                // order.
                nl.Add(n);
                this.b(ParseEvent.f, new object[] { "nested" });
            }

            while (true)
            {
                int alt = 2;
                int lookahead = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 95 }, true);
                if (lookahead == 95)
                    alt = 1;
                else if ((int)coi == 0)
                    this.a(-1, true);
                if (alt != 1)
                    break;

                bov(cpz, 95, g4);
                if (base.h)
                    return result;
                if (cov == 0)
                    this.b(ParseEvent.e, new object[] { "nested" });
                ((BaseRecognizer)this).a(g5);
                // Later elements use g5 where the first used g3, but otherwise follow the same
                // add-and-event steps.
                n = this.o();
                this.a(-1, g5);
                cox--;
                if (base.h)
                    return result;
                if (cov == 0)
                {
                    nl.Add(n);
                    this.b(ParseEvent.f, new object[] { "nested" });
                }
            }

            // An early return anywhere above leaves result null, so this method never hands back a
            // partly filled list.
            if (cov == 0)
                result = nl;
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Matches token 34 followed by any number of 95, 34 pairs. It returns nothing, so the matched
    /// tokens are not kept here.
    /// </summary>
    public void ParseStringList()
    {
        try
        {
            bov(cpz, 34, g6);
            if (base.h)
                return;
            while (true)
            {
                int alt = 2;
                int lookahead = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 95 }, true);
                if (lookahead == 95)
                    alt = 1;
                else if ((int)coi == 0)
                    this.a(-1, true);
                if (alt != 1)
                    break;

                bov(cpz, 95, g7);
                if (base.h)
                    return;
                // A 95 must be followed by a 34; with a 95 but no 34 the method returns once
                // base.h is set.
                bov(cpz, 34, g8);
                if (base.h)
                    return;
            }
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
    }

    /// <summary>
    /// Matches token 68, one or more ParseBooleanLiteral2 elements separated by token 95, then
    /// token 69. The first element uses ha and later ones use hc.
    /// </summary>
    public void ParseParenthesizedValues()
    {
        try
        {
            bov(cpz, 68, g9);
            if (base.h)
                return;
            ((BaseRecognizer)this).a(ha);
            ParseBooleanLiteral2();
            this.a(-1, ha);
            cox--;
            if (base.h)
                return;

            while (true)
            {
                int alt = 2;
                int lookahead = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 95 }, true);
                if (lookahead == 95)
                    alt = 1;
                else if ((int)coi == 0)
                    this.a(-1, true);
                if (alt != 1)
                    break;

                bov(cpz, 95, hb);
                if (base.h)
                    return;
                ((BaseRecognizer)this).a(hc);
                ParseBooleanLiteral2();
                this.a(-1, hc);
                cox--;
                if (base.h)
                    return;
            }

            // Token 69 is checked only after the loop exits on a lookahead other than 95.
            bov(cpz, 69, hd);
            if (base.h)
                return;
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
    }

    /// <summary>
    /// Token 68, then token 34 and further 95, 34 pairs, then token 69: ParseStringList's pattern
    /// written out inline between the 68 and 69 checks rather than called.
    /// </summary>
    public void ParseParenthesizedStringList()
    {
        try
        {
            bov(cpz, 68, he);
            if (base.h)
                return;
            bov(cpz, 34, hf);
            if (base.h)
                return;

            while (true)
            {
                int alt = 2;
                int lookahead = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 95 }, true);
                if (lookahead == 95)
                    alt = 1;
                else if ((int)coi == 0)
                    this.a(-1, true);
                if (alt != 1)
                    break;

                bov(cpz, 95, hg);
                if (base.h)
                    return;
                bov(cpz, 34, hh);
                if (base.h)
                    return;
            }

            bov(cpz, 69, hi);
            if (base.h)
                return;
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
    }

    /// <summary>
    /// ParseExpressionListWithSeparators' pattern between tokens 68 and 69, written out inline with
    /// hk for the first identifier and hm for the later ones.
    /// </summary>
    public void ParseParenthesizedExpressions()
    {
        try
        {
            bov(cpz, 68, hj);
            if (base.h)
                return;
            ((BaseRecognizer)this).a(hk);
            ParseIdentifier();
            this.a(-1, hk);
            cox--;
            if (base.h)
                return;

            while (true)
            {
                int alt = 2;
                int lookahead = cpz.bgf(1);
                this.a(-1, cok ? null : new int[] { 95 }, true);
                if (lookahead == 95)
                    alt = 1;
                else if ((int)coi == 0)
                    this.a(-1, true);
                if (alt != 1)
                    break;

                bov(cpz, 95, hl);
                if (base.h)
                    return;
                ((BaseRecognizer)this).a(hm);
                ParseIdentifier();
                this.a(-1, hm);
                cox--;
                if (base.h)
                    return;
            }

            bov(cpz, 69, hn);
            if (base.h)
                return;
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
    }

    /// <summary>
    /// Chooses between a single token 34 and a ParseNullLiteral, takes the result from this.d(-1)
    /// after that choice, then expects token 45. A failure on 45 still returns the result that was
    /// set before it.
    /// </summary>
    public String ParseQualifiedName2()
    {
        String result = null;
        try
        {
            int alt = 2;
            int lookahead = cpz.bgf(1);
            // The set given here lists 6, 15, 17 and 34 as the tokens this rule may start with;
            // null replaces it when cok is true.
            this.a(-1, cok ? null : new int[] { 6, 15, 17, 34 }, true);
            // Alternative 1 (token 34) is taken when lookahead equals the value this.a(1, ...)
            // returns for the set 6, 15, 17. Only if that test fails are 6, 15 and 17 sent to
            // ParseNullLiteral, so the order of these two tests decides the branch.
            if (lookahead == this.a(1, new int[] { 6, 15, 17 }))
            {
                alt = 1;
            }
            else if (lookahead == 6 || lookahead == 15 || lookahead == 17)
            {
                alt = 2;
            }
            else
            {
                // No alternative fits: a ParseError with an empty message and the number 69 is
                // passed to this.a instead of being thrown here, and the method returns null
                // straight after.
                ParseError error = new ParseError("", 69, 0, (TokenSource)cpz);
                this.a(-1, false);
                this.a((RecognitionError)error);
                return result;
            }
            switch (alt)
            {
                case 1:
                    bov(cpz, 34, ho);
                    if (base.h)
                        return result;
                    break;
                case 2:
                    ((BaseRecognizer)this).a(hp);
                    ParseNullLiteral();
                    this.a(-1, hp);
                    cox--;
                    if (base.h)
                        return result;
                    break;
            }
            // this.d(-1) is read after either alternative, so the same call supplies the text
            // whether a token 34 or a ParseNullLiteral came before it.
            if (cov == 0)
                result = this.d(-1);
            bov(cpz, 45, hq);
            if (base.h)
                return result;
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Accepts an optional leading token 100, then makes the same 34-or-ParseNullLiteral choice as
    /// ParseQualifiedName2, but without the trailing token 45 and with error number 71.
    /// </summary>
    public String ParseAliasedName()
    {
        String result = null;
        try
        {
            int optionalAlt = 2;
            int optionalLookahead = cpz.bgf(1);
            this.a(-1, cok ? null : new int[] { 100 }, true);
            // Token 100 is optional: any other lookahead leaves optionalAlt at 2 and parsing goes
            // straight to the main choice.
            if (optionalLookahead == 100)
                optionalAlt = 1;
            else if ((int)coi == 0)
                this.a(-1, true);
            if (optionalAlt == 1)
            {
                bov(cpz, 100, hr);
                if (base.h)
                    return result;
            }

            int alt = 2;
            int lookahead = cpz.bgf(1);
            this.a(-1, cok ? null : new int[] { 6, 15, 17, 34 }, true);
            if (lookahead == this.a(1, new int[] { 6, 15, 17 }))
            {
                alt = 1;
            }
            else if (lookahead == 6 || lookahead == 15 || lookahead == 17)
            {
                alt = 2;
            }
            else
            {
                ParseError error = new ParseError("", 71, 0, (TokenSource)cpz);
                this.a(-1, false);
                this.a((RecognitionError)error);
                return result;
            }
            switch (alt)
            {
                case 1:
                    bov(cpz, 34, hs);
                    if (base.h)
                        return result;
                    break;
                case 2:
                    ((BaseRecognizer)this).a(ht);
                    ParseNullLiteral();
                    this.a(-1, ht);
                    cox--;
                    if (base.h)
                        return result;
                    break;
            }
            if (cov == 0)
                result = this.d(-1);
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Optional token 100, then a required token 34 whose result comes from this.d(id) instead of
    /// this.d(-1).
    /// </summary>
    public String ParseQuotedAlias()
    {
        String result = null;
        ParsedToken id = null;
        try
        {
            int alt = 2;
            int lookahead = cpz.bgf(1);
            this.a(-1, cok ? null : new int[] { 100 }, true);
            if (lookahead == 100)
                alt = 1;
            else if ((int)coi == 0)
                this.a(-1, true);
            if (alt == 1)
            {
                bov(cpz, 100, hu);
                if (base.h)
                    return result;
            }
            // id is captured with cpz.bhs(1) before the token 34 check, and it is this captured
            // value, not this.d(-1), that builds the result.
            id = cpz.bhs(1);
            bov(cpz, 34, hv);
            if (base.h)
                return result;
            if (cov == 0)
                result = this.d(id);
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Accepts either a ParseBooleanLiteral2 (lookahead 12 or 14) or a bare token 15, and returns
    /// this.d(-1) in both cases. Anything else, including 13, produces ParseError number 73 and
    /// null.
    /// </summary>
    public String ParseOperand2()
    {
        String result = null;
        try
        {
            int alt = 2;
            int lookahead = cpz.bgf(1);
            this.a(-1, cok ? null : new int[] { 12, 14, 15 }, true);
            if (lookahead == 12 || lookahead == 14)
            {
                alt = 1;
            }
            else if (lookahead == 15)
            {
                alt = 2;
            }
            else
            {
                ParseError error = new ParseError("", 73, 0, (TokenSource)cpz);
                this.a(-1, false);
                this.a((RecognitionError)error);
                return result;
            }
            switch (alt)
            {
                case 1:
                    ((BaseRecognizer)this).a(hw);
                    ParseBooleanLiteral2();
                    this.a(-1, hw);
                    cox--;
                    if (base.h)
                        return result;
                    break;
                case 2:
                    bov(cpz, 15, hx);
                    if (base.h)
                        return result;
                    break;
            }
            // Both alternatives share this one assignment, so the text comes from this.d(-1)
            // whichever branch ran.
            if (cov == 0)
                result = this.d(-1);
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Matches token 102 then token 34 and produces no result.
    /// </summary>
    public void ParseTypedLiteral()
    {
        try
        {
            bov(cpz, 102, hy);
            if (base.h)
                return;
            bov(cpz, 34, hz);
            if (base.h)
                return;
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
    }

    /// <summary>
    /// Picks one of six type forms from the value this.a(1, ...) returns, calls the matching rule,
    /// and returns its text joined with any type parameters.
    /// </summary>
    public String ParseTypeSpecifier()
    {
        String result = null;
        String typeName = null;
        String typeParameters = null;
        try
        {
            // Every matched case below sets alt and the default case returns, so the starting
            // value 6 is never what the second switch sees.
            int alt = 6;
            this.a(-1, cok ? null : new int[] { 34, 103, 104, 105, 107, 108, 109, 110, 111, 112, 113, 114, 115, 116, 117, 118, 119, 120, 121, 122, 123, 124, 125, 126, 127, 128, 129, 131, 132, 133, 134, 135, 136, 137, 138, 139, 140, 141, 142, 143 }, true);
            // Case ranges: 103-105 and 107-116 go to ParseBitType, 117-122 to ParseCharType,
            // 123-129 and 131-134 to ParseDataType, 135-140 and 143 to ParseIntervalType, 141-142
            // to ParseTimeToken, and 34 to ParseQualifiedName3. 106 and 130 are not listed and
            // fall to the default case.
            switch (this.a(1, new int[] { 103, 104, 105, 107, 108, 109, 110, 111, 112, 113, 114, 115, 116, 117, 118, 119, 120, 121, 122, 123, 124, 125, 126, 127, 128, 129, 131, 132, 133, 134, 135, 136, 137, 138, 139, 140, 141, 142, 143 }, new int[] { 34 }))
            {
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
                    alt = 1;
                    break;

                case 117:
                case 118:
                case 119:
                case 120:
                case 121:
                case 122:
                    alt = 2;
                    break;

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
                    alt = 3;
                    break;

                case 135:
                case 136:
                case 137:
                case 138:
                case 139:
                case 140:
                case 143:
                    alt = 4;
                    break;

                case 141:
                case 142:
                    alt = 5;
                    break;

                case 34:
                    alt = 6;
                    break;

                // The default case raises ParseError number 75 through this.a and returns null.
                default:
                    {
                        ParseError error = new ParseError("", 75, 0, (TokenSource)cpz);
                        this.a(-1, false);
                        this.a((RecognitionError)error);
                        return result;
                    }
            }
            switch (alt)
            {
                case 1:
                    ((BaseRecognizer)this).a(h0);
                    // typeName receives the whole string from the chosen rule; none of the first
                    // five forms reads type parameters in this method.
                    typeName = ParseBitType();
                    this.a(-1, h0);
                    cox--;
                    if (base.h)
                        return result;
                    break;
                case 2:
                    ((BaseRecognizer)this).a(h1);
                    typeName = ParseCharType();
                    this.a(-1, h1);
                    cox--;
                    if (base.h)
                        return result;
                    break;
                case 3:
                    ((BaseRecognizer)this).a(h2);
                    typeName = ParseDataType();
                    this.a(-1, h2);
                    cox--;
                    if (base.h)
                        return result;
                    break;
                case 4:
                    ((BaseRecognizer)this).a(h3);
                    typeName = ParseIntervalType();
                    this.a(-1, h3);
                    cox--;
                    if (base.h)
                        return result;
                    break;
                case 5:
                    ((BaseRecognizer)this).a(h4);
                    typeName = ParseTimeToken();
                    this.a(-1, h4);
                    cox--;
                    if (base.h)
                        return result;
                    break;
                case 6:
                    ((BaseRecognizer)this).a(h5);
                    typeName = ParseQualifiedName3();
                    this.a(-1, h5);
                    cox--;
                    if (base.h)
                        return result;
                    // Only the 34 form can take trailing type parameters, read by
                    // ParseTypeParameters when the next token is 68.
                    int paramsAlt = 2;
                    int paramsLookahead = cpz.bgf(1);
                    this.a(-1, cok ? null : new int[] { 68 }, true);
                    if (paramsLookahead == 68)
                        paramsAlt = 1;
                    else if ((int)coi == 0)
                        this.a(-1, true);
                    if (paramsAlt == 1)
                    {
                        ((BaseRecognizer)this).a(h6);
                        typeParameters = ParseTypeParameters();
                        this.a(-1, h6);
                        cox--;
                        if (base.h)
                            return result;
                    }
                    break;
            }
            // C# string concatenation treats null as empty, so a name with no parameters is
            // returned as is. If typeName were "T" and typeParameters "(10, 2)", the result is
            // "T(10, 2)".
            if (cov == 0)
                result = typeName + typeParameters;
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Token 68, a ParseOperand2, then token 69. The operand text is wrapped again in literal
    /// parentheses, so an operand of "5" yields "(5)". ParseNumericType uses this for its optional
    /// suffix.
    /// </summary>
    public String ParseParenthesizedOperand()
    {
        String result = null;
        String value = null;
        try
        {
            bov(cpz, 68, h7);
            if (base.h)
                return result;
            ((BaseRecognizer)this).a(h8);
            value = ParseOperand2();
            this.a(-1, h8);
            cox--;
            if (base.h)
                return result;
            bov(cpz, 69, h9);
            if (base.h)
                return result;
            // If ParseOperand2 returned null, the concatenation still gives "()" because null
            // counts as empty.
            if (cov == 0)
                result = "(" + value + ")";
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Between tokens 68 and 69 it reads either one or two ParseOperand2 values separated by 95, or
    /// a single token 86 whose text comes from this.d(-1).
    /// </summary>
    public String ParseTypeParameters()
    {
        String result = null;
        String units = null;
        String units2 = null;
        try
        {
            bov(cpz, 68, ia);
            if (base.h)
                return result;
            int alt = 2;
            int lookahead = cpz.bgf(1);
            this.a(-1, cok ? null : new int[] { 12, 14, 15, 86 }, true);
            // The accepted operand starts are 12, 14 and 15, the same tokens ParseOperand2 tests;
            // 13 is excluded by the split range.
            if (lookahead == 12 || lookahead >= 14 && lookahead <= 15)
            {
                alt = 1;
            }
            else if (lookahead == 86)
            {
                alt = 2;
            }
            else
            {
                ParseError error = new ParseError("", 77, 0, (TokenSource)cpz);
                this.a(-1, false);
                this.a((RecognitionError)error);
                return result;
            }
            switch (alt)
            {
                case 1:
                    ((BaseRecognizer)this).a(ib);
                    units = ParseOperand2();
                    this.a(-1, ib);
                    cox--;
                    if (base.h)
                        return result;
                    int commaAlt = 2;
                    int commaLookahead = cpz.bgf(1);
                    this.a(-1, cok ? null : new int[] { 95 }, true);
                    if (commaLookahead == 95)
                        commaAlt = 1;
                    else if ((int)coi == 0)
                        this.a(-1, true);
                    // The second operand is optional; without a 95, units2 stays null.
                    if (commaAlt == 1)
                    {
                        bov(cpz, 95, ic);
                        if (base.h)
                            return result;
                        ((BaseRecognizer)this).a(id);
                        units2 = ParseOperand2();
                        this.a(-1, id);
                        cox--;
                        if (base.h)
                            return result;
                    }
                    break;
                case 2:
                    bov(cpz, 86, ie);
                    if (base.h)
                        return result;
                    // In the 86 branch units2 stays null and units holds the text from this.d(-1).
                    if (cov == 0)
                        units = this.d(-1);
                    break;
            }
            bov(cpz, 69, ExpectedEndSet);
            if (base.h)
                return result;
            // The parts are joined with ", " inside parentheses. For example, 10 and 2 give "(10,
            // 2)". When units2 is null, how it is joined is left to ExpressionParser.a.
            if (cov == 0)
                result = "(" + ExpressionParser.a(", ", new object[] { units, units2 }) + ")";
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Same token sequence and result as ParseParenthesizedOperand, with ig, ih and ii passed in
    /// their place.
    /// </summary>
    public String ParseWrappedOperand()
    {
        String result = null;
        String value = null;
        try
        {
            bov(cpz, 68, ig);
            if (base.h)
                return result;
            ((BaseRecognizer)this).a(ih);
            value = ParseOperand2();
            this.a(-1, ih);
            cox--;
            if (base.h)
                return result;
            bov(cpz, 69, ii);
            if (base.h)
                return result;
            if (cov == 0)
                result = "(" + value + ")";
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Makes the same choice as ParseTypeParameters between an operand and token 86, but takes only
    /// one value and wraps it as "(" + value + ")" without a join; its error number is 78.
    /// </summary>
    public String ParseGroupedTypeOperand()
    {
        String result = null;
        String value = null;
        try
        {
            bov(cpz, 68, ij);
            if (base.h)
                return result;
            int alt = 2;
            int lookahead = cpz.bgf(1);
            this.a(-1, cok ? null : new int[] { 12, 14, 15, 86 }, true);
            if (lookahead == 12 || lookahead >= 14 && lookahead <= 15)
            {
                alt = 1;
            }
            else if (lookahead == 86)
            {
                alt = 2;
            }
            else
            {
                ParseError error = new ParseError("", 78, 0, (TokenSource)cpz);
                this.a(-1, false);
                this.a((RecognitionError)error);
                return result;
            }
            switch (alt)
            {
                case 1:
                    ((BaseRecognizer)this).a(ik);
                    value = ParseOperand2();
                    this.a(-1, ik);
                    cox--;
                    if (base.h)
                        return result;
                    break;
                case 2:
                    bov(cpz, 86, il);
                    if (base.h)
                        return result;
                    if (cov == 0)
                        value = this.d(-1);
                    break;
            }
            bov(cpz, 69, im);
            if (base.h)
                return result;
            if (cov == 0)
                result = "(" + value + ")";
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Two forms: 104 or 105 go through ParseFloatType with an optional ParseParenthesizedOperand
    /// suffix, while 103 is a single token read through this.d(-1). The pieces are concatenated, so
    /// a null suffix adds nothing.
    /// </summary>
    public String ParseNumericType()
    {
        String result = null;
        String approxType = null;
        String approxStringType = null;
        try
        {
            int alt = 2;
            int lookahead = cpz.bgf(1);
            this.a(-1, cok ? null : new int[] { 103, 104, 105 }, true);
            // The range test comes first, so 104 and 105 never reach the 103 branch;
            // ParseFloatType accepts exactly those two.
            if (lookahead >= 104 && lookahead <= 105)
            {
                alt = 1;
            }
            else if (lookahead == 103)
            {
                alt = 2;
            }
            else
            {
                ParseError error = new ParseError("", 80, 0, (TokenSource)cpz);
                this.a(-1, false);
                this.a((RecognitionError)error);
                return result;
            }
            switch (alt)
            {
                case 1:
                    ((BaseRecognizer)this).a(@in);
                    approxType = ParseFloatType();
                    this.a(-1, @in);
                    cox--;
                    if (base.h)
                        return result;
                    // The suffix is optional: if the next token is not 68, approxStringType stays
                    // null.
                    int precisionAlt = 2;
                    int precisionLookahead = cpz.bgf(1);
                    this.a(-1, cok ? null : new int[] { 68 }, true);
                    if (precisionLookahead == 68)
                        precisionAlt = 1;
                    else if ((int)coi == 0)
                        this.a(-1, true);
                    if (precisionAlt == 1)
                    {
                        ((BaseRecognizer)this).a(io);
                        approxStringType = ParseParenthesizedOperand();
                        this.a(-1, io);
                        cox--;
                        if (base.h)
                            return result;
                    }
                    break;
                case 2:
                    // The 103 form has no suffix; its text comes only from this.d(-1).
                    bov(cpz, 103, ip);
                    if (base.h)
                        return result;
                    if (cov == 0)
                        approxType = this.d(-1);
                    break;
            }
            // Example: ParseFloatType returning "float" with the suffix "(5)" gives "float(5)";
            // with no 68 after the type, the result is just "float".
            if (cov == 0)
                result = approxType + approxStringType;
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Token 104 returns this.d(-1); token 105 must be followed by token 106, and that pair returns
    /// the fixed string "float" rather than text read from the tokens.
    /// </summary>
    public String ParseFloatType()
    {
        String result = null;
        try
        {
            int alt = 2;
            int lookahead = cpz.bgf(1);
            this.a(-1, cok ? null : new int[] { 104, 105 }, true);
            if (lookahead == 104)
            {
                alt = 1;
            }
            else if (lookahead == 105)
            {
                alt = 2;
            }
            else
            {
                ParseError error = new ParseError("", 81, 0, (TokenSource)cpz);
                this.a(-1, false);
                this.a((RecognitionError)error);
                return result;
            }
            switch (alt)
            {
                case 1:
                    bov(cpz, 104, iq);
                    if (base.h)
                        return result;
                    if (cov == 0)
                        result = this.d(-1);
                    break;
                case 2:
                    bov(cpz, 105, ir);
                    if (base.h)
                        return result;
                    bov(cpz, 106, IsTokenSet);
                    if (base.h)
                        return result;
                    // Both matched tokens are replaced by the literal "float"; the text of tokens
                    // 105 and 106 is not read.
                    if (cov == 0)
                        result = "float";
                    break;
            }
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Dispatches 107-116 to ParseIntegerType and 103-105 to ParseNumericType and returns the
    /// chosen rule's string unchanged. 106 is in neither range and raises error 82.
    /// </summary>
    public String ParseBitType()
    {
        String result = null;
        String stringType = null;
        try
        {
            int alt = 2;
            int lookahead = cpz.bgf(1);
            this.a(-1, cok ? null : new int[] { 103, 104, 105, 107, 108, 109, 110, 111, 112, 113, 114, 115, 116 }, true);
            if (lookahead >= 107 && lookahead <= 116)
            {
                alt = 1;
            }
            else if (lookahead >= 103 && lookahead <= 105)
            {
                alt = 2;
            }
            else
            {
                ParseError error = new ParseError("", 82, 0, (TokenSource)cpz);
                this.a(-1, false);
                this.a((RecognitionError)error);
                return result;
            }
            switch (alt)
            {
                case 1:
                    ((BaseRecognizer)this).a(it);
                    // stringType holds the sub-rule's text, and result copies it only when cov is
                    // 0.
                    stringType = ParseIntegerType();
                    this.a(-1, it);
                    cox--;
                    if (base.h)
                        return result;
                    break;
                case 2:
                    ((BaseRecognizer)this).a(iu);
                    stringType = ParseNumericType();
                    this.a(-1, iu);
                    cox--;
                    if (base.h)
                        return result;
                    break;
            }
            if (cov == 0)
                result = stringType;
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// 107-114 go to ParseSignToken alone. 115-116 go to ParseBoolToken, which may be followed by
    /// ParseDecimalType when the next token is 68. The result is the two strings concatenated, with
    /// a null units adding nothing.
    /// </summary>
    public String ParseIntegerType()
    {
        String result = null;
        String stringType = null;
        String units = null;
        try
        {
            int alt = 2;
            int lookahead = cpz.bgf(1);
            this.a(-1, cok ? null : new int[] { 107, 108, 109, 110, 111, 112, 113, 114, 115, 116 }, true);
            if (lookahead >= 107 && lookahead <= 114)
            {
                alt = 1;
            }
            else if (lookahead >= 115 && lookahead <= 116)
            {
                alt = 2;
            }
            else
            {
                ParseError error = new ParseError("", 84, 0, (TokenSource)cpz);
                this.a(-1, false);
                this.a((RecognitionError)error);
                return result;
            }
            switch (alt)
            {
                case 1:
                    ((BaseRecognizer)this).a(iv);
                    stringType = ParseSignToken();
                    this.a(-1, iv);
                    cox--;
                    if (base.h)
                        return result;
                    break;
                case 2:
                    ((BaseRecognizer)this).a(iw);
                    stringType = ParseBoolToken();
                    this.a(-1, iw);
                    cox--;
                    if (base.h)
                        return result;
                    // Only the ParseBoolToken branch may take a parenthesized suffix.
                    int unitsAlt = 2;
                    int unitsLookahead = cpz.bgf(1);
                    this.a(-1, cok ? null : new int[] { 68 }, true);
                    if (unitsLookahead == 68)
                        unitsAlt = 1;
                    else if ((int)coi == 0)
                        this.a(-1, true);
                    if (unitsAlt == 1)
                    {
                        ((BaseRecognizer)this).a(ix);
                        units = ParseDecimalType();
                        this.a(-1, ix);
                        cox--;
                        if (base.h)
                            return result;
                    }
                    break;
            }
            // Example: a ParseBoolToken value "X" with units "(10, 2)" gives "X(10, 2)"; without
            // the suffix the result is "X".
            if (cov == 0)
                result = stringType + units;
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }

    /// <summary>
    /// Token 68, an operand, an optional second operand after token 95, then token 69. The result
    /// is built as in ParseTypeParameters, through ExpressionParser.a with ", " and parentheses
    /// around it.
    /// </summary>
    public String ParseDecimalType()
    {
        String result = null;
        String units = null;
        String units2 = null;
        try
        {
            bov(cpz, 68, iy);
            if (base.h)
                return result;
            ((BaseRecognizer)this).a(iz);
            units = ParseOperand2();
            this.a(-1, iz);
            cox--;
            if (base.h)
                return result;
            int alt = 2;
            int lookahead = cpz.bgf(1);
            this.a(-1, cok ? null : new int[] { 95 }, true);
            if (lookahead == 95)
                alt = 1;
            else if ((int)coi == 0)
                this.a(-1, true);
            // The second operand is read only after a 95; otherwise units2 stays null and token 69
            // is expected next.
            if (alt == 1)
            {
                bov(cpz, 95, i0);
                if (base.h)
                    return result;
                ((BaseRecognizer)this).a(i1);
                units2 = ParseOperand2();
                this.a(-1, i1);
                cox--;
                if (base.h)
                    return result;
            }
            bov(cpz, 69, i2);
            if (base.h)
                return result;
            // With a single operand "8", units2 is null and how the null is joined is left to
            // ExpressionParser.a; with "10" and "2" the parentheses hold both joined by ", ".
            if (cov == 0)
                result = "(" + ExpressionParser.a(", ", new object[] { units, units2 }) + ")";
        }
        catch (RecognitionError e)
        {
            bi1(e);
            ((BaseRecognizer)this).a((TokenSource)cpz, e);
        }
        finally
        {
            if (cov == 0 && (int)coi == 0)
                coj.cri(cov);
        }
        return result;
    }
}
