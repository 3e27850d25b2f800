/*
 * Parses a Java-like language by building on the CsParser machinery. The keyword table and the
 * lexer overrides add Java literals, operators and the '@' sign, and the parser overrides handle
 * package and import lines, annotations, enums with bodies, throws lists, labeled jumps, assert,
 * synchronized and for-each loops. Lexing works on lexer_buf, with lexer_ptr as the shared cursor
 * that each Read method leaves just past the token it returns. Parsing walks tokens through
 * CurrentToken and ReadStatement, builds SyntaxNode objects and attaches them with AppendNode to
 * the node on top of NodeStack, so each Push is paired with a Pop in a finally block. Speculative
 * attempts are wrapped in PushAnchor and PopAnchor, and most parse methods keep going after an
 * error and report success as a bool.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// Language parser that reuses the base class for the shared C-like syntax and overrides only
	/// the points where this grammar differs; the attributes expose it as a toolbox item with an
	/// embedded bitmap resource.
	/// </summary>
	[ToolboxBitmap(typeof(JsParser), "Images.JsParser.bmp"), ToolboxItem(true)]
    internal class JsParser : CsParser
    {
		/// <summary>
		/// Category codes returned by GetTokenCategory for the tokens this class adds; every other
		/// token takes the base class's category.
		/// </summary>
		private const int CategoryNumber = 1;
		private const int CategoryKeyword = 2;

		/// <summary>
		/// Inclusive range of base keyword token ids; SkipUntilEither stops error recovery on any
		/// token in this range or in the TokenBoolean..TokenTransient range.
		/// </summary>
		private const int FirstKeywordToken = 1;
		private const int LastKeywordToken = 88;

		/// <summary>
		/// Token ids compared with CurrentToken() and returned by the lexer overrides. Ids from
		/// TokenBoolean to TokenTransient form one contiguous block that GetTokenCategory and
		/// SkipUntilEither treat as keywords, so a new keyword token must sit inside that block to
		/// be categorised as a keyword and to stop error recovery.
		/// </summary>
		private const int TokenAbstract = 1;
		private const int TokenAs = 2;
		private const int TokenClass = 13;
		private const int TokenConst = 14;
		private const int TokenDefault = 17;
		private const int TokenDelegate = 18;
		private const int TokenEnum = 22;
		private const int TokenInterface = 37;
		private const int TokenIs = 39;
		private const int TokenPrivate = 50;
		private const int TokenProtected = 51;
		private const int TokenPublic = 52;
		private const int TokenStatic = 62;
		private const int TokenVolatile = 79;
		private const int TokenOpenBrace = 89;
		private const int TokenCloseBrace = 90;
		private const int TokenOpenSquare = 91;
		private const int TokenOpenParen = 93;
		private const int TokenCloseParen = 94;
		private const int TokenDot = 95;
		private const int TokenComma = 96;
		private const int TokenColon = 97;
		private const int TokenSemicolon = 99;
		private const int TokenAssign = 104;
		private const int TokenLess = 105;
		private const int TokenGreater = 106;
		private const int TokenAmpersand = 107;
		private const int TokenStar = 109;
		private const int TokenQuestion = 113;
		private const int TokenShiftRight = 118;
		private const int TokenLessOrEqual = 119;
		private const int TokenGreaterOrEqual = 120;
		private const int TokenShiftRightAssign = 131;
		private const int TokenIntegerLiteral = 137;
		private const int TokenFloatLiteral = 138;
		private const int TokenDoubleLiteral = 139;
		private const int TokenIdentifier = 143;
		private const int TokenComment = 144;
		private const int TokenDirective = 146;
		private const int TokenBoolean = 148;
		private const int TokenAssert = 149;
		private const int TokenExtends = 150;
		private const int TokenFinal = 151;
		private const int TokenImplements = 152;
		private const int TokenImport = 153;
		private const int TokenInstanceOf = 154;
		private const int TokenNative = 155;
		private const int TokenPackage = 156;
		private const int TokenSuper = 157;
		private const int TokenSynchronized = 158;
		private const int TokenThrows = 159;
		private const int TokenStrictfp = 160;
		private const int TokenTransient = 161;
		private const int TokenUnsignedShiftRightAssign = 162;
		private const int TokenUnsignedShiftRight = 163;
		private const int TokenAt = 164;
		/// <summary>
		/// Lies outside the keyword block, so GetTokenCategory maps this id to the number category
		/// on its own.
		/// </summary>
		private const int TokenLongLiteral = 165;

		/// <summary>
		/// Node type ids passed to SyntaxNode constructors and compared with GetNodeType(), for
		/// instance NodeTry to recognise a catch directly under a try, and NodeClassBody in
		/// CheckModifiers.
		/// </summary>
		private const int NodeCompilationUnit = 2;
		private const int NodeImport = 3;
		private const int NodePackage = 7;
		private const int NodeAnnotationType = 10;
		private const int NodeEnumMember = 13;
		private const int NodeParameter = 26;
		private const int NodeTypeParameter = 50;
		private const int NodeFor = 71;
		private const int NodeForEachVariable = 77;
		private const int NodeForHeader = 78;
		private const int NodeAnnotation = 80;
		private const int NodeAnnotationArgument = 81;
		private const int NodeAssert = 82;
		private const int NodeSynchronized = 83;
		private const int NodeBreak = 87;
		private const int NodeContinue = 88;
		private const int NodeTry = 92;
		private const int NodeCatch = 93;
		private const int NodeInitializerList = 126;
		private const int NodeAssignment = 129;
		private const int NodeRelational = 137;
		private const int NodeTypeTest = 138;
		private const int NodeShift = 139;
		private const int NodeLiteral = 148;
		private const int NodeSuper = 152;
		private const int NodeClassBody = 174;

		/// <summary>
		/// Initializes a new instance of the <see cref="JsParser"/> class. Constructor for the parser.
		/// </summary>
		public JsParser()
		{
        }

        #region Service methods

        /// <summary>
        /// Selects the lexer source by the "j#" key before any text is lexed.
        /// </summary>
        protected override void ConfigureLanguage()
		{
			GetLexer().SetSource("j#");
		}

        protected override void InitKeywords()
        {
            // A new table is built on each call. Hashtable.Add throws on a duplicate key, so each
            // word may appear only once and adding a word that is already listed fails at run
            // time.
            Keywords = new Hashtable();

            Keywords.Add("abstract", CsLexerToken.Abstract);
            // Words that exist only in this language map to JavaKeywordTokens values, while words
            // shared with C# reuse CsLexerToken values so the base parser's handling of them
            // applies unchanged.
            Keywords.Add("assert", JavaKeywordTokens.Assert2);
            Keywords.Add("boolean", JavaKeywordTokens.Boolean2);
            Keywords.Add("break", CsLexerToken.Break);
            Keywords.Add("byte", CsLexerToken.Byte);
            Keywords.Add("case", CsLexerToken.Case);
            Keywords.Add("catch", CsLexerToken.Catch);
            Keywords.Add("char", CsLexerToken.Char);
            Keywords.Add("class", CsLexerToken.Class);
            Keywords.Add("const", CsLexerToken.Consts);
            Keywords.Add("continue", CsLexerToken.Continue);
            Keywords.Add("default", CsLexerToken.Default);
            Keywords.Add("do", CsLexerToken.Do);
            Keywords.Add("double", CsLexerToken.Double);
            Keywords.Add("else", CsLexerToken.Else);
            Keywords.Add("enum", CsLexerToken.Enum);
            Keywords.Add("extends", JavaKeywordTokens.Extends2);
            Keywords.Add("false", CsLexerToken.False);
            Keywords.Add("final", JavaKeywordTokens.Final2);
            Keywords.Add("finally", CsLexerToken.Finally);
            Keywords.Add("float", CsLexerToken.Float);
            Keywords.Add("for", CsLexerToken.For);
            Keywords.Add("goto", CsLexerToken.Goto);
            Keywords.Add("if", CsLexerToken.If);
            Keywords.Add("implements", JavaKeywordTokens.Implements2);
            Keywords.Add("import", JavaKeywordTokens.Import2);
            Keywords.Add("instanceof", JavaKeywordTokens.InstanceOf);
            Keywords.Add("int", CsLexerToken.Int);
            Keywords.Add("interface", CsLexerToken.Interface);
            Keywords.Add("long", CsLexerToken.Long);
            Keywords.Add("native", JavaKeywordTokens.Native2);
            Keywords.Add("new", CsLexerToken.New);
            Keywords.Add("null", CsLexerToken.Null);
            Keywords.Add("package", JavaKeywordTokens.Package2);
            Keywords.Add("private", CsLexerToken.Private);
            Keywords.Add("protected", CsLexerToken.Protected);
            Keywords.Add("public", CsLexerToken.Public);
            Keywords.Add("return", CsLexerToken.Return);
            Keywords.Add("short", CsLexerToken.Short);
            Keywords.Add("static", CsLexerToken.Static);
            Keywords.Add("strictfp", JavaKeywordTokens.Strictfp2);
            Keywords.Add("super", JavaKeywordTokens.Super2);
            Keywords.Add("switch", CsLexerToken.Switch);
            Keywords.Add("synchronized", JavaKeywordTokens.Synchronized2);
            Keywords.Add("this", CsLexerToken.This);
            Keywords.Add("throw", CsLexerToken.Throw);
            Keywords.Add("throws", JavaKeywordTokens.Throws2);
            Keywords.Add("transient", JavaKeywordTokens.Transient2);
            Keywords.Add("true", CsLexerToken.True);
            Keywords.Add("try", CsLexerToken.Try);
            Keywords.Add("void", CsLexerToken.Void);
            Keywords.Add("volatile", CsLexerToken.Volatile);
            Keywords.Add("while", CsLexerToken.While);
            Keywords.Add("delegate", CsLexerToken.Delegate);
        }

        /// <summary>
        /// Scans a numeric literal starting at lexer_ptr and returns its token type, leaving
        /// lexer_ptr just past the literal. Examples: "42" gives an integer literal, "42L" a long,
        /// "3.5f" a float, "3.5", "2e-5" and "7d" a double.
        /// </summary>
        protected override int ReadNumber()
		{
			// The caller places lexer_ptr on the literal's first character, which may be a sign.
			// The result starts as an integer literal and is widened when a fraction or exponent
			// is found.
			char ch = lexer_buf[lexer_ptr];
			int lexer_end = lexer_buf.Length;
			int token = TokenIntegerLiteral;
			int next;

			// check sign
			if (ch == '+' || ch == '-')
			{
				// A sign belongs to a number only when a digit follows it, so "-x" or a '+' at the
				// end of the buffer goes to ReadPunctuation instead. When a digit does follow,
				// lexer_ptr stays on the sign for the digit scan below.
				next = lexer_ptr + 1;
				if (next >= lexer_end || lexer_buf[next] < '0' || lexer_buf[next] > '9')
					return ReadPunctuation();
			}

			// check (first) 0x or 0X
			if (ch == '0')
			{
				// Only a leading '0' followed directly by 'x' or 'X' starts a hex literal; "0"
				// alone or "07" fall through to the decimal scan.
				next = lexer_ptr + 1;
				if (next < lexer_end)
					if (lexer_buf[next] == 'x' || lexer_buf[next] == 'X')
					{
					    // lexer_ptr is moved just past the 'x', so for "0x1F" ReadHexLiteral
					    // starts at "1F" and decides the token type itself.
					    lexer_ptr = next + 1;
						return ReadHexLiteral();
					}
			}

			// integral part
			ScanValueDigits();
			
			// A type suffix directly after the integral digits ends the literal. After a
			// fractional part, an exponent and then a suffix are looked for below.
			if (lexer_ptr < lexer_end)
			{
				// Checks for a suffix right after the integral part. "7d", "7f" and "7L" return at
				// once, so no exponent is looked for after such a suffix; "5e3" matches no case
				// and goes on to the exponent check.
				ch = lexer_buf[lexer_ptr];
				switch (ch)
				{
					case 'D':
					case 'd':
						lexer_ptr++;
						return TokenDoubleLiteral;
					
					case 'F':
					case 'f':
						lexer_ptr++;
						return TokenFloatLiteral;
					
					// A '.' counts as a decimal point only when a digit follows it. In "1." or
					// "1.e5" the dot is left unread and the token stays an integer literal, so the
					// dot is lexed on its own afterwards; in "1.5" the fraction is scanned and the
					// token becomes a double.
					case '.':
						if (lexer_ptr < lexer_end - 1)
						{
							ch = lexer_buf[lexer_ptr + 1];
							if (ch >= '0' && ch <= '9')
							{
								// fractional part
								lexer_ptr++;
								ScanValueDigits();
								token = TokenDoubleLiteral;
							}
						}
						break;

					// The long suffix is accepted only here, straight after the integral digits;
					// "1.5L" returns a double and leaves the 'L' for the next token.
					case 'L':
					case 'l':
						lexer_ptr++;
						return TokenLongLiteral;
				}
			}

			// exponent part
			if (lexer_ptr < lexer_end)
			{
				// An 'e' or 'E' starts an exponent only when a digit follows, optionally after one
				// sign. For "2e+7", start steps over the '+' and lexer_ptr jumps to the '7'; for
				// "2e" or "2ex" nothing is consumed and the letter begins the next token.
				ch = lexer_buf[lexer_ptr];
				
				if (ch == 'E' || ch == 'e')
				{
					int start = lexer_ptr + 1;
					if (start < lexer_end)
					{
						ch = lexer_buf[start];
						if (ch == '+' || ch == '-')
							start++;
					}
					if (start < lexer_end)
					{
						ch = lexer_buf[start];
						if (ch >= '0' && ch <= '9')
						{
							// exponent part
							lexer_ptr = start;
							// The exponent makes the literal a double even without a fraction, so
							// "2e5" is a double literal.
							ScanValueDigits();
							token = TokenDoubleLiteral;
						}
					}
				}
				// type suffix after a fraction or an exponent
				if (lexer_ptr < lexer_end && token == TokenDoubleLiteral)
				{
					// Only a double produced by a fraction or exponent gets this second suffix
					// check. "3.5f" and "2e5F" become float literals, and "3.5d" stays double with
					// the 'd' consumed. An integer that reaches here, such as "42" followed by a
					// space, keeps its type.
					ch = lexer_buf[lexer_ptr];
					if (ch == 'F' || ch == 'f' || ch == 'D' || ch == 'd')
					{
						lexer_ptr++;
						token = (ch == 'F' || ch == 'f') ? TokenFloatLiteral : TokenDoubleLiteral;
					}
				}
			}
			
			// Every path above leaves lexer_ptr on the first character that is not part of the
			// literal.
			return token;
		}

		protected override int ReadSlashToken()
		{
			// Entered with lexer_ptr on a '/'; the pointer moves to the next character to look for
			// a comment opener.
			lexer_ptr++;
			int lexer_end = lexer_buf.Length;

			if (lexer_ptr < lexer_end)
			{
				switch (lexer_buf[lexer_ptr])
				{
					// multi-lines comments
					case '*':
						lexer_ptr++;
						return ReadBlockCommentBody();

					// single-line comments
					case '/':
					    // A line comment takes the rest of the buffer. lexer_ptr is moved past its
					    // end, so nothing after "//" is scanned as tokens.
					    lexer_ptr = lexer_end + 1;
						return TokenComment;
				}
			}

            // Not a comment, so the pointer goes back to the '/' and the slash is read by
            // ReadPunctuation as an operator.
            lexer_ptr--;
			return ReadPunctuation();
		}

		protected override int ReadPunctuation()
		{
			char val = lexer_buf[lexer_ptr];
			lexer_ptr++;
			// Only sequences starting with ">>" are handled here. lexer_ptr steps past each
			// character as it matches, and Lookahead is consulted for the next one. The longest
			// match wins: ">>>=" gives TokenUnsignedShiftRightAssign, ">>>" gives
			// TokenUnsignedShiftRight, ">>=" gives TokenShiftRightAssign and ">>" gives
			// TokenShiftRight.
			if (val == '>' && Lookahead() == '>')
			{
				lexer_ptr++;
				switch (Lookahead())
				{
					case '>':
						lexer_ptr++;
						if (Lookahead() == '=')
						{
							lexer_ptr++;
							return TokenUnsignedShiftRightAssign;
						}
						return TokenUnsignedShiftRight;
					case '=':
						lexer_ptr++;
						return TokenShiftRightAssign;
					default:
						return TokenShiftRight;
				}
			}
			// Not a ">>" sequence, so the one-step advance is undone and the base class reads the
			// operator from its first character, including a lone '>'.
			lexer_ptr--;
			return base.ReadPunctuation();
		}

		protected override int ReadQuoteOrVerbatim()
		{
			char ch = lexer_buf[lexer_ptr];

			// An '@' directly before '"' is left to the base method as a verbatim string opener.
			// Any other '@', or one at the end of the buffer, becomes the one-character TokenAt
			// used for annotations.
			if (ch == '@')
			{
				if (lexer_ptr + 1 >= lexer_buf.Length || lexer_buf[lexer_ptr + 1] != '"')
				{
					lexer_ptr++;
					return TokenAt;
				}
			}
			return base.ReadQuoteOrVerbatim();
		}

		// mapping virtual token types into real
		protected override int GetTokenCategory(int token_type)
		{
			// Ids from TokenBoolean to TokenTransient are keywords and TokenLongLiteral is a
			// number. Ids outside both, including TokenAt and the unsigned shift tokens, use the
			// base class's categories.
			if (token_type >= TokenBoolean && token_type <= TokenTransient)
				return CategoryKeyword;
			if (token_type == TokenLongLiteral)
				return CategoryNumber;
			return base.GetTokenCategory(token_type);
		}

		protected override bool SkipUntilEither(int first, int second)
		{
			// When a package token is one of the targets, no search happens: one token is read,
			// and the result only says whether input remains, whatever the current token is.
			if (first == TokenPackage || second == TokenPackage)
			{
				ReadStatement();
				return !Eof();
			}
			// Each token skipped while looking for first or second adds a generic error, so a run
			// of unexpected tokens yields one error per token.
			while (!Eof() && CurrentToken() != first && CurrentToken() != second)
			{
				AddGenericError();
				ReadStatement();
				int token = CurrentToken();
				// Recovery also stops at any keyword token, base or Java-specific, so a following
				// declaration or statement is not swallowed. The method then returns false unless
				// that keyword is one of the targets.
				if ((token >= FirstKeywordToken && token <= LastKeywordToken) ||
					(token >= TokenBoolean && token <= TokenTransient))
					break;
			}
			if (CurrentToken() == first) return true;
			return CurrentToken() == second;
		}

		protected override bool IsSpecialToken(int token)
		{
			// Only extends and implements count as special; ReadTypeSequence uses this to join a
			// supertype after the first type.
			if (token == TokenExtends || token == TokenImplements)
				return true;
			return false;
		}

		protected override bool IsPredefinedType(int token)
		{
			// boolean is a Java-only token id, so it is tested before the cast; the switch covers
			// the primitive tokens shared with C#. No other token, class names included, is a
			// predefined type.
			if (token == TokenBoolean)
				return true;
			switch ((CsLexerToken)token)
			{
				case CsLexerToken.Byte :
				case CsLexerToken.Char :
				case CsLexerToken.Double :
				case CsLexerToken.Float :
				case CsLexerToken.Int :
				case CsLexerToken.Long :
				case CsLexerToken.Short :
				case CsLexerToken.Void : return true;

				default: return false;
			}	
		}

		/// <summary>
		/// Reads one or more types joined by '&amp;', as in the bound "Number &amp; Runnable",
		/// appending each separator's text so the result is "Number&amp;Runnable". It fails as soon
		/// as a type after a '&amp;' cannot be read, with the text gathered so far still in
		/// identifier_list.
		/// </summary>
		protected virtual bool ParseDottedName(out string identifier_list)
		{
			bool iResult = true;
			if (ReadArrayType(out identifier_list))
				while (CurrentToken() == TokenAmpersand)
				{
					identifier_list += CurrentText();
					ReadStatement();

					string lText;

					if (ReadArrayType(out lText))
						identifier_list += lText;
					else
					{
						iResult = false;
						break;
					}
				}
			else
				iResult = false;
			return iResult;
		}

		/// <summary>
		/// Reads a type argument list such as "&lt;? extends Number&gt;" or "&lt;K, V&gt;" and
		/// builds its text in type_parameter_head. Without a leading '&lt;' it returns false with
		/// an empty string.
		/// </summary>
		protected override bool ParseGenericSuffix(out string type_parameter_head)
		{
			type_parameter_head = String.Empty;		
			bool iResult = AcceptToken(CsLexerToken.Op_lt);
			if (iResult)
			{
				// <
				type_parameter_head = "<";

				// A '?' is recorded together with a following extends or super, and the result is
				// false when neither follows. Texts are joined without spaces, so "<? super T>"
				// builds "<?superT>".
				if (CurrentToken() == TokenQuestion)
				{
					type_parameter_head += CurrentText();
					ReadStatement();
					if (CurrentToken() == TokenExtends || CurrentToken() == TokenSuper)
					{
						type_parameter_head += CurrentText();
						ReadStatement();
					}
					else
						iResult = false;
				}

				string lIdentifier;
				if (ReadArrayType(out lIdentifier))
					type_parameter_head += lIdentifier;
				else
					iResult = false;
				
				// Each further comma-separated type is appended with a ',' in front, so "<K, V>"
				// builds "<K,V>".
				while (CurrentToken() == TokenComma)
				{
					ReadStatement();
					if (ReadArrayType(out lIdentifier))
						type_parameter_head += "," + lIdentifier;
				}

				// A nested list ending in "<T>>" arrives as one ">>" token. Here m_ptr is stepped,
				// lexSetClass sets the token class to TokenGreater and only one '>' is added,
				// which leaves a '>' for the enclosing call to accept; "Map<K, List<V>>" thereby
				// closes both lists.
				if (CurrentToken() == TokenShiftRight)
				{
					m_ptr++;
					lexSetClass(TokenGreater);
					type_parameter_head += ">";
				}
				else if (AcceptToken(CsLexerToken.Op_gt))
					type_parameter_head += ">";
				else
					iResult = false;
			}
			return iResult;
		}

		/// <summary>
		/// Reads a type, then an optional extends or implements type, then any number of
		/// comma-separated types. "A extends B, C" yields "A,B,C": the keyword is dropped and
		/// replaced by a comma, and each comma's own text is kept.
		/// </summary>
		protected override bool ReadTypeSequence(out string association_type)
		{
			bool iResult = true;
			if (ReadArrayType(out association_type))
			{
				string lText;
				if (IsSpecialToken(CurrentToken()))
				{
					ReadStatement();
					if (ReadArrayType(out lText))
						association_type = association_type + "," + lText;
					else
						iResult = false;
				}

				while (CurrentToken() == TokenComma)
				{
					association_type += CurrentText();
					ReadStatement();
					if (ReadArrayType(out lText))
						association_type += lText;
					else
					{
						iResult = false;
						break;
					}
				}
			}
			else
				iResult = false;
			return iResult;
		}

        protected virtual bool ParseImportName(out string strName)
        {
            // strName is seeded from the current token before AcceptToken checks that it is an
            // identifier.
            strName = CurrentText();

            if (AcceptToken(CsLexerToken.Identifier_Literal))
            {
                // Dotted parts are joined one at a time. A '*' after a dot ends the name with
                // success but adds nothing, so "java.util.*" yields "java.util". For an unfinished
                // "java." the dot is added before the identifier check fails, leaving "java." with
                // a false result.
                while (CurrentToken() == TokenDot)
                {
                    ReadStatement();
                    
                    if (CurrentToken() == TokenStar)
                    {
                        ReadStatement();
                        return true;
                    }
                    else
                    {
                        strName += ".";
                        string Name = CurrentText();
                        
                        if (AcceptToken(CsLexerToken.Identifier_Literal))
                            strName += Name;
                        else
                            return false;
                    }
                }

                return true;
            }

            return false;
        }

        protected override bool ParseModifiers(ref NodeCollection aNode)
        {
            // iRes records whether any modifier or annotation was read, and bFailed whether an
            // annotation failed. The result is true only when something was read and nothing
            // failed, so a declaration without modifiers gets false and a null aNode.
            bool iRes = false;
            bool bFailed = false;
            while (IsModifier(CurrentToken()) || IsAnnotationStart())
            {
                iRes = true;

                // The collection is created on the first item, so a caller can test aNode for null
                // to learn whether anything was read; a collection passed in is extended, not
                // replaced.
                if (aNode == null)
                    aNode = new NodeCollectionImpl();

                if (IsAnnotationStart())
                {
                    bool eof = false;
                    SyntaxNode2 Attr = null;

                    // eof comes back false when '@' is not followed by an identifier, as in
                    // "@interface". The loop then stops before AppendNode, and code that follows,
                    // such as ParseMemberList, sees TokenAt and handles an annotation type
                    // declaration.
                    if (!ParseAnnotationArguments(ref Attr, ref eof))
                        bFailed = true;

                    if (!eof)
                        break;

                    // Annotations go to the node on top of NodeStack through AppendNode, not into
                    // aNode, which holds only keyword modifiers; callers push a declaration's node
                    // first so its annotations land on it.
                    if (Attr != null)
                        AppendNode(Attr);
                }
                else
                {
                    // Each keyword modifier is stored at its source position as a property named
                    // after NetNodeType.Modifier, holding the keyword's text.
                    aNode.Add(new SyntaxProperty(CurrentPosition(), Enum.GetName(typeof(NetNodeType), NetNodeType.Modifier), CurrentText()));
                    ReadStatement();
                }
            }
			
            return iRes && !bFailed;
        }

        protected virtual bool IsAnnotationStart()
        {
            // A lone '@' marks the start; whether it opens an annotation or an "@interface"
            // declaration is settled by ParseAnnotationArguments.
            return CurrentToken() == TokenAt;
        }

        protected override bool ParseTypeArgument()
        {
            bool iRes = true;

            // The type parameter node is appended before its name is read, so even an unnamed one
            // stays in the tree with empty text.
            SyntaxNode2 cls = new SyntaxNode(CurrentPosition(), String.Empty, NodeTypeParameter);
			AppendNode(cls);
            string Name;

			if (ReadIdentifier(out Name))
				cls.SetText(Name);
			else
				iRes = false;

            // последующая проверка типа
            if (CurrentToken() == TokenExtends ||
                CurrentToken() == TokenImplements)
            {
                // A bound after extends or implements is read as an '&' list, as in "T extends
                // Number & Runnable", and stored as a Type property only when some text was read.
                // A failed bound does not change the result.
                ReadStatement();

                Point lPos = CurrentPosition();
                string strSpec = String.Empty;

                ParseDottedName(out strSpec);
                if (strSpec != String.Empty)
                    cls.AddToken(new SyntaxProperty(lPos, Enum.GetName(typeof(NetNodeType), NetNodeType.Type), strSpec));
            }

			return iRes;
		}

        protected override bool ParseParameter()
        {
            bool iRes = true;
            // The parameter node is pushed only while modifiers are parsed, so annotations such as
            // "@NotNull" attach to it through AppendNode; keyword modifiers such as final are then
            // copied in with Assign.
            SyntaxNode2 met = new SyntaxNode(CurrentPosition(), String.Empty, NodeParameter, NodeFlags.Public2);

            NodeCollection aNode = null;

            NodeStack().Push(met);
            try
            {
                ParseModifiers(ref aNode);
            }
            finally
            {
                NodeStack().Pop();
            }

            if (aNode != null)
                met.Assign(aNode);

            Point lPos = CurrentPosition();

            string strType, strName;

            if (ReadArrayType(out strType) &&
                ReadIdentifier(out strName))
            {
                met.SetText(strName);

                met.AddToken(new SyntaxProperty(lPos, Enum.GetName(typeof(NetNodeType), NetNodeType.Type),
                    strType));

                // A C-style array suffix after the name, as in "int values[]", is read so parsing
                // can go on, but it is reported with ParseErrorMessage and the parameter counts as
                // failed; the node is still appended.
                if (CurrentToken() == TokenOpenSquare)
                {
                    string TParams;

                    ReadBracketSuffix(out TParams);
                    AddErrorMessage(CommonResources.ParseErrorMessage);
                    iRes = false;
                }

                AppendNode(met);
            }
            else
                iRes = false;

            // The range end is set from AnchorPoint even when the type or name failed, in which
            // case the node was never appended.
            met.GetRange().SetEnd(AnchorPoint);

            return iRes;
        }

		protected virtual bool ParseAnnotationType(NodeCollection aNode)
		{
			bool iRes = true;

			// Handles "@interface Name { ... }". The node starts at the first modifier when there
			// are any, so its range covers "public @interface Name"; otherwise it starts at the
			// current token.
			SyntaxNode2 MethodModifier = new SyntaxNode(aNode != null && aNode.Count > 0 ? aNode.GetItem(0).Location() : CurrentPosition(), CurrentText(), NodeAnnotationType);

			if (aNode != null)
				MethodModifier.Assign(aNode);

			// Both '@' and interface are required. A failure is recorded, but parsing goes on to
			// read the name.
			if (!AcceptTokenCode(TokenAt) || !AcceptTokenCode(TokenInterface))
				iRes = false;

			Point lPos = CurrentPosition();

			string ModifierName;
			if (ReadIdentifier(out ModifierName))
			{
				MethodModifier.SetText(ModifierName);

				MethodModifier.AddToken(new SyntaxProperty(lPos, Enum.GetName(typeof(NetNodeType), NetNodeType.Name), ModifierName));

				// Annotation types get the Public2 flag added whatever their modifiers are.
				MethodModifier.SetFlags(MethodModifier.GetFlags() | NodeFlags.Public2);

				AppendNode(MethodModifier);

                if (!ValidateNodePlacement(MethodModifier))
					iRes = false;

				// The DeclarationEnd property marks where the header ends, before ParseTypeBody
				// reads the members with NodeAnnotationType as the kind.
				MethodModifier.AddToken(new SyntaxProperty(AnchorPoint, Literals.DeclarationEnd, null));

				if (!ParseTypeBody(MethodModifier, NodeAnnotationType))
					iRes = false;
			}

			// Modifiers are checked even when the name could not be read.
			if (!CheckModifiers(MethodModifier))
				iRes = false;

			MethodModifier.GetRange().SetEnd(AnchorPoint);

			return iRes;
		}

        protected override bool CheckModifiers(SyntaxNode2 aNode)
        {
            NetNodeType OuterClassType;
            // The outer type is the root of the current stack top. A class body node inside an
            // interface's tree passes without the base checks.
            OuterClassType = (NetNodeType)GetRootNode(NodeStack().Peek()).GetNodeType();
            if (aNode.GetNodeType() == NodeClassBody && OuterClassType == NetNodeType.Interface)
                return true;

            return base.CheckModifiers(aNode);
        }

        protected override bool ValidateNodePlacement(SyntaxNode2 aNode)
        {
            NetNodeType OuterClassType;
            OuterClassType = (NetNodeType)GetRootNode(NodeStack().Peek()).GetNodeType();
            // Inside an interface's tree, nested classes, interfaces and enums are allowed
            // regardless of the base rules; every other kind is judged by the base class.
            if (OuterClassType == NetNodeType.Interface)
                switch ((NetNodeType)aNode.GetNodeType())
                {
                    case NetNodeType.Class:
                    case NetNodeType.Interface:
                    case NetNodeType.Enum:
                        return true;
                }

            return base.ValidateNodePlacement(aNode);
        }

        protected virtual bool ParseUsingDirective()
		{
			// An import run is held in a compilation-unit node flagged Import2, appended before
			// its imports are parsed so that they become its children.
			SyntaxNode2 CompilationUnit = new SyntaxNode(CurrentPosition(), String.Empty, NodeCompilationUnit, NodeFlags.Import2);
			AppendNode(CompilationUnit);

			return ParseNamespaceBody(CompilationUnit);
		}

        protected virtual bool ParseNamespaceBody(SyntaxNode2 aNode)
        {
            bool iRes = true;

            // Both properties are placed at the position of the first import: UnitStart marks the
            // unit, and LanguageKey tags it with the language name.
            aNode.AddToken(new SyntaxProperty(CurrentPosition(), Literals.UnitStart, null));
            aNode.AddToken(new SyntaxProperty(CurrentPosition(), Literals.LanguageKey, Literals.LanguageName));

            if (!ValidateNodePlacement(aNode))
                iRes = false;

            NodeStack().Push(aNode);

            try
            {
                // Imports are read for as long as the import keyword repeats, so consecutive lines
                // share one unit node. The unit is pushed so each import node becomes its child.
                while (CurrentToken() == TokenImport)
                {
                    ReadStatement();

                    Point lPos = CurrentPosition();
                    string StrImportName;
                    // An import is kept if its name parsed, or if at least part of the name was
                    // read. This lets completion work on unfinished lines such as "import java.",
                    // while the list is marked as failed.
                    bool bNamed = ParseImportName(out StrImportName);
                    if (!bNamed)
                        iRes = false;
                    if (bNamed || StrImportName != String.Empty)
                    {
                        SyntaxNode2 importNode = new SyntaxNode(lPos, StrImportName, NodeImport);
                        AppendNode(importNode);

                        // An '=' after the name is accepted, and the qualified name after it is
                        // stored as a UsingAlias property on the import node.
                        if (CurrentToken() == TokenAssign)
                        {
                            ReadStatement();

                            Point lPos2 = CurrentPosition();
                            if (ReadQualifiedName(out StrImportName))
                                importNode.AddToken(new SyntaxProperty(lPos2, Enum.GetName(typeof(NetNodeType), NetNodeType.UsingAlias), StrImportName));
                            else
                                iRes = false;
                        }

                        // A missing ';' marks the run as failed, but the import node is kept, with
                        // its range ending at AnchorPoint.
                        if (!AcceptToken(CsLexerToken.Semicolon))
                            iRes = false;

                        importNode.GetRange().SetEnd(AnchorPoint);
                    }
                    else
                        iRes = false;

                }

            }
            finally
            {
                NodeStack().Pop();
            }

            if (!CheckModifiers(aNode))
                iRes = false;
            aNode.GetRange().SetEnd(AnchorPoint);
            return iRes;
        }

        protected override bool ParseEnumMember()
        {
            NodeCollection Modifier = null;

            // Annotations before a constant are parsed first and attach through AppendNode to the
            // current stack top, because the constant's own node is created only afterwards;
            // keyword modifiers are copied onto it with Assign.
            ParseModifiers(ref Modifier);

            bool iRes = true;
            Point lPos = CurrentPosition();
            string strName;
            // Without a name, one token is skipped and false is returned, so the loop in
            // ParseEnumBody still advances.
            iRes = ReadIdentifier(out strName);

            if (iRes)
            {
                SyntaxNode2 member = new SyntaxNode(lPos, strName, NodeEnumMember, NodeFlags.Public2);
                AppendNode(member);
                if (Modifier != null)
                    member.Assign(Modifier);

                // An '=' value is parsed as an expression and kept as a child of the constant.
                if (CurrentToken() == TokenAssign)
                {
                    ReadStatement();

                    SyntaxNode2 aNode = null;
                    if (!ParseAssignment(ref aNode))
                        iRes = false;
                    if (aNode != null)
                        member.AddChild(aNode);
                }

                // Constructor arguments, as in "RED(255, 0, 0)", are gathered into one initializer
                // list node; "RED()" adds no child.
                if (CurrentToken() == TokenOpenParen)
                {
                    ReadStatement();

                    if (CurrentToken() != TokenCloseParen)
                    {
                        SyntaxNode2 aNode = null;
                        if (!ParseArrayDimensions(ref aNode))
                            iRes = false;

                        if (aNode != null)
                            member.AddChild(aNode);
                    }

                    if (!AcceptTokenCode(TokenCloseParen))
                        iRes = false;
                }

                // A constant-specific body "{ ... }" is parsed with ParseMemberList and must end
                // with '}'.
                if (CurrentToken() == TokenOpenBrace)
                {
                    ReadStatement();

                    if (!ParseMemberList())
                        iRes = false;
                    if (!AcceptTokenCode(TokenCloseBrace))
                        iRes = false;
                }

                // A trailing comma is consumed here, so both "A, B, C," and "A, B, C" end at the
                // following ';' or '}'.
                if (CurrentToken() == TokenComma)
                    ReadStatement();

                member.GetRange().SetEnd(AnchorPoint);
            }
            else
                ReadStatement();
            
            return iRes;
        }

        protected override bool ParseEnumBody()
        {
            bool iRes = true;

            // Constants are read until '}' or end of input; the closing brace is left for the
            // caller.
            while (!Eof() && CurrentToken() != TokenCloseBrace)
            {
                if (!ParseEnumMember())
                    iRes = false;

                // A ';' ends the constant list. The members that follow are parsed into a class
                // body node flagged Static2, which is pushed so fields and methods become its
                // children. ParseMemberList stops at the enum's '}', which also ends this loop.
                if (CurrentToken() == TokenSemicolon)
                {
                    ReadStatement();

                    SyntaxNode2 Delegate = new SyntaxNode(CurrentPosition(), String.Empty, NodeClassBody, NodeFlags.Static2);
                    AppendNode(Delegate);
                    try
                    {
                        NodeStack().Push(Delegate);

                        if (!ParseMemberList())
                            iRes = false;
                    }
                    finally
                    {
                        NodeStack().Pop();
                    }
                }
            }

            return iRes;
        }

        protected override bool CanStartTypeBody(int iErrCode)
        {
            // After a package name, the ';' ends the declaration. It is consumed, and false tells
            // the caller no body follows, so "package a.b;" is complete. Other cases use the base
            // rule.
            if (iErrCode == NodePackage && CurrentToken() == TokenSemicolon)
            {
                ReadStatement();
                return false;
            }

            return base.CanStartTypeBody(iErrCode);
        }

        protected override bool ParseMemberList()
        {
            bool iRes = true;

            // bInside is false only when the stack top is the root node. Top-level parsing then
            // runs to end of input, while nested lists stop at '}' and leave it for the caller to
            // accept.
            bool bInside = !ReferenceEquals(NodeStack().Peek(), NodeStack().Root());
            NodeCollection aNode = null;

            while (!Eof())
            {
                if (bInside && CurrentToken() == TokenCloseBrace)
                    break;

                // Modifiers and annotations are gathered into aNode first and handed to whichever
                // member parser follows. aNode is reset to null after each member so modifiers
                // never carry over to the next one.
                ParseModifiers(ref aNode);
                // import and package lines may appear in a member list and go to
                // ParseNamespaceMember together with any modifiers read before them.
                if (CurrentToken() == TokenImport || CurrentToken() == TokenPackage)
                {
                    if (!ParseNamespaceMember(aNode))
                        iRes = false;

                    aNode = null;
                    continue;
                }

                switch (CurrentToken())
                {
                    // A preprocessor directive is parsed and the loop continues either way; a
                    // failed directive only clears the result.
                    case TokenDirective:
                        if (ParsePreprocessor())
                            continue;

                        iRes = false;
                        continue;

                    // any other type: class, enum, interface, annotation
                    case TokenClass:
                    case TokenDelegate:
                    case TokenEnum:
                    case TokenInterface:
                    case TokenAt:
                        // Type declarations, including delegate and "@interface" reached through
                        // TokenAt, are parsed by ParseNamespaceMember.
                        if (!ParseNamespaceMember(aNode))
                            iRes = false;

                        aNode = null;
                        continue;

                    // A bare block, as in an initializer "{ ... }" or "static { ... }", is parsed
                    // by ParseBlockNode with the modifiers read before it and the Final2 flag.
                    case TokenOpenBrace:
                        if (!ParseBlockNode(aNode, NodeFlags.Final2))
                            iRes = false;

                        aNode = null;
                        continue;

                    default:
                        // Anything else is treated as a field, method or constructor. ParseMember
                        // skips one token when nothing at all was read, which keeps this loop
                        // moving past an unexpected token.
                        if (!ParseMember(aNode))
                            iRes = false;

                        aNode = null;
                        continue;
                }
            }

            return iRes;
        }

        protected override bool ParseNamespaceMember(NodeCollection aNode)
        {
            bool iRes = true;

            switch (CurrentToken())
            {
                // A package declaration goes through ParseTypeDeclaration with NodePackage as its
                // kind, the same path used for type declarations.
                case TokenPackage:
                    if (!ParseTypeDeclaration(aNode, NodePackage))
                        iRes = false;
                    break;

                case TokenImport:
                    if (!ParseUsingDirective())
                        iRes = false;
                    break;

                // An '@' here starts an "@interface" declaration, and its result replaces iRes
                // directly.
                case TokenAt:
                    iRes = ParseAnnotationType(aNode);
                    break;

                default:
                    iRes = base.ParseNamespaceMember(aNode);
                    break;
            }

            return iRes;
        }

        protected override bool ParseMember(NodeCollection aNode)
        {
            bool iRes = true;
            Point lPos = CurrentPosition();

            // Generic method type parameters, as in "<T> T first()", are read before the return
            // type.
            if (CurrentToken() == TokenLess && !ParseTypeArguments())
                iRes = false;

            string strType;
            // The first type read decides the member kind by the token after it. A '(' right away,
            // as in the constructor "Point(int x)", goes to ParseMethod with that text, while a
            // type followed by a name goes on to the name check below.
            if (ReadArrayType(out strType))
            {
                switch ((CsLexerToken)CurrentToken())
                {
                    case CsLexerToken.Open_parens:
                        if (!ParseMethod(aNode, strType, lPos))
                            iRes = false;
                        break;

                    case CsLexerToken.Identifier_Literal:
                        string strName;
                        if (ReadQualifiedName(out strName))
                        {
                            // After "Type name", a '(' goes to ParseConversionOperator, as in "int
                            // size()". A '[', ',', ';' or '=' makes it a field, as in "int a, b;"
                            // or "int x = 1;". Anything else is a generic error.
                            switch ((CsLexerToken)CurrentToken())
                            {
                                case CsLexerToken.Open_parens:
                                    if (!ParseConversionOperator(aNode, strType, lPos, strName))
                                        iRes = false;
                                    break;

                                case CsLexerToken.Open_bracket:
                                case CsLexerToken.Comma:
                                case CsLexerToken.Semicolon:
                                case CsLexerToken.Assign:
                                    if (!ParseField(aNode, strType, lPos, strName))
                                        iRes = false;
                                    break;

                                default:
                                    AddGenericError();
                                    iRes = false;
                                    break;
                            }
                        }
                        break;

                    default:
                        AddGenericError();
                        iRes = false;
                        break;
                }
            }
            else
            {
                iRes = false;
                // When the type could not be read and no token was consumed, one token is skipped
                // so that callers looping over members advance.
                if (CurrentPosition().Equals(lPos))
                    ReadStatement();
            }

            return iRes;
        }

        protected override bool IsModifier(int token)
        {
            // synchronized and final are tested first; the switch then lists the base modifier
            // tokens alongside the Java-only ones. Every other token, annotations included, is not
            // a modifier.
            if (token == TokenSynchronized || token == TokenFinal)
                return true;

            switch (token)
            {
                case TokenAbstract:
                case TokenConst:
                case TokenPrivate:
                case TokenProtected:
                case TokenPublic:
                case TokenStatic:
                case TokenVolatile:
                case TokenFinal:
                case TokenNative:
                case TokenSynchronized:
                case TokenStrictfp:
                case TokenTransient:
                    return true;

                default:
                    return false;
            }
        }

		/// <summary>
		/// Joins comma-separated types for a throws list and keeps each comma's text, so
		/// "IOException, SQLException" gives "IOException,SQLException". It stops with false at the
		/// first type that cannot be read.
		/// </summary>
		protected virtual bool ParseCommaNameList(out string identifier_list)
		{
			bool iResult = true;
			if (ReadArrayType(out identifier_list))
				while (CurrentToken() == TokenComma)
				{
					identifier_list += CurrentText();
					ReadStatement();

					string lText;

					if (ReadArrayType(out lText))
						identifier_list += lText;
					else
					{
						iResult = false;
						break;
					}
				}
			else
				iResult = false;
			return iResult;
		}

        protected override bool ParseOperatorBody(SyntaxNode2 aNode)
        {
            bool iRes = true;

            if (!ValidateNodePlacement(aNode))
                iRes = false;

            NodeStack().Push(aNode);
            try
            {
                // Parameters are parsed with the method node pushed so they attach to it; the
                // DeclarationEnd property then marks the end of the signature.
                if (!ParseParameterList())
                    iRes = false;

                aNode.AddToken(new SyntaxProperty(AnchorPoint, Literals.DeclarationEnd, null));

                Point lPos;
                string strNames;
                // A throws clause is stored as a ThrowsList property holding the joined type
                // names.
                if (CurrentToken() == TokenThrows)
                {
                    ReadStatement();
                    lPos = CurrentPosition();
                    if (ParseCommaNameList(out strNames))
                        aNode.AddToken(new SyntaxProperty(lPos, Enum.GetName(typeof(NetNodeType), NetNodeType.ThrowsList), strNames));
                    else
                        iRes = false;
                }

                // A ';' right after the signature means there is no body. For an annotation member
                // such as "String name() default "x";" there is no early ';': the default value is
                // parsed and kept as a child, and ParseBodyOrSemicolon then takes the final ';'.
                bool bSemicolon = CurrentToken() == TokenSemicolon;
                if (bSemicolon)
                    ReadStatement();

                if (CurrentToken() == TokenDefault)
                {
                    ReadStatement();

                    SyntaxNode2 value = null;
                    if (!ParseAssignment(ref value))
                        iRes = false;
                    if (value != null)
                        aNode.AddChild(value);
                }

                if (bSemicolon)
                {
                    if (CurrentToken() == TokenSemicolon)
                        ReadStatement();
                }
                else if (!ParseBodyOrSemicolon())
                    iRes = false;
            }
            finally
            {
                NodeStack().Pop();
            }

            // The range and modifier checks run after the Pop, so CheckModifiers, which looks at
            // the root of the stack top, sees the enclosing type.
            aNode.GetRange().SetEnd(AnchorPoint);

            if (!CheckModifiers(aNode))
                iRes = false;

            return iRes;
        }

        protected override bool ParseMemberAccessCore(ref SyntaxNode2 aNode, 
			int iKeywordId)
		{
			bool iResult = true;

			// The node built so far becomes the left side of a member access node. NextPosition is
			// taken before stepping past the accessor, so the Name property points at the member
			// name.
			aNode = CreateBinaryNode(CurrentPosition(), String.Empty, iKeywordId, aNode);

			Point lPos = NextPosition();
			ReadStatement();
			// The class keyword is accepted as a member name, so "String.class" gets the text
			// "class".
			if (CurrentToken() == TokenClass)
			{
				aNode.SetText(CurrentText());
				ReadStatement();
			}
			else
			{
				string strText;
				if (ReadIdentifier(out strText))
					aNode.SetText(strText);
				else
					iResult = false;
			}
			// The Name property is added even when no identifier was read, and then holds the
			// node's text as it stands.
			aNode.AddToken(new SyntaxProperty(lPos, Enum.GetName(typeof(NetNodeType), NetNodeType.Name),
				aNode.GetText()));					
			aNode.GetRange().SetEnd(AnchorPoint);

			return iResult;		
		}

        protected override bool ParseRelationalOperator(ref SyntaxNode2 aNode)
        {
            // The left operand is a shift expression. A relational operator wraps it in a binary
            // node, and the right side is parsed by this same method, so "a < b < c" nests to the
            // right, with "b < c" as the right child.
            bool iRes = ParseShiftExpression(ref aNode);

            switch (CurrentToken())
            {
                case TokenLess:
                case TokenGreater:
                case TokenLessOrEqual:
                case TokenGreaterOrEqual:
                    aNode = CreateBinaryNode(CurrentPosition(), CurrentText(), NodeRelational, aNode);
                    ReadStatement();

                    SyntaxNode2 right = null;
                    if (!ParseRelationalOperator(ref right))
                        iRes = false;
                    if (right != null)
                        aNode.AddChild(right);

                    aNode.GetRange().SetEnd(AnchorPoint);
                    break;

                case TokenAs:
                case TokenIs:
                case TokenInstanceOf:
                    // instanceof, like the shared as and is tokens, takes a type on the right: "x
                    // instanceof String" builds a type test node whose operand ParseTypeOperand
                    // reads.
                    aNode = CreateBinaryNode(CurrentPosition(), CurrentText(), NodeTypeTest, aNode);
                    ReadStatement();

                    if (!ParseTypeOperand(aNode))
                    {
                        // On failure the range end moves to the current position, so the node
                        // covers the text actually read.
                        AnchorPoint = CurrentPosition();
                        iRes = false;
                    }

                    aNode.GetRange().SetEnd(AnchorPoint);
                    break;
            }

            return iRes;
        }

        protected override bool ParseAssignmentTail(ref SyntaxNode2 aNode)
        {
            bool iRes = true;

            // Only ">>>=" is handled here. Its right side is a full assignment, so "a >>>= b >>>=
            // c" nests to the right; other assignment operators fall to the base class.
            if (CurrentToken() == TokenUnsignedShiftRightAssign)
            {
                aNode = CreateBinaryNode(CurrentPosition(), CurrentText(), NodeAssignment, aNode);
                ReadStatement();

                SyntaxNode2 right = null;
                if (!ParseAssignment(ref right))
                    iRes = false;
                if (right != null)
                    aNode.AddChild(right);

                aNode.GetRange().SetEnd(AnchorPoint);
                return iRes;
            }

            return base.ParseAssignmentTail(ref aNode);
        }

        protected override bool ParseShiftExpression(ref SyntaxNode2 aNode)
        {
            // The base handles the shared shift operators. A following ">>>" wraps that result,
            // and its right side is parsed by this method, so "a >>> b >>> c" nests to the right.
            bool iRes = base.ParseShiftExpression(ref aNode);

            if (CurrentToken() == TokenUnsignedShiftRight)
            {
                aNode = CreateBinaryNode(CurrentPosition(), CurrentText(), NodeShift, aNode);
                ReadStatement();

                SyntaxNode2 right = null;
                if (!ParseShiftExpression(ref right))
                    iRes = false;
                if (right != null)
                    aNode.AddChild(right);

                aNode.GetRange().SetEnd(AnchorPoint);
            }

            return iRes;
        }

        protected virtual bool ParseSuperExpression(ref SyntaxNode2 aNode)
        {
            bool iRes = true;

            // super becomes a leaf node. The '(' or '.' after it is checked but not consumed,
            // leaving the caller to parse the constructor call or member access that follows.
            aNode = new SyntaxNode(CurrentPosition(), CurrentText(), NodeSuper);
            ReadStatement();

            switch ((CsLexerToken)CurrentToken())
            {
                case CsLexerToken.Open_parens:
                case CsLexerToken.Dot:
                    break;

                default:
                    AddGenericError();
                    iRes = false;
                    break;
            }

            aNode.GetRange().SetEnd(AnchorPoint);
            return iRes;
        }

        protected override bool ParsePrimaryExpression(ref SyntaxNode2 aNode)
        {
            if (CurrentToken() == TokenSuper)
                return ParseSuperExpression(ref aNode);

            // Long literals use a token id the base does not know, so they are turned into literal
            // nodes here; the base handles every other primary.
            if (CurrentToken() == TokenLongLiteral)
            {
                aNode = new SyntaxNode(CurrentPosition(), CurrentText(), NodeLiteral);
                ReadStatement();
                return true;
            }

            return base.ParsePrimaryExpression(ref aNode);
        }

        /// <summary>
        /// Adds an optional label, as in "break outer;", as a Name property positioned at
        /// AnchorPoint. The anchor pushed before the attempt is popped with a flag that is true
        /// only when no identifier was read.
        /// </summary>
        protected void AddNameChild(SyntaxNode2 aNode)
        {
            string strName = String.Empty;
            bool bFound = false;

            PushAnchor();
            try
            {
                bFound = ReadIdentifier(out strName);
            }
            finally
            {
                PopAnchor(!bFound);
            }

            if (bFound)
                aNode.AddToken(new SyntaxProperty(AnchorPoint, Enum.GetName(typeof(NetNodeType), NetNodeType.Name), strName));
        }

        protected override bool ParseBreakStatement()
        {
            bool iRes = true;

            // The node is appended before the keyword is read, so it takes the position and text
            // of break; both "break;" and "break outer;" end with the ';' check.
            SyntaxNode2 aNode = new SyntaxNode(CurrentPosition(), CurrentText(), NodeBreak);
            AppendNode(aNode);
            ReadStatement();

            AddNameChild(aNode);

            if (!AcceptToken(CsLexerToken.Semicolon))
                iRes = false;

            aNode.GetRange().SetEnd(AnchorPoint);
            return iRes;
        }

        protected override bool ParseContinueStatement()
        {
            bool iRes = true;

            // Same shape as ParseBreakStatement, with an optional label after continue.
            SyntaxNode2 aNode = new SyntaxNode(CurrentPosition(), CurrentText(), NodeContinue);
            AppendNode(aNode);
            ReadStatement();

            AddNameChild(aNode);

            if (!AcceptToken(CsLexerToken.Semicolon))
                iRes = false;

            aNode.GetRange().SetEnd(AnchorPoint);
            return iRes;
        }

        protected virtual bool ParseAssertStatement()
        {
            bool iRes = true;

            // Parses "assert cond;" or "assert cond : message;", and each expression becomes a
            // child of the assert node.
            SyntaxNode2 aNode = new SyntaxNode(CurrentPosition(), CurrentText(), NodeAssert);
            AppendNode(aNode);
            ReadStatement();

            SyntaxNode2 expr = null;
            if (!ParseAssignment(ref expr))
                iRes = false;
            if (expr != null)
                aNode.AddChild(expr);

            // The message after ':' is parsed only when the condition succeeded.
            if (iRes && CurrentToken() == TokenColon)
            {
                ReadStatement();

                expr = null;
                if (!ParseAssignment(ref expr))
                    iRes = false;
                if (expr != null)
                    aNode.AddChild(expr);
            }

            if (!AcceptToken(CsLexerToken.Semicolon))
                iRes = false;

            aNode.GetRange().SetEnd(AnchorPoint);
            return iRes;
        }

        protected virtual bool ParseCatchClause2()
        {
            bool iRes = true;

            // Reached from ParseEmbeddedStatement on synchronized. The node uses NodeSynchronized
            // with the Final2 flag and is pushed, so the lock expression becomes its child.
            SyntaxNode2 aNode = new SyntaxNode(CurrentPosition(), CurrentText(), NodeSynchronized, NodeFlags.Final2);
            AppendNode(aNode);

            NodeStack().Push(aNode);
            try
            {
                ReadStatement();

                // The parenthesised lock expression is optional here, and when present it must
                // close with ')'.
                if (CurrentToken() == TokenOpenParen)
                {
                    ReadStatement();

                    SyntaxNode2 expr = null;
                    if (!ParseAssignment(ref expr))
                        iRes = false;
                    if (expr != null)
                        aNode.AddChild(expr);

                    if (!AcceptToken(CsLexerToken.Close_parens))
                        iRes = false;
                }

                if (CurrentToken() == TokenOpenBrace && !ShouldStopParsing())
                    iRes = false;
            }
            finally
            {
                NodeStack().Pop();
            }

            aNode.GetRange().SetEnd(AnchorPoint);
            return iRes;
        }

        protected override bool ParseCatchClause()
        {
            bool iRes = true;

            // The catch node gets Final2 when the stack top is a try node and Static2 otherwise,
            // so later code can tell a clause directly under a try.
            SyntaxNode2 aNode = new SyntaxNode(CurrentPosition(), CurrentText(), NodeCatch,
                NodeStack().Peek().GetNodeType() != NodeTry ? NodeFlags.Static2 : NodeFlags.Final2);
            AppendNode(aNode);

            NodeStack().Push(aNode);
            try
            {
                ReadStatement();

                if (AcceptToken(CsLexerToken.Open_parens))
                {
                    // A header such as "(final IOException e)" is parsed like a declaration:
                    // modifiers first, then a variable of the FixedVariable kind.
                    if (!ParseFixedStatementHeader())
                        iRes = false;
                    if (!AcceptToken(CsLexerToken.Close_parens))
                        iRes = false;
                }
                else
                    iRes = false;

                if (!ShouldStopParsing())
                    iRes = false;
            }
            finally
            {
                NodeStack().Pop();
            }

            aNode.GetRange().SetEnd(AnchorPoint);
            return iRes;
        }

        protected override bool ParseForStatement()
        {
            bool iRes = true;

            // The for node is pushed for the whole statement, so the header, the loop variable and
            // the body all become its children.
            SyntaxNode2 aNode = new SyntaxNode(CurrentPosition(), CurrentText(), NodeFor, NodeFlags.Final2);
            AppendNode(aNode);

            NodeStack().Push(aNode);
            try
            {
                ReadStatement();

                if (AcceptToken(CsLexerToken.Open_parens))
                {
                    // A typed header such as "int i = 0; ..." or "String s : list" is tried first
                    // with ParseFormalParameter. The untyped form follows only when that fails, as
                    // in "for (i = 0; ...)" or "for (;;)", and each empty section is skipped by
                    // the ';' or ')' checks.
                    if (!ParseFormalParameter())
                    {
                        if (CurrentToken() != TokenSemicolon && !ParseForInitializer())
                            iRes = false;

                        if (AcceptToken(CsLexerToken.Semicolon))
                        {
                            if (CurrentToken() != TokenSemicolon && !ParseForIterator())
                                iRes = false;
                        }
                        else
                            iRes = false;

                        if (AcceptToken(CsLexerToken.Semicolon))
                        {
                            if (CurrentToken() != TokenCloseParen && !ParseForCondition())
                                iRes = false;
                        }
                        else
                            iRes = false;
                    }

                    if (!AcceptToken(CsLexerToken.Close_parens))
                        iRes = false;
                }
                else
                    iRes = false;

                // The loop body is one embedded statement, which may be a block.
                if (!ParseEmbeddedStatement())
                    iRes = false;
            }
            finally
            {
                NodeStack().Pop();
            }

            aNode.GetRange().SetEnd(AnchorPoint);
            return iRes;
        }

        protected virtual bool ParseFormalParameter()
        {
            bool iRes = false;

            // The node is appended only once a full typed header has parsed, so a failed attempt
            // leaves nothing in the tree.
            SyntaxNode2 aNode = new SyntaxNode(CurrentPosition(), CurrentText(), NodeForEachVariable);
            bool bTyped = false;

            NodeStack().Push(aNode);
            // The anchor pushed here is popped with true only when no "Type name" pair was read,
            // as in "for (i = 0; ...)". Once both have been read, the attempt stands even if the
            // rest of the header fails.
            PushAnchor();
            try
            {
                NodeCollection Modifier = null;
                ParseModifiers(ref Modifier);
                if (Modifier != null)
                    aNode.Assign(Modifier);

                Point lPos = CurrentPosition();
                string strType, strName;

                // For "for (String s : list)" the node takes the text "s" and a Type property
                // "String", and ParseForHeaderRest then sees the ':'.
                if (ReadArrayType(out strType) && ReadIdentifier(out strName))
                {
                    iRes = true;
                    bTyped = true;
                    aNode.SetText(strName);
                    aNode.AddToken(new SyntaxProperty(lPos, Enum.GetName(typeof(NetNodeType), NetNodeType.Type), strType));

                    if (!ParseForHeaderRest())
                        iRes = false;
                }
                else
                    iRes = false;
            }
            finally
            {
                PopAnchor(!bTyped);
                NodeStack().Pop();
            }

            if (iRes)
                AppendNode(aNode);

            aNode.GetRange().SetEnd(AnchorPoint);
            return iRes;
        }

        protected virtual bool ParseForHeaderRest()
        {
            bool iRes = true;

            // The header node is appended under the loop variable node, which is on top of
            // NodeStack, and is pushed so the expressions parsed next become its children.
            SyntaxNode2 aNode = new SyntaxNode(CurrentPosition(), CurrentText(), NodeForHeader);
            AppendNode(aNode);

            NodeStack().Push(aNode);
            try
            {
                // A ':' makes this a for-each loop, and the collection expression is the only
                // child.
                if (CurrentToken() == TokenColon)
                {
                    ReadStatement();

                    SyntaxNode2 expr = null;
                    if (!ParseAssignment(ref expr))
                        iRes = false;
                    if (expr != null)
                        aNode.AddChild(expr);
                }
                else
                {
                    // Otherwise this is the classic form with a typed variable, as in "int i = 0,
                    // j = 1; ...". The rest of the declarator is read first, then the two
                    // ';'-separated sections, each of which may be empty.
                    if (CurrentToken() != TokenSemicolon && !ParseForLoopHeader())
                        iRes = false;

                    if (AcceptToken(CsLexerToken.Semicolon))
                    {
                        if (CurrentToken() != TokenSemicolon && !ParseForIterator())
                            iRes = false;
                    }
                    else
                        iRes = false;

                    if (AcceptToken(CsLexerToken.Semicolon))
                    {
                        if (CurrentToken() != TokenCloseParen && !ParseForCondition())
                            iRes = false;
                    }
                    else
                        iRes = false;
                }
            }
            finally
            {
                NodeStack().Pop();
            }

            aNode.GetRange().SetEnd(AnchorPoint);
            return iRes;
        }

        protected virtual bool ParseForLoopHeader()
        {
            bool iRes = true;

            // Optional brackets after the name, as in "int a[] = ...", come before the rest of the
            // declarator, which is parsed with the Parameter kind.
            if (!ParseOptionalBracket())
                iRes = false;
            if (!ParseDeclaratorTail(NetNodeType.Parameter))
                iRes = false;

            return iRes;
        }

        protected virtual bool ParseFixedStatementHeader()
        {
            bool iRes = true;

            // The parameter node only gathers modifiers. It is pushed while they are parsed so
            // that annotations attach to it, and keyword modifiers are copied in with Assign.
            SyntaxNode2 aNode = new SyntaxNode(CurrentPosition(), String.Empty, NodeParameter, NodeFlags.Public2);
            NodeCollection Modifier = null;

            NodeStack().Push(aNode);
            try
            {
                ParseModifiers(ref Modifier);
            }
            finally
            {
                NodeStack().Pop();
            }

            if (Modifier != null)
                aNode.Assign(Modifier);

            // The declaration itself starts at the current position, after any modifiers.
            if (!ParseVariableDeclaration(CurrentPosition(), NetNodeType.FixedVariable))
                iRes = false;

            return iRes;
        }

        protected virtual bool ParseAnnotationArguments(ref SyntaxNode2 aNode, ref bool bParsed)
        {
            bool iRes = true;
            // bParsed starts true and is cleared only when '@' is not followed by an identifier,
            // as in "@interface". The anchor is then popped with true, and callers such as
            // ParseModifiers stop there.
            bParsed = true;

            PushAnchor();
            try
            {
                // A node is created on every call, so aNode is non-null afterwards even on
                // failure.
                aNode = new SyntaxNode(CurrentPosition(), String.Empty, NodeAnnotation);

                if (CurrentToken() == TokenAt)
                {
                    ReadStatement();

                    // The name is read with ReadArrayType and stored as a Type property, so
                    // "@Override" gets the Type "Override".
                    if (CurrentToken() == TokenIdentifier)
                    {
                        Point lPos = CurrentPosition();
                        string strType = String.Empty;

                        if (ReadArrayType(out strType))
                            aNode.AddToken(new SyntaxProperty(lPos, Enum.GetName(typeof(NetNodeType), NetNodeType.Type), strType));
                        else
                            iRes = false;

                        // Arguments are optional. Inside '(' each comma-separated argument becomes
                        // a child: "@Range(min = 1, max = 9)" gives two named argument nodes, and
                        // "@Tag("x")" gives one value node. The loop ends at the first token that
                        // is not a comma, which must then be ')'.
                        if (CurrentToken() == TokenOpenParen)
                        {
                            ReadStatement();
                            while (!Eof())
                            {
                                SyntaxNode2 argument = null;
                                if (!ParseTypeParameterBound(ref argument))
                                    iRes = false;
                                if (argument != null)
                                    aNode.AddChild(argument);

                                if (CurrentToken() != TokenComma)
                                    break;

                                ReadStatement();
                            }

                            if (!AcceptToken(CsLexerToken.Close_parens))
                                iRes = false;
                        }
                    }
                    else
                        bParsed = false;
                }
                else
                    iRes = false;

                // The range ends at AnchorPoint inside the anchor block, before PopAnchor runs.
                aNode.GetRange().SetEnd(AnchorPoint);
            }
            finally
            {
                PopAnchor(!bParsed);
            }

            return iRes;
        }

        /// <summary>
        /// Reads one annotation argument, either "name = value" or a bare value. The name is tried
        /// under an anchor that is popped with true unless an identifier followed by '=' was read;
        /// the value is then parsed by ParseTypeArgumentList.
        /// </summary>
        protected virtual bool ParseTypeParameterBound(ref SyntaxNode2 aNode)
        {
            bool iRes = true;
            Point lPos = CurrentPosition();
            bool bNamed = false;
            aNode = null;

            PushAnchor();
            string strName;
            try
            {
                if (ReadIdentifier(out strName))
                {
                    if (CurrentToken() == TokenAssign)
                    {
                        aNode = new SyntaxNode(lPos, strName, NodeAnnotationArgument);
                        ReadStatement();
                        bNamed = true;
                    }
                }
            }
            finally
            {
                PopAnchor(!bNamed);
            }

            SyntaxNode2 value = null;
            if (!ParseTypeArgumentList(ref value))
                iRes = false;

            // A named argument keeps its value as a child, and a bare value becomes the result
            // itself. aNode stays null when neither was produced.
            if (value != null)
                if (aNode != null)
                    aNode.AddChild(value);
                else
                    aNode = value;

            return iRes;
        }

        protected virtual bool ParseTypeArgumentList(ref SyntaxNode2 aNode)
        {
            // An element value is a nested annotation, a braced array or an expression, tried in
            // that order. An '@' not followed by a name leaves bParsed false and falls through to
            // the other forms.
            if (IsAnnotationStart())
            {
                bool iRes = true;
                bool bParsed = false;

                if (!ParseAnnotationArguments(ref aNode, ref bParsed))
                    iRes = false;

                if (bParsed)
                    return iRes;
            }

            // A braced array such as "{"a", "b"}" is parsed into an initializer list node and must
            // end with '}'.
            if (CurrentToken() == TokenOpenBrace)
            {
                ReadStatement();

                if (ParseWildcardBounds(ref aNode))
                    return AcceptTokenCode(TokenCloseBrace);

                return false;
            }

            // Every other value is parsed as an ordinary expression.
            return ParseAssignment(ref aNode);
        }

        protected virtual bool ParseWildcardBounds(ref SyntaxNode2 aNode)
        {
            // The list node is created first, so aNode is never null on return. A leading comma is
            // taken as an empty item, and each item is parsed with ParseTypeArgumentList, so
            // nested arrays and annotations work, as in "{@A, {1, 2}}".
            aNode = new SyntaxNode(CurrentPosition(), String.Empty, NodeInitializerList);

            SyntaxNode2 item = null;
            bool iRes = CurrentToken() == TokenComma || ParseTypeArgumentList(ref item);
            if (item != null)
                aNode.AddChild(item);

            while (CurrentToken() == TokenComma)
            {
                ReadStatement();

                item = null;
                // Consecutive commas leave empty slots without failing, so "{a,,b}" yields two
                // children.
                if (CurrentToken() != TokenComma && !ParseTypeArgumentList(ref item))
                    iRes = false;
                if (item != null)
                    aNode.AddChild(item);
            }

            return iRes;
        }

        protected override bool ParseStatement()
        {
            // A statement starting with final, such as "final int x = 1;", is parsed as a constant
            // declaration; all other statements go to the base class.
            if (CurrentToken() == TokenFinal)
                return ParseConstStatement();

            return base.ParseStatement();
        }

        protected override bool ParseEmbeddedStatement()
        {
            // Java-only statements are routed here before the base: assert, synchronized, and a
            // local class declaration, which goes through ParseNamespaceMember with no modifiers.
            switch (CurrentToken())
            {
                case TokenAssert:
                    return ParseAssertStatement();

                case TokenSynchronized:
                    return ParseCatchClause2();

                case TokenClass:
                    return ParseNamespaceMember(null);

                default:
                    return base.ParseEmbeddedStatement();
            }
        }

        protected virtual bool ParseArrayDimensions(ref SyntaxNode2 aNode)
        {
            // Gathers comma-separated expressions, such as enum constructor arguments, into one
            // initializer list node created up front, so aNode is never null. Empty slots between
            // commas are skipped without failing.
            aNode = new SyntaxNode(CurrentPosition(), String.Empty, NodeInitializerList);

            SyntaxNode2 item = null;
            bool iRes = CurrentToken() == TokenComma || ParseAssignment(ref item);
            if (item != null)
                aNode.AddChild(item);

            while (CurrentToken() == TokenComma)
            {
                ReadStatement();

                item = null;
                if (CurrentToken() != TokenComma && !ParseAssignment(ref item))
                    iRes = false;
                if (item != null)
                    aNode.AddChild(item);
            }

            // The range ends at AnchorPoint after the last item, before the closing ')' that the
            // caller accepts.
            aNode.GetRange().SetEnd(AnchorPoint);
            return iRes;
        }

        #endregion
	}
}
