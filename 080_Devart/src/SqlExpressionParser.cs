/*
 * Recursive-descent SQL parsing rules on top of SqlParserBase, choosing each branch from ANTLR
 * token lookahead on cpa. ParseScript runs ParseStatementList, which loops over statements and
 * hands each to ParseStatement; that method sends it to ParseDataStatement, ParseQueryExpression
 * or fb by the first token type, and ParseDataStatement splits three ways again. Expressions and
 * comparisons recurse to the right: ParseExpression2 and ParseExpressionTail call each other, as
 * do ParseComparisonExpression and ParseComparisonTail, while the smaller rules return strings
 * built from one or two tokens. The rule methods share the recognizer fields: they return at once
 * when base.h is set, produce results only while cnv is 0, and end with the same finally test on
 * cnv and cnj.
 */
using System;
using System.Collections;
using Antlr.Runtime;
using Devart.Data.Internal.Parser;
using Devart.Data.Expressions;


internal partial class SqlExpressionParser : SqlParserBase
{
	/// <summary>
	/// InitHelper runs first, and then base.m is replaced by a new array of 708 IDictionary slots,
	/// all of them null at this point.
	/// </summary>
	public SqlExpressionParser(ITokenStream input)
	
	: base( input )
	{
		this.InitHelper();
		base.m = new IDictionary[708];
	}

	
	
	/// <summary>
	/// Returns the TokenNames array itself rather than a copy, so a caller that changes an element
	/// changes the array this parser holds.
	/// </summary>
	public override string[] GetTokenNames()
	{
		return TokenNames;
	}

	
	
	public override string GetGrammarFileName()
	{
		return "Sql92.g";
	}

	
	
	protected override void InitializeLookupTables()
	{
		cnf = Devart.Data.Internal.Parser.ag.a();
	}

	
	
	/// <summary>
	/// Returns null whenever it completes. An exception thrown by ParseStatementList, such as the
	/// one for multiple statements, leaves before cno.c() is called.
	/// </summary>
	protected override object ParseScript()
	{
		ParseStatementList();
		cno.c();
		
		return null;
	}

/// <summary>
/// Loops while the next token type is 68, 101, 146, 240, 247 or 248, the same set that
/// ParseStatement switches on, so every type the loop admits has a case there. After each statement
/// the next type must be -1 or 10; any other type is reported as a MismatchedSetError and the
/// method returns. When some type outside the start set comes next, the loop ends and bof is called
/// with -1 and BatchEndSet.
/// </summary>
public void ParseStatementList()
{
	// Statements are counted only while cnv is 0; when cnv is nonzero, any number of statements
	// passes.
	int statementCount = 0;
	try
	{
		while ( true )
		{
			// Alternative 2 means stop, and it becomes 1 only for the six start types. Example:
			// next type 101 sets 1 and parses a statement, while next type 10 leaves 2 and breaks
			// out of the loop.
			int alternative = 2;
			int lookahead = cpa.LA( 1 );
			this.a( -1, cnl ? null : new int[] { 68, 101, 146, 240, 247, 248 }, true );
			if ( lookahead == 68 || lookahead == 101 || lookahead == 146 || lookahead == 240 || lookahead >= 247 && lookahead <= 248 )
			    alternative = 1;
			else
			    if ((int)cnj == 0)
			    this.a(-1, true);
			if ( alternative != 1 )
			    break;
			if (cnv == 0)
			{
				statementCount++;
				// A second statement throws System.Exception, which is not a RecognitionError, so
				// the catch below does not take it; the finally block still runs and the exception
				// leaves the method. Example: the count is 1 for the first statement and 2 for the
				// second, which is rejected before ParseStatement runs.
				if (statementCount > 1)
					throw new System.Exception("Multiple statements are not allowed.");
			}
			((BaseRecognizer)this).a(DfaStateCge);
			this.ParseStatement();
			this.a( -1, DfaStateCge );
			cnx--;
			// Once base.h is set, the method returns at once, skipping the separator check and the
			// rest of the loop.
			if ( base.h )
			    return;
			// -1 is ANTLR's end-of-input token type; after a statement only that or type 10 may
			// follow.
			if ( cpa.LA( 1 ) != -1 && cpa.LA( 1 ) != 10 )
			{
				MismatchedSetError mismatchedSet = new MismatchedSetError( (TokenBitSet)null, (IIntStream)cpa );
				this.a( (RecognitionError) mismatchedSet );
				return;
			}
			// This call is reached only after the separator check has passed. Clearing g and h
			// afterwards starts the next iteration with both flags false.
			this.a( 1, new TokenBitSet(new ulong[]{ 0UL, 137438953488UL, 262144UL, 108367866033602560UL }) );
			f2();
			base.g = false;
			base.h = false;
		}
		bof( cpa, -1, BatchEndSet );
		if ( base.h )
		    return;
	}
	catch ( RecognitionError error )
	{
		// Only RecognitionError is caught here: it goes to bid, then to the BaseRecognizer.a
		// overload that takes the stream. Other exception types pass through.
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		// cnk.cqj(cnv) runs only when both cnv and cnj are 0, on every exit, including early
		// returns and exceptions. Each rule below ends with the same test.
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
	}
}

/// <summary>
/// Maps the first token type to one rule: 240, 247 and 248 go to ParseDataStatement, 68 and 146 go
/// to ParseQueryExpression, and 101 goes to fb. Any other type creates a NoViableAltError for
/// decision 2, reports it and returns.
/// </summary>
public void ParseStatement()
{
	try
	{
		int alternative = 3;
		this.a( -1, cnl ? null : new int[] { 68, 101, 146, 240, 247, 248 }, true );
		switch ( cpa.LA( 1 ) )
		{
			case 68:
			case 146:
			{
				alternative = 2;
				break;
			}

			case 101:
			{
				alternative = 3;
				break;
			}

			case 240:
			case 247:
			case 248:
			{
				alternative = 1;
				break;
			}

			default:
			{
				NoViableAltError noViableAlt = new NoViableAltError( "", 2, 0, (IIntStream)cpa );
				this.a( -1, false );
				this.a( (RecognitionError) noViableAlt );
				return;
			}

		}
		// Each branch places its rule call between two calls that take the same field, then
		// decrements cnx and returns if base.h is set. Every call to another rule method in the
		// rules below follows this pattern.
		switch ( alternative )
		{
			case 1:
			{
				((BaseRecognizer)this).a(DdlStatementToken);
				this.ParseDataStatement();
				this.a( -1, DdlStatementToken );
				cnx--;
				if ( base.h )
				    return;
				break;
			}

			case 2:
			{
				((BaseRecognizer)this).a(DfaStateCgi);
				ParseQueryExpression();
				this.a( -1, DfaStateCgi );
				cnx--;
				if ( base.h )
				    return;
				break;
			}

			case 3:
			{
				((BaseRecognizer)this).a(DfaStateCgj);
				fb();
				this.a( -1, DfaStateCgj );
				cnx--;
				if ( base.h )
				    return;
				break;
			}

		}
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
	}
}

/// <summary>
/// Splits the three types of ParseStatement's first alternative: 247 goes to e0, 240 goes to
/// ParseInsertStatement, and 248 goes to e3. Any other type is a NoViableAltError for decision 3.
/// </summary>
public void ParseDataStatement()
{
	try
	{
		int alternative = 3;
		this.a( -1, cnl ? null : new int[] { 240, 247, 248 }, true );
		switch ( cpa.LA( 1 ) )
		{
			case 247:
			{
				alternative = 1;
				break;
			}

			case 240:
			{
				alternative = 2;
				break;
			}

			case 248:
			{
				alternative = 3;
				break;
			}

			default:
			{
				NoViableAltError noViableAlt = new NoViableAltError( "", 3, 0, (IIntStream)cpa );
				this.a( -1, false );
				this.a( (RecognitionError) noViableAlt );
				return;
			}

		}
		switch ( alternative )
		{
			case 1:
			{
				((BaseRecognizer)this).a(CreateStatementToken);
				e0();
				this.a( -1, CreateStatementToken );
				cnx--;
				if ( base.h )
				    return;
				break;
			}

			case 2:
			{
				((BaseRecognizer)this).a(AlterStatementToken);
				ParseInsertStatement();
				this.a( -1, AlterStatementToken );
				cnx--;
				if ( base.h )
				    return;
				break;
			}

			case 3:
			{
				((BaseRecognizer)this).a(DfaStateCgm);
				e3();
				this.a( -1, DfaStateCgm );
				cnx--;
				if ( base.h )
				    return;
				break;
			}

		}
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
	}
}

/// <summary>
/// Accepts one token of type 41, 42 or 43 and returns this.d(-1) when cnv is 0. It returns null
/// when cnv is nonzero, and also after a MismatchedSetError for any other type.
/// </summary>
public string ParseSignOperator()
{
	string result = null;
	try
	{
		if ( cpa.LA( 1 ) >= 41 && cpa.LA( 1 ) <= 43 )
		{
			this.a( 1, new TokenBitSet(new ulong[0]) );
			f2();
			base.g = false;
			base.h = false;
		}
		else
		{
			MismatchedSetError mismatchedSet = new MismatchedSetError( (TokenBitSet)null, (IIntStream)cpa );
			this.a( (RecognitionError) mismatchedSet );
			return result;
		}
		if ( cnv == 0 )
		    result = this.d( -1 );
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
	}
	return result;
}

/// <summary>
/// Types 41 to 43 go through ParseSignOperator, and the string it returns is not kept. Type 44 goes
/// to bof with CommaToken. In both branches the result is read afterwards from this.d(-1), and only
/// while cnv is 0. Example: type 42 takes branch 1, while type 45 raises a NoViableAltError for
/// decision 4.
/// </summary>
public string ParseSignedOperand()
{
	string result = null;
	try
	{
		int alternative = 2;
		int lookahead = cpa.LA( 1 );
		this.a( -1, cnl ? null : new int[] { 41, 42, 43, 44 }, true );
		if ( lookahead >= 41 && lookahead <= 43 )
		    alternative = 1;
		else
		    if ( lookahead == 44 )
		    alternative = 2;
		else
		{
			NoViableAltError noViableAlt = new NoViableAltError( "", 4, 0, (IIntStream)cpa );
			this.a( -1, false );
			this.a( (RecognitionError) noViableAlt );
			return result;
		}
		switch ( alternative )
		{
			case 1:
			{
				((BaseRecognizer)this).a(DfaStateCgo);
				this.ParseSignOperator();
				this.a( -1, DfaStateCgo );
				cnx--;
				if ( base.h )
				    return result;
				break;
			}

			case 2:
			{
				bof( cpa, 44, CommaToken );
				if ( base.h )
				    return result;
				break;
			}

		}
		if ( cnv == 0 )
		    result = this.d( -1 );
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
	}
	return result;
}

/// <summary>
/// The target is optional: ParseOperand2 parses it only when the next type is 42, 43 or 46 to 51;
/// otherwise it stays null. bof with type 45 follows either way. The result comes from
/// SqlParserBase.a with an empty first argument and the pair target and "=". Example: with no
/// target, the pair passed is null and "=".
/// </summary>
public string ParseAssignment()
{
	string result = null;
	string target = null;
	try
	{
		int alternative = 2;
		int lookahead = cpa.LA( 1 );
		this.a( -1, cnl ? null : new int[] { 42, 43, 46, 47, 48, 49, 50, 51 }, true );
		if ( lookahead >= 42 && lookahead <= 43 || lookahead >= 46 && lookahead <= 51 )
		    alternative = 1;
		else
		    if ((int)cnj == 0)
		    this.a(-1, true);
		switch ( alternative )
		{
			case 1:
			{
				((BaseRecognizer)this).a(AssignmentTargetToken);
				target = this.ParseOperand2();
				this.a( -1, AssignmentTargetToken );
				cnx--;
				if ( base.h )
				    return result;
				break;
			}

		}
		bof( cpa, 45, DfaStateCgr );
		if ( base.h )
		    return result;
		if ( cnv == 0 )
		    result = SqlParserBase.a( "", new object[] { target, "=" } );
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
	}
	return result;
}

/// <summary>
/// Accepts one token from the eight types 42, 43 and 46 to 51. Types 44 and 45 fall inside that
/// span but are excluded. Any other type raises a MismatchedSetError and null is returned.
/// </summary>
public string ParseOperand2()
{
	string result = null;
	try
	{
		if ( cpa.LA( 1 ) >= 42 && cpa.LA( 1 ) <= 43 || cpa.LA( 1 ) >= 46 && cpa.LA( 1 ) <= 51 )
		{
			this.a( 1, new TokenBitSet(new ulong[0]) );
			f2();
			base.g = false;
			base.h = false;
		}
		else
		{
			MismatchedSetError mismatchedSet = new MismatchedSetError( (TokenBitSet)null, (IIntStream)cpa );
			this.a( (RecognitionError) mismatchedSet );
			return result;
		}
		if ( cnv == 0 )
		    result = this.d( -1 );
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
	}
	return result;
}

public string ParseComparand()
{
	string result = null;
	string value = null;
	try
	{
		int alternative = 3;
		this.a( -1, cnl ? null : new int[] { 42, 43, 46, 47, 48, 49, 50, 51, 52, 53 }, true );
		switch ( cpa.LA( 1 ) )
		{
			// Type 50 cannot be decided on one token, so the second token decides. Type 50
			// followed by 50 goes to ParseQualifiedIdentifier, which reads both tokens. Type 50
			// followed by a type from the listed set goes to ParseOperand2, which reads only the
			// first. Example: types 50, 50 choose alternative 1; types 50, 6 choose alternative 2.
			case 50:
			{
				int secondLookahead = cpa.LA( 2 );
				this.a(1, cnl ? null : new int[]{6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 50, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171}, true);
				if ( secondLookahead == 50 )
				    alternative = 1;
				else
				    if (secondLookahead == 6 || secondLookahead == 12 || (secondLookahead >= 14 && secondLookahead <= 17) || secondLookahead == 27 || secondLookahead == 30 || secondLookahead == 33 || secondLookahead == this.a(2, new int[]{6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 50, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171}) || (secondLookahead >= 41 && secondLookahead <= 44) || secondLookahead == 62 || (secondLookahead >= 66 && secondLookahead <= 68) || secondLookahead == 70 || secondLookahead == 75 || (secondLookahead >= 80 && secondLookahead <= 92) || secondLookahead == 171)
				    alternative = 2;
				else
				{
					// A failure on the second token uses state 1 and passes 1 to this.a, where the
					// first-token failure below uses state 0 and -1.
					NoViableAltError noViableAlt = new NoViableAltError("", 6, 1, (IIntStream)cpa);
					this.a(1, false);
					this.a((RecognitionError)noViableAlt);
					return result;
				}
				break;
			}

			case 42:
			case 43:
			case 46:
			case 47:
			case 48:
			case 49:
			case 51:
			{
				alternative = 2;
				break;
			}

			// Types 52 and 53 go to ParseBooleanLiteral3.
			case 52:
			case 53:
			{
				alternative = 3;
				break;
			}

			default:
			{
				NoViableAltError noViableAlt = new NoViableAltError( "", 6, 0, (IIntStream)cpa );
				this.a( -1, false );
				this.a( (RecognitionError) noViableAlt );
				return result;
			}

		}
		switch ( alternative )
		{
			case 1:
			{
				((BaseRecognizer)this).a(ComparandChainToken);
				value = this.ParseQualifiedIdentifier();
				this.a( -1, ComparandChainToken );
				cnx--;
				if ( base.h )
				    return result;
				break;
			}

			case 2:
			{
				((BaseRecognizer)this).a(ComparandValueToken);
				value = this.ParseOperand2();
				this.a( -1, ComparandValueToken );
				cnx--;
				if ( base.h )
				    return result;
				break;
			}

			case 3:
			{
				((BaseRecognizer)this).a(BooleanLiteralToken);
				value = ParseBooleanLiteral3();
				this.a( -1, BooleanLiteralToken );
				cnx--;
				if ( base.h )
				    return result;
				break;
			}

		}
		// value is copied to result only while cnv is 0. With cnv nonzero, the method returns null
		// even after a successful parse.
		if ( cnv == 0 )
		    result = value;
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
	}
	return result;
}

/// <summary>
/// Accepts a single token of type 52 or 53. The result follows the same rule as in
/// ParseSignOperator.
/// </summary>
public string ParseBooleanLiteral3()
{
	string result = null;
	try
	{
		if ( cpa.LA( 1 ) >= 52 && cpa.LA( 1 ) <= 53 )
		{
			this.a( 1, new TokenBitSet(new ulong[0]) );
			f2();
			base.g = false;
			base.h = false;
		}
		else
		{
			MismatchedSetError mismatchedSet = new MismatchedSetError( (TokenBitSet)null, (IIntStream)cpa );
			this.a( (RecognitionError) mismatchedSet );
			return result;
		}
		if ( cnv == 0 )
		    result = this.d( -1 );
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
	}
	return result;
}

/// <summary>
/// Reads one of four token shapes: 45 alone; 54, optionally followed by 45; 55, optionally followed
/// by 45 or 54; or 56 followed by a required 45, 54 or 55. A lone 45 returns that token's Text.
/// Every other shape passes the first and second IToken objects to SqlParserBase.a, and the second
/// is null when the optional token is absent.
/// </summary>
public string ParseJoinClause2()
{
	string result = null;
	IToken singleToken = null;
	IToken firstToken = null;
	IToken secondToken = null;
	try
	{
		int alternative = 4;
		this.a( -1, cnl ? null : new int[] { 45, 54, 55, 56 }, true );
		switch ( cpa.LA( 1 ) )
		{
			case 45:
			{
				alternative = 1;
				break;
			}

			case 54:
			{
				alternative = 2;
				break;
			}

			case 55:
			{
				alternative = 3;
				break;
			}

			case 56:
			{
				alternative = 4;
				break;
			}

			default:
			{
				NoViableAltError noViableAlt = new NoViableAltError( "", 9, 0, (IIntStream)cpa );
				this.a( -1, false );
				this.a( (RecognitionError) noViableAlt );
				return result;
			}

		}
		switch ( alternative )
		{
			case 1:
			{
				singleToken = cpa.LT( 1 );
				bof( cpa, 45, DfaStateCgx );
				if ( base.h )
				    return result;
				break;
			}

			case 2:
			{
				firstToken = cpa.LT( 1 );
				bof( cpa, 54, DfaStateCgy );
				if ( base.h )
				    return result;
				// A missing 45 after 54 is not an error: optionalAlternative stays 2 and
				// secondToken stays null.
				int optionalAlternative = 2;
				int lookahead = cpa.LA( 1 );
				this.a( -1, cnl ? null : new int[] { 45 }, true );
				if ( lookahead == 45 )
				    optionalAlternative = 1;
				else
				    if ((int)cnj == 0)
				    this.a(-1, true);
				switch ( optionalAlternative )
				{
					case 1:
					{
						secondToken = cpa.LT( 1 );
						bof( cpa, 45, DfaStateCgz );
						if ( base.h )
						    return result;
						break;
					}

				}
				break;
			}

			case 3:
			{
				firstToken = cpa.LT( 1 );
				bof( cpa, 55, DfaStateCha );
				if ( base.h )
				    return result;
				// After 55, either 45 or 54 may follow, and the single token accepted is checked
				// against both types.
				int optionalAlternative = 2;
				int lookahead = cpa.LA( 1 );
				this.a( -1, cnl ? null : new int[] { 45, 54 }, true );
				if ( lookahead == 45 || lookahead == 54 )
				    optionalAlternative = 1;
				else
				    if ((int)cnj == 0)
				    this.a(-1, true);
				switch ( optionalAlternative )
				{
					case 1:
					{
						secondToken = cpa.LT( 1 );
						if ( cpa.LA( 1 ) == 45 || cpa.LA( 1 ) == 54 )
						{
							this.a( 1, new TokenBitSet(new ulong[]{ 2UL }) );
							f2();
							base.g = false;
							base.h = false;
						}
						else
						{
							MismatchedSetError mismatchedSet = new MismatchedSetError( (TokenBitSet)null, (IIntStream)cpa );
							this.a( (RecognitionError) mismatchedSet );
							return result;
						}
						break;
					}

				}
				break;
			}

			case 4:
			{
				firstToken = cpa.LT( 1 );
				bof( cpa, 56, DfaStateChc );
				if ( base.h )
				    return result;
				// Here the second token is required, so a missing 45, 54 or 55 raises a
				// MismatchedSetError and the method returns null instead of leaving the slot
				// empty.
				secondToken = cpa.LT( 1 );
				if ( cpa.LA( 1 ) == 45 || cpa.LA( 1 ) >= 54 && cpa.LA( 1 ) <= 55 )
				{
					this.a( 1, new TokenBitSet(new ulong[]{ 2UL }) );
					f2();
					base.g = false;
					base.h = false;
				}
				else
				{
					MismatchedSetError mismatchedSet = new MismatchedSetError( (TokenBitSet)null, (IIntStream)cpa );
					this.a( (RecognitionError) mismatchedSet );
					return result;
				}
				break;
			}

		}
		// Example: 45 yields its Text. 54 alone passes the 54 token and null. 56 followed by 55
		// passes both tokens.
		if ( cnv == 0 )
		    result = (singleToken == null ? SqlParserBase.a( "", new object[] { firstToken, secondToken } ) : singleToken.Text);
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
	}
	return result;
}

/// <summary>
/// Requires two consecutive tokens of type 50. Each is captured with LT(1) before bof is called for
/// it, and both IToken objects, not their text, go to SqlParserBase.a. If either bof sets base.h,
/// the method returns null.
/// </summary>
public string ParseQualifiedIdentifier()
{
	string result = null;
	IToken qualifier = null;
	IToken name = null;
	try
	{
		qualifier = cpa.LT( 1 );
		bof( cpa, 50, DfaStateChe );
		if ( base.h )
		    return result;
		name = cpa.LT( 1 );
		bof( cpa, 50, DfaStateChf );
		if ( base.h )
		    return result;
		if ( cnv == 0 )
		    result = SqlParserBase.a( "", new object[] { qualifier, name } );
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
	}
	return result;
}

/// <summary>
/// Parses ParseExpression and then an optional tail when the next type is 42, 43, 46 to 51 or 102,
/// the same set that ParseExpressionTail accepts. cnv is pushed onto cnn before the try and popped
/// in finally, so the stack stays balanced on early returns and exceptions. cnm is also decremented
/// there, but only when it is positive.
/// </summary>
public SqlNode ParseExpression2()
{
	SqlNode result = null;
	cnn.Push( cnv );
	try
	{
		((BaseRecognizer)this).a(DfaStateChg);
		ParseExpression();
		this.a( -1, DfaStateChg );
		cnx--;
		if ( base.h )
		    return result;
		int alternative = 2;
		int lookahead = cpa.LA( 1 );
		this.a( -1, cnl ? null : new int[] { 42, 43, 46, 47, 48, 49, 50, 51, 102 }, true );
		if ( lookahead >= 42 && lookahead <= 43 || lookahead >= 46 && lookahead <= 51 || lookahead == 102 )
		    alternative = 1;
		else
		    if ((int)cnj == 0)
		    this.a(-1, true);
		switch ( alternative )
		{
			case 1:
			{
				((BaseRecognizer)this).a(DfaStateChh);
				ParseExpressionTail();
				this.a( -1, DfaStateChh );
				cnx--;
				if ( base.h )
				    return result;
				break;
			}

		}
		// The node is built only while cnv is 0; otherwise null is returned.
		if ( cnv == 0 )
		    result = this.a<SqlNode>( (Devart.Data.Internal.Parser.f)5, new object[] { this.d( 1 ) } );
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
		if ( cnm > 0 )
		    cnm--;
		cnn.Pop();
	}
	return result;
}

/// <summary>
/// Handles two tail forms. In the first, an operand token from 42, 43 or 46 to 51, or a two-token
/// 50 50 identifier, is followed by a whole ParseExpression2. In the second, type 102 is handled by
/// br and may be followed by another tail. Because ParseExpression2 can call back here, a chain
/// nests one level for each operand. Example: E 42 E 43 E runs ParseExpression2, tail,
/// ParseExpression2, tail, ParseExpression2.
/// </summary>
public void ParseExpressionTail()
{
	string operand = null;
	try
	{
		int alternative = 2;
		int lookahead = cpa.LA( 1 );
		this.a( -1, cnl ? null : new int[] { 42, 43, 46, 47, 48, 49, 50, 51, 102 }, true );
		if ( lookahead >= 42 && lookahead <= 43 || lookahead >= 46 && lookahead <= 51 )
		    alternative = 1;
		else
		    if ( lookahead == 102 )
		    alternative = 2;
		else
		{
			NoViableAltError noViableAlt = new NoViableAltError( "", 13, 0, (IIntStream)cpa );
			this.a( -1, false );
			this.a( (RecognitionError) noViableAlt );
			return;
		}
		switch ( alternative )
		{
			case 1:
			{
				int operandAlternative = 2;
				int operandLookahead = cpa.LA( 1 );
				this.a( -1, cnl ? null : new int[] { 42, 43, 46, 47, 48, 49, 50, 51 }, true );
				// As in ParseComparand, type 50 needs the second token, and another 50 means
				// ParseQualifiedIdentifier. Here the numbering is swapped: that path is
				// operandAlternative 2, and the single-token ParseOperand2 path is 1.
				if ( operandLookahead == 50 )
				{
					int secondLookahead = cpa.LA( 2 );
					this.a( 1, cnl ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 50, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true );
					if ( secondLookahead == 50 )
					    operandAlternative = 2;
					else
					    if ( secondLookahead == 6 || secondLookahead == 12 || (secondLookahead >= 14 && secondLookahead <= 17) || secondLookahead == 27 || secondLookahead == 30 || secondLookahead == 33 || secondLookahead == this.a( 2, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 50, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 } ) || (secondLookahead >= 41 && secondLookahead <= 43) || secondLookahead == 62 || (secondLookahead >= 66 && secondLookahead <= 68) || secondLookahead == 75 || (secondLookahead >= 80 && secondLookahead <= 92) || secondLookahead == 171 )
					    operandAlternative = 1;
					else
					{
						NoViableAltError noViableAlt = new NoViableAltError("", 11, 1, (IIntStream)cpa);
						this.a(1, false);
						this.a((RecognitionError)noViableAlt);
						return;
					}
				}
				else
				{
					// Besides 50, only 42, 43, 46 to 49 and 51 are valid here. Type 102 was
					// already sent to the outer alternative 2.
					if ( operandLookahead >= 42 && operandLookahead <= 43 || operandLookahead >= 46 && operandLookahead <= 49 || operandLookahead == 51 )
					    operandAlternative = 1;
					else
					{
						NoViableAltError noViableAlt = new NoViableAltError( "", 11, 0, (IIntStream)cpa );
						this.a( -1, false );
						this.a( (RecognitionError) noViableAlt );
						return;
					}
				}

				switch ( operandAlternative )
				{
					case 1:
					{
						((BaseRecognizer)this).a(ArithmeticOperandToken);
						operand = this.ParseOperand2();
						this.a( -1, ArithmeticOperandToken );
						cnx--;
						if ( base.h )
						    return;
						break;
					}

					case 2:
					{
						((BaseRecognizer)this).a(ArithmeticChainToken);
						operand = this.ParseQualifiedIdentifier();
						this.a( -1, ArithmeticChainToken );
						cnx--;
						if ( base.h )
						    return;
						break;
					}

				}
				// The operand string is passed with SqlNodeType.Binary to this.b before the
				// right-hand ParseExpression2 runs, and only while cnv is 0.
				if ( cnv == 0 )
				    this.b( (Devart.Data.Internal.Parser.f)2, new object[] { SqlNodeType.Binary, operand } );
				((BaseRecognizer)this).a(ArithmeticOperatorToken);
				ParseExpression2();
				this.a( -1, ArithmeticOperatorToken );
				cnx--;
				if ( base.h )
				    return;
				break;
			}

			case 2:
			{
				((BaseRecognizer)this).a(DfaStateChl);
				br();
				this.a( -1, DfaStateChl );
				cnx--;
				if ( base.h )
				    return;
				// When cnv is positive and this.a with an empty array returns true, the tail ends
				// after br and no further tail is tried.
				if ( cnv > 0 && this.a( new int[0] ) )
				    return;
				// After br, another tail may follow when the next type is in the same set that
				// ParseExpression2 tests; if it is absent, that is not an error.
				int tailAlternative = 2;
				int tailLookahead = cpa.LA( 1 );
				this.a( -1, cnl ? null : new int[] { 42, 43, 46, 47, 48, 49, 50, 51, 102 }, true );
				if ( tailLookahead >= 42 && tailLookahead <= 43 || tailLookahead >= 46 && tailLookahead <= 51 || tailLookahead == 102 )
				    tailAlternative = 1;
				else
				    if ((int)cnj == 0)
				    this.a(-1, true);
				switch ( tailAlternative )
				{
					case 1:
					{
						((BaseRecognizer)this).a(DfaStateChm);
						ParseExpressionTail();
						this.a( -1, DfaStateChm );
						cnx--;
						if ( base.h )
						    return;
						break;
					}

				}
				break;
			}

		}
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
	}
}

/// <summary>
/// Parses ParseCondition first, then ParseComparisonTail when the next type is 42 to 56, 60, 61, 63
/// or 64. cnv is pushed onto cnn first. While cnv is 0, this.b is called with f.e before the try
/// begins, which ParseExpression2 does not do.
/// </summary>
public SqlNode ParseComparisonExpression()
{
	SqlNode result = null;
	cnn.Push( cnv );
	if ( cnv == 0 )
	    this.b( Devart.Data.Internal.Parser.f.e, new object[0] );
	try
	{
		((BaseRecognizer)this).a(ComparisonStartToken);
		ParseCondition();
		this.a( -1, ComparisonStartToken );
		cnx--;
		if ( base.h )
		    return result;
		int alternative = 2;
		int lookahead = cpa.LA( 1 );
		this.a( -1, cnl ? null : new int[] { 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64 }, true );
		if ( lookahead >= 42 && lookahead <= 56 || lookahead >= 60 && lookahead <= 61 || lookahead >= 63 && lookahead <= 64 )
		    alternative = 1;
		else
		    if ((int)cnj == 0)
		    this.a(-1, true);
		switch ( alternative )
		{
			case 1:
			{
				((BaseRecognizer)this).a(ComparisonOperandToken);
				ParseComparisonTail();
				this.a( -1, ComparisonOperandToken );
				cnx--;
				if ( base.h )
				    return result;
				break;
			}

		}
		// The node is built only while cnv is 0, as in ParseExpression2.
		if ( cnv == 0 )
		    result = this.a<SqlNode>( (Devart.Data.Internal.Parser.f)5, new object[] { this.d( 1 ) } );
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
		if ( cnm > 0 )
		    cnm--;
		cnn.Pop();
	}
	return result;
}

/// <summary>
/// Splits the types that ParseComparisonExpression tests into two groups that together cover that
/// set exactly. Types 44, 45, 54 to 56, 60, 61, 63 and 64 go to ParseSearchCondition. Types 42, 43
/// and 46 to 53 go to ParseComparand and then to a recursive ParseComparisonExpression. Example:
/// type 52 falls in the second group, and ParseComparand reads it through ParseBooleanLiteral3.
/// </summary>
public void ParseComparisonTail()
{
	string comparand = null;
	try
	{
		int alternative = 2;
		int lookahead = cpa.LA( 1 );
		this.a( -1, cnl ? null : new int[] { 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64 }, true );
		if ( lookahead >= 44 && lookahead <= 45 || lookahead >= 54 && lookahead <= 56 || lookahead >= 60 && lookahead <= 61 || lookahead >= 63 && lookahead <= 64 )
		    alternative = 1;
		else
		    if ( lookahead >= 42 && lookahead <= 43 || lookahead >= 46 && lookahead <= 53 )
		    alternative = 2;
		else
		{
			NoViableAltError noViableAlt = new NoViableAltError( "", 15, 0, (IIntStream)cpa );
			this.a( -1, false );
			this.a( (RecognitionError) noViableAlt );
			return;
		}
		switch ( alternative )
		{
			case 1:
			{
				((BaseRecognizer)this).a(ComparisonChainToken);
				ParseSearchCondition();
				this.a( -1, ComparisonChainToken );
				cnx--;
				if ( base.h )
				    return;
				break;
			}

			case 2:
			{
				((BaseRecognizer)this).a(ComparisonValueToken);
				comparand = this.ParseComparand();
				this.a( -1, ComparisonValueToken );
				cnx--;
				if ( base.h )
				    return;
				// The comparand goes to this.b with SqlNodeType.Binary before the right side is
				// parsed, so a chain of comparands nests one ParseComparisonExpression per
				// comparand under the first.
				if ( cnv == 0 )
				    this.b( (Devart.Data.Internal.Parser.f)2, new object[] { SqlNodeType.Binary, comparand } );
				((BaseRecognizer)this).a(ComparisonOperatorToken);
				ParseComparisonExpression();
				this.a( -1, ComparisonOperatorToken );
				cnx--;
				if ( base.h )
				    return;
				break;
			}

		}
	}
	catch ( RecognitionError error )
	{
		bid( error );
		((BaseRecognizer)this).a( (IIntStream)cpa, error );
	}
	finally
	{
		if (cnv == 0 && (int)cnj == 0)
		    cnk.cqj(cnv);
	}
}
}
