/*
 * Adds Java-style syntax to the C#-style lexer and parser it extends: a keyword table with
 * Java-only tokens, scanning of number suffixes, `>>>` operators and the `@` sign, and parse
 * overrides for package, import, annotations, enum constants with bodies, throws lists, assert,
 * synchronized, labelled break/continue and colon-style for loops. The scanning overrides move the
 * shared `pos` index over `data` and return token codes, which the parse methods then read through
 * GetToken. Every NodeStack push in the class is paired with a pop in a finally block. Many parse
 * methods keep going after an error and only fold it into a boolean result. Trial parses are
 * wrapped in SaveCaret/RestoreCaret so that a failed attempt can be rolled back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// Makes the component available in the designer toolbox, with its icon loaded from the
	/// embedded resource named in the second attribute argument.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(JsParser), "Images.JsParser.bmp")]
	internal class JsParser : CsLexer
	{
		/// <summary>
		/// Token codes that are compared directly with GetToken() and returned by the scan methods,
		/// so each value must match the numbering the base lexer uses for the same token.
		/// </summary>
		private const int OpenBraceToken = 89;
		private const int CloseBraceToken = 90;
		private const int ColonToken = 97;
		private const int AmpersandToken = 107;
		private const int WildcardToken = 109;
		private const int QuestionToken = 113;
		private const int ShiftRightToken = 118;
		private const int LessOrEqualToken = 119;
		private const int GreaterOrEqualToken = 120;
		private const int ShiftRightAssignToken = 131;
		private const int IntegerLiteralToken = 137;
		private const int RealLiteralToken = 138;
		private const int DoubleLiteralToken = 139;
		private const int LineCommentToken = 144;
		private const int DirectiveToken = 146;
		private const int UnsignedShiftRightAssignToken = 162;
		private const int UnsignedShiftRightToken = 163;
		private const int AtToken = 164;
		private const int LongLiteralToken = 165;
		private const int AsToken = 2;
		private const int IsToken = 39;

		/// <summary>
		/// Node-type codes passed to SyntaxNode. They are a separate number space from the token
		/// codes above: RelationalNode and IntegerLiteralToken are both 137, so the two kinds must
		/// never be mixed.
		/// </summary>
		private const int ImportListNode = 2;
		private const int ImportNode = 3;
		private const int PackageNode = 7;
		private const int AnnotationTypeNode = 10;
		private const int EnumConstantNode = 13;
		private const int ParameterNode = 26;
		private const int TypeParameterNode = 50;
		private const int ForStatementNode = 71;
		private const int ForeachVariableNode = 77;
		private const int ForControlNode = 78;
		private const int AnnotationNode = 80;
		private const int AnnotationArgumentNode = 81;
		private const int AssertStatementNode = 82;
		private const int SynchronizedStatementNode = 83;
		private const int BreakStatementNode = 87;
		private const int ContinueStatementNode = 88;
		private const int TryStatementNode = 92;
		private const int CatchClauseNode = 93;
		private const int ArrayInitializerNode = 126;
		private const int AssignmentNode = 129;
		private const int RelationalNode = 137;
		private const int TypeTestNode = 138;
		private const int ShiftNode = 139;
		private const int LiteralNode = 148;
		private const int SuperAccessNode = 152;
		private const int EnumBodyNode = 174;

		public JsParser()
		{
		}

		/// <summary>
		/// Sets the language name that is reported through the syntax info object.
		/// </summary>
		protected override void InitializeLanguageName()
		{
			this.GetSyntaxInfo().SetLanguageName("j#");
		}

		/// <summary>
		/// Replaces any inherited table with a new one that maps each keyword spelling to its
		/// token. Shared words use CsLexerToken and Java-only words use JavaOnlyToken. Keys are
		/// exact-case strings, so "Class" is not a keyword, and adding a spelling twice would
		/// throw.
		/// </summary>
		protected override void InitKeywords()
		{
			keywords = new System.Collections.Hashtable();

			keywords.Add("abstract", CsLexerToken.Abstract);
			keywords.Add("assert", JavaOnlyToken.Assert);
			keywords.Add("boolean", JavaOnlyToken.Boolean);
			keywords.Add("break", CsLexerToken.Break);
			keywords.Add("byte", CsLexerToken.Byte);
			keywords.Add("case", CsLexerToken.Case);
			keywords.Add("catch", CsLexerToken.Catch);
			keywords.Add("char", CsLexerToken.Char);
			keywords.Add("class", CsLexerToken.Class);
			keywords.Add("const", CsLexerToken.Consts);
			keywords.Add("continue", CsLexerToken.Continue);
			keywords.Add("default", CsLexerToken.Default);
			keywords.Add("do", CsLexerToken.Do);
			keywords.Add("double", CsLexerToken.Double);
			keywords.Add("else", CsLexerToken.Else);
			keywords.Add("enum", CsLexerToken.Enum);
			keywords.Add("extends", JavaOnlyToken.Extends);
			keywords.Add("false", CsLexerToken.False);
			keywords.Add("final", JavaOnlyToken.Final);
			keywords.Add("finally", CsLexerToken.Finally);
			keywords.Add("float", CsLexerToken.Float);
			keywords.Add("for", CsLexerToken.For);
			keywords.Add("goto", CsLexerToken.Goto);
			keywords.Add("if", CsLexerToken.If);
			keywords.Add("implements", JavaOnlyToken.Implements);
			keywords.Add("import", JavaOnlyToken.Import);
			keywords.Add("instanceof", JavaOnlyToken.Instanceof);
			keywords.Add("int", CsLexerToken.Int);
			keywords.Add("interface", CsLexerToken.Interface);
			keywords.Add("long", CsLexerToken.Long);
			keywords.Add("native", JavaOnlyToken.Native);
			keywords.Add("new", CsLexerToken.New);
			keywords.Add("null", CsLexerToken.Null);
			keywords.Add("package", JavaOnlyToken.Package);
			keywords.Add("private", CsLexerToken.Private);
			keywords.Add("protected", CsLexerToken.Protected);
			keywords.Add("public", CsLexerToken.Public);
			keywords.Add("return", CsLexerToken.Return);
			keywords.Add("short", CsLexerToken.Short);
			keywords.Add("static", CsLexerToken.Static);
			keywords.Add("strictfp", JavaOnlyToken.Strictfp);
			keywords.Add("super", JavaOnlyToken.Super);
			keywords.Add("switch", CsLexerToken.Switch);
			keywords.Add("synchronized", JavaOnlyToken.Synchronized);
			keywords.Add("this", CsLexerToken.This);
			keywords.Add("throw", CsLexerToken.Throw);
			keywords.Add("throws", JavaOnlyToken.Throws);
			keywords.Add("transient", JavaOnlyToken.Transient);
			keywords.Add("true", CsLexerToken.True);
			keywords.Add("try", CsLexerToken.Try);
			keywords.Add("void", CsLexerToken.Void);
			keywords.Add("volatile", CsLexerToken.Volatile);
			keywords.Add("while", CsLexerToken.While);
			keywords.Add("delegate", CsLexerToken.Delegate);
		}

		/// <summary>
		/// Scans a numeric literal that starts at `pos` and returns its token code, defaulting to
		/// IntegerLiteralToken. For example "3.5e-2" reads "3", then ".5" (giving
		/// RealLiteralToken), then "e-2" (giving DoubleLiteralToken).
		/// </summary>
		protected override int ReadNumber()
		{
			char ch = data[pos];
			int l = data.Length;
			int state = IntegerLiteralToken;
			int npos;

			// A sign counts as part of the number only when a digit follows it directly; otherwise
			// the character is scanned as an operator.
			if (ch == '+' || ch == '-')
			{
				npos = pos + 1;
				if (npos >= l || data[npos] < '0' || data[npos] > '9')
				{
					return ReadPunctuation();
				}
			}
			// For "0x" or "0X" the hex reader's result is returned at once, so none of the suffix
			// or exponent checks below apply to hex literals.
			if (ch == '0')
			{
				npos = pos + 1;
				if (npos < l && (data[npos] == 'x' || data[npos] == 'X'))
				{
					pos = npos + 1;
					return this.ReadHexDigits();
				}
			}

			base.ReadDigits();

			// A D, F or L suffix directly after the integer digits ends the token at once: "2L"
			// gives LongLiteralToken and "2f" gives RealLiteralToken, and no exponent check
			// follows.
			if (pos < l) // check D, F or L suffix
			{
				ch = data[pos];
				switch (ch)
				{
					case 'D':
					case 'd':
						pos++;
						return DoubleLiteralToken;
					case 'F':
					case 'f':
						pos++;
						return RealLiteralToken;
					case 'L':
					case 'l':
						pos++;
						return LongLiteralToken;
					case '.':
						// A dot becomes part of the number only when a digit follows it, so in
						// "1.toString" or "1." the dot stays at `pos` and is scanned as a separate
						// token. The `l - 1` bound keeps `data[pos + 1]` within range.
						if (pos < l - 1)
						{
							ch = data[pos + 1];
							if (ch >= '0' && ch <= '9')
							{
								pos++;
								this.ReadDigits();
								state = RealLiteralToken;
							}
						}
						break;
				}
			}

			// An exponent is taken only when at least one digit follows the E and its optional
			// sign. In "1e" or "1e+" `pos` is left on the E and the literal ends before it.
			if (pos < l) // check exponent format
			{
				ch = data[pos];
				if (ch == 'E' || ch == 'e')
				{
					npos = pos + 1;
					if (npos < l)
					{
						ch = data[npos];
						if (ch == '+' || ch == '-')
						{
							npos++;
						}
					}

					if (npos < l)
					{
						ch = data[npos];
						if (ch >= '0' && ch <= '9')
						{
							pos = npos;
							this.ReadDigits();
							state = DoubleLiteralToken;
						}
					}
				}
			}
			return state;
		}

		protected override int ReadSlash()
		{
			pos++;
			int l = data.Length;
			if (pos < l)
			{
				char ch = data[pos];
				if (ch == '*')
				{
					pos++;
					return this.ReadDelimitedComment();
				}
				if (ch == '/')
				{
					// Moving `pos` past the end of `data` makes the whole rest of the buffer part
					// of the comment token.
					pos = l + 1;
					return LineCommentToken;
				}
			}
			// Steps back onto the '/' so that ReadPunctuation sees it as the operator.
			pos--;
			return ReadPunctuation();
		}

		/// <summary>
		/// Recognises the multi-character '&gt;' forms, consuming one more character after each
		/// match: "&gt;&gt;" gives ShiftRightToken, "&gt;&gt;=" gives ShiftRightAssignToken,
		/// "&gt;&gt;&gt;" gives UnsignedShiftRightToken and "&gt;&gt;&gt;=" (four characters) gives
		/// UnsignedShiftRightAssignToken.
		/// </summary>
		protected override int ReadPunctuation()
		{
			char ch = data[pos];
			pos++;
			if (ch == '>' && this.NextChar() == '>')
			{
				pos++;
				switch (this.NextChar())
				{
					case '>':
						pos++;
						if (this.NextChar() == '=')
						{
							pos++;
							return UnsignedShiftRightAssignToken;
						}
						return UnsignedShiftRightToken;
					case '=':
						pos++;
						return ShiftRightAssignToken;
					default:
						return ShiftRightToken;
				}
			}
			// Any other character, including a single '>', is handed back unconsumed to the base
			// punctuation scanner.
			pos--;
			return base.ReadPunctuation();
		}

		/// <summary>
		/// A lone '@' becomes the single-character AtToken that starts annotations. '@' followed by
		/// a double quote is left to the base string scanner.
		/// </summary>
		protected override int ReadStringOrChar()
		{
			char ch = data[pos];
			if (ch == '@')
			{
				if ((pos + 1 >= data.Length) || (data[pos + 1] != '"'))
				{
					pos++;
					return AtToken;
				}
			}
			return base.ReadStringOrChar();
		}

		protected override int GetTokenCategory(int token)
		{
			// Every token code from JavaOnlyToken.Boolean through JavaOnlyToken.Transient gets the
			// same category, so any Java-only keyword whose code lies outside that range falls
			// through to the base mapping.
			if (token >= (int)JavaOnlyToken.Boolean && token <= (int)JavaOnlyToken.Transient)
			{
				return 2;
			}
			if (token == LongLiteralToken)
			{
				return 1;
			}
			return base.GetTokenCategory(token);
		}

		/// <summary>
		/// Error recovery that advances until the current token is `first` or `second`, and returns
		/// whether it stopped on one of them.
		/// </summary>
		protected override bool SkipUntilEither(int first, int second)
		{
			// When Package is one of the targets, exactly one token is skipped and the result only
			// reports that input remains.
			if (first == (int)JavaOnlyToken.Package || second == (int)JavaOnlyToken.Package)
			{
				ReadNextToken();
				return !IsEof();
			}

			// Each token skipped here adds a missing-unit error. The loop also stops early on any
			// token coded 1–88 or in the Java-only keyword range, and then returns false unless
			// that token is a target.
			while (!IsEof() && GetToken() != first && GetToken() != second)
			{
				this.AddMissingUnitError();
				ReadNextToken();
				int token = GetToken();
				if (token >= 1 && token <= 88 || token >= (int)JavaOnlyToken.Boolean && token <= (int)JavaOnlyToken.Transient)
				{
					break;
				}
			}
			return GetToken() == first || GetToken() == second;
		}

		/// <summary>
		/// Only `extends` and `implements` qualify. ParseTypeChain uses this to accept a bound
		/// after a type name.
		/// </summary>
		protected override bool IsUnsafeToken(int token)
		{
			return token == (int)JavaOnlyToken.Extends || token == (int)JavaOnlyToken.Implements;
		}

		/// <summary>
		/// `boolean` is checked first because it is a JavaOnlyToken; the remaining primitive names
		/// share C# token codes.
		/// </summary>
		protected override bool IsPredefinedType(int token)
		{
			if (token == (int)JavaOnlyToken.Boolean)
				return true;

			switch ((CsLexerToken)token)
			{
				case CsLexerToken.Byte:
				case CsLexerToken.Char:
				case CsLexerToken.Double:
				case CsLexerToken.Float:
				case CsLexerToken.Int:
				case CsLexerToken.Long:
				case CsLexerToken.Short:
				case CsLexerToken.Void:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Parses an intersection bound such as "A &amp; B" and joins the parts with the operator
		/// text and no spaces, giving "A&amp;B". If a part after '&amp;' fails, it returns false
		/// and `name` keeps what was built so far.
		/// </summary>
		protected virtual bool ParseConcatenatedName(out string name)
		{
			bool ret = true;

			if (this.ParseTypeWithRanks(out name))
			{
				while (GetToken() == AmpersandToken)
				{
					name = name + GetTokenText();
					ReadNextToken();

					string tmp;
					if (this.ParseTypeWithRanks(out tmp))
					{
						name = name + tmp;
					}
					else
					{
						ret = false;
						break;
					}
				}
			}
			else
			{
				ret = false;
			}

			return ret;
		}

		/// <summary>
		/// Parses a type-argument list into text. For example "&lt;? extends T&gt;" builds
		/// "&lt;?extendsT&gt;", because token texts are joined without spaces.
		/// </summary>
		protected override bool ParseGenericTypeName(out string typeArgs)
		{
			typeArgs = string.Empty;
			bool ret = Accept(CsLexerToken.Op_lt);
			if (ret)
			{
				typeArgs = "<";
				if (GetToken() == QuestionToken)
				{
					typeArgs = typeArgs + GetTokenText();
					ReadNextToken();
					if (GetToken() == (int)JavaOnlyToken.Extends || GetToken() == (int)JavaOnlyToken.Super)
					{
						typeArgs = typeArgs + GetTokenText();
						ReadNextToken();
					}
					else
					{
						ret = false;
					}
				}
				string typeArg;
				ret = this.ParseTypeWithRanks(out typeArg);
				if (ret)
				{
					typeArgs = typeArgs + typeArg;
				}
				// Further arguments are comma-separated, and only the ones that parse are
				// appended.
				while (GetToken() == (int)CsLexerToken.Comma)
				{
					ReadNextToken();
					if (this.ParseTypeWithRanks(out typeArg))
					{
						typeArgs = typeArgs + "," + typeArg;
					}
				}

				// In "List<List<T>>" the closing pair was scanned as one ShiftRightToken. The
				// inner list keeps it as its own '>' by moving tokenStart one character on and
				// relabelling the token as Op_gt, which leaves that remaining '>' for the outer
				// list's Accept.
				if (GetToken() == ShiftRightToken)
				{
					tokenStart++;
					this.ReplaceCurrentToken((int)CsLexerToken.Op_gt);
					typeArgs = typeArgs + ">";
				}
				else if (Accept(CsLexerToken.Op_gt))
				{
					typeArgs = typeArgs + ">";
				}
				else
				{
					ret = false;
				}
			}
			return ret;
		}

		/// <summary>
		/// Builds comma-joined type text. A bound after extends/implements is added as if it were
		/// another list item, so "T extends A, B" becomes "T,A,B".
		/// </summary>
		protected override bool ParseTypeChain(out string typeArg)
		{
			bool ret = true;

			if (this.ParseTypeWithRanks(out typeArg))
			{
				string tmp;
				if (IsUnsafeToken(GetToken()))
				{
					ReadNextToken();
					if (this.ParseTypeWithRanks(out tmp))
					{
						typeArg = typeArg + "," + tmp;
					}
					else
					{
						ret = false;
					}
				}

				while (GetToken() == (int)CsLexerToken.Comma)
				{
					typeArg = typeArg + GetTokenText();
					ReadNextToken();
					if (this.ParseTypeWithRanks(out tmp))
					{
						typeArg = typeArg + tmp;
					}
					else
					{
						ret = false;
						break;
					}
				}
			}
			else
			{
				ret = false;
			}
			return ret;
		}

		/// <summary>
		/// Parses a dotted import name. `name` is set from the current token before it is checked,
		/// so on failure it holds the text of the first token.
		/// </summary>
		protected virtual bool ParseUsingName(out string name)
		{
			name = GetTokenText();

			if (Accept(CsLexerToken.Identifier_Literal))
			{
				while (GetToken() == (int)CsLexerToken.Dot)
				{
					ReadNextToken();

					// A trailing ".*" ends the name successfully, and the wildcard is left out of
					// it: "a.b.*" yields "a.b".
					if (GetToken() == WildcardToken)
					{
						ReadNextToken();
						return true;
					}
					name = name + ".";
					string tmp = GetTokenText();

					if (Accept(CsLexerToken.Identifier_Literal))
					{
						name = name + tmp;
					}
					else
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Collects modifiers and annotations in any order. The list is created only when the first
		/// one is met, so `modifiers` stays null when there are none. Callers in this class ignore
		/// the returned flag.
		/// </summary>
		protected override bool ParseModifiers(ref ISyntaxNodeList modifiers)
		{
			bool ret = false;
			while (IsModifier(GetToken()) || this.IsAttributeStart())
			{
				ret = true;
				if (modifiers == null)
				{
					modifiers = new XmlItemList();
				}
				// Annotations become nodes added to the current node, not entries in `modifiers`.
				// When the section reports that it did not parse (an '@' not followed by an
				// identifier, as in "@interface"), the loop stops with the '@' still current, so
				// the caller can dispatch it as an annotation-type declaration.
				if (this.IsAttributeStart())
				{
					bool flag = false;
					SyntaxRegion node = null;
					if (!this.ParseAttributeSection(ref node, ref flag))
					{
						ret = false;
					}
					if (!flag)
					{
						break;
					}
					if (node != null)
					{
						this.AddNodeToCurrent(node);
					}
				}
				else
				{
					modifiers.Add(new XmlMarker(GetTokenPosition(), NetNodeType.Modifier.ToString(), GetTokenText()));
					ReadNextToken();
				}
			}
			return ret;
		}

		protected virtual bool IsAttributeStart()
		{
			return GetToken() == AtToken;
		}

		/// <summary>
		/// Adds a TypeParameterNode to the current node before its name is parsed, so the node is
		/// present even when the name fails.
		/// </summary>
		protected override bool ParseTypeArgument()
		{
			bool ret = true;
			SyntaxRegion typeNode = new SyntaxNode(GetTokenPosition(), string.Empty, TypeParameterNode);
			this.AddNodeToCurrent(typeNode);
			string name;
			if (this.ParseName(out name))
			{
				typeNode.SetName(name);
			}
			else
			{
				ret = false;
			}
			// A bound after `extends` or `implements` may be an intersection such as "A & B". It
			// is recorded as a Type marker only when some text was parsed, and it does not change
			// the returned result.
			if (GetToken() == (int)JavaOnlyToken.Extends || GetToken() == (int)JavaOnlyToken.Implements)
			{
				ReadNextToken();
				Point tmpPos = GetTokenPosition();
				string compositeName = string.Empty;
				this.ParseConcatenatedName(out compositeName);
				if (compositeName != string.Empty)
				{
					typeNode.AddMarker(new XmlMarker(tmpPos, NetNodeType.Type.ToString(), compositeName));
				}
			}
			return ret;
		}

		/// <summary>
		/// Parses one formal parameter into a declaration node.
		/// </summary>
		protected override bool ParseParameter()
		{
			bool ret = true;
			SyntaxRegion node = new SyntaxNode(GetTokenPosition(), string.Empty, ParameterNode, NodeFlags.Declaration);
			ISyntaxNodeList modifiers = null;
			// The node is pushed only while modifiers are read, so that any annotations are added
			// under this parameter rather than under the enclosing node.
			NodeStack().Push(node);
			try
			{
				ParseModifiers(ref modifiers);
			}
			finally
			{
				NodeStack().Pop();
			}
			if (modifiers != null)
			{
				node.SetModifiers(modifiers);
			}
			Point tmpPos = GetTokenPosition();
			string typeName, name;
			// The node joins the tree only when both a type and a name parse. Its range end is set
			// in either case.
			if (this.ParseTypeWithRanks(out typeName) && this.ParseName(out name))
			{
				node.SetName(name);
				node.AddMarker(new XmlMarker(tmpPos, NetNodeType.Type.ToString(), typeName));
				// A bracket after the name, as in "int x[]", is read so that parsing can continue,
				// but it is reported as an error and the parameter counts as failed.
				if (GetToken() == (int)CsLexerToken.Open_bracket)
				{
					string rank;
					this.ParseRankSpecifier(out rank);
					this.AddErrorMessage(CommonLabels.UnexpectedArraySpecifier);
					ret = false;
				}
				this.AddNodeToCurrent(node);
			}
			else
			{
				ret = false;
			}
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}

		protected virtual bool ParseNamespaceDeclaration(ISyntaxNodeList modifiers)
		{
			bool ret = true;
			SyntaxRegion node = new SyntaxNode(modifiers != null && modifiers.Count > 0 ? modifiers.GetItem(0).Location() : GetTokenPosition(), GetTokenText(), AnnotationTypeNode);
			if (modifiers != null)
			{
				node.SetModifiers(modifiers);
			}
			// A missing '@' or `interface` is reported but does not stop the parse; parsing
			// continues with the name.
			if (!this.AcceptToken(AtToken) || !this.AcceptToken((int)CsLexerToken.Interface))
			{
				ret = false;
			}
			Point tmpPos = GetTokenPosition();
			string name;
			if (this.ParseName(out name))
			{
				node.SetName(name);
				node.AddMarker(new XmlMarker(tmpPos, NetNodeType.Name.ToString(), name));
				node.SetFlags(node.GetFlags() | NodeFlags.Declaration);
				this.AddNodeToCurrent(node);
				if (!CheckUsingPlacement(node))
				{
					ret = false;
				}
				// The HeaderEnd marker is placed before the body is parsed, so it marks where the
				// declaration header ends.
				node.AddMarker(new XmlMarker(currentPosition, NodePropertyKeys.HeaderEnd, null));
				if (!this.ParseNamespaceOrTypeBody(node, AnnotationTypeNode))
				{
					ret = false;
				}
			}
			if (!CheckAbstractMembers(node))
			{
				ret = false;
			}
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}

		protected override bool CheckAbstractMembers(SyntaxRegion node)
		{
			// When the outermost enclosing declaration is an interface, an enum body node passes
			// without the base abstract-member check.
			NetNodeType outerType = (NetNodeType)this.GetOutermostParent(NodeStack().Peek()).GetNodeType();
			if (node.GetNodeType() == EnumBodyNode && outerType == NetNodeType.Interface)
			{
				return true;
			}
			return base.CheckAbstractMembers(node);
		}

		protected override bool CheckUsingPlacement(SyntaxRegion node)
		{
			// Inside an interface, nested class, interface and enum declarations are accepted
			// here. Any other node kind gets the base placement check.
			NetNodeType outerType = (NetNodeType)this.GetOutermostParent(NodeStack().Peek()).GetNodeType();
			if (outerType == NetNodeType.Interface)
			{
				switch ((NetNodeType)node.GetNodeType())
				{
					case NetNodeType.Class:
					case NetNodeType.Interface:
					case NetNodeType.Enum:
						return true;
				}
			}
			return base.CheckUsingPlacement(node);
		}

		/// <summary>
		/// Groups a run of consecutive import statements under one collapsed ImportListNode.
		/// </summary>
		protected virtual bool ParseUsingDirectives()
		{
			SyntaxRegion node = new SyntaxNode(GetTokenPosition(), string.Empty, ImportListNode, NodeFlags.Collapsed);
			this.AddNodeToCurrent(node);
			return this.ParseUsingDirectiveList(node);
		}

		protected virtual bool ParseUsingDirectiveList(SyntaxRegion node)
		{
			bool ret = true;
			node.AddMarker(new XmlMarker(GetTokenPosition(), NodePropertyKeys.BlockStart, null));
			node.AddMarker(new XmlMarker(GetTokenPosition(), NodePropertyKeys.Category, NodePropertyKeys.ImportsCategory));
			if (!CheckUsingPlacement(node))
			{
				ret = false;
			}
			NodeStack().Push(node);
			try
			{
				// Loops while the current token is `import`. An import node is still created when
				// the name failed but some partial text was read, so that broken imports stay
				// visible in the tree.
				while (GetToken() == (int)JavaOnlyToken.Import)
				{
					ReadNextToken();
					Point tmpPos = GetTokenPosition();
					string name;
					bool nameParsed = this.ParseUsingName(out name);
					if (!nameParsed)
					{
						ret = false;
					}
					if (nameParsed || name != string.Empty)
					{
						SyntaxRegion usingNode = new SyntaxNode(tmpPos, name, ImportNode);
						this.AddNodeToCurrent(usingNode);
						// An optional "= dotted.name" after the import name is stored as a
						// UsingAlias marker on the import node.
						if (GetToken() == (int)CsLexerToken.Assign)
						{
							ReadNextToken();
							Point aliasPos = GetTokenPosition();
							if (this.ParseDottedName(out name))
							{
								usingNode.AddMarker(new XmlMarker(aliasPos, NetNodeType.UsingAlias.ToString(), name));
							}
							else
							{
								ret = false;
							}
						}
						if (!Accept(CsLexerToken.Semicolon))
						{
							ret = false;
						}
						usingNode.GetRange().SetEnd(currentPosition);
					}
					else
					{
						ret = false;
					}
				}
			}
			finally
			{
				NodeStack().Pop();
			}
			// The list's range is ended only after the loop, so it covers every import that was
			// read.
			if (!CheckAbstractMembers(node))
			{
				ret = false;
			}
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}

		/// <summary>
		/// Parses one enum constant: optional modifiers, a name, an optional "= expression", an
		/// optional "(arguments)" and an optional "{ members }" body. A single trailing comma is
		/// consumed.
		/// </summary>
		protected override bool ParseEnumMember()
		{
			ISyntaxNodeList modifiers = null;
			ParseModifiers(ref modifiers);
			Point tmpPos = GetTokenPosition();
			string name;
			bool ret = this.ParseName(out name);
			if (ret)
			{
				SyntaxRegion node = new SyntaxNode(tmpPos, name, EnumConstantNode, NodeFlags.Declaration);
				this.AddNodeToCurrent(node);
				if (modifiers != null)
				{
					node.SetModifiers(modifiers);
				}
				if (GetToken() == (int)CsLexerToken.Assign)
				{
					ReadNextToken();
					SyntaxRegion valueNode = null;
					if (!this.ParseExpression(ref valueNode))
					{
						ret = false;
					}
					if (valueNode != null)
					{
						node.AddChild(valueNode);
					}
				}
				// Empty parentheses add no argument node; only the closing parenthesis is checked.
				if (GetToken() == (int)CsLexerToken.Open_parens)
				{
					ReadNextToken();
					if (GetToken() != (int)CsLexerToken.Close_parens)
					{
						SyntaxRegion argumentsNode = null;
						if (!this.ParseArgumentList2(ref argumentsNode))
						{
							ret = false;
						}
						if (argumentsNode != null)
						{
							node.AddChild(argumentsNode);
						}
					}
					if (!this.AcceptToken((int)CsLexerToken.Close_parens))
					{
						ret = false;
					}
				}
				// A constant-specific body is parsed as a sequence of members and must be closed
				// by a brace.
				if (GetToken() == OpenBraceToken)
				{
					ReadNextToken();
					if (!ParseCompilationUnitMembers())
					{
						ret = false;
					}
					if (!this.AcceptToken(CloseBraceToken))
					{
						ret = false;
					}
				}
				if (GetToken() == (int)CsLexerToken.Comma)
				{
					ReadNextToken();
				}
				node.GetRange().SetEnd(currentPosition);
			}
			else
			{
				// When no name parses, one token is skipped so that the loop in ParseEnumMembers
				// always advances.
				ReadNextToken();
			}
			return ret;
		}

		/// <summary>
		/// Reads enum constants until a closing brace or end of input.
		/// </summary>
		protected override bool ParseEnumMembers()
		{
			bool ret = true;
			while (!IsEof() && GetToken() != CloseBraceToken)
			{
				if (!ParseEnumMember())
				{
					ret = false;
				}
				// A ';' after the constants starts the ordinary members. They go under an outlined
				// EnumBodyNode, which is pushed so that ParseCompilationUnitMembers sees a nested
				// scope and stops at the enum's closing brace.
				if (GetToken() == (int)CsLexerToken.Semicolon)
				{
					ReadNextToken();
					SyntaxRegion bodyNode = new SyntaxNode(GetTokenPosition(), string.Empty, EnumBodyNode, NodeFlags.Outline);
					this.AddNodeToCurrent(bodyNode);
					try
					{
						NodeStack().Push(bodyNode);
						if (!ParseCompilationUnitMembers())
						{
							ret = false;
						}
					}
					finally
					{
						NodeStack().Pop();
					}
				}
			}
			return ret;
		}

		protected override bool IsClassDeclarationStart(int kind)
		{
			// For a package declaration, a ';' is consumed and reported as not being a body start,
			// so "package a.b;" ends with no block.
			if (kind == PackageNode && GetToken() == (int)CsLexerToken.Semicolon)
			{
				ReadNextToken();
				return false;
			}
			return base.IsClassDeclarationStart(kind);
		}

		/// <summary>
		/// Member loop shared by the file level and by braced bodies. At the root it runs to end of
		/// input; when a scope is pushed it stops at '}' without consuming it, leaving the brace
		/// for the caller.
		/// </summary>
		protected override bool ParseCompilationUnitMembers()
		{
			bool ret = true;
			bool nested = !ReferenceEquals(NodeStack().Peek(), NodeStack().Root());
			ISyntaxNodeList modifiers = null;
			while (!IsEof())
			{
				if (nested && GetToken() == CloseBraceToken)
				{
					break;
				}
				ParseModifiers(ref modifiers);
				// After each member, `modifiers` is reset so that it does not carry over to the
				// next one. A directive does not reset it, so modifiers read before a directive go
				// to the member that follows it.
				if (GetToken() == (int)JavaOnlyToken.Import || GetToken() == (int)JavaOnlyToken.Package)
				{
					if (!ParseMemberByKeyword(modifiers))
					{
						ret = false;
					}
					modifiers = null;
				}
				else
				{
					switch (GetToken())
					{
						case DirectiveToken:
							if (!this.ParseDirective())
							{
								ret = false;
							}
							break;
						case (int)CsLexerToken.Class:
						case (int)CsLexerToken.Delegate:
						case (int)CsLexerToken.Enum:
						case (int)CsLexerToken.Interface:
						// An AtToken can only reach this switch when ParseModifiers left it
						// unconsumed, which happens for "@interface".
						case AtToken:
							if (!ParseMemberByKeyword(modifiers))
							{
								ret = false;
							}
							modifiers = null;
							break;
						// A bare braced block at member level, such as an initializer block, is
						// parsed as a block with any preceding modifiers.
						case OpenBraceToken:
							if (!this.ParseBlockWithFlags(modifiers, NodeFlags.Block))
							{
								ret = false;
							}
							modifiers = null;
							break;
						default:
							if (!ParseMemberByName(modifiers))
							{
								ret = false;
							}
							modifiers = null;
							break;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Adds the Java-only member kinds. `package` is parsed as a type declaration of kind
		/// PackageNode, `import` opens an import list, and '@' starts an annotation type;
		/// everything else goes to the base.
		/// </summary>
		protected override bool ParseMemberByKeyword(ISyntaxNodeList modifiers)
		{
			bool ret = true;
			switch (GetToken())
			{
				case (int)JavaOnlyToken.Package:
					if (!this.ParseTypeDeclaration(modifiers, PackageNode))
					{
						ret = false;
					}
					break;
				case (int)JavaOnlyToken.Import:
					if (!this.ParseUsingDirectives())
					{
						ret = false;
					}
					break;
				case AtToken:
					ret = this.ParseNamespaceDeclaration(modifiers);
					break;
				default:
					ret = base.ParseMemberByKeyword(modifiers);
					break;
			}
			return ret;
		}

		/// <summary>
		/// Parses a member that begins with a type. An optional leading "&lt;...&gt;" covers
		/// generic methods. A '(' straight after the type means a constructor, so "Foo(" uses "Foo"
		/// as its type name. After a name, '(' means a method, and '[', ',', ';' or '=' means a
		/// field: "int x = 1;" becomes field "x" of type "int".
		/// </summary>
		protected override bool ParseMemberByName(ISyntaxNodeList modifiers)
		{
			bool ret = true;
			Point tmpPos = GetTokenPosition();
			if (GetToken() == (int)CsLexerToken.Op_lt && !this.ParseTypeArguments())
			{
				ret = false;
			}
			string typeName;
			if (this.ParseTypeWithRanks(out typeName))
			{
				switch ((CsLexerToken)GetToken())
				{
					case CsLexerToken.Open_parens:
						if (!this.ParseConstructor(modifiers, typeName, tmpPos))
						{
							ret = false;
						}
						break;
					case CsLexerToken.Identifier_Literal:
						string name;
						if (this.ParseDottedName(out name))
						{
							switch ((CsLexerToken)GetToken())
							{
								case CsLexerToken.Open_parens:
									if (!this.ParseMethod(modifiers, typeName, tmpPos, name))
									{
										ret = false;
									}
									break;
								case CsLexerToken.Open_bracket:
								case CsLexerToken.Comma:
								case CsLexerToken.Semicolon:
								case CsLexerToken.Assign:
									if (!this.ParseField(modifiers, typeName, tmpPos, name))
									{
										ret = false;
									}
									break;
								default:
									this.AddMissingUnitError();
									ret = false;
									break;
							}
						}
						break;
					default:
						this.AddMissingUnitError();
						ret = false;
						break;
				}
			}
			else
			{
				ret = false;
				// When the type fails without the position moving, one token is skipped so that
				// the caller's member loop does not spin on the same token.
				if (GetTokenPosition().Equals(tmpPos))
				{
					ReadNextToken();
				}
			}
			return ret;
		}

		/// <summary>
		/// Java's `final`, `native`, `synchronized`, `strictfp` and `transient` are accepted
		/// alongside the shared C# modifier tokens.
		/// </summary>
		protected override bool IsModifier(int token)
		{
			if (token == (int)JavaOnlyToken.Synchronized || token == (int)JavaOnlyToken.Final)
			{
				return true;
			}
			switch (token)
			{
				case (int)CsLexerToken.Abstract:
				case (int)CsLexerToken.Consts:
				case (int)CsLexerToken.Private:
				case (int)CsLexerToken.Protected:
				case (int)CsLexerToken.Public:
				case (int)CsLexerToken.Static:
				case (int)CsLexerToken.Volatile:
				case (int)JavaOnlyToken.Final:
				case (int)JavaOnlyToken.Native:
				case (int)JavaOnlyToken.Synchronized:
				case (int)JavaOnlyToken.Strictfp:
				case (int)JavaOnlyToken.Transient:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Reads a comma-separated list of types and keeps the comma text, so "A, B" becomes "A,B".
		/// It is used for throws lists.
		/// </summary>
		protected virtual bool ParseDottedName2(out string name)
		{
			bool ret = true;
			if (this.ParseTypeWithRanks(out name))
			{
				while (GetToken() == (int)CsLexerToken.Comma)
				{
					name = name + GetTokenText();
					ReadNextToken();

					string tmp;
					if (this.ParseTypeWithRanks(out tmp))
					{
						name = name + tmp;
					}
					else
					{
						ret = false;
						break;
					}
				}
			}
			else
			{
				ret = false;
			}

			return ret;
		}

		/// <summary>
		/// Parses what follows a method or constructor name: parameters, an optional throws list,
		/// and then either ';', an annotation-element "default value", or a body. The node stays
		/// pushed throughout, so parameters and body nodes are added under it.
		/// </summary>
		protected override bool ParseMethodBody(SyntaxRegion node)
		{
			bool ret = true;
			if (!CheckUsingPlacement(node))
			{
				ret = false;
			}
			NodeStack().Push(node);
			try
			{
				if (!this.ParseParameterList())
				{
					ret = false;
				}
				// HeaderEnd is recorded after the parameter list and before any throws clause.
				node.AddMarker(new XmlMarker(currentPosition, NodePropertyKeys.HeaderEnd, null));
				if (GetToken() == (int)JavaOnlyToken.Throws)
				{
					ReadNextToken();
					Point tmpPos = GetTokenPosition();
					string throwsList;
					if (this.ParseDottedName2(out throwsList))
					{
						node.AddMarker(new XmlMarker(tmpPos, NetNodeType.ThrowsList.ToString(), throwsList));
					}
					else
					{
						ret = false;
					}
				}
				// In "int v() default 5;" the token after ')' is `default`, not ';'. That path
				// parses the value and then lets ParseBlockOrSemicolon take the ';'.
				bool declarationOnly = GetToken() == (int)CsLexerToken.Semicolon;
				if (declarationOnly)
				{
					ReadNextToken();
				}
				if (GetToken() == (int)CsLexerToken.Default)
				{
					ReadNextToken();
					SyntaxRegion valueNode = null;
					if (!this.ParseExpression(ref valueNode))
					{
						ret = false;
					}
					if (valueNode != null)
					{
						node.AddChild(valueNode);
					}
				}
				if (declarationOnly)
				{
					if (GetToken() == (int)CsLexerToken.Semicolon)
					{
						ReadNextToken();
					}
				}
				else if (!this.ParseBlockOrSemicolon())
				{
					ret = false;
				}
			}
			finally
			{
				NodeStack().Pop();
			}
			// The range is closed after the pop, so it ends at the position reached by the body or
			// the semicolon.
			node.GetRange().SetEnd(currentPosition);
			if (!CheckAbstractMembers(node))
			{
				ret = false;
			}
			return ret;
		}

		/// <summary>
		/// Wraps the left operand in a member-access node and reads the name that follows the
		/// separator.
		/// </summary>
		protected override bool ParseMemberAccess(ref SyntaxRegion node, int nodeType)
		{
			bool ret = true;
			node = this.MakeExpressionNode(GetTokenPosition(), string.Empty, nodeType, node);
			// The Name marker is placed at the end of the separator token, which is captured
			// before advancing.
			Point namePos = GetTokenEnd();
			ReadNextToken();
			// `class` is accepted as a member name so that class literals such as "Foo.class"
			// parse.
			if (GetToken() == (int)CsLexerToken.Class)
			{
				node.SetName(GetTokenText());
				ReadNextToken();
			}
			else
			{
				string name;
				if (this.ParseName(out name))
				{
					node.SetName(name);
				}
				else
				{
					ret = false;
				}
			}
			node.AddMarker(new XmlMarker(namePos, NetNodeType.Name.ToString(), node.GetName()));
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}

		/// <summary>
		/// Builds relational and type-test nodes on top of a shift expression.
		/// </summary>
		protected override bool ParseRelationalExpression(ref SyntaxRegion node)
		{
			bool ret = ParseShiftExpression(ref node);
			switch (GetToken())
			{
				case (int)CsLexerToken.Op_lt:
				case (int)CsLexerToken.Op_gt:
				case LessOrEqualToken:
				case GreaterOrEqualToken:
					node = this.MakeExpressionNode(GetTokenPosition(), GetTokenText(), RelationalNode, node);
					ReadNextToken();
					SyntaxRegion rightNode = null;
					// The right side recurses into this method, so "a < b < c" nests as a < (b <
					// c).
					if (!ParseRelationalExpression(ref rightNode))
					{
						ret = false;
					}
					if (rightNode != null)
					{
						node.AddChild(rightNode);
					}
					node.GetRange().SetEnd(currentPosition);
					break;
				case AsToken:
				case IsToken:
				case (int)JavaOnlyToken.Instanceof:
					node = this.MakeExpressionNode(GetTokenPosition(), GetTokenText(), TypeTestNode, node);
					ReadNextToken();
					// If the type operand fails, currentPosition is moved back to the current
					// token so that the node's range ends before the token that could not be
					// parsed.
					if (!this.ParseTypeOperand(node))
					{
						currentPosition = GetTokenPosition();
						ret = false;
					}
					node.GetRange().SetEnd(currentPosition);
					break;
			}
			return ret;
		}

		/// <summary>
		/// Only "&gt;&gt;&gt;=" is handled here. Its value is parsed as a full expression, which
		/// makes the operator right-associative; other assignment operators go to the base.
		/// </summary>
		protected override bool ParseAssignmentOperator(ref SyntaxRegion node)
		{
			bool ret = true;
			if (GetToken() == UnsignedShiftRightAssignToken)
			{
				node = this.MakeExpressionNode(GetTokenPosition(), GetTokenText(), AssignmentNode, node);
				ReadNextToken();
				SyntaxRegion valueNode = null;
				if (!this.ParseExpression(ref valueNode))
				{
					ret = false;
				}
				if (valueNode != null)
				{
					node.AddChild(valueNode);
				}
				node.GetRange().SetEnd(currentPosition);
				return ret;
			}
			return base.ParseAssignmentOperator(ref node);
		}

		protected override bool ParseShiftExpression(ref SyntaxRegion node)
		{
			// The base handles the shared shift operators first. A following ">>>" wraps the
			// result, and its right side recurses, so "a >>> b >>> c" nests as a >>> (b >>> c).
			bool ret = base.ParseShiftExpression(ref node);
			if (GetToken() == UnsignedShiftRightToken)
			{
				node = this.MakeExpressionNode(GetTokenPosition(), GetTokenText(), ShiftNode, node);
				ReadNextToken();
				SyntaxRegion rightNode = null;
				if (!ParseShiftExpression(ref rightNode))
				{
					ret = false;
				}
				if (rightNode != null)
				{
					node.AddChild(rightNode);
				}
				node.GetRange().SetEnd(currentPosition);
			}
			return ret;
		}

		/// <summary>
		/// Builds a SuperAccessNode for `super` and returns it through `node` without adding it to
		/// the tree. The following '(' or '.' is checked but not consumed, so the caller's suffix
		/// parsing continues from it; any other token is reported.
		/// </summary>
		protected virtual bool ParseInvocationSuffix(ref SyntaxRegion node)
		{
			bool ret = true;
			node = new SyntaxNode(GetTokenPosition(), GetTokenText(), SuperAccessNode);
			ReadNextToken();
			switch ((CsLexerToken)GetToken())
			{
				case CsLexerToken.Open_parens:
				case CsLexerToken.Dot:
					break;
				default:
					this.AddMissingUnitError();
					ret = false;
					break;
			}
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}

		protected override bool ParsePrimaryExpression(ref SyntaxRegion node)
		{
			if (GetToken() == (int)JavaOnlyToken.Super)
			{
				return this.ParseInvocationSuffix(ref node);
			}
			// Long literals are scanned by this class's ReadNumber, so they are turned into
			// literal nodes here.
			if (GetToken() == LongLiteralToken)
			{
				node = new SyntaxNode(GetTokenPosition(), GetTokenText(), LiteralNode);
				ReadNextToken();
				return true;
			}
			return base.ParsePrimaryExpression(ref node);
		}

		/// <summary>
		/// Tries to read a label. RestoreCaret rolls back when no name parses, so `break;` leaves
		/// the semicolon current, and a label found is stored as a Name marker.
		/// </summary>
		protected void ParseOptionalName(SyntaxRegion node)
		{
			string name = string.Empty;
			bool parsed = false;
			SaveCaret();
			try
			{
				parsed = this.ParseName(out name);
			}
			finally
			{
				RestoreCaret(!parsed);
			}
			if (parsed)
			{
				node.AddMarker(new XmlMarker(currentPosition, NetNodeType.Name.ToString(), name));
			}
		}

		/// <summary>
		/// Parses "break [label];". The node is added before the label is read, so the label marker
		/// lands on it.
		/// </summary>
		protected override bool ParseBreakStatement()
		{
			bool ret = true;
			SyntaxRegion node = new SyntaxNode(GetTokenPosition(), GetTokenText(), BreakStatementNode);
			this.AddNodeToCurrent(node);
			ReadNextToken();
			this.ParseOptionalName(node);
			if (!Accept(CsLexerToken.Semicolon))
			{
				ret = false;
			}
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}

		protected override bool ParseContinueStatement()
		{
			bool ret = true;
			SyntaxRegion node = new SyntaxNode(GetTokenPosition(), GetTokenText(), ContinueStatementNode);
			this.AddNodeToCurrent(node);
			ReadNextToken();
			this.ParseOptionalName(node);
			if (!Accept(CsLexerToken.Semicolon))
			{
				ret = false;
			}
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}

		/// <summary>
		/// Parses "assert condition [: message];" into an AssertStatementNode. The message is tried
		/// only when the condition parsed.
		/// </summary>
		protected virtual bool ParseReturnStatement2()
		{
			bool ret = true;
			SyntaxRegion node = new SyntaxNode(GetTokenPosition(), GetTokenText(), AssertStatementNode);
			this.AddNodeToCurrent(node);
			ReadNextToken();
			SyntaxRegion expressionNode = null;
			if (!this.ParseExpression(ref expressionNode))
			{
				ret = false;
			}
			if (expressionNode != null)
			{
				node.AddChild(expressionNode);
			}
			if (ret && GetToken() == ColonToken)
			{
				ReadNextToken();
				expressionNode = null;
				if (!this.ParseExpression(ref expressionNode))
				{
					ret = false;
				}
				if (expressionNode != null)
				{
					node.AddChild(expressionNode);
				}
			}
			if (!Accept(CsLexerToken.Semicolon))
			{
				ret = false;
			}
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}

		/// <summary>
		/// Parses "synchronized (expression) { ... }". The parenthesised expression is optional
		/// here, and the braced body is handed to OnAfterParse only when a '{' follows.
		/// </summary>
		protected virtual bool ParseLockStatement2()
		{
			bool ret = true;
			SyntaxRegion node = new SyntaxNode(GetTokenPosition(), GetTokenText(), SynchronizedStatementNode, NodeFlags.Block);
			this.AddNodeToCurrent(node);
			NodeStack().Push(node);
			try
			{
				ReadNextToken();
				if (GetToken() == (int)CsLexerToken.Open_parens)
				{
					ReadNextToken();
					SyntaxRegion expressionNode = null;
					if (!this.ParseExpression(ref expressionNode))
					{
						ret = false;
					}
					if (expressionNode != null)
					{
						node.AddChild(expressionNode);
					}
					if (!Accept(CsLexerToken.Close_parens))
					{
						ret = false;
					}
				}
				if (GetToken() == OpenBraceToken && !OnAfterParse())
				{
					ret = false;
				}
			}
			finally
			{
				NodeStack().Pop();
			}
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}

		protected override bool ParseCatchClause()
		{
			bool ret = true;
			// The node flags depend on whether the node on top of the stack is a try statement.
			SyntaxRegion node = new SyntaxNode(GetTokenPosition(), GetTokenText(), CatchClauseNode, (NodeFlags)(NodeStack().Peek().GetNodeType() != TryStatementNode ? 1 : 2));
			this.AddNodeToCurrent(node);
			NodeStack().Push(node);
			try
			{
				ReadNextToken();
				if (Accept(CsLexerToken.Open_parens))
				{
					// The catch parameter, with its modifiers, type and name, is parsed as a
					// fixed-variable declaration.
					if (!this.ParseFixedStatement2())
					{
						ret = false;
					}
					if (!Accept(CsLexerToken.Close_parens))
					{
						ret = false;
					}
				}
				else
				{
					ret = false;
				}
				if (!OnAfterParse())
				{
					ret = false;
				}
			}
			finally
			{
				NodeStack().Pop();
			}
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}

		/// <summary>
		/// Parses a for statement. It first tries the header through ParseForeachHeader2, which
		/// starts with a declared variable; if that fails, the caret is restored and the classic
		/// "init; condition; iterator" form is parsed.
		/// </summary>
		protected override bool ParseForStatement()
		{
			bool ret = true;
			SyntaxRegion node = new SyntaxNode(GetTokenPosition(), GetTokenText(), ForStatementNode, NodeFlags.Block);
			this.AddNodeToCurrent(node);
			NodeStack().Push(node);
			try
			{
				ReadNextToken();
				if (Accept(CsLexerToken.Open_parens))
				{
					bool foreachParsed = false;
					SaveCaret();
					try
					{
						foreachParsed = this.ParseForeachHeader2();
					}
					finally
					{
						RestoreCaret(!foreachParsed);
					}
					if (!foreachParsed)
					{
						// Each clause of the classic form may be empty. An empty clause is
						// detected by the next token being ';', or ')' for the iterator.
						if (GetToken() != (int)CsLexerToken.Semicolon && !this.ParseForInitializer())
						{
							ret = false;
						}
						if (Accept(CsLexerToken.Semicolon))
						{
							if (GetToken() != (int)CsLexerToken.Semicolon && !this.ParseForCondition())
							{
								ret = false;
							}
						}
						else
						{
							ret = false;
						}
						if (Accept(CsLexerToken.Semicolon))
						{
							if (GetToken() != (int)CsLexerToken.Close_parens && !this.ParseForIterator())
							{
								ret = false;
							}
						}
						else
						{
							ret = false;
						}
					}
					if (!Accept(CsLexerToken.Close_parens))
					{
						ret = false;
					}
				}
				else
				{
					ret = false;
				}
				if (!ParseEmbeddedStatement())
				{
					ret = false;
				}
			}
			finally
			{
				NodeStack().Pop();
			}
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}

		/// <summary>
		/// Trial parse of a for header that starts with a declared variable, as in "String s :
		/// items" or "int i = 0; i &lt; n; i++". The node is attached to the tree only on success,
		/// so a failed attempt leaves no stray nodes.
		/// </summary>
		protected virtual bool ParseForeachHeader2()
		{
			bool ret = false;
			SyntaxRegion node = new SyntaxNode(GetTokenPosition(), GetTokenText(), ForeachVariableNode);
			NodeStack().Push(node);
			try
			{
				ISyntaxNodeList modifiers = null;
				ParseModifiers(ref modifiers);
				if (modifiers != null)
				{
					node.SetModifiers(modifiers);
				}
				Point tmpPos = GetTokenPosition();
				string typeName, name;
				if (this.ParseTypeWithRanks(out typeName) && this.ParseName(out name))
				{
					ret = true;
					node.SetName(name);
					node.AddMarker(new XmlMarker(tmpPos, NetNodeType.Type.ToString(), typeName));
					if (!this.ParseForeachIterable())
					{
						ret = false;
					}
				}
				else
				{
					ret = false;
				}
			}
			finally
			{
				NodeStack().Pop();
			}
			if (ret)
			{
				this.AddNodeToCurrent(node);
			}
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}

		/// <summary>
		/// After the variable, a ':' introduces the iterable expression. Otherwise the rest of the
		/// declaration and the condition and iterator clauses are parsed, so classic loops that
		/// declare their counter also succeed on this path.
		/// </summary>
		protected virtual bool ParseForeachIterable()
		{
			bool ret = true;
			SyntaxRegion node = new SyntaxNode(GetTokenPosition(), GetTokenText(), ForControlNode);
			this.AddNodeToCurrent(node);
			NodeStack().Push(node);
			try
			{
				if (GetToken() == ColonToken)
				{
					ReadNextToken();
					SyntaxRegion expressionNode = null;
					if (!this.ParseExpression(ref expressionNode))
					{
						ret = false;
					}
					if (expressionNode != null)
					{
						node.AddChild(expressionNode);
					}
				}
				else
				{
					if (GetToken() != (int)CsLexerToken.Semicolon && !this.ParseParameterItem())
					{
						ret = false;
					}
					if (Accept(CsLexerToken.Semicolon))
					{
						if (GetToken() != (int)CsLexerToken.Semicolon && !this.ParseForCondition())
						{
							ret = false;
						}
					}
					else
					{
						ret = false;
					}
					if (Accept(CsLexerToken.Semicolon))
					{
						if (GetToken() != (int)CsLexerToken.Close_parens && !this.ParseForIterator())
						{
							ret = false;
						}
					}
					else
					{
						ret = false;
					}
				}
			}
			finally
			{
				NodeStack().Pop();
			}
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}

		/// <summary>
		/// Parses an optional array rank and then the remaining declarators of a loop-variable
		/// declaration.
		/// </summary>
		protected virtual bool ParseParameterItem()
		{
			bool ret = true;
			if (!this.ParseOptionalArrayRank())
			{
				ret = false;
			}
			if (!this.ParseDeclarators(NetNodeType.Parameter))
			{
				ret = false;
			}
			return ret;
		}

		/// <summary>
		/// Parses a catch parameter. The node is pushed while modifiers are read so that
		/// annotations attach to it, and the variable itself is then parsed as a fixed-variable
		/// declaration.
		/// </summary>
		protected virtual bool ParseFixedStatement2()
		{
			bool ret = true;
			SyntaxRegion node = new SyntaxNode(GetTokenPosition(), string.Empty, ParameterNode, NodeFlags.Declaration);
			ISyntaxNodeList modifiers = null;
			NodeStack().Push(node);
			try
			{
				ParseModifiers(ref modifiers);
			}
			finally
			{
				NodeStack().Pop();
			}
			if (modifiers != null)
			{
				node.SetModifiers(modifiers);
			}
			if (!this.ParseVariableDeclaration(GetTokenPosition(), NetNodeType.FixedVariable))
			{
				ret = false;
			}
			return ret;
		}

		protected virtual bool ParseAttributeSection(ref SyntaxRegion node, ref bool parsed)
		{
			bool ret = true;
			parsed = true;
			SaveCaret();
			try
			{
				node = new SyntaxNode(GetTokenPosition(), string.Empty, AnnotationNode);
				if (GetToken() == AtToken)
				{
					ReadNextToken();
					if (GetToken() == (int)CsLexerToken.Identifier_Literal)
					{
						Point tmpPos = GetTokenPosition();
						string typeName = string.Empty;
						if (this.ParseTypeWithRanks(out typeName))
						{
							node.AddMarker(new XmlMarker(tmpPos, NetNodeType.Type.ToString(), typeName));
						}
						else
						{
							ret = false;
						}
						// An annotation without '(...)' is a marker annotation, and the node is
						// kept.
						if (GetToken() == (int)CsLexerToken.Open_parens)
						{
							ReadNextToken();
							// Arguments are read until no comma follows, each as either "name =
							// value" or a bare value.
							while (!IsEof())
							{
								SyntaxRegion argumentNode = null;
								if (!this.ParseAttributeTargetSpecifier(ref argumentNode))
								{
									ret = false;
								}
								if (argumentNode != null)
								{
									node.AddChild(argumentNode);
								}
								if (GetToken() != (int)CsLexerToken.Comma)
								{
									break;
								}
								ReadNextToken();
							}
							if (!Accept(CsLexerToken.Close_parens))
							{
								ret = false;
							}
						}
					}
					else
					{
						parsed = false;
					}
				}
				else
				{
					// A call made when the current token is not '@' is reported as a failure, but
					// `parsed` stays true.
					ret = false;
				}
				node.GetRange().SetEnd(currentPosition);
			}
			finally
			{
				RestoreCaret(!parsed);
			}
			return ret;
		}

		protected virtual bool ParseAttributeTargetSpecifier(ref SyntaxRegion node)
		{
			bool ret = true;
			Point tmpPos = GetTokenPosition();
			bool named = false;
			node = null;
			SaveCaret();
			string name;
			try
			{
				if (this.ParseName(out name))
				{
					if (GetToken() == (int)CsLexerToken.Assign)
					{
						node = new SyntaxNode(tmpPos, name, AnnotationArgumentNode);
						ReadNextToken();
						named = true;
					}
				}
			}
			finally
			{
				RestoreCaret(!named);
			}
			SyntaxRegion valueNode = null;
			if (!this.ParseAttributeOrType(ref valueNode))
			{
				ret = false;
			}
			if (valueNode != null)
			{
				if (node != null)
				{
					node.AddChild(valueNode);
				}
				else
				{
					node = valueNode;
				}
			}
			return ret;
		}

		/// <summary>
		/// An annotation value may be a nested annotation, a braced list, or an expression. An '@'
		/// that does not start an annotation falls through to the expression parser.
		/// </summary>
		protected virtual bool ParseAttributeOrType(ref SyntaxRegion node)
		{
			if (this.IsAttributeStart())
			{
				bool ret = true;
				bool parsed = false;
				if (!this.ParseAttributeSection(ref node, ref parsed))
				{
					ret = false;
				}
				if (parsed)
				{
					return ret;
				}
			}
			if (GetToken() == OpenBraceToken)
			{
				ReadNextToken();
				return this.ParseTupleElements(ref node) && this.AcceptToken(CloseBraceToken);
			}
			return this.ParseExpression(ref node);
		}

		/// <summary>
		/// Collects braced annotation-array elements under an ArrayInitializerNode. A leading comma
		/// or an empty slot between commas is skipped without an error.
		/// </summary>
		protected virtual bool ParseTupleElements(ref SyntaxRegion node)
		{
			node = new SyntaxNode(GetTokenPosition(), string.Empty, ArrayInitializerNode);
			SyntaxRegion elementNode = null;
			bool ret = GetToken() == (int)CsLexerToken.Comma || this.ParseAttributeOrType(ref elementNode);
			if (elementNode != null)
			{
				node.AddChild(elementNode);
			}
			while (GetToken() == (int)CsLexerToken.Comma)
			{
				ReadNextToken();
				elementNode = null;
				if (GetToken() != (int)CsLexerToken.Comma && !this.ParseAttributeOrType(ref elementNode))
				{
					ret = false;
				}
				if (elementNode != null)
				{
					node.AddChild(elementNode);
				}
			}
			return ret;
		}

		protected override bool ParseStatementOrDeclaration()
		{
			// A local declaration starting with `final` is parsed as a constant statement.
			if (GetToken() == (int)JavaOnlyToken.Final)
			{
				return this.ParseConstantStatement();
			}
			return base.ParseStatementOrDeclaration();
		}

		/// <summary>
		/// Routes `assert`, `synchronized` and local `class` declarations to this class's parsers
		/// before falling back to the base statement parser.
		/// </summary>
		protected override bool ParseEmbeddedStatement()
		{
			switch (GetToken())
			{
				case (int)JavaOnlyToken.Assert:
					return this.ParseReturnStatement2();
				case (int)JavaOnlyToken.Synchronized:
					return this.ParseLockStatement2();
				case (int)CsLexerToken.Class:
					return ParseMemberByKeyword(null);
				default:
					return base.ParseEmbeddedStatement();
			}
		}

		/// <summary>
		/// Parses enum-constant arguments into an ArrayInitializerNode. Empty slots between commas
		/// are skipped the same way as in ParseTupleElements, and the node's range is closed at the
		/// end.
		/// </summary>
		protected virtual bool ParseArgumentList2(ref SyntaxRegion node)
		{
			node = new SyntaxNode(GetTokenPosition(), string.Empty, ArrayInitializerNode);
			SyntaxRegion argumentNode = null;
			bool ret = GetToken() == (int)CsLexerToken.Comma || this.ParseExpression(ref argumentNode);
			if (argumentNode != null)
			{
				node.AddChild(argumentNode);
			}
			while (GetToken() == (int)CsLexerToken.Comma)
			{
				ReadNextToken();
				argumentNode = null;
				if (GetToken() != (int)CsLexerToken.Comma && !this.ParseExpression(ref argumentNode))
				{
					ret = false;
				}
				if (argumentNode != null)
				{
					node.AddChild(argumentNode);
				}
			}
			node.GetRange().SetEnd(currentPosition);
			return ret;
		}
	}
}
