/*
 * Lexes and parses JavaScript-like source text into a syntax tree for an editor. A table of lexer
 * delegates, chosen by lexer state and leading character, turns each buffer into integer token
 * ids, and an unclosed block comment carries its state into the next buffer. A recursive-descent
 * parser then walks those tokens through AdvanceToken, which skips whitespace and comment tokens
 * and records in lastTokenStart where the previous token ended. Productions build nodes on the
 * tree's push/pop current-node stack and end each node's range at lastTokenStart. Every error
 * helper keeps only the first error, so parsing always runs to the end of the input.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using VelneNo.Common;

using VelneNo.Syntax;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// Language-specific lexer and parser over BaseParser: overrides supply colors, keyword ids,
	/// character classes and editor block/comment markers, and because the productions are
	/// protected virtual, a subclass can replace one grammar rule without copying the rest.
	/// </summary>
	[System.Drawing.ToolboxBitmapAttribute(typeof(JavaScriptParser), "Images.JavaScriptParser.bmp")]
	[System.ComponentModel.ToolboxItem(true)]
	internal class JavaScriptParser : BaseParser
	{
		#region Lexer Constants

		/// <summary>
		/// Lexer states used as DFA definition keys: InitialState reads ordinary tokens,
		/// CommentState resumes an unterminated block comment on the next buffer, and ErrorState
		/// takes whatever follows an '@' name on the same buffer.
		/// </summary>
		protected const int InitialState = 0;
		protected const int ErrorState = 1;
		protected const int CommentState = 2;

		#endregion Lexer Constants

		#region Class Data

		/// <summary>
		/// AdvanceToken sets this to the end point of the token being left, so it holds where the
		/// previous token ended; node ranges end here, and ReportUnexpectedToken uses it to place
		/// errors on the previous line.
		/// </summary>
		protected System.Drawing.Point lastTokenStart;
		/// <summary>
		/// Filled by BuildKeywordMap; a Hashtable with default string equality, so lookup is
		/// case-sensitive and 'If' or 'VAR' read as identifiers.
		/// </summary>
		protected Hashtable keywordMap;

		/// <summary>
		/// Created once in InitializeLexers and registered against lexer states and character
		/// ranges; each reads one token from RawBuffer starting at tokenizerPosition, moves the
		/// position past it and returns the token id.
		/// </summary>
		protected LexerDelegate punctuatorLexer;
		protected LexerDelegate endLexer;
		protected LexerDelegate identifierLexer;
		protected LexerDelegate numberLexer;
		protected LexerDelegate stringLexer;
		protected LexerDelegate slashLexer;
		protected LexerDelegate commentLexer;
		protected LexerDelegate atIdentifierLexer;
		protected LexerDelegate errorLexer;

		#endregion Class Data

		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the JavaScriptParser class.
		/// </summary>
		public JavaScriptParser()
			: base()
		{
		}

		#endregion Constructors and Destructors

		#region Configuration

		/// <summary>
		/// Defines the editor colors.
		/// </summary>
		protected override void ApplyTokenColors()
		{
			// Colors are keyed by resource names; the overloads with a FontStyle and a boolean
			// also set those attributes for string, comment and glyph marks.
			DefineColor(CommonResources.Normal, SystemColors.ControlText);
			DefineColor(CommonResources.Keyword, System.Drawing.Color.Green);
			DefineColor(CommonResources.Operator, System.Drawing.Color.Blue);

			DefineColor(CommonResources.StringMark, System.Drawing.Color.Green, FontStyle.Regular, true);
			DefineColor(CommonResources.CommentaryMark, System.Drawing.Color.Gray, FontStyle.Regular, false);
			DefineColor(CommonResources.NonTerminativeSkipLineMarker, System.Drawing.Color.Gray);
			DefineColor(CommonResources.Default, System.Drawing.Color.Empty);

			DefineColor(CommonResources.GlyphMark, System.Drawing.Color.Maroon, FontStyle.Regular, true);
			DefineColor(CommonResources.Other, System.Drawing.Color.Blue);
			DefineColor(CommonResources.ForegroundRole, System.Drawing.Color.Red);
		}

		protected virtual void BuildKeywordMap()
		{
			// A fresh table is made on each call, so rebuilding discards the old map rather than
			// failing on duplicate keys.
			keywordMap = new Hashtable();

			// Keys are exact lowercase spellings, and Hashtable.Add throws on a duplicate key, so
			// each word may appear only once here. A word listed here never lexes as
			// Identifier_Literal, which is why ReadIdentifierName rejects it as a name: 'var class
			// = 1' fails at 'class'.
			keywordMap.Add("abstract",	JavaScriptLexerToken.Abstract);
			keywordMap.Add("assert",	JavaScriptLexerToken.Assert);
			keywordMap.Add("boolean",	JavaScriptLexerToken.Boolean);
			keywordMap.Add("break",		JavaScriptLexerToken.Break);
			keywordMap.Add("byte",		JavaScriptLexerToken.Byte);
			keywordMap.Add("case", 		JavaScriptLexerToken.Case);
			keywordMap.Add("catch",		JavaScriptLexerToken.Catch);
			keywordMap.Add("char",		JavaScriptLexerToken.Char);
			keywordMap.Add("class",		JavaScriptLexerToken.Class);
			keywordMap.Add("const",		JavaScriptLexerToken.Const);
			keywordMap.Add("continue",	JavaScriptLexerToken.Continue);
			keywordMap.Add("debugger",	JavaScriptLexerToken.Debugger);
			keywordMap.Add("default",	JavaScriptLexerToken.Default);
			keywordMap.Add("delegate",	JavaScriptLexerToken.Delegate);
			keywordMap.Add("delete",	JavaScriptLexerToken.Delete);
			keywordMap.Add("do",		JavaScriptLexerToken.Do);
			keywordMap.Add("double",	JavaScriptLexerToken.Double);
			keywordMap.Add("else",		JavaScriptLexerToken.Else);
			keywordMap.Add("enum",		JavaScriptLexerToken.Enum);
			keywordMap.Add("export",	JavaScriptLexerToken.Export);
			keywordMap.Add("extends",	JavaScriptLexerToken.Extends);
			keywordMap.Add("false",		JavaScriptLexerToken.False);
			keywordMap.Add("final",		JavaScriptLexerToken.Final);
			keywordMap.Add("finally",	JavaScriptLexerToken.Finally);
			keywordMap.Add("float",		JavaScriptLexerToken.Float);
			keywordMap.Add("for",		JavaScriptLexerToken.For);
			keywordMap.Add("function",	JavaScriptLexerToken.Function);
			keywordMap.Add("goto",		JavaScriptLexerToken.Goto);
			keywordMap.Add("if"	,		JavaScriptLexerToken.If);
			keywordMap.Add("implements", JavaScriptLexerToken.Implements);
			keywordMap.Add("import",	JavaScriptLexerToken.Import);
			keywordMap.Add("in",		JavaScriptLexerToken.In);
			keywordMap.Add("instanceof",JavaScriptLexerToken.Instanceof);
			keywordMap.Add("int",		JavaScriptLexerToken.Int);
			keywordMap.Add("interface",	JavaScriptLexerToken.Interface);
			keywordMap.Add("long",		JavaScriptLexerToken.Long);
			keywordMap.Add("multicast",	JavaScriptLexerToken.Multicast);
			keywordMap.Add("native",	JavaScriptLexerToken.Native);
			keywordMap.Add("new",		JavaScriptLexerToken.New);
			keywordMap.Add("null",		JavaScriptLexerToken.Null);
			keywordMap.Add("package",	JavaScriptLexerToken.Package);
			keywordMap.Add("private",	JavaScriptLexerToken.Private);
			keywordMap.Add("protected",	JavaScriptLexerToken.Protected);
			keywordMap.Add("public",	JavaScriptLexerToken.Public);
			keywordMap.Add("return",	JavaScriptLexerToken.Return);
			keywordMap.Add("short",		JavaScriptLexerToken.Short);
			keywordMap.Add("static",	JavaScriptLexerToken.Static);
			keywordMap.Add("strictfp",	JavaScriptLexerToken.Strictfp);
			keywordMap.Add("super",		JavaScriptLexerToken.Super);
			keywordMap.Add("switch",	JavaScriptLexerToken.Switch);
			keywordMap.Add("synchronized", JavaScriptLexerToken.Synchronized);
			keywordMap.Add("this",		JavaScriptLexerToken.This);
			keywordMap.Add("throw",		JavaScriptLexerToken.Throw);
			keywordMap.Add("throws",	JavaScriptLexerToken.Throws);
			keywordMap.Add("transient",	JavaScriptLexerToken.Transient);
			keywordMap.Add("true",		JavaScriptLexerToken.True);
			keywordMap.Add("try",		JavaScriptLexerToken.Try);
			keywordMap.Add("typeof",	JavaScriptLexerToken.Typeof);
			keywordMap.Add("using",		JavaScriptLexerToken.Using);
			keywordMap.Add("var",		JavaScriptLexerToken.Var);
			keywordMap.Add("void",		JavaScriptLexerToken.Void);
			keywordMap.Add("volatile",	JavaScriptLexerToken.Volatile);
			keywordMap.Add("while",		JavaScriptLexerToken.While);
			keywordMap.Add("with",		JavaScriptLexerToken.With);
		}

		protected override void SetLanguageName() => SyntaxSettings().SetLanguage("jscript");

		protected override void InitializeLexers()
		{
			// Base setup runs first, then the keyword table is built before any delegate that
			// calls ReadIdentifier is registered.
			base.InitializeLexers();
			BuildKeywordMap();

			endLexer = new LexerDelegate(ReadEndOfInput);
			punctuatorLexer = new LexerDelegate(ReadPunctuator);
			identifierLexer = new LexerDelegate(ReadIdentifier);
			numberLexer = new LexerDelegate(ReadNumber);
			stringLexer = new LexerDelegate(ReadString);
			slashLexer = new LexerDelegate(ReadSlash);
			commentLexer = new LexerDelegate(ReadBlockComment);
			atIdentifierLexer = new LexerDelegate(ReadAtIdentifier);
			errorLexer = new LexerDelegate(ReadErrorToEnd);

			// The state's fallback delegate is ReadEndOfInput; then '!' through 'ÿ' goes to
			// ReadPunctuator, followed by narrower definitions for letters, underscore, digits,
			// quotes, slash and '@'.
			AddDFADefinition(InitialState, endLexer);
			DefineLexerTransition(InitialState, '!', 'ÿ', punctuatorLexer);
			DefineLexerTransition(InitialState, 'a', 'z', identifierLexer);
			DefineLexerTransition(InitialState, 'A', 'Z', identifierLexer);
			DefineLexerTransition(InitialState, '_', identifierLexer);
			DefineLexerTransition(InitialState, '0', '9', numberLexer);
			// '+' and '-' are mapped to ReadPunctuator, so a sign written before a number becomes
			// its own Plus or Minus token, which ParseUnaryExpression later applies.
			DefineLexerTransition(InitialState, new char[] { '+', '-' }, punctuatorLexer);
			DefineLexerTransition(InitialState, new char[] { '"', '\'' }, stringLexer);
			DefineLexerTransition(InitialState, '/', slashLexer);
			DefineLexerTransition(InitialState, '@', atIdentifierLexer);

			// A buffer that starts inside an unclosed block comment is handed whole to
			// ReadBlockComment, and ErrorState hands the rest of a buffer to ReadErrorToEnd, until
			// each resets the state.
			AddDFADefinition(CommentState, commentLexer);
			AddDFADefinition(ErrorState, errorLexer);
		}

		/// <summary>
		/// True for ids 0 through 80 inclusive; negative ids give false. GetCharClass and
		/// SkipUntilEitherToken both test this range.
		/// </summary>
		protected virtual bool IsWithinAsciiRange(int token)
		{
			if (token >= 0)
				return token <= 80;
			return false;
		}

		/// <summary>
		/// Maps a token id to a class number: 0..80 gives 2, 81..127 gives 5, and a few ids above
		/// that get their own class, including 134 (the id ReadBlockComment and ReadSlash return
		/// for comments) mapped to 3 and 135 (returned by ReadAtIdentifier) mapped to 8; any other
		/// id gives 6.
		/// </summary>
		protected override int GetCharClass(int token)
		{
			if (IsWithinAsciiRange(token))
				return 2;
			if (token >= 81 && token <= 127)
				return 5;
			switch (token)
			{
				case 128:
				case 129:
				case 130:
					return 1;
				case 131:
				case 132:
					return 7;
				case 133:
					return 0;
				case 134:
					return 3;
				case 135:
					return 8;
				default:
					return 6;
			}
		}

		#endregion Configuration

		#region Tokenizing

		/// <summary>
		/// Fallback for InitialState: consumes whitespace and returns Whitespace_Literal, a token
		/// AdvanceToken never stops on.
		/// </summary>
		protected virtual int ReadEndOfInput()
		{
			EatNWhiteSpacesForward();
			return (int)JavaScriptLexerToken.Whitespace_Literal;
		}

		protected virtual int ReadPunctuator()
		{
			// Starts as Whitespace_Literal, so a character no case handles, such as a lone '&',
			// '|' or '#', yields a token AdvanceToken skips instead of one the parser must reject.
			JavaScriptLexerToken tokenId = JavaScriptLexerToken.Whitespace_Literal;

			// The first character is always consumed, so each call advances at least one position
			// and the lexer cannot stall on one character.
			char next = this.RawBuffer[this.tokenizerPosition];
			this.tokenizerPosition += 1;

			switch(next)
			{
				case '{':
					tokenId = JavaScriptLexerToken.Open_brace;
					break;
				case '}':
					tokenId = JavaScriptLexerToken.Close_brace;
					break;
				case '(':
					tokenId = JavaScriptLexerToken.Open_parens;
					break;
				case ')':
					tokenId = JavaScriptLexerToken.Close_parens;
					break;
				case '[':
					tokenId = JavaScriptLexerToken.Open_bracket;
					break;
				case ']':
					tokenId = JavaScriptLexerToken.Close_bracket;
					break;
				case '.':
					tokenId = JavaScriptLexerToken.Dot;
					break;
				case ',':
					tokenId = JavaScriptLexerToken.Comma;
					break;
				case ':':
					tokenId = JavaScriptLexerToken.Colon;
					break;
				case ';':
					tokenId = JavaScriptLexerToken.Semicolon;
					break;
				case '?':
					tokenId = JavaScriptLexerToken.Interr;
					break;
				// One character of lookahead decides the longest match: '++' gives Op_inc, '+='
				// gives Op_add_assign, anything else leaves Plus; the second character is consumed
				// only when it matches.
				case '+':
					switch (LookAheadChar())
					{
						case '+':
							this.tokenizerPosition += 1;
							tokenId = JavaScriptLexerToken.Op_inc;
							break;
						case '=':
							this.tokenizerPosition += 1;
							tokenId = JavaScriptLexerToken.Op_add_assign;
							break;
						default:
							tokenId = JavaScriptLexerToken.Plus;
							break;
					}
					break;
				case '-':
					switch (LookAheadChar())
					{
						case '-':
							this.tokenizerPosition += 1;
							tokenId = JavaScriptLexerToken.Op_dec;
							break;
						case '=':
							this.tokenizerPosition += 1;
							tokenId = JavaScriptLexerToken.Op_sub_assign;
							break;
						default:
							tokenId = JavaScriptLexerToken.Minus;
							break;
					}
					break;
				case '<':
					char again_ae = LookAheadChar();
					if(again_ae == '=')
					{
						this.tokenizerPosition += 1;
						tokenId = JavaScriptLexerToken.Op_le;
					}
					else
						tokenId = JavaScriptLexerToken.Op_lt;
					break;
				case '>':
					char again_bf = LookAheadChar();
					if (again_bf == '=')
					{
						this.tokenizerPosition += 1;
						tokenId = JavaScriptLexerToken.Op_ge;
					}
					else
						tokenId = JavaScriptLexerToken.Op_gt;
					break;
				// Up to three characters are matched: '===' gives Op_op_eq, '==' gives Op_eq and
				// '=' gives Assign; '!' below follows the same pattern with Op_op_ne, Op_ne and
				// Bang.
				case '=':
					if (LookAheadChar() == '=')
					{
						this.tokenizerPosition += 1;
						if (LookAheadChar() == '=')
						{
							this.tokenizerPosition += 1;
							tokenId = JavaScriptLexerToken.Op_op_eq;
						}
						else
							tokenId = JavaScriptLexerToken.Op_eq;
					}
					else
						tokenId = JavaScriptLexerToken.Assign;
					break;
				case '!':
					if (LookAheadChar() == '=')
					{
						this.tokenizerPosition += 1;
						if (LookAheadChar() == '=')
						{
							this.tokenizerPosition += 1;
							tokenId = JavaScriptLexerToken.Op_op_ne;
						}
						else
							tokenId = JavaScriptLexerToken.Op_ne;
					}
					else
						tokenId = JavaScriptLexerToken.Bang;
					break;
				// Only the doubled forms '&&' and '||' are tokens; a single one falls back to
				// Whitespace_Literal.
				case '&':
					if (LookAheadChar() == '&')
					{
						this.tokenizerPosition += 1;
						tokenId = JavaScriptLexerToken.Op_and;
					}
					else
						tokenId = JavaScriptLexerToken.Whitespace_Literal;
					break;
				case '|':
					if (LookAheadChar() == '|')
					{
						this.tokenizerPosition += 1;
						tokenId = JavaScriptLexerToken.Op_or;
					}
					else
						tokenId = JavaScriptLexerToken.Whitespace_Literal;
					break;
				case '*':
					if (LookAheadChar() == '=')
					{
						this.tokenizerPosition += 1;
						tokenId = JavaScriptLexerToken.Op_mult_assign;
					}
					else
						tokenId = JavaScriptLexerToken.Star;
					break;
				case '/':
					if (LookAheadChar() == '=')
					{
						this.tokenizerPosition += 1;
						tokenId = JavaScriptLexerToken.Op_div_assign;
					}
					else
						tokenId = JavaScriptLexerToken.Div;
					break;
				case '%':
					if (LookAheadChar() == '=')
					{
						this.tokenizerPosition += 1;
						tokenId = JavaScriptLexerToken.Op_mod_assign;
					}
					else
						tokenId = JavaScriptLexerToken.Percent;
					break;
			}

			return (int)tokenId;
		}

		protected virtual int ReadIdentifier()
		{
			// Reads the whole name, then looks up its exact text in keywordMap: 'while' returns
			// While, while 'whilex' or 'While' return Identifier_Literal.
			EatNameForward();
			object token = keywordMap[CurrTokenString()];
			if (token == null)
				return (int)JavaScriptLexerToken.Identifier_Literal;
			return (int)token;
		}

		/// <summary>
		/// Called by ReadNumber with tokenizerPosition already past '0x'; consumes hex digits of
		/// either case and returns Integer_Literal, so '0x' with no digits is still an integer
		/// token, and '0xFFg' stops before the 'g'.
		/// </summary>
		protected virtual int ReadHexNumber()
		{
			int bufferLength = RawBuffer.Length;

			while (tokenizerPosition < bufferLength)
			{
				char peek = RawBuffer[tokenizerPosition];
				if (peek >= '0' && peek <= '9'
					|| peek >= 'a' && peek <= 'f'
					|| peek >= 'A' && peek <= 'F')
				{
					tokenizerPosition += 1;
				}
				else break;
			}
			return (int)JavaScriptLexerToken.Integer_Literal;
		}

		protected virtual int ReadNumber()
		{
			// Reads integer, fraction and exponent parts in that order, upgrading the id as each
			// is found. For '12.5e-3': digits '12' are eaten, then '.' followed by '5' eats the
			// fraction and sets Float_Literal, then 'e', '-' and the digit '3' move past the
			// exponent and set Double_Literal.
			char c = RawBuffer[tokenizerPosition];
			int bufferLength = RawBuffer.Length;
			int tokenId = (int)JavaScriptLexerToken.Integer_Literal;

			int currPosition;

			// With a sign and no digit after it, the token is handed to ReadPunctuator; with a
			// digit after it, reading continues with the sign still at tokenizerPosition.
			if (c == '+' || c == '-')
			{
				currPosition = tokenizerPosition + 1;
				if (currPosition >= bufferLength || RawBuffer[currPosition] < '0' || RawBuffer[currPosition] > '9')
				{
					return ReadPunctuator();
				}
			}

			// '0x' or '0X' switches to ReadHexNumber with the position moved past the 'x'; a lone
			// '0' at the end of the buffer falls through to the decimal path.
			if (c == '0')
			{
				currPosition = tokenizerPosition + 1;
				if (currPosition < bufferLength)
				{
					if (RawBuffer[currPosition] == 'x' || RawBuffer[currPosition] == 'X')
					{
						tokenizerPosition = currPosition + 1;
						return ReadHexNumber();
					}
				}
			}

			EatNNumericsForward();

			if (tokenizerPosition < bufferLength)
			{
				c = RawBuffer[tokenizerPosition];
				// A dot right after the digits is always taken into the number: '3.' and '3.x'
				// both consume the dot and become Float_Literal, while '3.5' also eats the
				// fraction digits.
				if (c == '.')
				{
					if (tokenizerPosition < (bufferLength - 1))
					{
						c = RawBuffer[tokenizerPosition + 1];
						if (c >= '0' && c <= '9')
						{
							tokenizerPosition += 1;
							EatNNumericsForward();
						}
						else
							tokenizerPosition += 1;
					}
					else
						tokenizerPosition += 1;
					tokenId = (int)JavaScriptLexerToken.Float_Literal;
				}
			}

			if (tokenizerPosition < bufferLength)
			{
				c = RawBuffer[tokenizerPosition];

				// The exponent is consumed only when a digit follows 'e' or 'E' and an optional
				// sign; for '1e' or '1e+' the position stays at the 'e', the id keeps its earlier
				// value, and the 'e' starts the next token.
				if (c == 'E' || c == 'e')
				{
					currPosition = tokenizerPosition + 1;
					if (currPosition < bufferLength)
					{
						c = RawBuffer[currPosition];
						if (c == '+' || c == '-')
							currPosition += 1;
					}
					if (currPosition < bufferLength)
					{
						c = RawBuffer[currPosition];
						if (c >= '0' && c <= '9')
						{
							tokenizerPosition = currPosition;
							EatNNumericsForward();

							tokenId = (int)JavaScriptLexerToken.Double_Literal;
						}
					}
				}
			}

			return tokenId;
		}

		protected virtual int ReadString()
		{
			char ch = RawBuffer[tokenizerPosition]; // ch is the enclosing string character
			tokenizerPosition += 1;
			int bufferLength = RawBuffer.Length;
			// escaped flips on each backslash and clears on any other character, so in 'a\\' the
			// second backslash cancels the first and the quote closes the string, while in 'a\'b'
			// the middle quote is stepped over.
			bool escaped = false;

			// Without a closing quote the loop stops at the end of the buffer; no lexer state is
			// set, so the string does not continue into the next buffer.
			while (tokenizerPosition < bufferLength)
			{
				char current = RawBuffer[tokenizerPosition];
				if (current == ch && ! escaped)
				{
					tokenizerPosition += 1;
					break;
				}
				if (current == '\\')
					escaped = !escaped;
				else
					escaped = false;

				tokenizerPosition += 1;
			}

			// Single-quoted text is reported as Character_Literal and double-quoted text as
			// String_Literal, whatever its length.
			return (ch == '\'')
				? (int)JavaScriptLexerToken.Character_Literal
				: (int)JavaScriptLexerToken.String_Literal;
		}

		/// <summary>
		/// Eats multiline comment.
		/// </summary>
		/// <returns></returns>
		protected virtual int ReadBlockComment()
		{
			int bufferLength = RawBuffer.Length;

			while (tokenizerPosition < bufferLength)
			{
				char peek = RawBuffer[tokenizerPosition];
				if (peek == '*')
				{
					tokenizerPosition += 1;
					if (tokenizerPosition >= bufferLength || RawBuffer[tokenizerPosition] != '/')
						continue;

					// The state returns to InitialState before the position moves past the '/';
					// 134 is the comment id that IsCommentToken checks for.
					SetLexerState(InitialState);
					tokenizerPosition += 1;
					return 134;
				}
				tokenizerPosition += 1;
			}

			SetLexerState(CommentState); // the comment continues on the next line
			return 134;
		}

		/// <summary>
		/// Eats a slash, a line comment or the start of a block comment.
		/// </summary>
		/// <returns></returns>
		protected virtual int ReadSlash()
		{
			tokenizerPosition += 1;
			int bufferLength = RawBuffer.Length;
			if (tokenizerPosition < bufferLength)
			{
				char current = RawBuffer[tokenizerPosition];
				switch(current)
				{
					case '*': // slash-star
						tokenizerPosition += 1;
						return ReadBlockComment();
					case '/': // slash-slash
						tokenizerPosition = bufferLength + 1;
						return 134;
				}
			}

			// Any other follower, or a '/' at the end of the buffer, steps back one so
			// ReadPunctuator reads the '/' itself.
			tokenizerPosition -= 1;
			return ReadPunctuator();
		}

		protected virtual int ReadErrorToEnd()
		{
			// Used in ErrorState: the whole remaining buffer becomes a single Identifier_Literal,
			// and the state goes back to InitialState for the next buffer.
			tokenizerPosition = RawBuffer.Length;
			SetLexerState(InitialState);
			return (int)JavaScriptLexerToken.Identifier_Literal;
		}

		protected virtual int ReadAtIdentifier()
		{
			// Consumes '@' and, if a letter or underscore follows, the name after it. If that
			// reaches the end of the buffer the state becomes InitialState; otherwise ErrorState
			// makes ReadErrorToEnd take the rest, so '@abc rest' yields 135 for '@abc' and
			// Identifier_Literal for ' rest'.
			int bufferLength = RawBuffer.Length;
			tokenizerPosition += 1;
			if (tokenizerPosition < RawBuffer.Length)
			{
				char next = RawBuffer[tokenizerPosition];
				if ( (next >= 'a' && next <= 'z') || (next >= 'A' && next <= 'Z') || (next == '_'))
				{
					EatNameForward();
				}
			}

			SetLexerState(tokenizerPosition == bufferLength ? InitialState : ErrorState);
			return 135;
		}

		#endregion Tokenizing

		#region Error Handling

		/// <summary>
		/// Searches until one of the given tokens.
		/// </summary>
		/// <param name="openingToken">The opening token.</param>
		/// <param name="closingToken">The closing token.</param>
		/// <returns></returns>
		protected virtual bool SkipUntilEitherToken(int openingToken, int closingToken)
		{
			// Reports each skipped token (only the first report is kept) and stops on either
			// target, at EOF, or right after advancing onto a token whose id lies in 0..80. The
			// result tells whether the current token is one of the targets, so a stop for any
			// other reason returns false.
			while (!IsEOF() && (TokenId() != openingToken && TokenId() != closingToken))
			{
				ReportSkippedToken();
				AdvanceToken();
				if (IsWithinAsciiRange(TokenId()))
					break;
			}

			if (TokenId() == openingToken)
				return true;

			return (TokenId() == closingToken);
		}

		/// <summary>
		/// Searches until token.
		/// </summary>
		/// <param name="openingToken">The opening token.</param>
		/// <returns></returns>
		protected virtual bool SkipUntilToken(int openingToken)
		{
			// Passing the same id twice turns the two-target search into a one-target search.
			return SkipUntilEitherToken(openingToken, openingToken);
		}

		protected bool ExpectTokenCode(int currentToken) => ExpectToken((JavaScriptLexerToken)currentToken);

		/// <summary>
		/// Advances only on a match; on a mismatch the current token stays for the caller, and the
		/// message names the expected id, not the one found.
		/// </summary>
		protected bool ExpectToken(JavaScriptLexerToken currentToken)
		{
			bool need = (TokenId() == (int)currentToken);
			if (!need)
				ReportUnexpectedToken((int)currentToken);

			if (need)
				AdvanceToken();

			return need;
		}

		/// <summary>
		/// Accepts either id, but a mismatch names only the first one in the error.
		/// </summary>
		protected bool ExpectEitherToken(JavaScriptLexerToken currentToken1, JavaScriptLexerToken currentToken2)
		{
			bool need = (TokenId() == (int)currentToken1 || TokenId() == (int)currentToken2);
			if (!need)
				ReportUnexpectedToken((int)currentToken1);

			if (need)
				AdvanceToken();

			return need;
		}

		/// <summary>
		/// Both helpers act on the tree's current node, so what they attach to depends on the most
		/// recent PushNode not yet popped.
		/// </summary>
		protected virtual void AppendNode(SyntaxNode2 node) => AbstractSuperSyntaxTree().CurrentNode().AddChild(node);

		protected virtual void AttachAnnotation(NodeAnnotation annotation) => AbstractSuperSyntaxTree().CurrentNode().AddAnnotation(annotation);

		protected virtual void ReportErrorSpan(System.Drawing.Point startingCoordinate, System.Drawing.Point finalCoordinate, string content, string message)
		{
			if (Errors().Count == 0) // only the first error is kept
			{
				// The error starts at startingCoordinate and its span end is set separately,
				// letting callers mark a short span such as the one-character span
				// ReportUnclosedNodes uses.
				ParseError error = new SyntaxError(startingCoordinate, content, message);
				error.GetSpan().SetEnd(finalCoordinate);

				AbstractSuperSyntaxTree().CurrentNode().AddError(error);
			}
		}

		protected virtual void ReportUnexpectedToken(int expectedToken)
		{
			if (Errors().Count == 0)
			{
				// The message is the expected token's enum name followed by the expected-message
				// resource.
				ParseError error = new SyntaxError(CurrTokenPoint(), CurrTokenString(),
					((JavaScriptLexerToken)expectedToken).ToString() + " " + CommonResources.ExpectedMessage);
				// When the current token is on a different line from where the previous token
				// ended, the error moves to a one-character span at that end point, so a missing
				// ')' shows on the line where it belongs instead of at the start of the next line.
				if (lastTokenStart.Y != CurrTokenPoint().Y)
				{
					error.SetStart(lastTokenStart);
					error.GetSpan().SetEnd(new System.Drawing.Point(lastTokenStart.X + 1, lastTokenStart.Y));
				}
				AbstractSuperSyntaxTree().CurrentNode().AddError(error);
			}
		}

		protected virtual void ReportSkippedToken()
		{
			if (Errors().Count == 0)
				ReportErrorMessage(CommonResources.UnexpectedTokenMessage);
		}

		protected virtual void ReportErrorMessage(string message)
		{
			// All error helpers share the Errors().Count == 0 guard, so after the first error
			// later problems are dropped while parsing carries on.
			if (Errors().Count == 0)
				AbstractSuperSyntaxTree().CurrentNode().AddError(new SyntaxError(CurrTokenPoint(), CurrTokenString(), message));
		}

		#endregion Error Handling

		#region Parser Overrides

		/// <summary>
		/// Hooks that always allow; ParseFunctionBody turns a false answer into a false result
		/// without stopping the parse.
		/// </summary>
		protected virtual bool CanAppendNode(SyntaxNode2 node) => true;

		protected virtual bool CanFinishNode(SyntaxNode2 node) => true;

		protected virtual void RegisterNodeSchema(ParserSchema schema) => schema.RegisterTypeInternal("", typeof(ValueConversions), true);

		public override void ApplyDefaultStyle() => SetStyleScheme(Literals.StyleScheme);

		public override void ParseDocument()
		{
			// Resets, primes the first token, builds the tree, then lets the base class finish;
			// AdvanceToken must run before ParseProgram so TokenId() holds a real token.
			ResetState();
			AdvanceToken();
			ParseProgram();
			base.ParseDocument();
		}

		protected override bool IsStatementBoundary(int token)
		{
			// Whitespace and comment tokens are not boundaries, so AdvanceToken reads past them
			// and productions only see meaningful tokens.
			if (token != (int)JavaScriptLexerToken.Whitespace_Literal)
				return !IsCommentToken(token);
			return false;
		}

		protected override ScannerBase CreateTokenScanner() => new SyntaxParser();

		protected override CompletionSink CreateStateTracker() => new SyntaxLexer();

		public override TokenCategory ClassifyPunctuation(TokenInfo info)
		{
			// Only for info.Kind 0: '(' classifies as a method call and '.' as member access;
			// every other case uses the base rule.
			if ((int)info.Kind == 0)
			{
				switch (info.Char)
				{
					case '(':
						return TokenCategory.MethodCall;
					case '.':
						return TokenCategory.MemberAccess;
				}
			}
			return base.ClassifyPunctuation(info);
		}

		public override SyntaxNode2 FindNodeAt(System.Drawing.Point position, out System.Drawing.Point location)
		{
			// location starts empty and stays so when null is returned. If NodeAt finds a node
			// that CompletionResolver places in a container, the node's parent is returned with
			// the node's own start. Otherwise the enclosing type is returned, located at its
			// BlockStartKey annotation, which ParseBlockStatement copies up, or at its start
			// without one.
			location = System.Drawing.Point.Empty;
			SyntaxNode2 node = AbstractSuperSyntaxTree().NodeAt(position, nodeSearchMode);
			SyntaxNode2 found = node != null ? CompletionResolver.FindContainer(node) : null;
			if (found != null)
			{
				location = node.StartPoint();
				return node.Parent();
			}
			found = node != null ? CompletionResolver.FindEnclosingType(node) : null;
			if (found != null)
			{
				NodeAnnotation blockStart = found.FindAnnotation(Literals.BlockStartKey);
				location = blockStart != null ? blockStart.Location() : found.StartPoint();
				return found;
			}
			return null;
		}

		public override bool CanEditNode(SyntaxNode2 node)
		{
			// Null yields false; otherwise CompletionResolver decides from the node itself.
			if (node != null)
				return CompletionResolver.IsTypeNode(node);
			return false;
		}

		public override ILanguageOptions CreateEditorHelper() => new NodeScanner(IsAutoCompleteEnabled(), AbstractSuperSyntaxTree());

		public override void SetBlockStartTokens() => SetBlockStartChars(Literals.OpenBraceText.ToCharArray());

		public override void SetBlockEndTokens() => SetBlockEndChars(Literals.CloseBraceText.ToCharArray());

		public override void SetLineCommentTokens() => SetLineCommentChars(Literals.LineCommentText.ToCharArray());

		public override void SetBlockCommentTokens() => SetBlockCommentChars(Literals.BlockCommentText.ToCharArray());

		/// <summary>
		/// Each check is true when the configured characters differ from the literal the matching
		/// Set method installs; MissingCommentStart compares the line-comment characters.
		/// </summary>
		public override bool MissingBlockStart() => !CharsEqual(GetBlockStartChars(), Literals.OpenBraceText.ToCharArray());

		public override bool MissingBlockEnd() => !CharsEqual(GetBlockEndChars(), Literals.CloseBraceText.ToCharArray());

		public override bool MissingCommentEnd() => !CharsEqual(GetBlockCommentChars(), Literals.BlockCommentText.ToCharArray());

		public override bool MissingCommentStart() => !CharsEqual(GetLineCommentChars(), Literals.LineCommentText.ToCharArray());

		public override bool IsAutoCompleteEnabled() => true;

		/// <summary>
		/// The position is ignored: the whole document is reparsed on each call and true is
		/// returned regardless of errors.
		/// </summary>
		public override bool BeginParse(System.Drawing.Point position)
		{
			ParseDocument();
			return true;
		}

		#endregion Parser Overrides

		#region Token Stream

		/// <summary>
		/// 134 is the id ReadBlockComment and ReadSlash return for comment text.
		/// </summary>
		protected virtual bool IsCommentToken(int token) => token == 134;

		protected virtual bool SkipComments()
		{
			// Uses NextToken rather than AdvanceToken, so skipped comments do not move
			// lastTokenStart.
			while (IsCommentToken(TokenId()))
				NextToken();
			return true;
		}

		protected virtual int AdvanceToken()
		{
			// lastTokenStart takes the end of the token being left before moving on; every
			// Range().SetEnd(lastTokenStart) after a production depends on this order. The loop
			// then skips tokens that fail IsStatementBoundary, sending comment runs through
			// SkipComments and re-checking the token reached.
			lastTokenStart = CurrTokenEnd();
			int token = NextToken();
			while (!IsEOF() && !IsStatementBoundary(token))
			{
				if (IsCommentToken(TokenId()))
				{
					SkipComments();
					token = TokenId();
				}
				else
					token = NextToken();
			}
			return token;
		}

		#endregion Token Stream

		#region Productions

		protected virtual bool ParseProgram()
		{
			bool result = true;
			// The root is typed 1 and starts at Point.Empty; its end is set to the end of the last
			// token once the global scope is read.
			SyntaxNode2 root = AbstractSuperSyntaxTree().RootNode();
			root.SetNodeType(1);
			root.SetStartPoint(System.Drawing.Point.Empty);
			result = ParseGlobalScope();
			AbstractSuperSyntaxTree().RootNode().Range().SetEnd(CurrTokenEnd());
			// Even after a clean global scope, any node still above the root on the stack makes
			// the result false.
			if (!ReportUnclosedNodes())
				result = false;
			return result;
		}

		protected virtual bool ReportUnclosedNodes()
		{
			bool result = true;
			// Pops nodes until the current node is the root. Each popped node gets a one-character
			// unclosed error at its start, kept only if no earlier error exists, and a range end
			// at lastTokenStart.
			for (SyntaxNode2 node = AbstractSuperSyntaxTree().CurrentNode(); node != AbstractSuperSyntaxTree().RootNode(); node = AbstractSuperSyntaxTree().CurrentNode())
			{
				ReportErrorSpan(node.StartPoint(), new System.Drawing.Point(node.StartPoint().X + 1, node.StartPoint().Y), node.Name(), CommonResources.UnclosedMessage);
				node.Range().SetEnd(lastTokenStart);
				AbstractSuperSyntaxTree().PopNode();
				result = false;
			}
			return result;
		}

		protected virtual bool ParseGlobalScope()
		{
			bool result = true;
			SyntaxNode2 node = AbstractSuperSyntaxTree().CurrentNode();
			// The current node is retyped 8 and given a scope annotation at the first token before
			// any statement is read.
			node.SetNodeType(8);
			node.AddAnnotation(new SyntaxProperty(CurrTokenPoint(), Literals.ScopeKey, null));
			result = ParseTopLevelStatements();
			return result;
		}

		protected virtual bool ParseTopLevelStatements()
		{
			bool result = true;
			// Runs until EOF. The loop relies on each production consuming at least one token;
			// ParsePrimaryExpression's default branch skips an unusable token to make that hold.
			while (!IsEOF())
			{
				switch ((JavaScriptLexerToken)TokenId())
				{
					case JavaScriptLexerToken.Function:
						if (!ParseFunctionDeclaration())
							result = false;
						break;
					// Top-level var declarations use node type 13, against 15 for var inside
					// blocks and 14 for const.
					case JavaScriptLexerToken.Var:
						if (!ParseVariableDeclarations(null, 13))
							result = false;
						if (!ConsumeSemicolon())
							result = false;
						break;
					default:
						if (!ParseStatementList(false))
							result = false;
						break;
				}
			}
			return result;
		}

		protected virtual bool ParseFunctionDeclaration()
		{
			// The 'function' keyword is consumed before the name. Without a name the node is never
			// appended and false is returned, leaving the stream at the unexpected token:
			// 'function (x) {}' as a statement reports Identifier_Literal expected at '('.
			System.Drawing.Point start = CurrTokenPoint();
			AdvanceToken();
			SyntaxNode2 node = new SyntaxNode(start, string.Empty, 17, NodeFlags.Public2);
			string name;
			if (ReadIdentifierName(out name))
			{
				node.SetName(name);
				AppendNode(node);
				return ParseFunctionBody(node);
			}
			return false;
		}

		protected virtual bool ParseFunctionBody(SyntaxNode2 node)
		{
			// Shared by declarations and function expressions; the caller decides whether the node
			// is appended, and this method pushes it so parameters and body statements become its
			// children.
			bool result = true;
			if (!CanAppendNode(node))
				result = false;
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				if (!ParseFormalParameters())
					result = false;
				if (!AllowBlockBody())
					result = false;
				// The body annotation is placed at lastTokenStart, which after
				// ParseFormalParameters is the end of the ')' token.
				node.AddAnnotation(new SyntaxProperty(lastTokenStart, Literals.BodyKey, null));
				if (!ParseStatementBody())
					result = false;
			}
			finally
			{
				// Popping in finally keeps the node stack balanced even if a production throws; an
				// optional ';' after the body is then consumed.
				AbstractSuperSyntaxTree().PopNode();
			}
			if (!ConsumeSemicolon())
				result = false;
			node.Range().SetEnd(lastTokenStart);
			if (!CanFinishNode(node))
				result = false;
			return result;
		}

		protected virtual bool AllowBlockBody() => true;

		protected virtual bool ParseFormalParameters() => ParseDelimitedList((int)JavaScriptLexerToken.Open_parens, (int)JavaScriptLexerToken.Close_parens);

		/// <summary>
		/// Used for formal parameters: '(a, b)' makes a node typed 27, pushed so ParseListItem
		/// appends one child per name. The loop stops at the closing token, at EOF, or after any
		/// item not followed by a comma, then the closing token is required. A missing opening
		/// token is reported and nothing is appended.
		/// </summary>
		protected virtual bool ParseDelimitedList(int openingToken, int closingToken)
		{
			bool result = true;
			if (TokenId() == openingToken)
			{
				SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), string.Empty, 27);
				AppendNode(node);
				AbstractSuperSyntaxTree().PushNode(node);
				try
				{
					AdvanceToken();
					while (!IsEOF() && TokenId() != closingToken)
					{
						if (!ParseListItem())
							result = false;
						if (TokenId() != (int)JavaScriptLexerToken.Comma)
							break;
						AdvanceToken();
					}
				}
				finally
				{
					AbstractSuperSyntaxTree().PopNode();
				}
				if (!ExpectTokenCode(closingToken))
					result = false;
				node.Range().SetEnd(lastTokenStart);
			}
			else
			{
				ReportUnexpectedToken(openingToken);
				result = false;
			}
			return result;
		}

		protected virtual bool ParseListItem()
		{
			bool result = true;
			// Names only: a keyword or literal in the list is reported and not appended, though
			// the node's range is still set.
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), string.Empty, 26, NodeFlags.Public2);
			string name;
			if (ReadIdentifierName(out name))
			{
				node.SetName(name);
				AppendNode(node);
			}
			else
				result = false;
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseStatementBody()
		{
			// Tokens before the first '{' or ';' are skipped with an error; if neither is reached,
			// false is returned and no body is parsed.
			if (!SkipUntilEitherToken((int)JavaScriptLexerToken.Open_brace, (int)JavaScriptLexerToken.Semicolon))
				return false;

			bool result = true;
			SyntaxNode2 node = AbstractSuperSyntaxTree().CurrentNode();
			switch ((JavaScriptLexerToken)TokenId())
			{
				case JavaScriptLexerToken.Open_brace:
					// A braced body adds the Final2 and Import2 flags to the current node, the
					// function being parsed, before the block is read.
					node.SetFlags(node.Flags() | (NodeFlags.Final2 | NodeFlags.Import2));
					if (TokenId() == (int)JavaScriptLexerToken.Open_brace && !ParseBlockStatement())
						result = false;
					node.Range().SetEnd(lastTokenStart);
					break;
				case JavaScriptLexerToken.Semicolon:
					// A ';' in place of a body ends the node at the end of the ';' token.
					node.Range().SetEnd(CurrTokenEnd());
					AdvanceToken();
					break;
				default:
					ReportSkippedToken();
					result = false;
					break;
			}
			return result;
		}

		protected virtual bool ParseVariableDeclarations(NodeCollection collection, int nodeType)
		{
			bool result = true;
			// All declarations share this start point, so in 'var a = 1, b;' both a and b start at
			// 'var'. The keyword is optional, which lets ParseForInitializer try 'i = 0' as a
			// declaration.
			System.Drawing.Point start = CurrTokenPoint();
			if (TokenId() == (int)JavaScriptLexerToken.Var || TokenId() == (int)JavaScriptLexerToken.Const)
				AdvanceToken();
			do
			{
				string name;
				if (ReadIdentifierName(out name))
				{
					// Each declaration is appended to the current node, then pushed so its
					// initializer expression becomes its child.
					SyntaxNode2 declaration = new SyntaxNode(start, name, nodeType, NodeFlags.Final2 | NodeFlags.Public2);
					AppendNode(declaration);
					if (collection != null)
						declaration.SetCollection(collection);
					AbstractSuperSyntaxTree().PushNode(declaration);
					try
					{
						if (!AllowBlockBody())
							result = false;
						if (!ParseInitializer())
							result = false;
					}
					finally
					{
						AbstractSuperSyntaxTree().PopNode();
					}
					declaration.Range().SetEnd(lastTokenStart);
				}
				else
					result = false;
				// A comma continues the list; anything else ends it without being consumed,
				// leaving ';' for ConsumeSemicolon.
				if (TokenId() != (int)JavaScriptLexerToken.Comma)
					break;
				AdvanceToken();
			}
			while (!IsEOF());
			return result;
		}

		protected virtual bool ParseInitializer()
		{
			bool result = true;
			// No '=' means no initializer, which is not an error: 'var x;' succeeds.
			if (TokenId() == (int)JavaScriptLexerToken.Assign)
			{
				AdvanceToken();
				if (!ParseInitializerValue())
					result = false;
			}
			return result;
		}

		protected virtual bool ParseInitializerValue()
		{
			bool result = true;
			SyntaxNode2 value = null;
			// ParseExpression returns the root of the expression tree in value; only a non-null
			// root is appended to the current node.
			result = ParseExpression(ref value);
			if (value != null)
				AppendNode(value);
			return result;
		}

		protected virtual bool ParseBlock()
		{
			bool result = true;
			System.Drawing.Point start = CurrTokenPoint();
			// start is taken before '{' is consumed, so the Scope and BlockStart annotations mark
			// the brace itself and attach to whatever node the caller pushed.
			if (ExpectToken(JavaScriptLexerToken.Open_brace))
			{
				AttachAnnotation(new SyntaxProperty(start, Literals.ScopeKey, null));
				AttachAnnotation(new SyntaxProperty(start, Literals.BlockStartKey, null));
				// An empty '{}' skips the statement list entirely.
				if (TokenId() != (int)JavaScriptLexerToken.Close_brace && !ParseStatementList(true))
					result = false;
				// BlockEnd sits at lastTokenStart, which after ExpectToken is the end of the '}'
				// token.
				if (ExpectToken(JavaScriptLexerToken.Close_brace))
					AttachAnnotation(new SyntaxProperty(lastTokenStart, Literals.BlockEndKey, null));
				else
					result = false;
			}
			else
				result = false;
			return result;
		}

		#endregion Productions

		#region Productions:Names

		protected bool MatchIdentifier()
		{
			// Keywords lex to their own ids, so only a plain Identifier_Literal passes.
			return ExpectToken(JavaScriptLexerToken.Identifier_Literal);
		}

		protected virtual bool ReadIdentifierName(out string nameValue)
		{
			// The text is captured before matching, so on failure nameValue still holds the
			// offending token's text.
			nameValue = CurrTokenString();
			return MatchIdentifier();
		}

		protected virtual bool ReadQualifiedName(out string nameValue)
		{
			bool result = ReadIdentifierName(out nameValue);
			if (result)
			{
				// For 'a.b.c' the text grows to 'a.b.c' by appending each dot's text and the
				// following name. A failed part makes the result false, but the loop goes on while
				// dots follow.
				while (TokenId() == (int)JavaScriptLexerToken.Dot)
				{
					nameValue = nameValue + CurrTokenString();
					AdvanceToken();
					string part;
					if (ReadIdentifierName(out part))
						nameValue = nameValue + part;
					else
						result = false;
				}
			}
			return result;
		}

		protected virtual bool IsTypeKeyword(int token)
		{
			// Only the listed type words count; ReadPrimaryType uses this to accept a type keyword
			// as a type name.
			switch ((JavaScriptLexerToken)TokenId())
			{
				case JavaScriptLexerToken.Array:
				case JavaScriptLexerToken.Boolean:
				case JavaScriptLexerToken.Byte:
				case JavaScriptLexerToken.Char:
				case JavaScriptLexerToken.Double:
				case JavaScriptLexerToken.Float:
				case JavaScriptLexerToken.Int:
				case JavaScriptLexerToken.Long:
				case JavaScriptLexerToken.Number:
				case JavaScriptLexerToken.Object:
				case JavaScriptLexerToken.Short:
				case JavaScriptLexerToken.String:
					return true;
				default:
					return false;
			}
		}

		protected virtual bool ReadArraySuffix(out string nameValue)
		{
			bool result = true;

			// Collects '[' then each comma and the ']', so '[,,]' yields the text '[,,]'; the ']'
			// text is appended before ExpectToken consumes it.
			nameValue = CurrTokenString();
			if (ExpectToken(JavaScriptLexerToken.Open_bracket))
			{
				while (TokenId() == (int)JavaScriptLexerToken.Comma)
				{
					nameValue += CurrTokenString();
					AdvanceToken();
				}

				if (TokenId() == (int)JavaScriptLexerToken.Close_bracket)
					nameValue += CurrTokenString();

				result = ExpectToken(JavaScriptLexerToken.Close_bracket);
			}

			return result;
		}

		protected virtual bool ReadArraySuffixes(out string nameValue)
		{
			bool result = true;

			nameValue = string.Empty;
			// Repeats for each '[': 'int[][]' collects '[]' twice.
			while (TokenId() == (int)JavaScriptLexerToken.Open_bracket)
			{
				string currNameValue;
				result = ReadArraySuffix(out currNameValue);
				if (result)
					nameValue += currNameValue;
			}

			return result;
		}

		protected virtual bool ReadTypeName(out string nameValue)
		{
			// A primary type is read first, and any array suffixes are then appended to its text.
			bool result = ReadPrimaryType(out nameValue);

			if (result)
			{
				string suffixValue;
				result = ReadArraySuffixes(out suffixValue);
				if (result)
					nameValue += suffixValue;
			}

			return result;
		}

		protected virtual bool ReadPrimaryType(out string nameValue)
		{
			// A type keyword is taken as it stands; otherwise an identifier is required.
			if (IsTypeKeyword(TokenId()))
			{
				nameValue = CurrTokenString();
				AdvanceToken();
				return true;
			}
			return ReadIdentifierName(out nameValue);
		}

		#endregion Productions:Names

		#region Productions:Statements

		protected virtual bool ParseBlockStatement()
		{
			bool result = false;
			// Wraps a braced block in a node typed 102, pushed while the block parses so
			// ParseBlock's annotations land on it.
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), string.Empty, 102);
			AppendNode(node);
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				result = ParseBlock();
			}
			finally
			{
				AbstractSuperSyntaxTree().PopNode();
			}
			node.Range().SetEnd(lastTokenStart);
			// After PopNode the current node is the enclosing one again, so these lines copy the
			// block's start and end annotations up to it; FindNodeAt relies on the enclosing
			// node's BlockStartKey annotation.
			NodeAnnotation annotation = node.FindAnnotation(Literals.BlockStartKey);
			if (annotation != null)
				AttachAnnotation(annotation);
			annotation = node.FindAnnotation(Literals.BlockEndKey);
			if (annotation != null)
				AttachAnnotation(annotation);
			return result;
		}

		protected virtual bool ParseStatementList(bool nested)
		{
			bool result = true;
			// A nested list ends at '}', which the caller consumes; the top-level list only ends
			// at EOF, so a stray '}' there reaches ParsePrimaryExpression, which reports and skips
			// it.
			while (!IsEOF() && (!nested || TokenId() != (int)JavaScriptLexerToken.Close_brace))
			{
				if (!nested && TokenId() == (int)JavaScriptLexerToken.Function)
				{
					if (!ParseFunctionDeclaration())
						result = false;
				}
				else if (!ParseDeclarationOrStatement(nested))
					result = false;
			}
			return result;
		}

		protected virtual bool ParseDeclarationOrStatement(bool nested)
		{
			bool result;
			switch ((JavaScriptLexerToken)TokenId())
			{
				// const always yields node type 14; var yields 15 when nested and 13 at top level.
				case JavaScriptLexerToken.Const:
					result = ParseVariableDeclarations(null, 14);
					if (!ConsumeSemicolon())
						result = false;
					return result;
				case JavaScriptLexerToken.Var:
					result = ParseVariableDeclarations(null, nested ? 15 : 13);
					if (!ConsumeSemicolon())
						result = false;
					return result;
				default:
					return ParseStatement();
			}
		}

		protected virtual bool ParseExpressionStatement()
		{
			bool result = true;
			// The node typed 103 is pushed so the expression root appended by
			// ParseAssignmentExpression becomes its child.
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), string.Empty, 103, NodeFlags.Final2);
			AppendNode(node);
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				result = ParseAssignmentExpression();
				if (!ConsumeSemicolon())
					result = false;
			}
			finally
			{
				AbstractSuperSyntaxTree().PopNode();
			}
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ConsumeSemicolon()
		{
			// Semicolons are optional: one is consumed if present and the result is always true,
			// so a statement may end at the next token.
			if (TokenId() == (int)JavaScriptLexerToken.Semicolon)
				AdvanceToken();
			return true;
		}

		protected virtual bool ParseStatement()
		{
			// Dispatches on the leading keyword; any other token, including a literal or
			// identifier, is parsed as an expression statement.
			switch ((JavaScriptLexerToken)TokenId())
			{
				case JavaScriptLexerToken.If:
					return ParseIfStatement();
				case JavaScriptLexerToken.Switch:
					return ParseSwitchStatement();
				case JavaScriptLexerToken.For:
					return ParseForStatement();
				case JavaScriptLexerToken.While:
					return ParseWhileStatement();
				case JavaScriptLexerToken.Do:
					return ParseDoWhileStatement();
				case JavaScriptLexerToken.Break:
					return ParseBreakStatement();
				case JavaScriptLexerToken.Continue:
					return ParseContinueStatement();
				case JavaScriptLexerToken.Try:
					return ParseTryStatement();
				case JavaScriptLexerToken.Throw:
					return ParseThrowStatement();
				case JavaScriptLexerToken.Return:
					return ParseReturnStatement();
				case JavaScriptLexerToken.Open_brace:
					return ParseBlockStatement();
				case JavaScriptLexerToken.Function:
					return ParseFunctionDeclaration();
				default:
					return ParseExpressionStatement();
			}
		}

		protected virtual bool ParseIfStatement()
		{
			bool result = true;
			// The flag value depends on the node being parsed into: 3 when the current node has
			// type 64, the type ParseElseClause gives its node, so an 'else if' differs from a
			// plain if, which gets 1.
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 63,
				(NodeFlags)(AbstractSuperSyntaxTree().CurrentNode().NodeType() != 64 ? 1 : 3));
			AppendNode(node);
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				AdvanceToken();
				SyntaxNode2 condition = null;
				// The condition comes back by ref, not appended, so it is added here as the if
				// node's first child.
				if (!ParseOptionalCondition(ref condition))
					result = false;
				if (condition != null)
					node.AddChild(condition);
				if (!ParseStatement())
					result = false;
				// An else binds to the nearest if, because the inner ParseStatement runs first and
				// takes any else it meets.
				if (TokenId() == (int)JavaScriptLexerToken.Else && !ParseElseClause())
					result = false;
			}
			finally
			{
				AbstractSuperSyntaxTree().PopNode();
			}
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseElseClause()
		{
			bool result = true;
			// Flag 2 when the current node is typed 63, which holds whenever ParseIfStatement
			// calls this, otherwise 0.
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 64,
				(NodeFlags)(AbstractSuperSyntaxTree().CurrentNode().NodeType() == 63 ? 2 : 0));
			AppendNode(node);
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				AdvanceToken();
				if (!ParseStatement())
					result = false;
			}
			finally
			{
				AbstractSuperSyntaxTree().PopNode();
			}
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseSwitchStatement()
		{
			bool result = true;
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 65, NodeFlags.Final2);
			AppendNode(node);
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				AdvanceToken();
				SyntaxNode2 condition = null;
				if (!ParseOptionalCondition(ref condition))
					result = false;
				if (condition != null)
					node.AddChild(condition);
				if (!ParseCaseBlock())
					result = false;
			}
			finally
			{
				AbstractSuperSyntaxTree().PopNode();
			}
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseCaseBlock()
		{
			bool result = true;
			System.Drawing.Point start = CurrTokenPoint();
			// Only 'case' and 'default' tokens start clauses; any other token inside the braces
			// ends the loop, and ExpectToken then reports '}' expected.
			if (ExpectToken(JavaScriptLexerToken.Open_brace))
			{
				AttachAnnotation(new SyntaxProperty(start, Literals.BlockStartKey, null));
				while (!IsEOF() && (TokenId() == (int)JavaScriptLexerToken.Case || TokenId() == (int)JavaScriptLexerToken.Default))
				{
					if (!ParseCaseClause())
						result = false;
				}
				if (ExpectToken(JavaScriptLexerToken.Close_brace))
					AttachAnnotation(new SyntaxProperty(lastTokenStart, Literals.BlockEndKey, null));
				else
					result = false;
			}
			else
				result = false;
			return result;
		}

		protected virtual bool ParseCaseClause()
		{
			bool result = true;
			// One clause holds all consecutive labels, so 'case 1: case 2: x++; break;' gives one
			// clause node with two label children followed by the statements.
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 66, NodeFlags.Final2);
			AppendNode(node);
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				result = ParseCaseLabels();
				// After the labels comes either a braced block or a run of statements up to the
				// next case, default or '}'.
				if (TokenId() == (int)JavaScriptLexerToken.Open_brace)
				{
					if (!ParseBlock())
						result = false;
				}
				else
				{
					while (!IsEOF() && TokenId() != (int)JavaScriptLexerToken.Case
						&& TokenId() != (int)JavaScriptLexerToken.Default
						&& TokenId() != (int)JavaScriptLexerToken.Close_brace)
					{
						if (!ParseDeclarationOrStatement(true))
							result = false;
					}
				}
			}
			finally
			{
				AbstractSuperSyntaxTree().PopNode();
			}
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseCaseLabels()
		{
			bool result = true;
			// Always parses at least one label; ParseCaseBlock only calls in when the token is
			// case or default.
			do
			{
				if (!ParseCaseLabel())
					result = false;
			}
			while (TokenId() == (int)JavaScriptLexerToken.Case || TokenId() == (int)JavaScriptLexerToken.Default);
			return result;
		}

		protected virtual bool ParseCaseLabel()
		{
			bool result = true;
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 67, NodeFlags.Inner);
			AppendNode(node);
			// For 'case' the value expression becomes the label's child; 'default' has none. Both
			// then require ':', and for any other token nothing is consumed before the colon
			// check.
			switch ((JavaScriptLexerToken)TokenId())
			{
				case JavaScriptLexerToken.Case:
					AdvanceToken();
					SyntaxNode2 value = null;
					if (!ParseExpression(ref value))
						result = false;
					if (value != null)
						node.AddChild(value);
					break;
				case JavaScriptLexerToken.Default:
					AdvanceToken();
					break;
			}
			if (!ExpectTokenCode((int)JavaScriptLexerToken.Colon))
				result = false;
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseWhileStatement()
		{
			bool result = true;
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 68, NodeFlags.Final2);
			AppendNode(node);
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				AdvanceToken();
				SyntaxNode2 condition = null;
				if (!ParseOptionalCondition(ref condition))
					result = false;
				if (condition != null)
					node.AddChild(condition);
				if (!ParseStatement())
					result = false;
			}
			finally
			{
				AbstractSuperSyntaxTree().PopNode();
			}
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseDoWhileStatement()
		{
			bool result = true;
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 69, NodeFlags.Final2);
			AppendNode(node);
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				AdvanceToken();
				// The body is parsed first, then ParseDoWhileCondition reads the trailing
				// condition.
				if (!ParseStatement())
					result = false;
				if (!ParseDoWhileCondition())
					result = false;
			}
			finally
			{
				AbstractSuperSyntaxTree().PopNode();
			}
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseDoWhileCondition()
		{
			bool result = true;
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 70, NodeFlags.Inner);
			AppendNode(node);
			// The token after the body is consumed without checking its kind; then '(' is
			// required, the condition becomes a child of the node typed 70, ')' is expected and an
			// optional ';' consumed.
			AdvanceToken();
			if (TokenId() == (int)JavaScriptLexerToken.Open_parens)
			{
				AdvanceToken();
				SyntaxNode2 condition = null;
				if (!ParseExpression(ref condition))
					result = false;
				if (condition != null)
					node.AddChild(condition);
				if (!ExpectToken(JavaScriptLexerToken.Close_parens))
					result = false;
				if (!ConsumeSemicolon())
					result = false;
			}
			else
			{
				ReportUnexpectedToken((int)JavaScriptLexerToken.Open_parens);
				result = false;
			}
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseForStatement()
		{
			bool result = true;
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 71, NodeFlags.Final2);
			AppendNode(node);
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				AdvanceToken();
				// Handles '(' [initializer] then either 'in' expression or '; [condition] ;
				// [update]', then ')' and the body. An initializer is only tried when the first
				// token is not ';', so 'for (;;)' goes straight to the empty condition and update.
				if (ExpectToken(JavaScriptLexerToken.Open_parens))
				{
					if (TokenId() != (int)JavaScriptLexerToken.Semicolon && !ParseForInitializer())
						result = false;
					// for-in is recognised after the initializer: in 'for (var k in obj)' the
					// declaration reads k, finds no '=' and returns, leaving 'in' as the current
					// token.
					if (TokenId() == (int)JavaScriptLexerToken.In)
					{
						if (!ParseForInClause())
							result = false;
					}
					else
					{
						if (ExpectToken(JavaScriptLexerToken.Semicolon))
						{
							if (TokenId() != (int)JavaScriptLexerToken.Semicolon && !ParseForCondition())
								result = false;
						}
						else
							result = false;
						if (ExpectToken(JavaScriptLexerToken.Semicolon))
						{
							if (TokenId() != (int)JavaScriptLexerToken.Close_parens && !ParseForUpdate())
								result = false;
						}
						else
							result = false;
					}
					if (!ExpectToken(JavaScriptLexerToken.Close_parens))
						result = false;
				}
				else
					result = false;
				// The body is parsed even when the header failed, so the loop's statement still
				// lands in the tree.
				if (!ParseStatement())
					result = false;
			}
			finally
			{
				AbstractSuperSyntaxTree().PopNode();
			}
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseForInitializer()
		{
			bool result = true;
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 73);
			AppendNode(node);
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				// The declaration attempt is bracketed by PushAnchor and PopAnchor, which is told
				// whether it failed; on failure the initializer is parsed again with
				// ParseExpressionList. 'for (this.x = 0; ...)' fails as a declaration because
				// 'this' is not an identifier.
				PushAnchor();
				try
				{
					result = ParseVariableDeclarations(null, 15);
				}
				finally
				{
					PopAnchor(!result);
				}
				if (!result)
					result = ParseExpressionList();
			}
			finally
			{
				AbstractSuperSyntaxTree().PopNode();
			}
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseForInClause()
		{
			bool result = true;
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), string.Empty, 76);
			AppendNode(node);
			// ExpectToken consumes 'in'; the collection expression becomes a child of the node
			// typed 76.
			if (ExpectToken(JavaScriptLexerToken.In))
			{
				SyntaxNode2 collection = null;
				result = ParseExpression(ref collection);
				if (collection != null)
					node.AddChild(collection);
			}
			else
				result = false;
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseForCondition()
		{
			bool result = true;
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 72);
			AppendNode(node);
			SyntaxNode2 condition = null;
			result = ParseExpression(ref condition);
			if (condition != null)
				node.AddChild(condition);
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseForUpdate()
		{
			bool result = true;
			// The update clause may hold several comma-separated expressions, such as 'i++, j--',
			// each appended under the pushed node typed 74.
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 74);
			AppendNode(node);
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				result = ParseExpressionList();
			}
			finally
			{
				AbstractSuperSyntaxTree().PopNode();
			}
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseBreakStatement()
		{
			bool result = true;
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 87);
			AppendNode(node);
			AdvanceToken();
			// break takes no label: after the keyword only an optional ';' is consumed.
			if (!ConsumeSemicolon())
				result = false;
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseContinueStatement()
		{
			bool result = true;
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 88);
			AppendNode(node);
			AdvanceToken();
			// continue accepts one identifier as a label, which is consumed but not stored in the
			// node.
			if (TokenId() == (int)JavaScriptLexerToken.Identifier_Literal)
				AdvanceToken();
			if (!ConsumeSemicolon())
				result = false;
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseJumpStatement(NetNodeType nodeType)
		{
			bool result = true;
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), (int)nodeType, NodeFlags.Final2);
			AppendNode(node);
			AdvanceToken();
			// An expression is read unless the next token is ';', so 'return;' yields a node with
			// no child; return and throw share this path and differ only in node type.
			if (TokenId() != (int)JavaScriptLexerToken.Semicolon)
			{
				SyntaxNode2 value = null;
				if (!ParseExpression(ref value))
					result = false;
				if (value != null)
					node.AddChild(value);
			}
			if (!ConsumeSemicolon())
				result = false;
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseReturnStatement() => ParseJumpStatement(NetNodeType.ReturnStatement);

		protected virtual bool ParseThrowStatement() => ParseJumpStatement(NetNodeType.ThrowStatement);

		protected virtual bool ParseTryStatement()
		{
			bool result = true;
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 92, NodeFlags.Final2);
			AppendNode(node);
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				AdvanceToken();
				if (!ParseBlock())
					result = false;
				// catch may be left out only when finally follows; with neither, Catch is reported
				// as expected. A finally block is parsed whether or not catch was present.
				if (TokenId() == (int)JavaScriptLexerToken.Catch)
				{
					if (!ParseCatchClause())
						result = false;
				}
				else if (TokenId() != (int)JavaScriptLexerToken.Finally)
				{
					ReportUnexpectedToken((int)JavaScriptLexerToken.Catch);
					result = false;
				}
				if (TokenId() == (int)JavaScriptLexerToken.Finally)
				{
					AdvanceToken();
					if (!ParseBlock())
						result = false;
				}
			}
			finally
			{
				AbstractSuperSyntaxTree().PopNode();
			}
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseCatchClause()
		{
			bool result = true;
			// Flag 2 when the current node is the try node typed 92 from ParseTryStatement,
			// otherwise 1.
			SyntaxNode2 node = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 93,
				(NodeFlags)(AbstractSuperSyntaxTree().CurrentNode().NodeType() != 92 ? 1 : 2));
			AppendNode(node);
			AbstractSuperSyntaxTree().PushNode(node);
			try
			{
				AdvanceToken();
				// The parenthesised binding is optional and only one identifier is accepted
				// inside; it is consumed, not stored.
				if (TokenId() == (int)JavaScriptLexerToken.Open_parens)
				{
					AdvanceToken();
					if (TokenId() == (int)JavaScriptLexerToken.Identifier_Literal)
						AdvanceToken();
					if (!ExpectToken(JavaScriptLexerToken.Close_parens))
						result = false;
				}
				if (!ParseBlock())
					result = false;
			}
			finally
			{
				AbstractSuperSyntaxTree().PopNode();
			}
			node.Range().SetEnd(lastTokenStart);
			return result;
		}

		#endregion Productions:Statements

		#region Productions:Expressions

		protected internal virtual bool ParseOptionalCondition(ref SyntaxNode2 relatedNode)
		{
			// With '(' the condition is a node typed 162 wrapping the inner expression. Without
			// it, '(' is reported as expected but not consumed, and the bare expression is parsed;
			// the returned value then comes from that expression parse alone.
			if (TokenId() == (int)JavaScriptLexerToken.Open_parens)
				return ParseParenExpression(ref relatedNode);
			ExpectToken(JavaScriptLexerToken.Open_parens);
			return ParseExpression(ref relatedNode);
		}

		protected virtual SyntaxNode2 CreateChildNode(System.Drawing.Point startingCoordinate, string content, int nodeType, SyntaxNode2 relatedNode)
		{
			// When relatedNode is given, the new operator node adopts it as first child and starts
			// where it starts, so for 'a + b' the node begins at 'a', not at '+'.
			SyntaxNode2 node = new SyntaxNode(startingCoordinate, content, nodeType);
			if (relatedNode != null)
			{
				node.Range().SetStart(relatedNode.StartPoint());
				node.AddChild(relatedNode);
			}

			return node;
		}

		/// <summary>
		/// Entry point of the expression grammar. Precedence from loosest to tightest: assignment,
		/// conditional, ||, &amp;&amp;, equality, relational, additive, multiplicative, unary, then
		/// member chains over primaries. For 'a = b ? c : d' the conditional level reads only 'a',
		/// then the assignment suffix wraps it and parses 'b ? c : d' as the value.
		/// </summary>
		protected virtual bool ParseExpression(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			result = ParseConditionalSuffix(ref relatedNode);
			if (!ParseAssignmentSuffix(ref relatedNode))
				result = false;
			return result;
		}

		protected virtual bool ParseAssignmentExpression()
		{
			// Appends the finished expression root to the current node; used where an expression
			// stands as a statement or list item rather than as a child of another expression.
			SyntaxNode2 expression = null;
			bool result = ParseExpression(ref expression);
			if (expression != null)
				AppendNode(expression);
			return result;
		}

		protected virtual bool ParseExpressionList()
		{
			bool result = ParseAssignmentExpression();
			// Comma-separated; each expression is appended separately to the current node.
			while (TokenId() == (int)JavaScriptLexerToken.Comma)
			{
				AdvanceToken();
				if (!ParseAssignmentExpression())
					result = false;
			}
			return result;
		}

		protected virtual bool ParseParenExpression(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			// The node typed 162 is created before checking for '(' so even a failed parse returns
			// a node with a range.
			relatedNode = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 162);
			if (TokenId() == (int)JavaScriptLexerToken.Open_parens)
			{
				AdvanceToken();
				SyntaxNode2 inner = null;
				result = ParseExpression(ref inner);
				if (inner != null)
					relatedNode.AddChild(inner);
				if (!ExpectToken(JavaScriptLexerToken.Close_parens))
					result = false;
			}
			else
			{
				ReportUnexpectedToken((int)JavaScriptLexerToken.Open_parens);
				result = false;
			}
			relatedNode.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseArrayElements(ref SyntaxNode2 relatedNode)
		{
			// Slots may be empty: a leading comma, as in '[,1]', counts as success without
			// parsing, and an empty slot between commas, as in '[1,,2]', adds no child. Each
			// present element becomes a child of the node typed 126.
			relatedNode = new SyntaxNode(CurrTokenPoint(), string.Empty, 126);
			SyntaxNode2 element = null;
			bool result = TokenId() == (int)JavaScriptLexerToken.Comma || ParseExpression(ref element);
			if (element != null)
				relatedNode.AddChild(element);
			while (TokenId() == (int)JavaScriptLexerToken.Comma)
			{
				AdvanceToken();
				element = null;
				if (TokenId() != (int)JavaScriptLexerToken.Comma && !ParseExpression(ref element))
					result = false;
				if (element != null)
					relatedNode.AddChild(element);
			}
			relatedNode.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseAssignmentSuffix(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			// Right-associative: the value is parsed by ParseExpression, so 'a = b = c' nests the
			// second assignment inside the first. The target is wrapped first so it stays the
			// first child, and all six assignment operators share node type 129.
			switch ((JavaScriptLexerToken)TokenId())
			{
				case JavaScriptLexerToken.Op_add_assign:
				case JavaScriptLexerToken.Op_sub_assign:
				case JavaScriptLexerToken.Assign:
				case JavaScriptLexerToken.Op_mult_assign:
				case JavaScriptLexerToken.Op_div_assign:
				case JavaScriptLexerToken.Op_mod_assign:
					relatedNode = CreateChildNode(CurrTokenPoint(), CurrTokenString(), 129, relatedNode);
					AdvanceToken();
					SyntaxNode2 value = null;
					if (!ParseExpression(ref value))
						result = false;
					if (value != null)
						relatedNode.AddChild(value);
					relatedNode.Range().SetEnd(lastTokenStart);
					break;
			}
			return result;
		}

		protected virtual bool ParseConditionalSuffix(ref SyntaxNode2 relatedNode)
		{
			bool result = ParseLogicalOrExpression(ref relatedNode);
			// 'c ? x : y' makes a node typed 128 with children c, x and y in that order; both
			// branches are full expressions, and a missing ':' is reported and leaves only two
			// children.
			if (TokenId() == (int)JavaScriptLexerToken.Interr)
			{
				relatedNode = CreateChildNode(CurrTokenPoint(), CurrTokenString(), 128, relatedNode);
				AdvanceToken();
				SyntaxNode2 branch = null;
				if (!ParseExpression(ref branch))
					result = false;
				if (branch != null)
					relatedNode.AddChild(branch);
				if (ExpectToken(JavaScriptLexerToken.Colon))
				{
					branch = null;
					if (!ParseExpression(ref branch))
						result = false;
					if (branch != null)
						relatedNode.AddChild(branch);
				}
				else
					result = false;
				relatedNode.Range().SetEnd(lastTokenStart);
			}
			return result;
		}

		protected virtual bool ParseLogicalOrExpression(ref SyntaxNode2 relatedNode)
		{
			bool result = ParseLogicalAndExpression(ref relatedNode);
			// Each binary level parses its left side at the next tighter level and, on its
			// operator, recurses into itself for the right side, so 'a || b || c' becomes a || (b
			// || c); &&, equality, relational, additive and multiplicative below build the same
			// right-nested shape.
			if (TokenId() == (int)JavaScriptLexerToken.Op_or)
			{
				relatedNode = CreateChildNode(CurrTokenPoint(), CurrTokenString(), 128, relatedNode);
				AdvanceToken();
				SyntaxNode2 right = null;
				if (!ParseLogicalOrExpression(ref right))
					result = false;
				if (right != null)
					relatedNode.AddChild(right);
				relatedNode.Range().SetEnd(lastTokenStart);
			}
			return result;
		}

		protected virtual bool ParseLogicalAndExpression(ref SyntaxNode2 relatedNode)
		{
			bool result = ParseEqualityExpression(ref relatedNode);
			if (TokenId() == (int)JavaScriptLexerToken.Op_and)
			{
				relatedNode = CreateChildNode(CurrTokenPoint(), CurrTokenString(), 131, relatedNode);
				AdvanceToken();
				SyntaxNode2 right = null;
				if (!ParseLogicalAndExpression(ref right))
					result = false;
				if (right != null)
					relatedNode.AddChild(right);
				relatedNode.Range().SetEnd(lastTokenStart);
			}
			return result;
		}

		protected virtual bool ParseEqualityExpression(ref SyntaxNode2 relatedNode)
		{
			bool result = ParseRelationalExpression(ref relatedNode);
			switch ((JavaScriptLexerToken)TokenId())
			{
				case JavaScriptLexerToken.Op_op_eq:
				case JavaScriptLexerToken.Op_op_ne:
				case JavaScriptLexerToken.Op_eq:
				case JavaScriptLexerToken.Op_ne:
					relatedNode = CreateChildNode(CurrTokenPoint(), CurrTokenString(), 136, relatedNode);
					AdvanceToken();
					SyntaxNode2 right = null;
					if (!ParseEqualityExpression(ref right))
						result = false;
					if (right != null)
						relatedNode.AddChild(right);
					relatedNode.Range().SetEnd(lastTokenStart);
					break;
			}
			return result;
		}

		protected virtual bool ParseRelationalExpression(ref SyntaxNode2 relatedNode)
		{
			bool result = ParseAdditiveExpression(ref relatedNode);
			switch ((JavaScriptLexerToken)TokenId())
			{
				case JavaScriptLexerToken.Op_le:
				case JavaScriptLexerToken.Op_lt:
				case JavaScriptLexerToken.Op_ge:
				case JavaScriptLexerToken.Op_gt:
					relatedNode = CreateChildNode(CurrTokenPoint(), CurrTokenString(), 137, relatedNode);
					AdvanceToken();
					SyntaxNode2 right = null;
					if (!ParseRelationalExpression(ref right))
						result = false;
					if (right != null)
						relatedNode.AddChild(right);
					relatedNode.Range().SetEnd(lastTokenStart);
					break;
			}
			return result;
		}

		protected virtual bool ParseAdditiveExpression(ref SyntaxNode2 relatedNode)
		{
			bool result = ParseMultiplicativeExpression(ref relatedNode);
			JavaScriptLexerToken token = (JavaScriptLexerToken)TokenId();
			// '8 - 3 - 1' gives a node typed 140 with children 8 and a second node typed 140
			// holding 3 and 1; '+' and '-' share that type.
			if (token == JavaScriptLexerToken.Plus || token == JavaScriptLexerToken.Minus)
			{
				relatedNode = CreateChildNode(CurrTokenPoint(), CurrTokenString(), 140, relatedNode);
				AdvanceToken();
				SyntaxNode2 right = null;
				if (!ParseAdditiveExpression(ref right))
					result = false;
				if (right != null)
					relatedNode.AddChild(right);
				relatedNode.Range().SetEnd(lastTokenStart);
			}
			return result;
		}

		protected virtual bool ParseMultiplicativeExpression(ref SyntaxNode2 relatedNode)
		{
			bool result = ParseUnaryExpression(ref relatedNode);
			switch ((JavaScriptLexerToken)TokenId())
			{
				case JavaScriptLexerToken.Star:
				case JavaScriptLexerToken.Div:
				case JavaScriptLexerToken.Percent:
					// '*', '/' and '%' share node type 141.
					relatedNode = CreateChildNode(CurrTokenPoint(), CurrTokenString(), 141, relatedNode);
					AdvanceToken();
					SyntaxNode2 right = null;
					if (!ParseMultiplicativeExpression(ref right))
						result = false;
					if (right != null)
						relatedNode.AddChild(right);
					relatedNode.Range().SetEnd(lastTokenStart);
					break;
			}
			return result;
		}

		protected virtual bool ParseUnaryExpression(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			// Prefix operators nest by recursion: '!-x' gives a node for '!' whose child is a node
			// for '-' whose child is x. Whatever relatedNode held on entry becomes the operator
			// node's first child through CreateChildNode.
			switch ((JavaScriptLexerToken)TokenId())
			{
				case JavaScriptLexerToken.Op_inc:
				case JavaScriptLexerToken.Plus:
				case JavaScriptLexerToken.Op_dec:
				case JavaScriptLexerToken.Minus:
				case JavaScriptLexerToken.Bang:
					relatedNode = CreateChildNode(CurrTokenPoint(), CurrTokenString(), 142, relatedNode);
					AdvanceToken();
					SyntaxNode2 operand = null;
					if (!ParseUnaryExpression(ref operand))
						result = false;
					if (operand != null)
						relatedNode.AddChild(operand);
					break;
				default:
					result = ParsePostfixExpression(ref relatedNode);
					break;
			}
			return result;
		}

		protected virtual bool ParsePostfixExpression(ref SyntaxNode2 relatedNode) => ParseMemberChain(ref relatedNode);

		protected virtual bool ParsePrimaryExpression(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			switch ((JavaScriptLexerToken)TokenId())
			{
				// Literals, identifiers, true, false and null all become leaf nodes typed 148
				// carrying the token text.
				case JavaScriptLexerToken.False:
				case JavaScriptLexerToken.Null:
				case JavaScriptLexerToken.True:
				case JavaScriptLexerToken.Integer_Literal:
				case JavaScriptLexerToken.Float_Literal:
				case JavaScriptLexerToken.Double_Literal:
				case JavaScriptLexerToken.Character_Literal:
				case JavaScriptLexerToken.String_Literal:
				case JavaScriptLexerToken.Identifier_Literal:
					relatedNode = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 148);
					AdvanceToken();
					break;
				case JavaScriptLexerToken.Open_parens:
					result = ParseParenExpression(ref relatedNode);
					break;
				case JavaScriptLexerToken.Open_brace:
					result = ParseObjectLiteral(ref relatedNode);
					break;
				case JavaScriptLexerToken.This:
					result = ParseThisExpression(ref relatedNode);
					break;
				case JavaScriptLexerToken.New:
					result = ParseNewExpression(ref relatedNode);
					break;
				case JavaScriptLexerToken.Function:
					result = ParseFunctionExpression(ref relatedNode);
					break;
				case JavaScriptLexerToken.Open_bracket:
					result = ParseArrayLiteral(ref relatedNode);
					break;
				case JavaScriptLexerToken.Typeof:
					result = ParseTypeofExpression(ref relatedNode);
					break;
				// A Div token in operand position starts a regular expression literal.
				case JavaScriptLexerToken.Div:
					result = ParseRegexLiteral(ref relatedNode);
					break;
				default:
					// An unusable token is reported and skipped, with no node produced; this
					// advance keeps the statement loops from spinning on one token.
					result = false;
					ReportSkippedToken();
					AdvanceToken();
					break;
			}
			return result;
		}

		protected virtual bool ParseMemberChain(ref SyntaxNode2 relatedNode)
		{
			bool result = ParsePrimaryExpression(ref relatedNode);
			// Suffixes are only read when the primary produced a node, so a skipped token is never
			// treated as a callee.
			if (relatedNode != null && !ParseMemberSuffixes(ref relatedNode))
				result = false;
			return result;
		}

		protected virtual bool ParseMemberSuffixes(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			// Each suffix wraps the node built so far: 'a.b(c)[0]++' becomes post-increment over
			// index over call over member b over a. The loop ends on the first token that is not
			// '.', '(', '[', '++' or '--'.
			while (!IsEOF())
			{
				switch ((JavaScriptLexerToken)TokenId())
				{
					case JavaScriptLexerToken.Dot:
						if (!ParseDotMember(ref relatedNode))
							result = false;
						break;
					case JavaScriptLexerToken.Open_parens:
						if (!ParseCallArguments(ref relatedNode))
							result = false;
						break;
					case JavaScriptLexerToken.Open_bracket:
						if (!ParseIndexMember(ref relatedNode))
							result = false;
						break;
					case JavaScriptLexerToken.Op_inc:
						if (!ParsePostIncrement(ref relatedNode))
							result = false;
						break;
					case JavaScriptLexerToken.Op_dec:
						if (!ParsePostDecrement(ref relatedNode))
							result = false;
						break;
					default:
						return result;
				}
			}
			return result;
		}

		protected virtual bool ParsePostIncrement(ref SyntaxNode2 relatedNode)
		{
			relatedNode = CreateChildNode(CurrTokenPoint(), CurrTokenString(), 163, relatedNode);
			AdvanceToken();
			return true;
		}

		protected virtual bool ParsePostDecrement(ref SyntaxNode2 relatedNode)
		{
			relatedNode = CreateChildNode(CurrTokenPoint(), CurrTokenString(), 164, relatedNode);
			AdvanceToken();
			return true;
		}

		protected virtual bool ParseDotMember(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			// The dot node starts at the object's start; namePosition is the end of the '.' token,
			// where a Name annotation records the member text, empty when no identifier followed.
			relatedNode = CreateChildNode(CurrTokenPoint(), string.Empty, 154, relatedNode);
			System.Drawing.Point namePosition = CurrTokenEnd();
			AdvanceToken();
			string name;
			if (ReadIdentifierName(out name))
				relatedNode.SetName(name);
			else
				result = false;
			relatedNode.AddAnnotation(new SyntaxProperty(namePosition, NetNodeType.Name.ToString(), relatedNode.Name()));
			relatedNode.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseIndexMember(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			// 'a[i]' wraps a in a node typed 156 with the index elements as child; 'a[]' is
			// accepted with no elements, and commas inside are read as array elements.
			relatedNode = CreateChildNode(CurrTokenPoint(), CurrTokenString(), 156, relatedNode);
			AdvanceToken();
			SyntaxNode2 elements = null;
			result = TokenId() == (int)JavaScriptLexerToken.Close_bracket || ParseArrayElements(ref elements);
			if (elements != null)
				relatedNode.AddChild(elements);
			if (!ExpectToken(JavaScriptLexerToken.Close_bracket))
				result = false;
			relatedNode.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseThisExpression(ref SyntaxNode2 relatedNode)
		{
			relatedNode = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 153);
			AdvanceToken();
			return true;
		}

		protected virtual bool ParseNewExpression(ref SyntaxNode2 relatedNode)
		{
			// 'new Foo(1)' records a Type annotation 'Foo' at its position and adds the argument
			// list. Only one name or type keyword is read here, so in 'new a.B()' the '.B' and
			// '()' are applied afterwards as member suffixes by ParseMemberChain. A '(' right
			// after 'new' is accepted with no type name.
			relatedNode = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 150);
			AdvanceToken();
			string typeName = string.Empty;
			System.Drawing.Point typePosition = CurrTokenPoint();
			bool result = TokenId() == (int)JavaScriptLexerToken.Open_parens || ReadPrimaryType(out typeName) && typeName != string.Empty;
			if (result)
			{
				if (typeName != string.Empty)
					relatedNode.AddAnnotation(new SyntaxProperty(typePosition, NetNodeType.Type.ToString(), typeName));
				if (TokenId() == (int)JavaScriptLexerToken.Open_parens)
				{
					SyntaxNode2 arguments = null;
					result = ParseArgumentList(ref arguments);
					if (arguments != null)
						relatedNode.AddChild(arguments);
				}
			}
			else
				result = false;
			relatedNode.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseObjectLiteral(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			// Keys are parsed as full expressions, so names, strings and numbers all serve as
			// keys; a missing ':' is reported and the value is still parsed from the current
			// token.
			relatedNode = new SyntaxNode(CurrTokenPoint(), string.Empty, 179);
			AdvanceToken();
			while (!IsEOF() && TokenId() != (int)JavaScriptLexerToken.Close_brace)
			{
				// Each property node holds the key expression and then the value expression. An
				// empty "{}" reads no property and goes straight to the closing brace.
				SyntaxNode2 property = new SyntaxNode(CurrTokenPoint(), string.Empty, 13);
				relatedNode.AddChild(property);
				SyntaxNode2 part = null;
				if (!ParseExpression(ref part))
					result = false;
				if (part != null)
					property.AddChild(part);
				if (!ExpectToken(JavaScriptLexerToken.Colon))
					result = false;
				part = null;
				if (!ParseExpression(ref part))
					result = false;
				if (part != null)
					property.AddChild(part);
				property.Range().SetEnd(lastTokenStart);
				// Without a comma after a property the loop stops and '}' is required; a trailing
				// comma, as in '{a:1,}', loops back and stops because the current token is '}'.
				if (TokenId() != (int)JavaScriptLexerToken.Comma)
					break;
				AdvanceToken();
			}
			if (!ExpectToken(JavaScriptLexerToken.Close_brace))
				result = false;
			relatedNode.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseFunctionExpression(ref SyntaxNode2 relatedNode)
		{
			// The node typed 178 is not appended here; ParseFunctionBody pushes it so parameters
			// and body become its children, and the caller receives it by ref.
			relatedNode = new SyntaxNode(CurrTokenPoint(), string.Empty, 178);
			AdvanceToken();
			bool result = ParseFunctionBody(relatedNode);
			relatedNode.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseTypeofExpression(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			relatedNode = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 160);
			AdvanceToken();
			SyntaxNode2 operand = null;
			// 'typeof(x)' consumes the parentheses around the operand, while 'typeof x' parses the
			// operand directly; in the parenthesised form ')' is only checked when the operand
			// parsed.
			if (TokenId() == (int)JavaScriptLexerToken.Open_parens)
			{
				AdvanceToken();
				result = ParseExpression(ref operand) && ExpectToken(JavaScriptLexerToken.Close_parens);
			}
			else
				result = ParseExpression(ref operand);
			if (operand != null)
				relatedNode.AddChild(operand);
			relatedNode.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseRegexLiteral(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			// Tokens are consumed until another Div on the same line; reaching a new line reports
			// and stops. For '/ab+/g' the name becomes the raw text '/ab+/' from the opening to
			// the closing '/', then 'g' is appended because the next token's text is exactly 'g';
			// '/ab/gi' reports, since that token reads 'gi'.
			int line = currentLineIndex;
			relatedNode = new SyntaxNode(CurrTokenPoint(), string.Empty, 180);
			while (!IsEOF())
			{
				AdvanceToken();
				if (line != currentLineIndex)
				{
					ReportSkippedToken();
					result = false;
					break;
				}
				if (TokenId() == (int)JavaScriptLexerToken.Div)
				{
					relatedNode.SetName(RawBuffer.Substring(relatedNode.StartPoint().X, CurrTokenEnd().X - relatedNode.StartPoint().X));
					if (line == currentLineIndex && CurrTokenEnd().X < RawBuffer.Length)
					{
						char flag = RawBuffer[CurrTokenEnd().X];
						if (flag == 'g' || flag == 'i' || flag == 'm')
						{
							AdvanceToken();
							if (CurrTokenString() == flag.ToString())
								relatedNode.SetName(string.Concat(relatedNode.Name(), flag.ToString()));
							else
							{
								ReportSkippedToken();
								result = false;
							}
						}
					}
					// This final advance moves past the closing '/' or past the flag token.
					AdvanceToken();
					break;
				}
			}
			relatedNode.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseCallArguments(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			// 'f(a, b)' wraps f in a node typed 157 whose child is the argument list.
			relatedNode = CreateChildNode(CurrTokenPoint(), CurrTokenString(), 157, relatedNode);
			SyntaxNode2 arguments = null;
			result = ParseArgumentList(ref arguments);
			if (arguments != null)
				relatedNode.AddChild(arguments);
			relatedNode.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseArgument(ref SyntaxNode2 relatedNode)
		{
			relatedNode = new SyntaxNode(CurrTokenPoint(), string.Empty, 28);
			SyntaxNode2 value = null;
			bool result = ParseExpression(ref value);
			// On failure the argument's range ends at the start of the token where parsing stopped
			// instead of at the previous token's end.
			if (!result)
				lastTokenStart = CurrTokenPoint();
			if (value != null)
				relatedNode.AddChild(value);
			relatedNode.Range().SetEnd(lastTokenStart);
			return result;
		}

		protected virtual bool ParseArgumentList(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			relatedNode = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 29);
			if (TokenId() == (int)JavaScriptLexerToken.Open_parens)
			{
				AdvanceToken();
				// 'f()' gives an empty list node typed 29; the loop ends at ')', at EOF, or after
				// any argument not followed by a comma, and ')' is then required.
				while (!IsEOF() && TokenId() != (int)JavaScriptLexerToken.Close_parens)
				{
					SyntaxNode2 argument = null;
					if (!ParseArgument(ref argument))
						result = false;
					if (argument != null)
						relatedNode.AddChild(argument);
					if (TokenId() != (int)JavaScriptLexerToken.Comma)
						break;
					AdvanceToken();
				}
				if (!ExpectToken(JavaScriptLexerToken.Close_parens))
					result = false;
				relatedNode.Range().SetEnd(lastTokenStart);
			}
			else
			{
				ReportUnexpectedToken((int)JavaScriptLexerToken.Open_parens);
				result = false;
			}
			return result;
		}

		protected virtual bool ParseArrayLiteral(ref SyntaxNode2 relatedNode)
		{
			bool result = true;
			relatedNode = new SyntaxNode(CurrTokenPoint(), CurrTokenString(), 151);
			if (TokenId() == (int)JavaScriptLexerToken.Open_bracket)
			{
				AdvanceToken();
				// '[]' produces no elements child; otherwise one node typed 126 holds all
				// elements.
				if (TokenId() != (int)JavaScriptLexerToken.Close_bracket)
				{
					SyntaxNode2 elements = null;
					result = ParseArrayElements(ref elements);
					if (elements != null)
						relatedNode.AddChild(elements);
				}
				if (!ExpectToken(JavaScriptLexerToken.Close_bracket))
					result = false;
			}
			else
			{
				ReportUnexpectedToken((int)JavaScriptLexerToken.Open_bracket);
				result = false;
			}
			relatedNode.Range().SetEnd(lastTokenStart);
			return result;
		}

		#endregion Productions:Expressions
	}
}
