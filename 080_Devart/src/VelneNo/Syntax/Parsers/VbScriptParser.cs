/*
 * Turns VBScript source into a tree of syntax nodes for an editor, pairing a character-level lexer
 * with a recursive-descent parser. InitializeRules fills the keyword table and registers the Read*
 * matcher delegates against start characters; each matcher moves CharIndex over one token and
 * returns a numeric token kind. ParseDocument resets state, loads the first real token through
 * AdvanceToken and walks the statement grammar, pushing each block node on the node stack while
 * its children are parsed and popping it in a finally block. TokenStart is shared by nearly every
 * method as the end point of node ranges and is saved and restored around tentative parses. The
 * remaining members serve editor features: partial reparsing at a point, closing-keyword hints,
 * keyword casing, and fold and indent characters.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

using VelneNo.Common;

namespace VelneNo.Syntax.Parsers
{
	#region VbScriptParser
	/// <summary>
	/// Exposes the parser as a toolbox component with an embedded bitmap. Each Parse method in the
	/// class is virtual or an override, so a derived parser can replace a single grammar rule while
	/// the rest of the recursive descent keeps calling it through the same name.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(VbScriptParser), "Images.VbScriptParser.bmp")]
	internal class VbScriptParser : BaseParser
	{
		#region Constants
		/// <summary>
		/// Lexer state under which InitializeRules registers every matcher; ClassifyCharacter also
		/// special-cases this state when it classifies '.', '(' and ','.
		/// </summary>
		protected const int StartState = 0;
		protected const int TokenState = 2;
		#endregion Constants

		#region Variables

		/// <summary>
		/// Holds the value ScanPosition reported at the start of the latest AdvanceToken call,
		/// before the current token was read. Parse methods use it as the end point of node ranges
		/// and as the location of scope, body and hint properties, so it must be read after the
		/// closing token has been advanced past.
		/// </summary>
		protected Point TokenStart;
		/// <summary>
		/// Copy of TokenStart taken by BeginTentativeParse, so that EndTentativeParse can put
		/// TokenStart back when a speculative parse is rolled back.
		/// </summary>
		protected Point SavedTokenStart;
		/// <summary>
		/// Maps lowercase keyword text to VbScriptLexerToken values; built by BuildKeywordTable and
		/// read by ReadIdentifier and NormalizeKeywordCase, both of which lowercase the text before
		/// the lookup.
		/// </summary>
		protected Hashtable Keywords;

		/// <summary>
		/// Delegates created once in InitializeRules and registered by start character; each reads
		/// a single token starting at CharIndex and returns its kind.
		/// </summary>
		protected LexerDelegate OperatorMatcher;
		protected LexerDelegate WhitespaceMatcher;
		protected LexerDelegate IdentifierMatcher;
		protected LexerDelegate NumberMatcher;
		protected LexerDelegate StringMatcher;
		protected LexerDelegate CommentMatcher;
		#endregion Variables

		#region Init & Dispose

		public VbScriptParser()
		{
			// Adds SyntaxErrors and QuickInfo to the options the base class already holds.
			// ApplyParseFlags assigns the options outright rather than combining them, so calling
			// it later replaces this set.
			this.SetOptions(this.GetOptions() | (SyntaxOptions.SyntaxErrors | SyntaxOptions.QuickInfo));
		}
		#endregion Init & Dispose

		#region Init
		/// <summary>
		/// Populate style list with colour/style pairs
		/// </summary>
		protected override void ApplyDefaultStyles()
		{
			// Each style name is paired with a default colour; SourceCodeStyle gets Color.Empty,
			// so it carries no colour of its own.
			this.AddStyle(CommonResources.NormalStyle, SystemColors.ControlText);
			this.AddStyle(CommonResources.PunctuationStyle, SystemColors.ControlText);
			this.AddStyle(CommonResources.KeywordStyle, Color.Blue);
			this.AddStyle(CommonResources.StringStyle, Color.Silver, FontStyle.Regular, true);
			this.AddStyle(CommonResources.CommentStyle, Color.Gray, FontStyle.Regular, false);
			this.AddStyle(CommonResources.NumberStyle, Color.Gray);
			this.AddStyle(CommonResources.SourceCodeStyle, Color.Empty);
			this.AddStyle(CommonResources.BuiltInStyle, Color.Green, FontStyle.Regular, true);
			this.AddStyle(CommonResources.OperatorStyle, Color.Blue);
			this.AddStyle(CommonResources.ForegroundRole, Color.Red);
		}

		protected virtual void BuildKeywordTable()
		{
			// Keys must be lowercase because every lookup lowercases its text first. Hashtable.Add
			// throws on a duplicate key, so a keyword can appear only once. NormalizeKeywordCase
			// writes back the enum member's name, which makes each member name the display casing
			// for its keyword.
			Keywords = new Hashtable();
			Keywords.Add("empty", VbScriptLexerToken.Empty);
			Keywords.Add("false", VbScriptLexerToken.False);
			Keywords.Add("nothing", VbScriptLexerToken.Nothing);
			Keywords.Add("null", VbScriptLexerToken.Null);
			Keywords.Add("true", VbScriptLexerToken.True);

			Keywords.Add("mod", VbScriptLexerToken.Mod);
			Keywords.Add("is", VbScriptLexerToken.Is);
			Keywords.Add("not", VbScriptLexerToken.Not);
			Keywords.Add("and", VbScriptLexerToken.And);
			Keywords.Add("or", VbScriptLexerToken.Or);
			Keywords.Add("xor", VbScriptLexerToken.Xor);
			Keywords.Add("eqv", VbScriptLexerToken.Eqv);
			Keywords.Add("imp", VbScriptLexerToken.Imp);

			Keywords.Add("cbool", VbScriptLexerToken.CBool);
			Keywords.Add("cbyte", VbScriptLexerToken.CByte);
			Keywords.Add("cchar", VbScriptLexerToken.CChar);
			Keywords.Add("cdate", VbScriptLexerToken.CDate);
			Keywords.Add("cdbl", VbScriptLexerToken.CDbl);
			Keywords.Add("cdec", VbScriptLexerToken.CDec);
			Keywords.Add("cint", VbScriptLexerToken.CInt);
			Keywords.Add("clng", VbScriptLexerToken.CLng);
			Keywords.Add("cobj", VbScriptLexerToken.CObj);
			Keywords.Add("cshort", VbScriptLexerToken.CShort);
			Keywords.Add("csng", VbScriptLexerToken.CSng);
			Keywords.Add("cstr", VbScriptLexerToken.CStr);

			Keywords.Add("function", VbScriptLexerToken.Function);
			Keywords.Add("sub", VbScriptLexerToken.Sub);
			Keywords.Add("dim", VbScriptLexerToken.Dim);
			Keywords.Add("const", VbScriptLexerToken.Const);
			Keywords.Add("redim", VbScriptLexerToken.ReDim);
			Keywords.Add("call", VbScriptLexerToken.Call);
			Keywords.Add("preserve", VbScriptLexerToken.Preserve);
			Keywords.Add("public", VbScriptLexerToken.Public);
			Keywords.Add("private", VbScriptLexerToken.Private);
			Keywords.Add("default", VbScriptLexerToken.Default);
			Keywords.Add("class", VbScriptLexerToken.Class);
			Keywords.Add("property", VbScriptLexerToken.Property);
			Keywords.Add("new", VbScriptLexerToken.New);
			Keywords.Add("do", VbScriptLexerToken.Do);
			Keywords.Add("erase", VbScriptLexerToken.Erase);
			Keywords.Add("execute", VbScriptLexerToken.Execute);
			Keywords.Add("executeglobal", VbScriptLexerToken.ExecuteGlobal);
			Keywords.Add("exit", VbScriptLexerToken.Exit);
			Keywords.Add("for", VbScriptLexerToken.For);
			Keywords.Add("if", VbScriptLexerToken.If);
			Keywords.Add("on", VbScriptLexerToken.On);
			Keywords.Add("option", VbScriptLexerToken.Option);
			Keywords.Add("randomize", VbScriptLexerToken.Randomize);
			Keywords.Add("select", VbScriptLexerToken.Select);
			Keywords.Add("set", VbScriptLexerToken.Set);
			Keywords.Add("stop", VbScriptLexerToken.Stop);
			Keywords.Add("while", VbScriptLexerToken.While);
			Keywords.Add("with", VbScriptLexerToken.With);

			Keywords.Add("then", VbScriptLexerToken.Then);
			Keywords.Add("else", VbScriptLexerToken.Else);
			Keywords.Add("elseif", VbScriptLexerToken.ElseIf);
			Keywords.Add("error", VbScriptLexerToken.Error);
			Keywords.Add("resume", VbScriptLexerToken.Resume);
			Keywords.Add("goto", VbScriptLexerToken.GoTo);
			Keywords.Add("get", VbScriptLexerToken.Get);
			Keywords.Add("let", VbScriptLexerToken.Let);
			Keywords.Add("next", VbScriptLexerToken.Next);
			Keywords.Add("case", VbScriptLexerToken.Case);
			Keywords.Add("wend", VbScriptLexerToken.Wend);
			Keywords.Add("loop", VbScriptLexerToken.Loop);
			Keywords.Add("until", VbScriptLexerToken.Until);
			Keywords.Add("each", VbScriptLexerToken.Each);
			Keywords.Add("in", VbScriptLexerToken.In);
			Keywords.Add("to", VbScriptLexerToken.To);
			Keywords.Add("step", VbScriptLexerToken.Step);
			Keywords.Add("byval", VbScriptLexerToken.ByVal);
			Keywords.Add("byref", VbScriptLexerToken.ByRef);
			Keywords.Add("end", VbScriptLexerToken.End);
		}

		/// <summary>
		/// Setup project language within language manager
		/// </summary>
		protected override void ApplyLanguageName()
		{
			// Registers the language name under which this parser is known to the language
			// manager.
			this.Project().AddItem("vbscript");
		}

		protected override void InitializeRules()
		{
			// The base rules come first; the keyword table must be built before any identifier is
			// lexed, because ReadIdentifier and ReadComment look words up in it.
			base.InitializeRules();

			this.BuildKeywordTable();

			// One delegate is made per reader so the same instance can be registered for several
			// character ranges below.
			WhitespaceMatcher = new LexerDelegate(this.ReadWhitespace);
			OperatorMatcher = new LexerDelegate(this.ReadOperator);
			IdentifierMatcher = new LexerDelegate(this.ReadIdentifier);
			NumberMatcher = new LexerDelegate(this.ReadNumber);
			StringMatcher = new LexerDelegate(this.ReadString);
			CommentMatcher = new LexerDelegate(this.ReadComment);

			this.SetMatcher(StartState, WhitespaceMatcher);
			this.SetMatcher(StartState, '!', '\u00ff', OperatorMatcher);
			this.SetMatcher(StartState, 'a', 'z', IdentifierMatcher);
			this.SetMatcher(StartState, 'A', 'Z', IdentifierMatcher);
			this.SetMatcher(StartState, '_', IdentifierMatcher);
			this.SetMatcher(StartState, '0', '9', NumberMatcher);
			this.SetMatcher(StartState, new char[2] {
				'+',
				'-'
			}, OperatorMatcher);
			this.SetMatcher(StartState, '"', StringMatcher);
			// 'r' and 'R' go to ReadComment rather than ReadIdentifier, because that is the only
			// way to recognise a Rem comment. ReadComment rewinds and delegates to ReadIdentifier
			// when the word isn't "rem", so "Result" or "ReDim" still lex normally.
			this.SetMatcher(StartState, new char[3] {
				'\'',
				'r',
				'R'
			}, CommentMatcher);
		}

		#endregion Init

		#region Lexer methods
		/// <summary>
		/// Treats every token value from 0 through 84 as simple and negatives as not. ClassifyToken
		/// uses it for its first category, SkipUntilEither stops on it, and ParseDottedName and
		/// ParseNameSegment accept a simple token as the member name after a dot.
		/// </summary>
		protected virtual bool IsSimpleToken(int token)
		{
			if (token < 0)
				return false;

			return token <= 84;
		}

		/// <summary>
		/// Maps a token kind to a category number by range. For example, values 0–84 give 2, 85–102
		/// give 5, 104–106 (the kinds ReadNumber and ReadHexNumber return) give 1, 107–108
		/// (ReadString) give 7, 109 gives 0 and 110 (ReadComment) gives 3. Every other value,
		/// including 103 from a trailing underscore and 112 from whitespace, falls to 6.
		/// </summary>
		protected override int ClassifyToken(int token)
		{
			if (this.IsSimpleToken(token))
				return 2;

			if (token >= 85 && token <= 102)
				return 5;

			switch (token)
			{
				case 104:
				case 105:
				case 106:
					return 1;

				case 107:
				case 108:
					return 7;

				case 109:
					return 0;

				case 110:
					return 3;

				default:
					return 6;
			}
		}

		/// <summary>
		/// Returns 112 after the run of whitespace is consumed; IsRecoverableToken rejects 112, so
		/// AdvanceToken never hands whitespace to the parser.
		/// </summary>
		protected virtual int ReadWhitespace()
		{
			this.SkipWhitespace();
			return 112;
		}

		protected virtual int ReadOperator()
		{
			// Whitespace_Literal is the result for any character not listed in the switch, such as
			// '!' or '#'. That character is still consumed, so the lexer always moves forward at
			// least one position.
			VbScriptLexerToken result = VbScriptLexerToken.Whitespace_Literal;
			char c = LineText[CharIndex];
			// CharIndex is advanced before the switch, so PeekChar in the '<' and '>' cases looks
			// at the character after the first one.
			CharIndex++;
			switch (c)
			{
				case '(':
					result = VbScriptLexerToken.Open_parens;
					break;
				case ')':
					result = VbScriptLexerToken.Close_parens;
					break;
				case '.':
					result = VbScriptLexerToken.Dot;
					break;
				case ',':
					result = VbScriptLexerToken.Comma;
					break;
				case ':':
					result = VbScriptLexerToken.Colon;
					break;
				case '+':
					result = VbScriptLexerToken.Plus;
					break;
				case '-':
					result = VbScriptLexerToken.Minus;
					break;
				case '<':
					{
						// Only when the second character completes a two-character operator is
						// CharIndex advanced again. For "<>" and "<=" two characters are consumed;
						// for "<a" only the '<' is consumed, and the token is Op_lt.
						switch (this.PeekChar())
						{
							case '>':
								CharIndex++;
								result = VbScriptLexerToken.Op_ne;
								break;
							case '=':
								CharIndex++;
								result = VbScriptLexerToken.Op_le;
								break;
							default:
								result = VbScriptLexerToken.Op_lt;
								break;
						}
						break;
					}
				case '>':
					{
						char ch = this.PeekChar();
						if (ch == '=')
						{
							CharIndex++;
							result = VbScriptLexerToken.Op_ge;
						}
						else
							result = VbScriptLexerToken.Op_gt;
						break;
					}
				// A lone '=' always lexes as Assign. The parser decides from context whether it is
				// an assignment or a comparison: ParseEqualityExpression treats it as equality.
				case '=':
					result = VbScriptLexerToken.Assign;
					break;
				// '&' lexes as Op_and, which ParseAdditiveExpression groups with '+' and '-'
				// (VBScript string concatenation). The word operator And comes from the keyword
				// table instead.
				case '&':
					result = VbScriptLexerToken.Op_and;
					break;
				case '*':
					result = VbScriptLexerToken.Star;
					break;
				case '/':
					result = VbScriptLexerToken.Div;
					break;
				case '\\':
					result = VbScriptLexerToken.IntDiv;
					break;
				case '^':
					result = VbScriptLexerToken.Exponent;
					break;
			}
			return (int)result;
		}

		protected virtual int ReadIdentifier()
		{
			// A '_' that is the last non-blank character on the line is a line continuation. Only
			// that character is consumed, and the method returns 103, which IsRecoverableToken
			// rejects, so AdvanceToken skips to the first token on the next line. For "x = a + _
			// ", TrimEnd gives length 9 and the underscore sits at index 8. An underscore
			// elsewhere, as in "_tmp", starts an ordinary identifier.
			if (LineText[CharIndex] == '_' && CharIndex == LineText.TrimEnd().Length - 1)
			{
				CharIndex++;
				return 103;
			}

			this.ScanIdentifier();

			// keywords are case insensitive
			object val = Keywords[this.TokenString().ToLower()];
			if (val == null)
				return (int)VbScriptLexerToken.Identifier_Literal;

			return (int)val;
		}

		/// <summary>
		/// Consumes hex digits starting at CharIndex; the caller has already stepped past the "0x"
		/// or "&amp;H" prefix. It returns 104 even when no digit follows, so "&amp;H" alone still
		/// yields a number token two characters long.
		/// </summary>
		protected virtual int ReadHexNumber()
		{
			int last = LineText.Length;
			while (CharIndex < last)
			{
				char ch = LineText[CharIndex];
				if ((ch >= '0' && ch <= '9') ||
					(ch >= 'a' && ch <= 'f') ||
					(ch >= 'A' && ch <= 'F'))
					CharIndex++;
				else
					break;
			}

			return 104;
		}

		/// <summary>
		/// Scans an integer part, then an optional fraction and an optional exponent. The result is
		/// 104 for digits only, 105 once a '.' is seen, and 106 once a complete exponent is read.
		/// Trace "1.5e-3": "1" is scanned; the dot is followed by '5', so both are consumed and the
		/// result becomes 105; 'e' is followed by '-' and then '3', so CharIndex jumps to the '3',
		/// the digits are scanned, and the result becomes 106.
		/// </summary>
		protected virtual int ReadNumber()
		{
			char ch = LineText[CharIndex];
			int last = LineText.Length;

			int result = 104;
			int k;
			// A sign counts as part of a number only when a digit follows it directly; otherwise
			// the character is lexed as a plain operator.
			if ((ch == '+' || ch == '-'))
			{
				k = CharIndex + 1;
				if (k >= last || LineText[k] < '0' || LineText[k] > '9')
					return this.ReadOperator();
			}

			// "0x" or "0X" switches to hex scanning, with CharIndex set just past the 'x'.
			if (ch == '0')
			{
				k = CharIndex + 1;
				if (k < last && (LineText[k] == 'x' || LineText[k] == 'X'))
				{
					CharIndex = k + 1;
					return this.ReadHexNumber();
				}
			}

			// "&H" or "&h" starts a hex literal; a bare '&' is handed to ReadOperator and becomes
			// Op_and.
			if (ch == '&')
			{
				k = CharIndex + 1;
				if (k < last && (LineText[k] == 'h' || LineText[k] == 'H'))
				{
					CharIndex = k + 1;
					return this.ReadHexNumber();
				}

				return this.ReadOperator();
			}

			this.ScanDigits();

			if (CharIndex < last)
			{
				ch = LineText[CharIndex];
				// A '.' after the digits is consumed only when another character follows it on the
				// line. "12." at end of line leaves the dot unread, while "12.x" consumes the dot
				// but not the x; both return 105.
				if (ch == '.')
				{
					if (CharIndex < last - 1)
					{
						ch = LineText[CharIndex + 1];
						if (ch >= '0' && ch <= '9')
						{
							CharIndex++;
							this.ScanDigits();
						}
						else
							CharIndex++;
					}

					result = 105;
				}
			}

			// exponent part
			if (CharIndex < last)
			{
				ch = LineText[CharIndex];
				// The exponent is taken only if a digit follows 'e' and its optional sign. In "1e"
				// or "1e+" nothing past the digits is consumed and the result stays as it was.
				if (ch == 'E' || ch == 'e')
				{
					k = CharIndex + 1;
					if (k < last)
					{
						ch = LineText[k];
						if (ch == '+' || ch == '-')
							k++;
					}

					if (k < last)
					{
						ch = LineText[k];
						if (ch >= '0' && ch <= '9')
						{
							CharIndex = k;
							this.ScanDigits();

							result = 106;
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// The opening quote character is remembered so the same character closes the string. An
		/// unterminated string runs to the end of the line.
		/// </summary>
		protected virtual int ReadString()
		{
			char quote = LineText[CharIndex];
			CharIndex++;
			int last = LineText.Length;
			bool in_backslash = false;
			while (CharIndex < last)
			{
				char ch = LineText[CharIndex];

				// A doubled quote, as in "a""b", is consumed as one embedded quote, and scanning
				// continues. A quote directly preceded by an odd run of backslashes does not end
				// the string, because in_backslash toggles on each backslash.
				if (ch == quote && !in_backslash)
				{
					CharIndex++;
					if (CharIndex >= last || LineText[CharIndex] != quote)
						break;

					CharIndex++;
					continue;
				}

				if (ch == '\\')
					in_backslash = !in_backslash;
				else
					in_backslash = false;

				CharIndex++;
			}
			// The result depends only on which quote opened the string: 108 for any character
			// other than a single quote, 107 for a single quote.
			if (quote != '\'')
				return 108;
			else
				return 107;
		}

		/// <summary>
		/// Handles the two comment forms. A "'" comment, or a word that lowercases to "rem",
		/// consumes the rest of the line by setting CharIndex past its end and returns 110, the
		/// kind IsCommentToken tests for. For any other word the position is reset to the word's
		/// start and ReadIdentifier lexes it again, so "Remark" becomes an identifier.
		/// </summary>
		protected virtual int ReadComment()
		{
			char ch = LineText[CharIndex];
			int last = LineText.Length;
			if (ch == '\'')
			{
				CharIndex = last + 1;
				return 110;
			}
			int start = CharIndex;
			this.ScanIdentifier();
			if (this.TokenString().ToLower() == "rem")
			{
				CharIndex = last + 1;
				return 110;
			}

			CharIndex = start;
			return this.ReadIdentifier();
		}

		/// <summary>
		/// Error recovery: records a syntax error (kept only if none exists yet) and advances one
		/// token at a time until either token, end of input or a simple token is reached. The
		/// return value tells the caller whether the stop was on one of the two wanted tokens.
		/// </summary>
		protected virtual bool SkipUntilEither(int token1, int token2)
		{
			while (!this.IsEof() &&
				this.CurrentToken() != token1 &&
				this.CurrentToken() != token2)
			{
				this.ReportSyntaxError();
				this.AdvanceToken();

				if (this.IsSimpleToken(this.CurrentToken()))
					break;
			}

			return this.CurrentToken() == token1 || this.CurrentToken() == token2;
		}

		/// <summary>
		/// Passes the same token twice so the two-token loop stops on just that one.
		/// </summary>
		protected virtual bool SkipUntilToken(int token) => this.SkipUntilEither(token, token);

		protected bool ExpectToken(int token) => this.ExpectTokenType((VbScriptLexerToken)token);

		/// <summary>
		/// On a match the token is consumed; on a mismatch an "expected" error is recorded and the
		/// position is left unchanged. Callers can therefore test the same token again or carry on
		/// parsing from where the failure happened.
		/// </summary>
		protected bool ExpectTokenType(VbScriptLexerToken token)
		{
			bool result = (this.CurrentToken() == (int)token);
			if (!result)
				this.ReportExpectedToken((int)token);
			if (result)
				this.AdvanceToken();

			return result;
		}

		protected bool ExpectEither(VbScriptLexerToken token1, VbScriptLexerToken token2)
		{
			// Either token satisfies the check, but the error message names only token1.
			bool result = (this.CurrentToken() == (int)token1 || this.CurrentToken() == (int)token2);
			if (!result)
				this.ReportExpectedToken((int)token1);
			if (result)
				this.AdvanceToken();

			return result;
		}

		#endregion Lexer methods

		#region Node Location methods
		protected virtual void AppendNode(SyntaxNode2 node)
		{
			// Appends to whatever node is on top of the node stack. The parent of each new node is
			// therefore set by the most recent Push, which is why block parsers push their node
			// before parsing children and pop it in finally.
			this.NodeStack().Current().AddChild(node);
		}

		protected virtual void AppendProperty(NodeAnnotation property)
		{
			this.NodeStack().Current().AddProperty(property);
		}

		protected virtual void AddDiagnostic(Point location, Point end, string text, string message)
		{
			// Like every error helper here, this records nothing once the error list is non-empty,
			// so each parse reports at most the first error it meets. The error spans from
			// location to end rather than covering just the current token.
			if (this.GetErrors().Count == 0)
			{
				ParseError error = new SyntaxError(location, text, message);
				error.GetSpan().SetEnd(end);
				this.NodeStack().Current().AddError(error);
			}
		}

		protected virtual void ReportExpectedToken(int token)
		{
			if (this.GetErrors().Count == 0)
			{
				// The message is the enum member name followed by ExpectedSuffix, for example
				// "Close_parens" plus the suffix text.
				ParseError error = new SyntaxError(this.TokenPosition(),
						this.TokenString(),
						((VbScriptLexerToken)token).ToString() + " " + CommonResources.ExpectedSuffix);

				// When the missing token belonged at the end of an earlier line, the lexer has
				// already moved to the next line. The error is then moved back to TokenStart with
				// a one-character span, so it marks the line where the token was missing.
				if (TokenStart.Y != this.TokenPosition().Y)
				{
					error.SetStart(TokenStart);
					error.GetSpan().SetEnd(new Point(TokenStart.X + 1, TokenStart.Y));
				}

				this.NodeStack().Current().AddError(error);
			}
		}

		protected virtual void ReportSyntaxError()
		{
			// Checks the error count itself and again through AddErrorMessage; either check keeps
			// later errors out.
			if (this.GetErrors().Count == 0)
				this.AddErrorMessage(CommonResources.SyntaxErrorText);
		}

		protected virtual void AddErrorMessage(string message)
		{
			if (this.GetErrors().Count == 0)
				this.NodeStack().Current().AddError(new SyntaxError(this.TokenPosition(), this.TokenString(), message));
		}

		/// <summary>
		/// Both hooks return true here, so they never lower a status in this class; parse methods
		/// call them so that a derived parser can veto or flag a node.
		/// </summary>
		protected virtual bool IsNodeValid(SyntaxNode2 node) => true;

		protected virtual bool IsNodeComplete(SyntaxNode2 node) => true;

		#endregion Node Location methods

		#region Parser methods
		protected virtual void RegisterDefaultSymbols(ParserSchema schema)
		{
			// Registers the Microsoft.VisualBasic ErrObject type under the name "Err" so that the
			// semantic model built in CreateSemanticModel knows the Err object.
			schema.RegisterTypeInternal("", typeof(ValueConverter), true);
			schema.RegisterTypeInternal("Err", typeof(Microsoft.VisualBasic.ErrObject), true);
		}

		public override void ApplyParseFlags()
		{
			// Assigns the options outright, replacing those the constructor set rather than adding
			// to them.
			this.SetOptions(Literals.DefaultOptions | SyntaxOptions.SyntaxErrors);
		}

		public override string GetCommentPrefix()
		{
			// Matches the single-quote comment form that ReadComment recognises.
			return "'";
		}

		public override void ParseDocument()
		{
			// The order is required: state is reset first; AdvanceToken then loads the first
			// non-blank, non-comment token, because every parse method expects CurrentToken to
			// already hold its lookahead; the base implementation runs last, after the tree is
			// built.
			this.ResetState();
			this.AdvanceToken();
			this.ParseProgram();
			base.ParseDocument();
		}

		/// <summary>
		/// Reparses only the body of one node. It restarts the scanner at the node's ScopeStartKey
		/// location, clears the node's children and parses statements until a block-ending keyword.
		/// It returns false without touching anything when the node has no ScopeStartKey, so
		/// TryParseAtPoint reports that no reparse happened.
		/// </summary>
		protected virtual bool ParseScopeBlock(SyntaxNode2 node, Point location)
		{
			NodeAnnotation start = node.FindProperty(Literals.ScopeStartKey);
			if (start != null)
			{
				this.ResetScanner(start.Location.Y, start.Location.X, 0);
				node.ClearChildren();
				// The node is pushed so that the reparsed statements are appended to it rather
				// than to the root.
				this.NodeStack().Push(node);
				try
				{
					this.AdvanceToken();
					this.CommonKeys();
					// After the body is reparsed, the node's new HeaderEndKey and ScopeEndKey
					// locations are copied onto the parent's properties of the same name, if the
					// parent has them. This keeps the parent's markers in step with the shifted
					// body.
					if (node.Parent != null)
					{
						start = node.FindProperty(Literals.HeaderEndKey);
						NodeAnnotation parentMark;
						if (start != null)
						{
							parentMark = node.Parent.FindProperty(Literals.HeaderEndKey);
							if (parentMark != null)
								parentMark.Location = start.Location;
						}
						start = node.FindProperty(Literals.ScopeEndKey);
						if (start != null)
						{
							parentMark = node.Parent.FindProperty(Literals.ScopeEndKey);
							if (parentMark != null)
								parentMark.Location = start.Location;
						}
					}
				}
				finally
				{
					this.NodeStack().Pop();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Walks up from node to the first ancestor whose type is one of the listed block
		/// statements. It returns that ancestor only if it carries a ClosingHintKey; otherwise it
		/// returns null without looking further up. For a For loop without a hint nested inside an
		/// If that has one, the result is null.
		/// </summary>
		protected virtual SyntaxNode2 FindEnclosingBlock(SyntaxNode2 node)
		{
			for (; node != null; node = node.Parent)
			{
				switch ((NetNodeType)node.NodeType)
				{
					case NetNodeType.IfStatement:
					case NetNodeType.WhileStatement:
					case NetNodeType.DoStatement:
					case NetNodeType.ForStatement:
					case NetNodeType.ForEachStatement:
					case NetNodeType.BlockStatement:
					case NetNodeType.SelectStatement:
					case NetNodeType.WithStatement:
						{
							NodeAnnotation hint = node.FindProperty(Literals.ClosingHintKey);
							if (hint != null)
								return node;

							return null;
						}
				}
			}
			return null;
		}

		public override bool TryGetHintText(Point location, out string description)
		{
			description = string.Empty;

			// Finds the node under the cursor so that the amount of reparsing can be chosen.
			SyntaxNode2 node = this.FindNodeAt(location);
			bool found = true;
			// A node of type 1 triggers a full reparse; any other triggers a reparse from column 0
			// of the cursor's line through TryParseAtPoint.
			if (node.NodeType == 1)
				this.ParseDocument();
			else
				found = this.TryParseAtPoint(new Point(0, location.Y));

			if (found)
			{
				// The tree has been rebuilt, so the node is looked up again instead of reusing the
				// earlier reference.
				node = this.FindNodeAt(location);
				if (node != null)
				{
					node = this.FindEnclosingBlock(node);
					if (node != null)
					{
						NodeAnnotation hint = node.FindProperty(Literals.ClosingHintKey);
						if (hint != null)
						{
							// The hint text is the string stored by the block parsers, for example
							// "\r\nEnd If" or "\r\nWend".
							description = (string)hint.Value;
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Climbs to a node that can be reparsed on its own. Starting from FindContainer of node,
		/// the result is repeatedly replaced by FindContainer of its parent while the result
		/// carries a ConditionKey property, which ParseIfStatement, ParseElseIfClause,
		/// ParseWhileStatement and ParseClosedBlock attach. Climbing stops early if a parent has no
		/// container.
		/// </summary>
		protected virtual SyntaxNode2 FindTopNode(SyntaxNode2 node, Point location)
		{
			SyntaxNode2 result = CompletionResolver.FindContainer(node);
			while (result != null && result.FindProperty(Literals.ConditionKey) != null)
			{
				node = CompletionResolver.FindContainer(result.Parent);
				if (node == null)
					break;

				result = node;
			}
			return result;
		}

		protected override bool IsRecoverableToken(int token)
		{
			// Whitespace (112), comments and the line-continuation underscore (103) are the only
			// kinds rejected, and these are the ones AdvanceToken skips.
			if (token != 112 && !this.IsCommentToken(token))
				return token != 103;

			return false;
		}

		protected override ScannerBase CreateScanner() => new FunctionDescriptorSource();

		protected override CompletionSink CreateTreeBuilder() => new FunctionDescriptorHost();

		/// <summary>
		/// Rewrites each run of characters whose style byte is 3 to the casing of its keyword:
		/// "end" becomes "End" and "executeglobal" becomes "ExecuteGlobal". Every key in the table
		/// has the same letters as its enum name, so each replacement keeps the length and indices
		/// in text, result and styles stay aligned.
		/// </summary>
		protected virtual string NormalizeKeywordCase(string text, short[] styles)
		{
			string result = text;
			for (int i = 0, len = text.Length; i < len; i++)
			{
				if ((byte)styles[i] == 3)
				{
					int j = i;
					// Extends j to the last consecutive character with the same style, so the
					// whole word is looked up at once rather than character by character.
					while (j < len - 1 && (byte)styles[j + 1] == 3)
						j++;

					string word = text.Substring(i, j - i + 1);
					object keyword = Keywords[word.ToLower()];
					// Words not in the table, and words already in the right casing, are left as
					// they are.
					if (keyword != null && keyword.ToString() != word)
						result = result.Remove(i, j - i + 1).Insert(i, keyword.ToString());

					// Skips past the word just handled; the loop's own increment then moves to the
					// character after it.
					i = j;
				}
			}
			return result;
		}

		public override bool TryParseAtPoint(Point location)
		{
			bool result = false;
			// Locates the node at the point and then climbs to one that can be reparsed alone. A
			// node without a parent is the root, which can only be rebuilt by reparsing the whole
			// document.
			SyntaxNode2 node = this.NodeStack().FindNode(location, NodeSearchMode);
			if (node != null)
			{
				node = this.FindTopNode(node, location);
				if (node != null)
				{
					if (node.Parent == null)
					{
						this.ParseDocument();
						result = true;
					}
					else
						result = this.ParseScopeBlock(node, location);
				}
			}
			return result;
		}

		public override string FormatTokenText(int line, string text, short[] styles) => this.NormalizeKeywordCase(text, styles);
		#endregion Parser methods

		#region Parenthesis match methods
		public override TokenCategory ClassifyCharacter(TokenInfo info)
		{
			// In the start state, '.' is classed as an operator and '(' and ',' as delimiters;
			// every other character, or any other state, is left to the base class.
			if ((int)info.State == 0)
				switch (info.Character)
				{
					case '.':
						return TokenCategory.Operator;

					case '(':
					case ',':
						return TokenCategory.Delimiter;
				}

			return base.ClassifyCharacter(info);
		}

		public override SyntaxNode2 GetNodeAtPoint(Point location, out Point nodeLocation)
		{
			nodeLocation = Point.Empty;
			// When the node has a container, the node's parent is returned and nodeLocation is set
			// to the node's own location. Otherwise, when the node has an enclosing type, the node
			// itself is returned, positioned at its HeaderEndKey if present. If neither applies,
			// the result is null and nodeLocation stays Point.Empty.
			SyntaxNode2 node = this.NodeStack().FindNode(location, NodeSearchMode);
			SyntaxNode2 found = (node != null ? CompletionResolver.FindContainer(node) : null);
			if (found != null)
			{
				nodeLocation = node.Location;
				return node.Parent;
			}

			found = (node != null ? CompletionResolver.FindEnclosingType(node) : null);
			if (found != null)
			{
				NodeAnnotation header = node.FindProperty(Literals.HeaderEndKey);
				nodeLocation = (header != null) ? header.Location : node.Location;
				return node;
			}
			return null;
		}

		public override bool CanCollapseNode(SyntaxNode2 node)
		{
			// Only nodes that CompletionResolver reports as type nodes can be collapsed; null
			// never can.
			if (node != null)
				return CompletionResolver.IsTypeNode(node);

			return false;
		}
		#endregion Parenthesis match methods

		public override ILanguageOptions CreateSemanticModel()
		{
			// The visitor receives the parser's case sensitivity (always false here) and the node
			// stack holding the parsed tree; the default symbols are then registered on it.
			ParserSchema result = new VbScriptNodeVisitor(this.IsCaseSensitive(), this.NodeStack());
			this.RegisterDefaultSymbols(result);
			return result;
		}

		#region Brackets management

		public override void SetIndentIncreaseTokens()
		{
			// Fold and indent characters all come from Literals. Each Is...Missing method below
			// returns true when the configured characters no longer match those defaults.
			this.SetIndentIncreaseChars(Literals.IndentIncreaseChars.ToCharArray());
		}

		public override void SetIndentDecreaseTokens()
		{
			this.SetIndentDecreaseChars(Literals.IndentDecreaseChars.ToCharArray());
		}

		public override void SetFoldStartTokens()
		{
			this.SetFoldStartChars(Literals.FoldStartChars.ToCharArray());
		}

		public override void SetFoldEndTokens()
		{
			this.SetFoldEndChars(Literals.FoldEndChars.ToCharArray());
		}

		public override bool IsIndentIncreaseMissing()
		{
			return !this.CharsEqual(this.GetIndentIncreaseChars(), Literals.IndentIncreaseChars.ToCharArray());
		}

		public override bool IsIndentDecreaseMissing()
		{
			return !this.CharsEqual(this.GetIndentDecreaseChars(), Literals.IndentDecreaseChars.ToCharArray());
		}

		public override bool IsFoldEndMissing()
		{
			return !this.CharsEqual(this.GetFoldEndChars(), Literals.FoldEndChars.ToCharArray());
		}

		public override bool IsFoldStartMissing()
		{
			return !this.CharsEqual(this.GetFoldStartChars(), Literals.FoldStartChars.ToCharArray());
		}

		public override bool IsCaseSensitive()
		{
			// Always false, consistent with the lowercased keyword lookups in ReadIdentifier and
			// NormalizeKeywordCase.
			return false;
		}
		#endregion Brackets management

		#region Parser::skipToken methods
		protected virtual bool ExpectCode(int token)
		{
			return this.ExpectToken(token);
		}

		protected virtual bool IsCommentToken(int token)
		{
			return token == 110;
		}

		/// <summary>
		/// Consumes consecutive comment tokens using NextToken directly. It always returns true.
		/// </summary>
		protected virtual bool SkipComments()
		{
			while (this.IsCommentToken(this.CurrentToken()))
				this.NextToken();

			return true;
		}

		/// <summary>
		/// Search non-empty token.
		/// </summary>
		protected virtual int AdvanceToken()
		{
			// TokenStart is captured before reading, so it marks the point between the previous
			// token and the one being read.
			TokenStart = this.ScanPosition();
			int token = this.NextToken();
			// Keeps reading until a token the parser cares about appears or input ends. For "x '
			// note" followed by "y" on the next line, the whitespace and the comment are skipped
			// and the token for y is returned. At end of input the last token read is returned,
			// even if it was one that is normally skipped.
			while (!this.IsEof() && !this.IsRecoverableToken(token))
			{
				if (this.IsCommentToken(this.CurrentToken()))
				{
					this.SkipComments();
					token = this.CurrentToken();
				}
				else
					token = this.NextToken();
			}

			return token;
		}
		#endregion Parser::skipToken methods

		#region Parser::Block initialization statements
		/// <summary>
		/// Marks the root node, parses every top-level statement, ends the root's range at the
		/// final scan position, and then closes any scopes still open. The result is false if
		/// either step failed.
		/// </summary>
		protected virtual bool ParseProgram()
		{
			bool status = true;
			SyntaxNode2 root = this.NodeStack().Root();
			root.NodeType = 1;
			root.Location = Point.Empty;
			status = this.ParseSourceBlock();
			this.NodeStack().Root().Range.SetEnd(this.ScanPosition());
			if (!this.CloseRemainingScopes())
				status = false;

			return status;
		}

		/// <summary>
		/// Every Push in this class is paired with a Pop in finally, so the stack is normally back
		/// at the root here. Any node still above the root receives an unclosed-block diagnostic
		/// (kept only if no earlier error exists), has its range ended at TokenStart and is popped.
		/// </summary>
		protected virtual bool CloseRemainingScopes()
		{
			bool status = true;
			SyntaxNode2 node = this.NodeStack().Current();
			while (!object.ReferenceEquals(node, this.NodeStack().Root()))
			{
				this.AddDiagnostic(node.Location, new Point(node.Location.X + 1, node.Location.Y), node.Text, CommonResources.UnclosedBlockText);
				node.Range.SetEnd(TokenStart);
				this.NodeStack().Pop();
				node = this.NodeStack().Current();
				status = false;
			}
			return status;
		}

		protected virtual bool ParseSourceBlock()
		{
			SyntaxNode2 node = this.NodeStack().Current();
			// Sets the current node's type and records where the source begins. That ScopeStartKey
			// property is what ParseScopeBlock and TryParseAtPoint look for when reparsing.
			node.NodeType = 8;
			node.AddProperty(new SyntaxProperty(this.TokenPosition(), Literals.ScopeStartKey, null));
			return this.ParseDeclarations();
		}

		/// <summary>
		/// Check for statement modifier identifiers (Public/Private/Default)
		/// </summary>
		protected virtual bool IsModifierToken(int token)
		{
			switch ((VbScriptLexerToken)token)
			{
				case VbScriptLexerToken.Public:
				case VbScriptLexerToken.Private:
				case VbScriptLexerToken.Default:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Collects consecutive Public, Private and Default tokens as Modifier properties, creating
		/// the collection only when the first one is found. Declaration parsers use the first
		/// modifier's location as their own start, so "Public Sub F" starts at Public.
		/// </summary>
		protected virtual bool ParseModifiers(ref NodeCollection modifiers)
		{
			bool found = false;
			while (this.IsModifierToken(this.CurrentToken()))
			{
				found = true;
				if (modifiers == null)
					modifiers = new NodeCollectionImpl();
				modifiers.Add(new SyntaxProperty(this.TokenPosition(),
						NetNodeType.Modifier.ToString(),
						this.TokenString()));

				this.AdvanceToken();
			}

			return found;
		}

		/// <summary>
		/// Parse all statements while EOF is reached.
		/// </summary>
		protected virtual bool ParseDeclarations()
		{
			bool status = true;

			// Each pass handles one top-level construct.
			while (!this.IsEof())
			{
				bool variable_definition = false;
				switch ((VbScriptLexerToken)this.CurrentToken())
				{
					case VbScriptLexerToken.Public:
					case VbScriptLexerToken.Private:
						{
							// A Public or Private line is first tried as a variable list, as in
							// "Public x, y". For "Public Sub F" that attempt fails because Sub is
							// not an identifier; EndTentativeParse(true) then rolls back, and
							// Public is read again below as a modifier of the Sub.
							this.BeginTentativeParse();
							try
							{
								variable_definition = this.ParseDeclarationList(null, this.TokenPosition(), 13);
							}
							finally
							{
								this.EndTentativeParse(!variable_definition);
							}
							break;
						}
				}
				if (!variable_definition)
				{
					NodeCollection modifiers = null;
					this.ParseModifiers(ref modifiers);
					switch ((VbScriptLexerToken)this.CurrentToken())
					{
						case VbScriptLexerToken.Class:
							if (!this.ParseClassDeclaration(modifiers))
								status = false;

							break;
						case VbScriptLexerToken.Function:
						case VbScriptLexerToken.Sub:
							if (!this.ParseProcedureDeclaration(modifiers))
								status = false;

							break;
						case VbScriptLexerToken.Dim:
						case VbScriptLexerToken.Const:
						case VbScriptLexerToken.ReDim:
							if (!this.ParseDeclarationList(modifiers, this.TokenPosition(), 13))
								status = false;

							break;
						// Any other leading token hands the rest of the input to
						// ParseRemainingStatements, which runs to end of input itself, so the
						// outer loop ends after it. Class, Function and Sub met there are still
						// parsed, through DispatchStatement.
						default:
							if (!this.ParseRemainingStatements())
								status = false;

							break;
					}
				}
			}

			return status;
		}

		/// <summary>
		/// Parse class body up to End Class
		/// </summary>
		protected virtual bool ParseEndBlock()
		{
			bool status = true;
			SyntaxNode2 node = this.NodeStack().Current();
			node.Flags |= (NodeFlags.Statement | NodeFlags.Scope);

			// The class body is parsed until End and must close with Class; the ScopeEndKey added
			// next marks where the body stopped.
			if (!this.ParseTerminatedBlock((int)VbScriptLexerToken.End, (int)VbScriptLexerToken.Class))
				status = false;

			node.AddProperty(new SyntaxProperty(TokenStart, Literals.ScopeEndKey, null));
			node.Range.SetEnd(TokenStart);

			return status;
		}
		#endregion Parser::Block initialization statements

		#region Parser: parse declaration (definition) statements
		protected virtual bool ParseClassDeclaration(NodeCollection modifiers)
		{
			bool status = true;
			// The class node starts at the first modifier when there is one, otherwise at the
			// Class keyword.
			Point start_loc = ((modifiers != null && modifiers.Count > 0) ?
					modifiers.GetAt(0).Location : this.TokenPosition());

			SyntaxNode2 definition = new SyntaxNode(start_loc, this.TokenString(), 8);

			if (modifiers != null)
				definition.AddProperties(modifiers);

			this.AdvanceToken();

			Point name_loc = this.TokenPosition();
			string decl_name;
			// Without a valid name the class node is never appended and its body is not parsed.
			// The expected-identifier error has already been recorded by ExpectTokenType.
			if (this.ParseIdentifier(out decl_name))
			{
				definition.Text = decl_name;
				definition.AddProperty(new SyntaxProperty(name_loc, NetNodeType.Name.ToString(), decl_name));
				definition.Flags |= NodeFlags.Declaration;

				this.AppendNode(definition);

				if (!this.IsNodeValid(definition))
					status = false;

				// Records where the body begins (just after the name) before the class node is
				// pushed to receive its members.
				definition.AddProperty(new SyntaxProperty(TokenStart, Literals.BodyStartKey, null));

				this.NodeStack().Push(definition);
				try
				{
					definition.Flags |= (NodeFlags.Statement | NodeFlags.Scope);
					if (!this.ParseEndBlock())
						status = false;
				}
				finally
				{
					this.NodeStack().Pop();
				}
			}

			if (!this.IsNodeComplete(definition))
				status = false;

			return status;
		}

		protected virtual bool ParseProcedureDeclaration(NodeCollection modifiers)
		{
			Point location = this.TokenPosition();
			// The keyword is noted before it is consumed, because it decides whether the body must
			// end with End Function or End Sub.
			bool is_function = (this.CurrentToken() == (int)VbScriptLexerToken.Function);
			this.AdvanceToken();

			SyntaxNode2 definition = new SyntaxNode((modifiers != null && modifiers.Count > 0) ?
					modifiers.GetAt(0).Location : location, string.Empty, 17, NodeFlags.Declaration);

			string name;
			// Without a name the node is discarded and false is returned; a named node is appended
			// before its body is parsed, so its parameters and statements nest under it.
			if (this.ParseIdentifier(out name))
			{
				definition.Text = name;
				this.AppendNode(definition);
				return this.ParseProcedureBody(definition, is_function);
			}

			return false;
		}

		protected virtual bool ParseProcedureBody(SyntaxNode2 definition, bool isFunction)
		{
			bool ret = true;

			if (!this.IsNodeValid(definition))
				ret = false;

			// Pushed so that the parameter list node and the body block become children of the
			// procedure.
			this.NodeStack().Push(definition);
			try
			{
				// The parameter list is optional: ParseDelimitedList does nothing unless the
				// current token is '('.
				if (!this.ParseParameterList())
					ret = false;

				definition.AddProperty(new SyntaxProperty(TokenStart, Literals.BodyStartKey, null));

				if (!this.ParseEndKeyword(isFunction ?
						(int)VbScriptLexerToken.Function :
						(int)VbScriptLexerToken.Sub))
					ret = false;
			}
			finally
			{
				this.NodeStack().Pop();
			}

			// The range ends after the closing keywords have been consumed by ParseEndKeyword.
			definition.Range.SetEnd(TokenStart);

			if (!this.IsNodeComplete(definition))
				ret = false;

			return ret;
		}

		protected virtual bool ParsePropertyBody(SyntaxNode2 definition)
		{
			bool ret = true;

			if (!this.IsNodeValid(definition))
				ret = false;

			this.NodeStack().Push(definition);
			try
			{
				// A property without parentheses goes straight to its body; with them, the
				// parameter list is parsed first.
				if (this.CurrentToken() == (int)VbScriptLexerToken.Open_parens && !this.ParseParameterList())
					ret = false;

				definition.AddProperty(new SyntaxProperty(TokenStart, Literals.BodyStartKey, null));

				if (!this.ParseEndProperty())
					ret = false;
			}
			finally
			{
				this.NodeStack().Pop();
			}

			definition.Range.SetEnd(TokenStart);

			if (!this.IsNodeComplete(definition))
				ret = false;

			return ret;
		}

		protected virtual bool ParseParameterList() => this.ParseDelimitedList((int)VbScriptLexerToken.Open_parens, (int)VbScriptLexerToken.Close_parens);

		/// <summary>
		/// Builds a list node holding one parameter per comma-separated entry between openToken and
		/// closeToken. For "(a, ByRef b)" two parameter nodes are added; for "()" the loop never
		/// runs. Nothing is created when the current token isn't openToken.
		/// </summary>
		protected virtual bool ParseDelimitedList(int openToken, int closeToken)
		{
			bool ret = true;
			if (this.CurrentToken() == openToken)
			{
				SyntaxNode2 list = new SyntaxNode(this.TokenPosition(), string.Empty, 27);
				this.AppendNode(list);
				this.NodeStack().Push(list);
				try
				{
					this.AdvanceToken();
					while (!this.IsEof() && this.CurrentToken() != closeToken)
					{
						if (!this.ParseParameter())
							ret = false;

						// The loop stops at the first entry not followed by a comma; the close
						// token is then required outside the loop.
						if (this.CurrentToken() != (int)VbScriptLexerToken.Comma)
							break;

						this.AdvanceToken();
					}
				}
				finally
				{
					this.NodeStack().Pop();
				}

				// The close token is checked only after the list node has been popped, so an
				// expected-token error is attached to the enclosing node.
				if (!this.ExpectToken(closeToken))
					ret = false;

				list.Range.SetEnd(TokenStart);
			}
			return ret;
		}

		protected virtual bool IsParameterModifier(int token)
		{
			switch ((VbScriptLexerToken)token)
			{
				case VbScriptLexerToken.ByVal:
				case VbScriptLexerToken.ByRef:
					return true;
			}

			return false;
		}

		protected virtual bool ParseParameter()
		{
			bool ret = true;
			SyntaxNode2 parameter = new SyntaxNode(this.TokenPosition(), string.Empty, 26, NodeFlags.Declaration);
			// Any number of ByVal or ByRef keywords may precede the name; each is stored as a
			// ParameterModifier property.
			while (this.IsParameterModifier(this.CurrentToken()))
			{
				parameter.AddProperty(new SyntaxProperty(this.TokenPosition(), NetNodeType.ParameterModifier.ToString(), this.TokenString()));
				this.AdvanceToken();
			}

			string name;
			// The name may be dotted and may carry parenthesized suffixes. A parameter whose name
			// fails to parse is not appended.
			if (this.ParseNameWithSuffixes(out name))
			{
				parameter.Text = name;
				this.AppendNode(parameter);
			}
			else
				ret = false;

			parameter.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseEndKeyword(int closeToken)
		{
			bool ret = true;
			SyntaxNode2 node = this.NodeStack().Current();
			node.Flags |= (NodeFlags.Statement | NodeFlags.Scope);
			// Parses statements until End and then requires closeToken, for example Function or
			// Sub, after it.
			if (!this.ParseTerminatedBlock((int)VbScriptLexerToken.End, closeToken))
				ret = false;

			node.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseEndProperty()
		{
			bool ret = true;
			SyntaxNode2 node = this.NodeStack().Current();
			node.Flags |= (NodeFlags.Statement | NodeFlags.Scope);
			if (!this.ParseTerminatedBlock((int)VbScriptLexerToken.End, (int)VbScriptLexerToken.Property))
				ret = false;

			node.Range.SetEnd(TokenStart);
			return ret;
		}

		/// <summary>
		/// Reads names like "a.b.c" into one string. A segment after a dot may be a simple token as
		/// well as an identifier, so member names that lex as keywords are accepted. On failure of
		/// the first identifier the name comes back empty.
		/// </summary>
		protected virtual bool ParseDottedName(out string name)
		{
			name = this.TokenString();
			bool result = this.ParseIdentifier(out name);
			if (result)
			{
				while (this.CurrentToken() == (int)VbScriptLexerToken.Dot)
				{
					name = name + this.TokenString();
					this.AdvanceToken();
					string part = this.TokenString();
					// The segment text is captured before the token is consumed, because
					// TokenString describes the current token.
					if (this.IsSimpleToken(this.CurrentToken()))
					{
						this.AdvanceToken();
						name = name + part;
					}
					else if (this.ParseIdentifier(out part))
						name = name + part;
					else
						result = false;
				}
				return result;
			}

			name = string.Empty;
			return false;
		}

		/// <summary>
		/// Combines a dotted name with any parenthesized suffixes. Both parts are always attempted,
		/// so a bad name still lets the suffixes be consumed.
		/// </summary>
		protected virtual bool ParseNameWithSuffixes(out string name)
		{
			bool result = true;
			name = string.Empty;
			if (!this.ParseDottedName(out name))
				result = false;

			string suffix;
			if (this.ParseArgumentSuffixes(out suffix))
				name = name + suffix;
			else
				result = false;

			return result;
		}

		protected virtual bool ParseArgumentSuffixes(out string text)
		{
			bool result = true;
			text = string.Empty;
			// Each '(' starts another suffix, so "a(1)(2)" reads two lists. The result reflects
			// the list parsed last.
			while (this.CurrentToken() == (int)VbScriptLexerToken.Open_parens)
			{
				string part;
				result = this.ParseArgumentList(out part);
				if (result)
					text = text + part;
			}
			return result;
		}

		/// <summary>
		/// Accepts only arguments that parse to a single node of type 148, the leaf ParseOperand
		/// makes for a literal or identifier. So "a(10)" and "a(n, m)" pass, while an argument
		/// containing an operator fails the whole list.
		/// </summary>
		protected virtual bool ParseArgumentList(out string text)
		{
			bool result = true;
			text = this.TokenString();
			if (this.ExpectTokenType(VbScriptLexerToken.Open_parens))
			{
				do
				{
					text = text + this.TokenString();
					if (this.CurrentToken() == (int)VbScriptLexerToken.Close_parens)
						break;

					// A comma is consumed on its own, so empty positions such as "a(, 2)" are
					// tolerated.
					if (this.CurrentToken() == (int)VbScriptLexerToken.Comma)
						this.AdvanceToken();
					else
					{
						SyntaxNode2 expr = null;
						if (this.ParseExpression(ref expr) && expr != null && expr.NodeType == 148)
							text = text + expr.Text;
						else
						{
							result = false;
							break;
						}
					}
				} while (!this.IsEof() && this.CurrentToken() != (int)VbScriptLexerToken.Close_parens);

				if (this.CurrentToken() == (int)VbScriptLexerToken.Close_parens)
					text = text + this.TokenString();

				result = this.ExpectTokenType(VbScriptLexerToken.Close_parens);
			}
			return result;
		}

		/// <summary>
		/// True only for a plain identifier; keywords lex to their own kinds and fail this check.
		/// </summary>
		protected bool IsUnknownToken(int token) => token == (int)VbScriptLexerToken.Identifier_Literal;

		protected virtual bool ParseDeclarationList(NodeCollection modifiers, Point location, int nodeType)
		{
			bool status = true;
			// The leading Dim, Const, ReDim, Public or Private is consumed first, and an optional
			// Preserve after it is skipped.
			this.AdvanceToken();
			if (this.CurrentToken() == (int)VbScriptLexerToken.Preserve)
				this.AdvanceToken();

			while (!this.IsEof())
			{
				// A list must start with an identifier. Anything else records an error, consumes
				// one token so the caller's loop can progress, and ends the list.
				if (!this.IsUnknownToken(this.CurrentToken()))
				{
					this.ReportSyntaxError();
					this.AdvanceToken();
					status = false;
					break;
				}

				string name = string.Empty;
				if (this.ParseNameWithSuffixes(out name))
				{
					NodeList others = null;
					// Names separated by plain commas become sibling nodes of the first
					// declarator. For "Dim a, b, c" one node a is created with b and c as
					// children.
					while (this.CurrentToken() == (int)VbScriptLexerToken.Comma)
					{
						this.AdvanceToken();
						Point other_loc = this.TokenPosition();
						string other_name;
						if (this.ParseNameWithSuffixes(out other_name))
						{
							if (others == null)
								others = new SimpleNodeList();
							others.Add(new SyntaxNode(other_loc, other_name, nodeType, NodeFlags.Statement | NodeFlags.Declaration));
						}
					}

					if (!this.ParseDeclarator(modifiers, location, name, others, nodeType))
					{
						this.ReportSyntaxError();
						status = false;
					}
				}
				else
				{
					this.ReportSyntaxError();
					status = false;
				}

				// The outer loop continues only when a comma follows an initializer. For "Const a
				// = 1, b = 2", a is declared with its value and then b is declared in a second
				// pass.
				if (this.CurrentToken() != (int)VbScriptLexerToken.Comma)
					break;

				this.AdvanceToken();
			}

			return status;
		}

		protected virtual bool ParseDeclarator(NodeCollection modifiers, Point location, string name, NodeList others, int nodeType)
		{
			bool status = true;
			// A declaration starts at its first modifier when one exists, otherwise at the
			// location passed in.
			location = (modifiers != null && modifiers.Count > 0) ? modifiers.GetAt(0).Location : location;
			// nodeType comes from the caller: 13 at top level, 15 for Dim, Public or Private
			// nested inside a block, and 14 for Const nested inside a block.
			SyntaxNode2 declaration = new SyntaxNode(location, name, nodeType, NodeFlags.Statement | NodeFlags.Declaration);
			if (others != null)
				declaration.AddNodes(others);
			if (modifiers != null)
				declaration.AddProperties(modifiers);

			this.AppendNode(declaration);

			if (!this.IsNodeValid(declaration))
				status = false;

			// An initializer is optional and introduced only by '='.
			if (this.CurrentToken() == (int)VbScriptLexerToken.Assign)
			{
				this.AdvanceToken();
				if (!this.ParseInitializer())
					status = false;
			}

			if (!this.IsNodeComplete(declaration))
				status = false;

			declaration.Range.SetEnd(TokenStart);
			return status;
		}

		/// <summary>
		/// Appends the parsed expression to whatever node is on top of the stack. Inside
		/// ParseSetStatement that is the Set node; the status comes from ParseExpression.
		/// </summary>
		protected virtual bool ParseInitializer()
		{
			bool status = true;
			SyntaxNode2 expr = null;
			status = this.ParseExpression(ref expr);
			if (expr != null)
				this.AppendNode(expr);

			return status;
		}
		#endregion Parser: parse declaration (definition) statements

		#region Parser: parse statements
		/// <summary>
		/// Parses statements until the single given token. The found flag is local and discarded.
		/// </summary>
		protected virtual bool ExpectSingleToken(int token)
		{
			bool found = false;
			return this.ParseUntilAnyToken(new int[] { token }, ref found);
		}

		/// <summary>
		/// Parses statements until any keyword that can end a block, then consumes that keyword.
		/// ParseScopeBlock relies on this, since it does not know which block type it is reparsing.
		/// </summary>
		protected virtual bool CommonKeys()
		{
			bool found = false;
			bool result = this.ParseUntilAnyToken(new int[] {
				(int)VbScriptLexerToken.End,
				(int)VbScriptLexerToken.Else,
				(int)VbScriptLexerToken.ElseIf,
				(int)VbScriptLexerToken.Case,
				(int)VbScriptLexerToken.Next,
				(int)VbScriptLexerToken.Loop
			}, ref found);
			this.AdvanceToken();
			return result;
		}

		/// <summary>
		/// Parses statements until the current token is one of tokens. ScopeStartKey and
		/// ScopeEndKey properties are added to the node on top of the stack, so the owning block
		/// records where its body starts and stops.
		/// </summary>
		protected virtual bool ParseUntilAnyToken(int[] tokens, ref bool found)
		{
			bool status = true;
			found = false;
			this.AppendProperty(new SyntaxProperty(TokenStart, Literals.ScopeStartKey, null));
			while (!this.IsEof() && Array.IndexOf(tokens, this.CurrentToken()) < 0)
			{
				// End (when not in tokens) and keywords that begin a declaration abort the body.
				// For example, a While body that meets "End Sub" before Wend stops there with a
				// syntax error instead of swallowing the rest of the procedure.
				if (this.IsDeclarationStart(this.CurrentToken()))
				{
					status = false;
					this.ReportSyntaxError();
					break;
				}

				if (!this.ParseDeclarationOrStatement(true))
					status = false;

				if (!this.SkipStatementSeparator())
					status = false;
			}

			// Reaching end of input without one of the tokens makes the result false.
			if (Array.IndexOf(tokens, this.CurrentToken()) < 0)
			{
				found = false;
				status = false;
			}

			this.AppendProperty(new SyntaxProperty(this.ScanPosition(), Literals.ScopeEndKey, null));
			return status;
		}

		protected virtual bool ParseRemainingStatements()
		{
			bool status = true;
			while (!this.IsEof())
				if (!this.ParseDeclarationOrStatement(false))
					status = false;

			return status;
		}

		/// <summary>
		/// Consumes one ':' if present. It always returns true, so the status checks around its
		/// calls never fail in this class.
		/// </summary>
		protected virtual bool SkipStatementSeparator()
		{
			if (this.CurrentToken() == (int)VbScriptLexerToken.Colon)
				this.AdvanceToken();

			return true;
		}

		/// <summary>
		/// Reports whether the statement has ended: true when a ':' was consumed, or when the
		/// lexer's line differs from line. For "If x Then" followed by a line break this is true;
		/// for "If x Then y = 1" it is false because y is on the same line.
		/// </summary>
		protected virtual bool ConsumeSeparatorOrLineChange(int line)
		{
			if (this.CurrentToken() == (int)VbScriptLexerToken.Colon)
			{
				this.AdvanceToken();
				return true;
			}

			return LineIndex != line;
		}

		protected bool ExpectIdentifier() => this.ExpectTokenType(VbScriptLexerToken.Identifier_Literal);

		/// <summary>
		/// The text is captured before ExpectIdentifier consumes the token. On failure ident still
		/// holds that token's text, for instance a keyword, while the result is false.
		/// </summary>
		protected virtual bool ParseIdentifier(out string ident)
		{
			ident = this.TokenString();
			return this.ExpectIdentifier();
		}

		protected virtual bool ParseSimpleName(out string ident) => this.ParseIdentifier(out ident);

		protected virtual bool ExpectClosingToken(int close_block_token)
		{
			// 113 means no second keyword is expected after the terminator, as with For ... Next.
			// In that case nothing is consumed here and the caller advances past the terminator
			// itself.
			if (close_block_token != 113)
			{
				this.AdvanceToken();
				return this.ExpectToken(close_block_token);
			}

			return true;
		}

		protected virtual bool ParseTerminatedBlock(int token0, int close_block_token)
		{
			bool result = false;
			// A body block node is created at TokenStart and pushed, so every statement of the
			// body nests under it instead of under the owning declaration.
			SyntaxNode2 body_block = new SyntaxNode(TokenStart, string.Empty, 102);
			this.AppendNode(body_block);
			this.NodeStack().Push(body_block);
			try
			{
				result = this.ExpectSingleToken(token0);
				// Stopping on a top-level keyword, for example a Function met before End Sub,
				// counts as a missing terminator just like a wrong closing word. A ClosingHintKey
				// such as "\r\nEnd Sub" is then stored for TryGetHintText, except when closing is
				// 113.
				if (this.IsTopLevelKeyword(this.CurrentToken()) ||
					!this.ExpectClosingToken(close_block_token))
				{
					if (close_block_token != 113)
						body_block.AddProperty(new SyntaxProperty(TokenStart, Literals.ClosingHintKey,
								"\r\n" + VbScriptLexerToken.End.ToString() + " " + ((VbScriptLexerToken)close_block_token).ToString()));

					result = false;
				}
			}
			finally
			{
				this.NodeStack().Pop();
			}
			body_block.Range.SetEnd(TokenStart);

			// After the pop, the header, scope-end and hint properties of the body are added to
			// the node now on top of the stack (the owning declaration), where ParseScopeBlock and
			// TryGetHintText look for them.
			NodeAnnotation mark = body_block.FindProperty(Literals.HeaderEndKey);
			if (mark != null)
				this.AppendProperty(mark);
			mark = body_block.FindProperty(Literals.ScopeEndKey);
			if (mark != null)
				this.AppendProperty(mark);
			mark = body_block.FindProperty(Literals.ClosingHintKey);
			if (mark != null)
				this.AppendProperty(mark);

			return result;
		}

		protected virtual bool ParseDeclarationOrStatement(bool nested)
		{
			switch ((VbScriptLexerToken)this.CurrentToken())
			{
				case VbScriptLexerToken.Dim:
					// A Dim inside a block gets node type 15, one at top level gets 13.
					return this.ParseDeclarationList(null, this.TokenPosition(), nested ? 15 : 13);

				case VbScriptLexerToken.Public:
				case VbScriptLexerToken.Private:
					{
						bool variable_definition = false;
						this.BeginTentativeParse();
						try
						{
							variable_definition = this.ParseDeclarationList(null, this.TokenPosition(), nested ? 15 : 13);
						}
						finally
						{
							this.EndTentativeParse(!variable_definition);
						}
						if (variable_definition)
							return true;

						NodeCollection modifiers = null;
						this.ParseModifiers(ref modifiers);

						return this.DispatchStatement(modifiers);
					}

				case VbScriptLexerToken.Const:
					{
						bool variable_definition = this.ParseDeclarationList(null, this.TokenPosition(), 14);
						return variable_definition;
					}

				default:
					return this.ParseStatement();
			}
		}

		/// <summary>
		/// Parse expression used as statement. Invocation or assignment.
		/// </summary>
		protected virtual bool ParseExpressionStatement()
		{
			// A statement keyword in expression position cannot start an expression. One token is
			// consumed after the error so the enclosing loop still moves forward.
			if (this.IsSkipKeyword(this.CurrentToken()))
			{
				this.ReportSyntaxError();
				this.AdvanceToken();
				return false;
			}

			bool result = true;
			// The statement node is pushed so that the expression appended by
			// ParseCallOrAssignment lands inside it.
			SyntaxNode2 statement = new SyntaxNode(this.TokenPosition(), string.Empty, 103, NodeFlags.Statement);
			this.AppendNode(statement);
			this.NodeStack().Push(statement);
			try
			{
				result = this.ParseCallOrAssignment();
				if (!this.SkipStatementSeparator())
					result = false;
			}
			finally
			{
				this.NodeStack().Pop();
			}
			statement.Range.SetEnd(TokenStart);
			return result;
		}

		protected virtual bool ParseStatement()
		{
			return this.DispatchStatement(null);
		}

		/// <summary>
		/// Chooses the statement parser from the leading keyword. Modifiers are forwarded only to
		/// the procedure, class and declaration-list parsers, and any other token is parsed as an
		/// expression statement.
		/// </summary>
		protected virtual bool DispatchStatement(NodeCollection modifiers)
		{
			switch ((VbScriptLexerToken)this.CurrentToken())
			{
				case VbScriptLexerToken.Call: return this.ParseCallStatement();
				case VbScriptLexerToken.Do: return this.ParseDoStatement();
				case VbScriptLexerToken.Erase: return this.ParseEraseStatement();
				case VbScriptLexerToken.Execute:
				case VbScriptLexerToken.ExecuteGlobal: return this.ParseExecuteStatement(this.CurrentToken() == (int)VbScriptLexerToken.ExecuteGlobal);
				case VbScriptLexerToken.Exit: return this.ParseExitStatement();
				case VbScriptLexerToken.For: return this.ParseForStatement();
				case VbScriptLexerToken.If: return this.ParseIfStatement();
				case VbScriptLexerToken.On: return this.ParseOnErrorStatement();
				case VbScriptLexerToken.Option: return this.ParseOptionStatement();
				case VbScriptLexerToken.Property: return this.ParsePropertyStatement();
				case VbScriptLexerToken.Randomize: return this.ParseRandomizeStatement();
				case VbScriptLexerToken.Select: return this.ParseSelectStatement();
				case VbScriptLexerToken.Set: return this.ParseSetStatement();
				case VbScriptLexerToken.Stop: return this.ParseStopStatement();
				case VbScriptLexerToken.While: return this.ParseWhileStatement();
				case VbScriptLexerToken.With: return this.ParseWithStatement();
				case VbScriptLexerToken.Function:
				case VbScriptLexerToken.Sub: return this.ParseProcedureDeclaration(modifiers);
				case VbScriptLexerToken.Class: return this.ParseClassDeclaration(modifiers);
				case VbScriptLexerToken.Dim:
				case VbScriptLexerToken.Const:
				case VbScriptLexerToken.ReDim:
					return this.ParseDeclarationList(modifiers, this.TokenPosition(), 13);

				default: return this.ParseExpressionStatement();
			}
		}

		protected virtual bool ParseCallStatement()
		{
			bool ret = true;

			// The Call node is appended but not pushed; the expression is attached to it directly
			// as a child.
			SyntaxNode2 callNode = new SyntaxNode(this.TokenPosition(),
					this.TokenString(),
					106);
			this.AppendNode(callNode);

			this.AdvanceToken();

			SyntaxNode2 stmt = null;
			ret = this.ParseExpression(ref stmt);

			if (stmt != null)
				callNode.AddChild(stmt);

			if (!this.SkipStatementSeparator())
				ret = false;

			callNode.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseEraseStatement()
		{
			bool ret = true;

			SyntaxNode2 erase = new SyntaxNode(this.TokenPosition(),
					this.TokenString(),
					111,
					NodeFlags.Statement);
			this.AppendNode(erase);

			this.AdvanceToken();

			SyntaxNode2 list = null;
			if (!this.ParseExpression(ref list))
				ret = false;

			if (list != null)
				erase.AddChild(list);

			if (!this.SkipStatementSeparator())
				ret = false;

			erase.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseExecuteStatement(bool isGlobal)
		{
			bool ret = true;

			// Node type 182 is used for ExecuteGlobal and 181 for Execute; the code string
			// expression becomes the node's child.
			SyntaxNode2 exec = new SyntaxNode(this.TokenPosition(), this.TokenString(),
					isGlobal ? 182 : 181, NodeFlags.Statement);
			this.AppendNode(exec);

			this.AdvanceToken();

			SyntaxNode2 expr = null;
			if (!this.ParseExpression(ref expr))
				ret = false;

			if (expr != null)
				exec.AddChild(expr);

			if (!this.SkipStatementSeparator())
				ret = false;

			exec.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseExitStatement()
		{
			bool ret = true;

			SyntaxNode2 exit = new SyntaxNode(this.TokenPosition(),
					this.TokenString(),
					113,
					NodeFlags.Statement);
			this.AppendNode(exit);

			this.AdvanceToken();

			// Exit must be followed by Function, Sub, Property, Do or For. That word is consumed
			// but not stored on the node, and any other word is a syntax error.
			switch ((VbScriptLexerToken)this.CurrentToken())
			{
				case VbScriptLexerToken.Function:
				case VbScriptLexerToken.Sub:
				case VbScriptLexerToken.Property:
				case VbScriptLexerToken.Do:
				case VbScriptLexerToken.For:
					this.AdvanceToken();
					break;

				default:
					ret = false;
					this.ReportSyntaxError();
					break;
			}

			if (!this.SkipStatementSeparator())
				ret = false;

			exit.Range.SetEnd(TokenStart);
			return ret;
		}

		/// <summary>
		/// Parse "IF" statement
		/// </summary>
		protected virtual bool ParseIfStatement()
		{
			bool ret = true;

			SyntaxNode2 ifNode = new SyntaxNode(this.TokenPosition(),
					this.TokenString(),
					63,
					NodeFlags.Statement);
			this.AppendNode(ifNode);
			// The ConditionKey property is what FindTopNode looks for, so a reparse never starts
			// inside an If.
			ifNode.AddProperty(new SyntaxProperty(this.TokenPosition(), Literals.ConditionKey, null));

			bool isBlock = false;
			int line = LineIndex;
			this.NodeStack().Push(ifNode);
			try
			{
				this.AdvanceToken();

				SyntaxNode2 expr = null;
				if (!this.ParseExpression(ref expr))
				{
					ret = false;
					isBlock = true;
				}

				if (expr != null)
					ifNode.AddChild(expr);

				// headerValid stays true only if the condition parsed and Then was present. A
				// missing End If adds a closing hint only when the header was valid, so a
				// half-typed header produces no hint.
				bool headerValid = ret;
				if (this.CurrentToken() == (int)VbScriptLexerToken.Then)
				{
					line = LineIndex;
					this.AdvanceToken();
					// After Then, a line break or ':' selects the block form; anything else on the
					// same line makes this a single-line If with one statement.
					isBlock = this.ConsumeSeparatorOrLineChange(line);
				}
				else
				{
					// Without Then the form is still chosen by whether the statement ends here,
					// and a failed condition forces the block form.
					isBlock = this.ConsumeSeparatorOrLineChange(line) | isBlock;
					headerValid = false;
				}

				if (isBlock)
				{
					bool found = false;
					if (!this.ParseUntilAnyToken(new int[] {
							(int)VbScriptLexerToken.Else,
							(int)VbScriptLexerToken.ElseIf,
							(int)VbScriptLexerToken.End
						}, ref found))
						ret = false;
				}
				else if (!this.ParseDeclarationOrStatement(true))
					ret = false;

				if (isBlock)
				{
					while (!this.IsEof() &&
						(this.CurrentToken() == (int)VbScriptLexerToken.ElseIf ||
						this.CurrentToken() == (int)VbScriptLexerToken.Else))
					{
						bool isElseIf = (this.CurrentToken() == (int)VbScriptLexerToken.ElseIf);
						if (!isElseIf)
						{
							// For a bare Else, the next token is peeked. If it is If on the same
							// line, "Else If" is committed as an ElseIf clause starting at that
							// If; otherwise the peek is rolled back and Else is parsed as the
							// final clause.
							this.BeginTentativeParse();
							try
							{
								line = LineIndex;
								isElseIf = this.AdvanceToken() == (int)VbScriptLexerToken.If && LineIndex == line;
							}
							finally
							{
								this.EndTentativeParse(!isElseIf);
							}
						}

						if (isElseIf)
						{
							if (!this.ParseElseIfClause())
								ret = false;
						}
						else
						{
							if (!this.ParseElseClause(isBlock))
								ret = false;
							break;
						}
					}
				}

				if (isBlock)
				{
					// A block If must close with End If. The ScopeEndKey added by
					// ParseUntilAnyToken is then moved to TokenStart so that the scope covers
					// every ElseIf and Else clause.
					if (!this.ExpectTokenType(VbScriptLexerToken.End) ||
							!this.ExpectTokenType(VbScriptLexerToken.If))
					{
						if (headerValid)
							ifNode.AddProperty(new SyntaxProperty(TokenStart, Literals.ClosingHintKey,
									"\r\n" + VbScriptLexerToken.End.ToString() + " " + VbScriptLexerToken.If.ToString()));
						ret = false;
					}

					NodeAnnotation endMark = ifNode.FindProperty(Literals.ScopeEndKey);
					if (endMark != null)
						endMark.Location = TokenStart;
				}

				if (!this.SkipStatementSeparator())
					ret = false;
			}
			finally
			{
				this.NodeStack().Pop();
			}

			ifNode.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseElseClause(bool isBlock)
		{
			bool ret = true;
			// The tentative parse is always committed by EndTentativeParse(false); only TokenStart
			// is saved and then kept.
			this.BeginTentativeParse();
			SyntaxNode2 elseNode = new SyntaxNode(this.TokenPosition(),
					this.TokenString(),
					64,
					NodeFlags.Continuation);
			this.AppendNode(elseNode);
			this.NodeStack().Push(elseNode);
			try
			{
				this.AdvanceToken();
				if (isBlock)
				{
					if (!this.SkipStatementSeparator())
						ret = false;

					// In block form the Else body runs until End, and the If parser consumes the
					// End If that follows.
					if (!this.ExpectSingleToken((int)VbScriptLexerToken.End))
						ret = false;
				}
				else if (!this.ParseDeclarationOrStatement(true))
					ret = false;
			}
			finally
			{
				this.NodeStack().Pop();
				this.EndTentativeParse(false);
			}

			elseNode.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseElseIfClause()
		{
			bool ret = true;
			SyntaxNode2 ifNode = new SyntaxNode(this.TokenPosition(),
					this.TokenString(),
					109,
					NodeFlags.Continuation);
			ifNode.AddProperty(new SyntaxProperty(this.TokenPosition(), Literals.ConditionKey, null));
			this.AppendNode(ifNode);
			this.NodeStack().Push(ifNode);
			try
			{
				this.AdvanceToken();

				SyntaxNode2 expr = null;
				if (!this.ParseExpression(ref expr))
					ret = false;

				if (expr != null)
					ifNode.AddChild(expr);

				// Then is optional after ElseIf, and the body runs until the next Else, ElseIf or
				// End.
				if (this.CurrentToken() == (int)VbScriptLexerToken.Then)
					this.AdvanceToken();

				if (!this.SkipStatementSeparator())
					ret = false;

				bool found = false;
				if (!this.ParseUntilAnyToken(new int[] {
						(int)VbScriptLexerToken.Else,
						(int)VbScriptLexerToken.ElseIf,
						(int)VbScriptLexerToken.End
					}, ref found))
					ret = false;
			}
			finally
			{
				this.NodeStack().Pop();
			}

			ifNode.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseOnErrorStatement()
		{
			bool ret = true;

			SyntaxNode2 onerror = new SyntaxNode(this.TokenPosition(),
				this.TokenString(),
				115,
				NodeFlags.Statement);
			this.AppendNode(onerror);
			// Pushed so that the GoTo label node nests under the On Error node.
			this.NodeStack().Push(onerror);
			try
			{
				this.AdvanceToken();

				if (this.ExpectTokenType(VbScriptLexerToken.Error))
				{
					// Only "On Error Resume Next" and "On Error GoTo label" are accepted; anything
					// else reports that Resume was expected.
					switch ((VbScriptLexerToken)this.CurrentToken())
					{
						case VbScriptLexerToken.Resume:
							this.AdvanceToken();
							if (!this.ExpectTokenType(VbScriptLexerToken.Next))
								ret = false;
							break;

						case VbScriptLexerToken.GoTo:
							if (!this.ParseGoToLabel())
								ret = false;
							break;

						default:
							ret = false;
							this.ReportExpectedToken((int)VbScriptLexerToken.Resume);
							break;
					}

					if (!this.SkipStatementSeparator())
						ret = false;
				}
				else
					ret = false;
			}
			finally
			{
				this.NodeStack().Pop();
			}

			onerror.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseGoToLabel()
		{
			bool ret = true;

			SyntaxNode2 label = new SyntaxNode(this.TokenPosition(),
					this.TokenString(),
					89,
					NodeFlags.Statement);
			this.AppendNode(label);

			this.AdvanceToken();

			string ident;
			// The target may be an identifier or an integer literal, for example "GoTo 0".
			if (this.ParseLabelOrNumber(out ident))
				label.Text = ident;
			else
				ret = false;

			if (!this.SkipStatementSeparator())
				ret = false;

			label.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseLabelOrNumber(out string ident)
		{
			ident = string.Empty;

			VbScriptLexerToken tkn = (VbScriptLexerToken)this.CurrentToken();
			switch (tkn)
			{
				case VbScriptLexerToken.Integer_Literal:
				case VbScriptLexerToken.Identifier_Literal:
					ident = this.TokenString();
					this.AdvanceToken();
					return true;

				default:
					this.ReportExpectedToken((int)VbScriptLexerToken.Identifier_Literal);
					return false;
			}
		}

		protected virtual bool ParseOptionStatement()
		{
			bool ret = true;

			Point where = this.TokenPosition();
			this.AdvanceToken();

			// "Explicit" is not in the keyword table, so it arrives as an identifier and is
			// matched by its lowercased text, not by token kind.
			string token_text = this.TokenString().ToLower();

			switch (token_text)
			{
				case "explicit":
					{
						SyntaxNode2 explicitNode = new SyntaxNode(where,
								this.TokenString(),
								171);
						this.AppendNode(explicitNode);

						explicitNode.AddProperty(new SyntaxProperty(this.TokenPosition(),
								NetNodeType.Attribute.ToString(),
								this.TokenString()));

						this.AdvanceToken();

						explicitNode.Range.SetEnd(TokenStart);
						break;
					}

				default:
					ret = false;
					this.ReportSyntaxError();
					break;
			}

			return ret;
		}

		protected virtual bool ParsePropertyStatement()
		{
			Point where = this.TokenPosition();

			this.AdvanceToken();

			SyntaxNode2 property = new SyntaxNode(where,
					string.Empty,
					21,
					NodeFlags.Declaration);
			this.AppendNode(property);

			// Get, Let or Set must follow Property; the accessor word is stored as an Attribute
			// property before the name and body are parsed.
			switch ((VbScriptLexerToken)this.CurrentToken())
			{
				case VbScriptLexerToken.Set:
				case VbScriptLexerToken.Get:
				case VbScriptLexerToken.Let:
					property.AddProperty(new SyntaxProperty(this.TokenPosition(),
						NetNodeType.Attribute.ToString(),
						this.TokenString()));
					this.AdvanceToken();

					string name;
					if (this.ParseIdentifier(out name))
					{
						property.Text = name;
						return this.ParsePropertyBody(property);
					}
					return false;

				default:
					this.ReportSyntaxError();
					return false;
			}
		}

		protected virtual bool ParseRandomizeStatement()
		{
			bool ret = true;

			SyntaxNode2 randomize = new SyntaxNode(this.TokenPosition(),
					this.TokenString(),
					183,
					NodeFlags.Statement);
			this.AppendNode(randomize);

			int line = LineIndex;
			this.AdvanceToken();
			// The seed expression is optional: when the statement ends right after Randomize,
			// nothing more is parsed.
			if (!this.ConsumeSeparatorOrLineChange(line))
			{
				SyntaxNode2 number = null;
				if (!this.ParseExpression(ref number))
					ret = false;

				if (number != null)
					randomize.AddChild(number);
			}

			if (!this.SkipStatementSeparator())
				ret = false;

			randomize.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseSelectStatement()
		{
			bool ret = true;

			SyntaxNode2 selectNode = new SyntaxNode(this.TokenPosition(),
					this.TokenString(),
					120,
					NodeFlags.Statement);
			this.AppendNode(selectNode);
			this.NodeStack().Push(selectNode);
			try
			{
				this.AdvanceToken();

				// Case after Select is consumed if present rather than required.
				if (this.CurrentToken() == (int)VbScriptLexerToken.Case)
					this.AdvanceToken();

				SyntaxNode2 expr = null;
				if (!this.ParseExpression(ref expr))
					ret = false;

				if (expr != null)
					selectNode.AddChild(expr);

				// colterm records whether the header parsed cleanly; a missing End Select adds a
				// closing hint only in that case.
				bool colterm = ret;
				if (!this.SkipStatementSeparator())
				{
					colterm = false;
					ret = false;
				}
				// Marks where the header ends and the Case clauses begin.
				selectNode.AddProperty(new SyntaxProperty(TokenStart, Literals.HeaderEndKey, null));

				// Each Case clause consumes its own body, stopping at the next Case or End, so
				// this loop sees one Case token per clause.
				while (!this.IsEof() && this.CurrentToken() == (int)VbScriptLexerToken.Case)
					if (!this.ParseCaseClause())
						ret = false;

				if (!this.ExpectTokenType(VbScriptLexerToken.End) ||
						!this.ExpectTokenType(VbScriptLexerToken.Select))
				{
					if (colterm)
						selectNode.AddProperty(new SyntaxProperty(TokenStart, Literals.ClosingHintKey,
								"\r\n" + VbScriptLexerToken.End.ToString() + " " + VbScriptLexerToken.Select.ToString()));
					ret = false;
				}

				selectNode.AddProperty(new SyntaxProperty(TokenStart, Literals.ScopeEndKey, null));

				if (!this.SkipStatementSeparator())
					ret = false;
			}
			finally
			{
				this.NodeStack().Pop();
			}

			selectNode.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseCaseClause()
		{
			bool ret = true;

			SyntaxNode2 caseNode = new SyntaxNode(this.TokenPosition(),
				this.TokenString(),
				107,
				NodeFlags.Statement);
			this.AppendNode(caseNode);
			this.NodeStack().Push(caseNode);
			try
			{
				this.AdvanceToken();
				// "Case Else" retypes the clause node to 108 and skips the value list.
				if (this.CurrentToken() == (int)VbScriptLexerToken.Else) // default case
				{
					this.AdvanceToken();
					caseNode.NodeType = 108;
				}
				else if (!this.ParseCaseValues())
					ret = false;

				if (!this.SkipStatementSeparator())
					ret = false;

				bool found = false;
				if (!this.ParseUntilAnyToken(new int[] {
						(int)VbScriptLexerToken.Case,
						(int)VbScriptLexerToken.End
					}, ref found))
					ret = false;
			}
			finally
			{
				this.NodeStack().Pop();
			}

			caseNode.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseCaseValues()
		{
			bool ret = true;
			// Values are comma-separated expressions, each appended to the clause node that is on
			// top of the stack.
			do
			{
				if (!this.ParseCaseValue())
					ret = false;

				if (this.CurrentToken() != (int)VbScriptLexerToken.Comma)
					break;

				this.AdvanceToken();
			} while (!this.IsEof());

			return ret;
		}

		protected virtual bool ParseCaseValue()
		{
			bool ret = true;
			SyntaxNode2 expr = null;
			ret = this.ParseExpression(ref expr);
			if (expr != null)
				this.AppendNode(expr);

			return ret;
		}

		protected virtual bool ParseSetStatement()
		{
			bool ret = true;

			SyntaxNode2 setNode = new SyntaxNode(this.TokenPosition(),
					this.TokenString(),
					184,
					NodeFlags.Statement);
			this.AppendNode(setNode);
			this.NodeStack().Push(setNode);
			try
			{
				this.AdvanceToken();
				string name = string.Empty;
				Point name_loc = this.TokenPosition();
				// The target, such as "obj.Item", is stored as an Attribute property. The value
				// after '=' is appended inside the Set node because that node is pushed.
				if (this.ParseDottedName(out name))
				{
					setNode.AddProperty(new SyntaxProperty(name_loc, NetNodeType.Attribute.ToString(), name));
					if (this.CurrentToken() == (int)VbScriptLexerToken.Assign)
					{
						this.AdvanceToken();
						if (!this.ParseInitializer())
							ret = false;
					}
				}
				else
				{
					ret = false;
					this.ReportSyntaxError();
				}
			}
			finally
			{
				this.NodeStack().Pop();
			}

			setNode.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseStopStatement()
		{
			bool ret = true;

			SyntaxNode2 stop = new SyntaxNode(this.TokenPosition(), this.TokenString(), 121);
			this.AppendNode(stop);

			this.AdvanceToken();

			if (!this.SkipStatementSeparator())
				ret = false;

			stop.Range.SetEnd(TokenStart);
			return ret;
		}

		/// <summary>
		/// Parse "While" block statement
		/// </summary>
		protected virtual bool ParseWhileStatement()
		{
			bool ret = true;

			SyntaxNode2 _while_node = new SyntaxNode(this.TokenPosition(),
				this.TokenString(),
				68,
				NodeFlags.Statement);
			// ConditionKey keeps FindTopNode from choosing the While loop itself as a reparse
			// root.
			_while_node.AddProperty(new SyntaxProperty(this.TokenPosition(), Literals.ConditionKey, null));
			this.AppendNode(_while_node);
			this.NodeStack().Push(_while_node);
			try
			{
				this.AdvanceToken();

				SyntaxNode2 expr = null;
				if (!this.ParseExpression(ref expr))
					ret = false;

				if (expr != null)
					_while_node.AddChild(expr);

				bool headerValid = ret;
				if (!this.SkipStatementSeparator())
				{
					headerValid = false;
					ret = false;
				}

				// The body runs until Wend, and ret is reassigned from that result. Wend is then
				// consumed unconditionally.
				ret = this.ExpectSingleToken((int)VbScriptLexerToken.Wend);
				this.AdvanceToken();

				// The "\r\nWend" hint is stored only when the header parsed cleanly and the body
				// did not reach Wend.
				if (headerValid && !ret)
					_while_node.AddProperty(new SyntaxProperty(TokenStart, Literals.ClosingHintKey,
							"\r\n" + VbScriptLexerToken.Wend.ToString()));

				if (!this.SkipStatementSeparator())
					ret = false;
			}
			finally
			{
				this.NodeStack().Pop();
			}

			_while_node.Range.SetEnd(TokenStart);
			return ret;
		}

		/// <summary>
		/// Parse "With" statement
		/// </summary>
		protected virtual bool ParseWithStatement() => this.ParseClosedBlock((int)VbScriptLexerToken.With, 123);

		/// <summary>
		/// Parse block body. End of body should be defined by End and block delimiter token
		/// </summary>
		protected virtual bool ParseClosedBlock(int close_block_token, int nodeType)
		{
			bool ret = true;

			SyntaxNode2 block = new SyntaxNode(this.TokenPosition(),
				this.TokenString(),
				nodeType,
				NodeFlags.Statement | NodeFlags.Scope);
			block.AddProperty(new SyntaxProperty(this.TokenPosition(), Literals.ConditionKey, null));
			this.AppendNode(block);
			this.NodeStack().Push(block);
			try
			{
				this.AdvanceToken();

				SyntaxNode2 expr = null;
				if (!this.ParseExpression(ref expr))
					ret = false;

				if (expr != null)
					block.AddChild(expr);

				bool headerValid = ret;
				if (!this.SkipStatementSeparator())
				{
					headerValid = false;
					ret = false;
				}

				ret = this.ExpectSingleToken((int)VbScriptLexerToken.End);
				this.AdvanceToken();

				if (!this.ExpectToken(close_block_token) || !this.SkipStatementSeparator())
				{
					if (headerValid && close_block_token != 113)
						block.AddProperty(new SyntaxProperty(TokenStart, Literals.ClosingHintKey,
								"\r\n" + VbScriptLexerToken.End.ToString() + " " + ((VbScriptLexerToken)close_block_token).ToString()));
					ret = false;
				}
			}
			finally
			{
				this.NodeStack().Pop();
			}

			block.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseDoStatement()
		{
			bool ret = true;

			SyntaxNode2 doNode = new SyntaxNode(this.TokenPosition(),
				this.TokenString(),
				69,
				NodeFlags.Statement);
			this.AppendNode(doNode);
			this.NodeStack().Push(doNode);
			try
			{
				this.AdvanceToken();

				bool sameLine = false;
				// A While or Until condition may follow Do, and another may follow Loop. Each
				// appends its expression to the Do node, which is on top of the stack.
				if (!this.ParseLoopCondition(out sameLine))
					ret = false;

				bool headerValid = ret;
				if (!this.SkipStatementSeparator())
				{
					headerValid = false;
					ret = false;
				}

				// headerValid is passed by reference, so ParseUntilAnyToken resets it to false.
				if (!this.ParseUntilAnyToken(new int[] { (int)VbScriptLexerToken.Loop }, ref headerValid))
				{
					if (sameLine && !headerValid)
						doNode.AddProperty(new SyntaxProperty(TokenStart, Literals.ClosingHintKey,
								"\r\n" + VbScriptLexerToken.Loop.ToString()));
					ret = false;
				}

				// Loop is consumed before the trailing condition is read.
				this.AdvanceToken();

				if (!this.ParseLoopCondition(out sameLine))
					ret = false;

				if (!this.SkipStatementSeparator())
					ret = false;
			}
			finally
			{
				this.NodeStack().Pop();
			}

			doNode.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseLoopCondition(out bool sameLine)
		{
			bool ret = true;
			sameLine = false;
			VbScriptLexerToken token = (VbScriptLexerToken)this.CurrentToken();
			if (token == VbScriptLexerToken.While || token == VbScriptLexerToken.Until)
			{
				int line = this.TokenPosition().Y;
				this.AdvanceToken();
				// sameLine is true when the condition's first token is on the same line as While
				// or Until.
				sameLine = line == this.TokenPosition().Y;

				SyntaxNode2 expr = null;
				ret = this.ParseExpression(ref expr);
				if (expr != null)
					this.AppendNode(expr);
			}
			return ret;
		}

		protected virtual bool ParseForStatement()
		{
			bool ret = true;

			SyntaxNode2 forNode = new SyntaxNode(this.TokenPosition(),
				this.TokenString(),
				71,
				NodeFlags.Statement);
			this.AppendNode(forNode);
			this.NodeStack().Push(forNode);
			try
			{
				this.AdvanceToken();

				// "For Each" is handed off entirely; the For node is retyped there.
				if (this.CurrentToken() == (int)VbScriptLexerToken.Each)
					ret = this.ParseForEachStatement(forNode);
				else
				{
					// For the counted form, "For i = 1 To 10 Step 2" is read as a variable, then
					// "= 1", then the bounds.
					if (!this.ParseForVariable())
						ret = false;

					SyntaxNode2 initial = null;
					if (!this.ParseAssignmentTail(ref initial, LineIndex))
						ret = false;

					if (!this.ParseForBounds())
						ret = false;

					bool headerValid = ret;
					if (!this.SkipStatementSeparator())
					{
						headerValid = false;
						ret = false;
					}

					// The body runs until Next, with 113 meaning no word after Next is required.
					// On success Next is still current and is consumed just below.
					if (!this.ParseTerminatedBlock((int)VbScriptLexerToken.Next, 113))
					{
						ret = false;
						if (headerValid)
							forNode.AddProperty(new SyntaxProperty(TokenStart, Literals.ClosingHintKey,
									"\r\n" + VbScriptLexerToken.Next.ToString()));
					}
					else
						this.AdvanceToken();

					if (!this.SkipStatementSeparator())
						ret = false;
				}
			}
			finally
			{
				this.NodeStack().Pop();
			}

			forNode.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseForVariable()
		{
			bool ret = true;
			Point location = this.TokenPosition();
			string name;
			if (this.ParseIdentifier(out name))
			{
				// The loop variable is appended as a declaration node of type 15.
				SyntaxNode2 variable = new SyntaxNode(location, name, 15, NodeFlags.Declaration);
				this.AppendNode(variable);
			}
			else
				ret = false;

			return ret;
		}

		protected virtual bool ParseForEachStatement(SyntaxNode2 forNode)
		{
			bool ret = true;
			// Node type 75 marks For Each.
			forNode.NodeType = 75;
			this.AdvanceToken();

			if (!this.ParseForVariable())
				ret = false;

			SyntaxNode2 expr;
			// "In collection" is optional here; when present, its expression becomes a child of
			// the loop node.
			if (this.CurrentToken() == (int)VbScriptLexerToken.In)
			{
				this.AdvanceToken();
				expr = null;
				if (!this.ParseExpression(ref expr))
					ret = false;

				if (expr != null)
					forNode.AddChild(expr);
			}

			bool headerValid = ret;
			if (!this.SkipStatementSeparator())
			{
				headerValid = false;
				ret = false;
			}

			if (!this.ParseTerminatedBlock((int)VbScriptLexerToken.Next, 113))
			{
				ret = false;
				if (headerValid)
					forNode.AddProperty(new SyntaxProperty(TokenStart, Literals.ClosingHintKey,
							"\r\n" + VbScriptLexerToken.Next.ToString()));
			}
			else
			{
				int line = LineIndex;
				this.AdvanceToken();
				// After Next, a variable on the same line, as in "Next item", is parsed as an
				// expression and added to the loop node.
				if (!this.ConsumeSeparatorOrLineChange(line))
				{
					SyntaxNode2 variable = null;
					if (!this.ParseExpression(ref variable))
						ret = false;

					if (variable != null)
						forNode.AddChild(variable);
				}
			}

			if (!this.SkipStatementSeparator())
				ret = false;

			forNode.Range.SetEnd(TokenStart);
			return ret;
		}

		protected virtual bool ParseForBounds()
		{
			SyntaxNode2 bounds = new SyntaxNode(this.TokenPosition(), this.TokenString(), 74);
			this.AppendNode(bounds);

			SyntaxNode2 expr = null;
			// The short circuit means that when To is missing, no upper bound is parsed. Step with
			// its expression is optional; both bounds become children of the node of type 74.
			bool ret = this.ExpectTokenType(VbScriptLexerToken.To) && this.ParseExpression(ref expr);
			if (expr != null)
				bounds.AddChild(expr);

			if (this.CurrentToken() == (int)VbScriptLexerToken.Step)
			{
				this.AdvanceToken();
				expr = null;
				if (!this.ParseExpression(ref expr))
					ret = false;

				if (expr != null)
					bounds.AddChild(expr);
			}

			bounds.Range.SetEnd(TokenStart);
			return ret;
		}
		#endregion Parser: parse statements

		#region Parser: parse expressions statements
		/// <summary>
		/// Wraps an existing operand as the first child of a new node and moves the new node's
		/// range start back to the operand. A binary node then spans from its left operand through
		/// its right one.
		/// </summary>
		protected virtual SyntaxNode2 CreateNode(Point location, string text, int nodeType, SyntaxNode2 operand)
		{
			SyntaxNode2 node = new SyntaxNode(location, text, nodeType);
			if (operand != null)
			{
				node.Range.SetStart(operand.Location);
				node.AddChild(operand);
			}
			return node;
		}

		/// <summary>
		/// Parses a full expression and then any assignment tail. ParseEqualityExpression already
		/// treats '=' as comparison, so "x = 1" comes back as the 172 node.
		/// </summary>
		protected virtual bool ParseExpression(ref SyntaxNode2 expr)
		{
			int line = LineIndex;
			bool result = this.ParseOrExpression(ref expr);
			if (!this.ParseAssignmentTail(ref expr, line))
				result = false;

			return result;
		}

		/// <summary>
		/// Parse expression used as statement. Invocation or assignment.
		/// </summary>
		protected virtual bool ParseCallOrAssignment()
		{
			SyntaxNode2 expr = null;
			int line = LineIndex;
			bool result = this.ParseExpression(ref expr);
			if (!this.ConsumeSeparatorOrLineChange(line))
			{
				if (!this.IsSkipKeyword(this.CurrentToken()))
				{
					bool parsed = false;
					this.BeginTentativeParse();
					try
					{
						parsed = this.ParseInvocation(ref expr, false);
						if (parsed && expr != null)
							this.AppendNode(expr);
					}
					finally
					{
						this.EndTentativeParse(!parsed);
					}
				}
			}
			else if (expr != null)
				this.AppendNode(expr);

			return result;
		}

		/// <summary>
		/// Parse expression list. Like this expression1, expression2, ..., expressionN
		/// </summary>
		protected virtual bool ParseStatementList()
		{
			bool result = this.ParseCallOrAssignment();
			while (this.CurrentToken() == (int)VbScriptLexerToken.Comma)
			{
				this.AdvanceToken();
				if (!this.ParseCallOrAssignment())
					result = false;
			}
			return result;
		}

		protected virtual bool ParseAssignmentTail(ref SyntaxNode2 leftOperand, int line)
		{
			bool result = true;
			VbScriptLexerToken _token = (VbScriptLexerToken)this.CurrentToken();
			if (_token == VbScriptLexerToken.Assign)
			{
				// The left side becomes the first child of an assignment node (129); the right
				// side is parsed at Or level and added as the second child.
				leftOperand = this.CreateNode(this.TokenPosition(), this.TokenString(), 129, leftOperand);
				SyntaxNode2 rightOperand = null;
				this.AdvanceToken();
				if (!this.ParseOrExpression(ref rightOperand))
					result = false;

				if (rightOperand != null)
					leftOperand.AddChild(rightOperand);

				leftOperand.Range.SetEnd(TokenStart);
			}

			return result;
		}

		/// <summary>
		/// Parse or-ed expression
		/// </summary>
		protected virtual bool ParseOrExpression(ref SyntaxNode2 leftOperand)
		{
			bool result = this.ParseXorExpression(ref leftOperand);
			VbScriptLexerToken _token = (VbScriptLexerToken)this.CurrentToken();

			if (_token == VbScriptLexerToken.Or)
			{
				leftOperand = this.CreateNode(this.TokenPosition(), this.TokenString(), 132, leftOperand);
				this.AdvanceToken();

				SyntaxNode2 rightOperand = null;
				if (!this.ParseOrExpression(ref rightOperand))
					result = false;

				if (rightOperand != null)
					leftOperand.AddChild(rightOperand);

				leftOperand.Range.SetEnd(TokenStart);
			}

			return result;
		}

		/// <summary>
		/// Parse xor-ed expression
		/// </summary>
		protected virtual bool ParseXorExpression(ref SyntaxNode2 leftOperand)
		{
			bool result = this.ParseAndExpression(ref leftOperand);
			if (this.CurrentToken() == (int)VbScriptLexerToken.Xor)
			{
				leftOperand = this.CreateNode(this.TokenPosition(), this.TokenString(), 133, leftOperand);
				this.AdvanceToken();

				SyntaxNode2 rightOperand = null;
				if (!this.ParseXorExpression(ref rightOperand))
					result = false;

				if (rightOperand != null)
					leftOperand.AddChild(rightOperand);

				leftOperand.Range.SetEnd(TokenStart);
			}

			return result;
		}

		/// <summary>
		/// Parse and-ed expression
		/// </summary>
		protected virtual bool ParseAndExpression(ref SyntaxNode2 leftOperand)
		{
			bool result = this.ParseImpExpression(ref leftOperand);
			VbScriptLexerToken _token = (VbScriptLexerToken)this.CurrentToken();

			if (_token == VbScriptLexerToken.And)
			{
				leftOperand = this.CreateNode(this.TokenPosition(), this.TokenString(), 134, leftOperand);
				this.AdvanceToken();

				SyntaxNode2 rightOperand = null;
				if (!this.ParseAndExpression(ref rightOperand))
					result = false;

				if (rightOperand != null)
					leftOperand.AddChild(rightOperand);

				leftOperand.Range.SetEnd(TokenStart);
			}

			return result;
		}

		/// <summary>
		/// Parse Imp expression
		/// </summary>
		protected virtual bool ParseImpExpression(ref SyntaxNode2 leftOperand)
		{
			bool result = this.ParseEqualityExpression(ref leftOperand);
			VbScriptLexerToken _token = (VbScriptLexerToken)this.CurrentToken();

			if (_token == VbScriptLexerToken.Imp)
			{
				leftOperand = this.CreateNode(this.TokenPosition(), this.TokenString(), 185, leftOperand);
				this.AdvanceToken();

				SyntaxNode2 rightOperand = null;
				if (!this.ParseImpExpression(ref rightOperand))
					result = false;

				if (rightOperand != null)
					leftOperand.AddChild(rightOperand);

				leftOperand.Range.SetEnd(TokenStart);
			}

			return result;
		}

		protected virtual bool ParseEqualityExpression(ref SyntaxNode2 leftOperand)
		{
			bool result = this.ParseRelationalExpression(ref leftOperand);
			switch ((VbScriptLexerToken)this.CurrentToken())
			{
				// Eqv, <> and = share one node type (172), and Is gets its own (138); the
				// operator's text stays on the node to tell them apart.
				case VbScriptLexerToken.Eqv:
				case VbScriptLexerToken.Op_ne:
				case VbScriptLexerToken.Assign:
					{
						leftOperand = this.CreateNode(this.TokenPosition(), this.TokenString(), 172, leftOperand);
						this.AdvanceToken();

						SyntaxNode2 rightOperand = null;
						if (!this.ParseEqualityExpression(ref rightOperand))
							result = false;

						if (rightOperand != null)
							leftOperand.AddChild(rightOperand);

						leftOperand.Range.SetEnd(TokenStart);
						break;
					}

				case VbScriptLexerToken.Is:
					{
						leftOperand = this.CreateNode(this.TokenPosition(), this.TokenString(), 138, leftOperand);
						this.AdvanceToken();

						SyntaxNode2 rightOperand = null;
						if (!this.ParseEqualityExpression(ref rightOperand))
							result = false;

						if (rightOperand != null)
							leftOperand.AddChild(rightOperand);

						leftOperand.Range.SetEnd(TokenStart);
						break;
					}
			}

			return result;
		}

		protected virtual bool ParseRelationalExpression(ref SyntaxNode2 leftOperand)
		{
			bool result = this.ParseAdditiveExpression(ref leftOperand);
			switch ((VbScriptLexerToken)this.CurrentToken())
			{
				// All four ordering comparisons share node type 137 and are distinguished by the
				// node text.
				case VbScriptLexerToken.Op_le:
				case VbScriptLexerToken.Op_lt:
				case VbScriptLexerToken.Op_ge:
				case VbScriptLexerToken.Op_gt:
					leftOperand = this.CreateNode(this.TokenPosition(), this.TokenString(), 137, leftOperand);
					this.AdvanceToken();

					SyntaxNode2 rightOperand = null;
					if (!this.ParseRelationalExpression(ref rightOperand))
						result = false;

					if (rightOperand != null)
						leftOperand.AddChild(rightOperand);

					leftOperand.Range.SetEnd(TokenStart);
					break;
			}

			return result;
		}

		protected virtual bool ParseAdditiveExpression(ref SyntaxNode2 leftOperand)
		{
			bool result = this.ParseMultiplicativeExpression(ref leftOperand);
			switch ((VbScriptLexerToken)this.CurrentToken())
			{
				case VbScriptLexerToken.Plus:
				case VbScriptLexerToken.Minus:
				// '&' sits at the same level as '+' and '-', so "a & b + c" builds a & (b + c).
				case VbScriptLexerToken.Op_and:
					leftOperand = this.CreateNode(this.TokenPosition(), this.TokenString(), 140, leftOperand);
					this.AdvanceToken();

					SyntaxNode2 rightOperand = null;
					if (!this.ParseAdditiveExpression(ref rightOperand))
						result = false;

					if (rightOperand != null)
						leftOperand.AddChild(rightOperand);

					leftOperand.Range.SetEnd(TokenStart);
					break;
			}

			return result;
		}

		protected virtual bool ParseMultiplicativeExpression(ref SyntaxNode2 leftOperand)
		{
			bool result = this.ParseUnaryExpression(ref leftOperand);
			switch ((VbScriptLexerToken)this.CurrentToken())
			{
				case VbScriptLexerToken.Mod:
				case VbScriptLexerToken.Star:
				case VbScriptLexerToken.Div:
				case VbScriptLexerToken.IntDiv:
				// Exponent shares this level with Mod and the division operators and nests to the
				// right like them: "2 ^ 3 * 4" builds 2 ^ (3 * 4).
				case VbScriptLexerToken.Exponent:
					leftOperand = this.CreateNode(this.TokenPosition(), this.TokenString(), 141, leftOperand);
					this.AdvanceToken();

					SyntaxNode2 rightOperand = null;
					if (!this.ParseMultiplicativeExpression(ref rightOperand))
						result = false;

					if (rightOperand != null)
						leftOperand.AddChild(rightOperand);

					leftOperand.Range.SetEnd(TokenStart);
					break;
			}

			return result;
		}

		protected virtual bool ParseUnaryExpression(ref SyntaxNode2 leftOperand)
		{
			bool result = true;
			switch ((VbScriptLexerToken)this.CurrentToken())
			{
				// Prefix operators nest to the right, so "Not -x" builds Not(-(x)). They bind
				// tighter than any binary operator.
				case VbScriptLexerToken.Not:
				case VbScriptLexerToken.Plus:
				case VbScriptLexerToken.Minus:
					leftOperand = this.CreateNode(this.TokenPosition(), this.TokenString(), 142, leftOperand);
					this.AdvanceToken();

					SyntaxNode2 rightOperand = null;
					if (!this.ParseUnaryExpression(ref rightOperand))
						result = false;

					if (rightOperand != null)
						leftOperand.AddChild(rightOperand);

					break;

				default:
					result = this.ParsePrimaryExpression(ref leftOperand);
					break;
			}

			return result;
		}

		protected virtual bool ParseOperand(ref SyntaxNode2 expr, ref bool hasTail)
		{
			bool result = true;
			// The line is recorded before the operand is consumed, so hasTail can tell whether
			// member access or a call continues on the same line.
			int line = LineIndex;

			switch ((VbScriptLexerToken)this.CurrentToken())
			{
				case VbScriptLexerToken.False:
				case VbScriptLexerToken.Nothing:
				case VbScriptLexerToken.Null:
				case VbScriptLexerToken.True:
				case VbScriptLexerToken.Integer_Literal:
				case VbScriptLexerToken.Float_Literal:
				case VbScriptLexerToken.Double_Literal:
				case VbScriptLexerToken.Character_Literal:
				case VbScriptLexerToken.String_Literal:
				case VbScriptLexerToken.Identifier_Literal:
					expr = new SyntaxNode(this.TokenPosition(), this.TokenString(), 148);
					this.AdvanceToken();
					break;

				// A leading '.' inside a With block yields a placeholder leaf without consuming
				// the dot. The dot is then read by ParseMemberAccess as the start of ".Member".
				case VbScriptLexerToken.Dot: // only in With Block
					expr = new SyntaxNode(this.TokenPosition(), this.TokenString(), 148);
					break;

				case VbScriptLexerToken.Open_parens:
					result = this.ParseParenthesized(ref expr);
					break;

				case VbScriptLexerToken.New:
					result = this.ParseNewExpression(ref expr);
					break;

				case VbScriptLexerToken.CBool:
					result = this.ParseConversionExpression(ref expr, VbScriptLexerToken.Boolean);
					break;
				case VbScriptLexerToken.CByte:
					result = this.ParseConversionExpression(ref expr, VbScriptLexerToken.Byte);
					break;
				case VbScriptLexerToken.CChar:
					result = this.ParseConversionExpression(ref expr, VbScriptLexerToken.Char);
					break;
				case VbScriptLexerToken.CDate:
					result = this.ParseConversionExpression(ref expr, VbScriptLexerToken.Date);
					break;
				case VbScriptLexerToken.CDec:
					result = this.ParseConversionExpression(ref expr, VbScriptLexerToken.Decimal);
					break;
				case VbScriptLexerToken.CDbl:
					result = this.ParseConversionExpression(ref expr, VbScriptLexerToken.Double);
					break;
				case VbScriptLexerToken.CInt:
					result = this.ParseConversionExpression(ref expr, VbScriptLexerToken.Integer);
					break;
				case VbScriptLexerToken.CLng:
					result = this.ParseConversionExpression(ref expr, VbScriptLexerToken.Long);
					break;
				case VbScriptLexerToken.CObj:
					result = this.ParseConversionExpression(ref expr, VbScriptLexerToken.Object);
					break;
				case VbScriptLexerToken.CShort:
					result = this.ParseConversionExpression(ref expr, VbScriptLexerToken.Short);
					break;
				case VbScriptLexerToken.CSng:
					result = this.ParseConversionExpression(ref expr, VbScriptLexerToken.Single);
					break;
				case VbScriptLexerToken.CStr:
					result = this.ParseConversionExpression(ref expr, VbScriptLexerToken.String);
					break;

				// An unusable token records an error and is consumed, so callers further up always
				// make progress.
				default:
					result = false;
					this.ReportSyntaxError();
					this.AdvanceToken();
					break;
			}

			// hasTail is true only when the statement has not ended. A ':' directly after the
			// operand is consumed here.
			hasTail = !this.ConsumeSeparatorOrLineChange(line);
			return result;
		}

		/// <summary>
		/// Keywords that can't begin an expression: statement starters, block closers and the words
		/// that follow them, plus anything IsDeclarationStart accepts. ParseExpressionStatement
		/// rejects them, and ParseCallOrAssignment does not try them as unparenthesized arguments.
		/// </summary>
		protected virtual bool IsSkipKeyword(int token)
		{
			switch ((VbScriptLexerToken)token)
			{
				case VbScriptLexerToken.Dim:
				case VbScriptLexerToken.Const:
				case VbScriptLexerToken.ReDim:
				case VbScriptLexerToken.Call:
				case VbScriptLexerToken.Do:
				case VbScriptLexerToken.Erase:
				case VbScriptLexerToken.Exit:
				case VbScriptLexerToken.For:
				case VbScriptLexerToken.If:
				case VbScriptLexerToken.On:
				case VbScriptLexerToken.Select:
				case VbScriptLexerToken.Stop:
				case VbScriptLexerToken.While:
				case VbScriptLexerToken.With:
				case VbScriptLexerToken.Then:
				case VbScriptLexerToken.Else:
				case VbScriptLexerToken.ElseIf:
				case VbScriptLexerToken.Error:
				case VbScriptLexerToken.Resume:
				case VbScriptLexerToken.GoTo:
				case VbScriptLexerToken.Next:
				case VbScriptLexerToken.Case:
				case VbScriptLexerToken.Wend:
				case VbScriptLexerToken.Loop:
				case VbScriptLexerToken.End:
					return true;
			}

			return this.IsDeclarationStart(token);
		}

		/// <summary>
		/// End and the top-level declaration keywords count as declaration starts.
		/// ParseUntilAnyToken aborts a block body when it meets one that it wasn't told to stop at.
		/// </summary>
		protected virtual bool IsDeclarationStart(int token)
		{
			if (token != (int)VbScriptLexerToken.End)
				return this.IsTopLevelKeyword(token);

			return true;
		}

		protected virtual bool IsTopLevelKeyword(int token)
		{
			switch ((VbScriptLexerToken)token)
			{
				case VbScriptLexerToken.Function:
				case VbScriptLexerToken.Sub:
				case VbScriptLexerToken.Class:
				case VbScriptLexerToken.Property:
				case VbScriptLexerToken.Option:
					return true;
			}

			return false;
		}

		/// <summary>
		/// For "CInt(x)" a node of type 146 is built with a Type property set to the enum name
		/// passed in, here Integer, and x as its child. Parentheses are required: without '(' the
		/// result is false and no argument is parsed.
		/// </summary>
		protected virtual bool ParseConversionExpression(ref SyntaxNode2 expr, VbScriptLexerToken builtIn)
		{
			bool ret = true;

			expr = new SyntaxNode(this.TokenPosition(),
					this.TokenString(),
					146);

			expr.AddProperty(new SyntaxProperty(this.TokenPosition(),
					NetNodeType.Type.ToString(),
					builtIn.ToString()));
			this.AdvanceToken();

			if (this.ExpectTokenType(VbScriptLexerToken.Open_parens))
			{
				SyntaxNode2 argument = null;
				if (!this.ParseExpression(ref argument))
					ret = false;

				if (argument != null)
					expr.AddChild(argument);

				if (!this.ExpectTokenType(VbScriptLexerToken.Close_parens))
					ret = false;
			}
			else
				ret = false;

			expr.Range.SetEnd(TokenStart);
			return ret;
		}

		/// <summary>
		/// Parse a parenthesized operand.
		/// <code>
		/// '(' expression ')'
		/// </code>
		/// </summary>
		protected virtual bool ParseParenthesized(ref SyntaxNode2 expr)
		{
			bool status = true;

			// Node type 162 wraps the inner expression, which is parsed in full, including an
			// assignment tail.
			expr = new SyntaxNode(this.TokenPosition(), this.TokenString(), 162);
			if (this.CurrentToken() == (int)VbScriptLexerToken.Open_parens)
			{
				this.AdvanceToken();
				SyntaxNode2 operand = null;
				status = this.ParseExpression(ref operand);
				if (operand != null)
					expr.AddChild(operand);

				if (!this.ExpectTokenType(VbScriptLexerToken.Close_parens))
					status = false;
			}
			else
			{
				this.ReportExpectedToken((int)VbScriptLexerToken.Open_parens);
				status = false;
			}

			expr.Range.SetEnd(TokenStart);

			return status;
		}

		protected virtual bool ParsePrimaryExpression(ref SyntaxNode2 expr)
		{
			bool result = true;
			bool hasTail = false;
			result = this.ParseOperand(ref expr, ref hasTail);
			if (expr != null)
			{
				// Member access and calls are parsed only when the operand is followed by more on
				// the same line.
				if (hasTail && !this.ParseMemberAccess(ref expr))
					result = false;
			}
			return result;
		}

		/// <summary>
		/// Applies any mix of ".name" and "(args)" in source order. "a.b(1).c" becomes dot,
		/// invocation, dot, each new node wrapping the previous one. Any other token ends the
		/// chain.
		/// </summary>
		protected virtual bool ParseMemberAccess(ref SyntaxNode2 expr)
		{
			bool result = true;
			while (!this.IsEof())
			{
				switch ((VbScriptLexerToken)this.CurrentToken())
				{
					case VbScriptLexerToken.Dot:
						if (!this.ParseDotMember(ref expr))
							result = false;
						break;

					case VbScriptLexerToken.Open_parens:
						if (!this.ParseInvocation(ref expr, true))
							result = false;
						break;

					default:
						return result;
				}
			}
			return result;
		}

		protected virtual bool ParseNameSegment(ref SyntaxNode2 expr, int nodeType)
		{
			bool result = true;
			expr = this.CreateNode(this.TokenPosition(), string.Empty, nodeType, expr);
			// The position is taken before the dot is consumed and becomes the location of the
			// Name property.
			Point location = this.ScanPosition();
			this.AdvanceToken();

			// A simple token on the dot's line, such as a keyword, is accepted as the member name;
			// otherwise an identifier is required.
			if (this.IsSimpleToken(this.CurrentToken()) && location.Y == this.TokenPosition().Y)
			{
				expr.Text = this.TokenString();
				this.AdvanceToken();
			}
			else
			{
				string name;
				if (this.ParseIdentifier(out name))
					expr.Text = name;
				else
					result = false;
			}

			expr.AddProperty(new SyntaxProperty(location, NetNodeType.Name.ToString(), expr.Text));
			expr.Range.SetEnd(TokenStart);
			return result;
		}

		protected virtual bool ParseDotMember(ref SyntaxNode2 expr) => this.ParseNameSegment(ref expr, 154);

		protected virtual bool ParseInvocation(ref SyntaxNode2 expr, bool parenthesized)
		{
			bool result = true;
			// The target becomes the invocation's first child and the argument list its second.
			// parenthesized selects "(a, b)" versus an unparenthesized list that ends at the first
			// entry without a following comma.
			expr = this.CreateNode(this.TokenPosition(), NetNodeType.InvocationExpression.ToString(), 157, expr);
			SyntaxNode2 arguments = null;
			result = this.ParseArguments(ref arguments, parenthesized);
			if (arguments != null)
				expr.AddChild(arguments);

			expr.Range.SetEnd(TokenStart);
			return result;
		}

		protected virtual bool ParseNewExpression(ref SyntaxNode2 expr)
		{
			expr = new SyntaxNode(this.TokenPosition(),
					this.TokenString(),
					150);

			// For "New Widget" the class name after New is stored as a Type property on a node of
			// type 150.
			this.AdvanceToken();

			Point name_loc = this.TokenPosition();
			string ident;
			bool ret = this.ParseSimpleName(out ident);
			if (ident != string.Empty)
				expr.AddProperty(new SyntaxProperty(name_loc, NetNodeType.Type.ToString(), ident));
			else
				ret = false;

			expr.Range.SetEnd(TokenStart);
			return ret;
		}

		/// <summary>
		/// Parse invocation argument list
		/// <code>
		/// '(' argument [, argument]* ')'
		/// </code>
		/// </summary>
		protected virtual bool ParseArguments(ref SyntaxNode2 expr, bool parenthesized)
		{
			bool result = true;
			// Argument positions are kept. A comma with no argument before it adds an empty node
			// of type 28, so "f(, 2)" yields an empty argument and then 2.
			expr = new SyntaxNode(this.TokenPosition(), this.TokenString(), 29);
			// An unparenthesized list is entered even when the current token isn't '('; only a
			// parenthesized call requires it.
			if (this.CurrentToken() == (int)VbScriptLexerToken.Open_parens || !parenthesized)
			{
				if (parenthesized)
					this.AdvanceToken();

				while (!this.IsEof() && this.CurrentToken() != (int)VbScriptLexerToken.Close_parens)
				{
					SyntaxNode2 argument = null;
					if (this.CurrentToken() == (int)VbScriptLexerToken.Comma)
					{
						expr.AddChild(new SyntaxNode(this.TokenPosition(), string.Empty, 28));
						this.AdvanceToken();
					}
					else
					{
						if (!this.ParseNamedArgument(ref argument))
							result = false;

						if (argument != null)
							expr.AddChild(argument);

						if (this.CurrentToken() != (int)VbScriptLexerToken.Comma)
							break;

						this.AdvanceToken();
					}
				}

				// Only the parenthesized form expects and consumes ')'.
				if (parenthesized && !this.ExpectTokenType(VbScriptLexerToken.Close_parens))
					result = false;

				expr.Range.SetEnd(TokenStart);
			}
			else
			{
				this.ReportExpectedToken((int)VbScriptLexerToken.Open_parens);
				result = false;
			}
			return result;
		}

		protected virtual bool ParseNamedArgument(ref SyntaxNode2 expr)
		{
			bool result = true;
			expr = new SyntaxNode(this.TokenPosition(), string.Empty, 28);
			bool named = false;
			SyntaxNode2 value = null;
			// An identifier directly followed by '=' is tried first as a named argument, with the
			// identifier stored as the node text and the value parsed after '='. If that shape
			// doesn't match, the position is rolled back and the whole argument is parsed as an
			// ordinary expression.
			if (this.IsUnknownToken(this.CurrentToken()))
			{
				this.BeginTentativeParse();
				try
				{
					string name;
					if (this.ParseIdentifier(out name) && this.CurrentToken() == (int)VbScriptLexerToken.Assign)
					{
						named = true;
						expr.Text = name;
						this.AdvanceToken();
						result = this.ParseExpression(ref value);
					}
				}
				finally
				{
					this.EndTentativeParse(!named);
				}
			}

			if (!named)
			{
				value = null;
				result = this.ParseExpression(ref value);
				// After a failed expression, TokenStart is moved to the current token so that the
				// argument's range ends where parsing stopped.
				if (!result)
					TokenStart = this.TokenPosition();
			}

			if (value != null)
				expr.AddChild(value);

			expr.Range.SetEnd(TokenStart);
			return result;
		}
		#endregion Parser: parse expressions statements

		#region Tentative parsing
		public override void BeginTentativeParse()
		{
			// The base snapshot is taken first, then TokenStart, which this class owns, is saved
			// next to it.
			base.BeginTentativeParse();
			SavedTokenStart = TokenStart;
		}

		public override void EndTentativeParse(bool restore)
		{
			base.EndTentativeParse(restore);
			// TokenStart is restored only on rollback; when a tentative parse is committed with
			// false, the position reached during it is kept.
			if (restore)
				TokenStart = SavedTokenStart;
		}
		#endregion Tentative parsing
	}
	#endregion VbScriptParser
}
