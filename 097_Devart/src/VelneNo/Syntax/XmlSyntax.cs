/*
 * Provides XML syntax highlighting and outline parsing on top of a state-machine scanner.
 * BuildRules binds each lexer state to scan methods, and each scan method advances
 * m_cursorPosition over m_text, returns a token kind and may switch state. ParseSource then reads
 * tokens through ParseNext and builds a tree of syntax nodes. NodeStack is the shared state here:
 * new nodes attach to its top, and element bodies, attribute groups and end-tag checks push or
 * read it. DocCommentHighlighter reuses the same parser on "///" or "'''" comment lines and
 * afterwards moves positions back by the prefix it stripped. Three list classes give typed
 * indexers over RangeHelper.
 */
using System;
using System.Drawing;

using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using VelneNo.Syntax;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	/// <summary>
	/// Represents a marker with kind, value and location inside the xml content.
	/// </summary>
	internal class XmlMarker : IObjectValue
	{
		public XmlMarker()
		{
		}

		public XmlMarker(System.Drawing.Point location, string kind, object value)
		{
			m_position = location;
			m_kind = kind;
			m_value = value;
		}

		/// <summary>
		/// Starts as Point.Empty when the parameterless constructor is used.
		/// </summary>
		private System.Drawing.Point m_position = System.Drawing.Point.Empty;
		/// <summary>
		/// Gets or sets marker location
		/// </summary>
		public System.Drawing.Point Location
		{
			get { return m_position; }
			set { m_position = value; }
		}

		private string m_kind = string.Empty;
		/// <summary>
		/// Gets or sets marker kind
		/// </summary>
		public string Kind
		{
			get { return m_kind; }
			set { m_kind = value; }
		}

		private object m_value;
		/// <summary>
		/// Gets or sets marker value
		/// </summary>
		public object Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		/// <summary>
		/// Only an empty kind falls back to the type name; a null kind is returned as null.
		/// </summary>
		public override string ToString()
		{
			return Kind != string.Empty ? Kind : base.ToString();
		}
	}

	/// <summary>
	/// Represents lexer for analysis and highliting xml.
	/// </summary>
	[System.Drawing.ToolboxBitmap(typeof(XmlHighlighter), "Images.XmlParser.bmp")]
	[ToolboxItem(true)]
	internal class XmlHighlighter : SyntaxHighlighter
	{
		/// <summary>
		/// Finite state machine state
		/// </summary>
		protected const int StateText = 0;
		/// <summary>
		/// SwitchState moves between these values; which state is active decides which rules from
		/// BuildRules see the next character.
		/// </summary>
		protected const int StateTag = 1;
		protected const int StateTagAttributes = 2;
		protected const int StateComment = 3;
		protected const int StateCdata = 4;

		/// <summary>
		/// Compared against the text right after '&lt;', so the full opener matched is
		/// "&lt;![CDATA[".
		/// </summary>
		private const string BEGIN_CDATA = "![CDATA[";

		/// <summary>
		/// Token kinds
		/// </summary>
		private const int TokenNone = 0;
		private const int TokenWhitespace = 1;
		private const int TokenText = 2;
		private const int TokenOpenTag = 3;
		private const int TokenCloseTag = 4;
		private const int TokenOpenEndTag = 5;
		private const int TokenCloseEndTag = 6;
		private const int TokenEquals = 7;
		private const int TokenTagName = 8;
		private const int TokenParamName = 9;
		private const int TokenParamValue = 10;
		private const int TokenComment = 11;
		private const int TokenCdata = 12;
		private const int TokenCdataText = 13;

		/// <summary>
		/// Delegates created in BuildRules; each one advances the cursor and returns one of the
		/// Token constants.
		/// </summary>
		protected LSStateFunction WhitespaceRule;
		protected LSStateFunction TagDelimiterRule;
		protected LSStateFunction EqualsRule;
		protected LSStateFunction QuotedValueRule;
		protected LSStateFunction TagNameRule;
		protected LSStateFunction TextRule;
		protected LSStateFunction AttributeNameRule;
		protected LSStateFunction AttributeValueRule;
		protected LSStateFunction NumberRule;
		protected LSStateFunction CommentStartRule;
		protected LSStateFunction CommentRule;
		protected LSStateFunction CdataRule;
		protected LSStateFunction CdataEndRule;
		/// <summary>
		/// Set by ParseNext to the end of the token current at the time of the call, before it
		/// advances; parse methods use it as the end point of node ranges.
		/// </summary>
		protected System.Drawing.Point StartPosition;

		public XmlHighlighter()
		{
		}

		protected override void InitializeLanguage()
		{
			Keywords.Add(@"xml");
		}

		protected override void RegisterStyles()
		{
			RegisterStyle("idents", Color.Maroon);
			RegisterStyle("numbers", Color.Green);
			RegisterStyle("reswords", Color.Red);
			RegisterStyle("comments", Color.Green, FontStyle.Regular, true);
			RegisterStyle("xml_comments", Color.Gray, FontStyle.Regular, true);
			RegisterStyle("symbol", SystemColors.ControlText);
			RegisterStyle("whitespace", Color.Empty);
			RegisterStyle("strings", Color.Blue);
			RegisterStyle("directives", Color.Blue);
		}

		/// <summary>
		/// The base rules are built first; then each state gets rules keyed by a character, a
		/// character range or no character.
		/// </summary>
		protected override void BuildRules()
		{
			base.BuildRules();

			WhitespaceRule = new LSStateFunction(ScanWhitespace);
			TagDelimiterRule = new LSStateFunction(ScanTagOpen);
			EqualsRule = new LSStateFunction(ScanEquals);
			QuotedValueRule = new LSStateFunction(ScanQuoted);
			TagNameRule = new LSStateFunction(ScanTagName);
			TextRule = new LSStateFunction(ScanText);
			AttributeValueRule = new LSStateFunction(ScanAttributeValue);
			AttributeNameRule = new LSStateFunction(ScanAttributeName);
			NumberRule = new LSStateFunction(ScanSymbol);
			CommentStartRule = new LSStateFunction(ScanCommentStart);
			CommentRule = new LSStateFunction(ScanComment);
			CdataRule = new LSStateFunction(ScanCdataBody);
			CdataEndRule = new LSStateFunction(ScanCdataEnd);

			// In text state '<' goes to the tag scanner, and the rule added without a character
			// handles other input.
			AddRule(StateText, TextRule);
			AddRule(StateText, '<', TagDelimiterRule);
			AddRule(StateTag, WhitespaceRule);
			// A '<' inside a tag starts a new tag rather than ending the current one.
			AddRule(StateTag, new char[] { '/', '>', '<' }, TagDelimiterRule);
			AddRule(StateTag, '=', EqualsRule);
			AddRule(StateTag, new char[] { '"', '\'' }, QuotedValueRule);
			// Only a letter can start a name here; digits, '_', ':' and '-' are accepted later by
			// SkipXmlName.
			AddRule(StateTag, 'a', 'z', TagNameRule);
			AddRule(StateTag, 'A', 'Z', TagNameRule);
			AddRule(StateTagAttributes, WhitespaceRule);
			// After '=' the state is StateTagAttributes until a value is read; every value scanner
			// switches back to StateTag.
			AddRule(StateTagAttributes, new char[] { '/', '>' }, TagDelimiterRule);
			AddRule(StateTagAttributes, new char[] { '"', '\'' }, AttributeValueRule);
			AddRule(StateTagAttributes, 'A', 'Z', AttributeNameRule);
			AddRule(StateTagAttributes, 'a', 'z', AttributeNameRule);
			// A digit after '=' is read by ScanSymbol as an unquoted numeric value.
			AddRule(StateTagAttributes, '0', '9', NumberRule);
			AddRule(StateComment, CommentRule);
			// Inside CDATA a ']' is checked for "]]>"; every other character goes to the body
			// scanner.
			AddRule(StateCdata, ']', CdataEndRule);
			AddRule(StateCdata, CdataRule);
		}

		/// <summary>
		/// The argument is a token kind. The delimiters, '=' and the CDATA markers share one
		/// result, as do text and CDATA text, and any kind not listed gets the default.
		/// </summary>
		protected override int MapTokenType(int state)
		{
			switch (state)
			{
				case TokenOpenTag:
				case TokenCloseTag:
				case TokenOpenEndTag:
				case TokenCloseEndTag:
				case TokenEquals:
				case TokenCdata:
					return 7;
				case TokenTagName:
					return 0;
				case TokenParamName:
					return 2;
				case TokenParamValue:
					return 8;
				case TokenText:
				case TokenCdataText:
					return 5;
				case TokenComment:
					return 3;
				default:
					return 6;
			}
		}

		/// <summary>
		/// Reached from ScanTagOpen with the cursor on '!' after "&lt;". It steps over '!' and, if
		/// "--" follows, steps past it and enters comment state; e.g. "&lt;!--x" leaves the cursor
		/// at 4, on 'x'. Otherwise the cursor stays past '!' and an open tag is returned.
		/// </summary>
		protected virtual int ScanCommentStart()
		{
			bool lessThanOnLeft = ((m_cursorPosition > 0) && (m_text[m_cursorPosition - 1] == '<'));

			m_cursorPosition++;

			// Requiring the cursor to be below Length - 1 keeps m_cursorPosition + 1 inside the
			// text.
			if (lessThanOnLeft && (m_cursorPosition < m_text.Length - 1) && (m_text[m_cursorPosition] == '-') && (m_text[m_cursorPosition + 1] == '-'))
			{
				m_cursorPosition += 2;
				SwitchState(StateComment);
				return TokenComment;
			}
			return TokenOpenTag;
		}

		/// <summary>
		/// Consumes up to and including "--&gt;" and returns to text state. If the end is not
		/// found, the rest of the text is consumed and the state stays StateComment, so the next
		/// scan keeps producing comment tokens.
		/// </summary>
		protected virtual int ScanComment()
		{
			int textLength = m_text.Length;
			// Even at the end of the text the cursor moves one step, so each call advances.
			if (m_cursorPosition < textLength)
				while (true)
				{
					// The textLength - 2 bound keeps the lookahead at +2 inside the text.
					if ((m_cursorPosition < textLength - 2) && (m_text[m_cursorPosition] == '-') && (m_text[m_cursorPosition + 1] == '-') && (m_text[m_cursorPosition + 2] == '>'))
					{
						m_cursorPosition += 3;
						SwitchState(StateText);
						break;
					}
					m_cursorPosition++;

					if (m_cursorPosition >= textLength)
						break;
				}
			else
				m_cursorPosition++;

			return TokenComment;
		}

		/// <summary>
		/// A ']' that is not the start of "]]&gt;" is treated as ordinary CDATA content.
		/// </summary>
		protected virtual int ScanCdataEnd()
		{
			int textLength = m_text.Length;
			if ((m_cursorPosition < textLength - 2) && (m_text[m_cursorPosition] == ']') && (m_text[m_cursorPosition + 1] == ']') && (m_text[m_cursorPosition + 2] == '>'))
			{
				m_cursorPosition += 3;
				SwitchState(StateText);
				return TokenCdata;
			}
			return ScanCdataBody();
		}

		/// <summary>
		/// Stops before "]]&gt;" without consuming it. The next scan then starts on ']' and reaches
		/// ScanCdataEnd, which closes the section.
		/// </summary>
		protected virtual int ScanCdataBody()
		{
			int textLength = m_text.Length;
			if (m_cursorPosition < textLength)
				while (true)
				{
					if ((m_cursorPosition < textLength - 2) && (m_text[m_cursorPosition] == ']') && (m_text[m_cursorPosition + 1] == ']') && (m_text[m_cursorPosition + 2] == '>'))
						break;

					m_cursorPosition++;

					if (m_cursorPosition >= textLength)
						break;
				}
			else
				m_cursorPosition++;

			return TokenCdataText;
		}

		protected virtual int ScanWhitespace()
		{
			SkipWhiteSpace();
			return TokenWhitespace;
		}

		/// <summary>
		/// The character that triggered the rule is always taken; scanning then runs to the next
		/// '&lt;', which is excluded. For "ab&lt;c" from 0 the cursor stops at 2.
		/// </summary>
		protected virtual int ScanText()
		{
			m_cursorPosition++;
			int textLength = m_text.Length;
			while (m_cursorPosition < textLength)
			{
				char ch = m_text[m_cursorPosition];
				if (ch == '<')
					break;
				m_cursorPosition++;
			}
			return TokenText;
		}

		/// <summary>
		/// Handles '&lt;', '&gt;' and '/'. "&lt;/" gives an open end tag, "&lt;![CDATA[" enters
		/// CDATA state, "&lt;!--" enters comment state, and any other '&lt;' is a plain open tag. A
		/// '/' not followed by '&gt;' returns TokenNone after stepping past the '/'.
		/// </summary>
		protected virtual int ScanTagOpen()
		{
			char ch = m_text[m_cursorPosition];
			int textLength = m_text.Length;
			m_cursorPosition++;
			if (ch == '<')
			{
				// Tag state is set first; the CDATA and comment branches below override it.
				SwitchState(StateTag);
				if (m_cursorPosition < textLength)
				{
					ch = m_text[m_cursorPosition];
					if (ch == '/')
					{
						this.m_cursorPosition++;
						return TokenOpenEndTag;
					}
					if (ch == '!')
					{
						string subText = m_text.Substring(m_cursorPosition);
						if (subText.StartsWith(BEGIN_CDATA))
						{
							SwitchState(StateCdata);
							m_cursorPosition += BEGIN_CDATA.Length;
							return TokenCdata;
						}
					}
					// The cursor is still on '!', so ScanCommentStart can find the '<' just before
					// it.
					if ((ch == '!') && (m_cursorPosition < textLength - 2) && (m_text[m_cursorPosition + 1] == '-') && (m_text[m_cursorPosition + 2] == '-'))
						return ScanCommentStart();
					return TokenOpenTag;
				}
				return TokenOpenTag;
			}
			if (ch == '>')
			{
				SwitchState(StateText);
				return TokenCloseTag;
			}
			if ((ch == '/') && (m_cursorPosition < textLength))
			{
				ch = m_text[m_cursorPosition];
				if (ch == '>')
				{
					m_cursorPosition++;
					SwitchState(StateText);
					return TokenCloseEndTag;
				}
			}
			return TokenNone;
		}

		/// <summary>
		/// After '=' the next token is read as an attribute value.
		/// </summary>
		protected virtual int ScanEquals()
		{
			m_cursorPosition++;
			SwitchState(StateTagAttributes);
			return TokenEquals;
		}

		/// <summary>
		/// Reads from the opening quote to the next quote of the same character, both included, so
		/// "a'b" in double quotes is one value. There is no escape handling, and an unterminated
		/// value runs to the end of the text.
		/// </summary>
		protected virtual int ScanQuoted()
		{
			int textLength = m_text.Length;
			char quote = m_text[m_cursorPosition];
			m_cursorPosition++;
			while (m_cursorPosition < textLength)
			{
				char ch = m_text[m_cursorPosition];
				if (ch == quote)
				{
					m_cursorPosition++;
					break;
				}
				m_cursorPosition++;
			}
			return TokenParamValue;
		}

		protected virtual int ScanAttributeValue()
		{
			ScanQuoted();
			SwitchState(StateTag);
			return TokenParamValue;
		}

		/// <summary>
		/// An unquoted word after '=' is returned as a value token, the same kind a quoted value
		/// gets.
		/// </summary>
		protected virtual int ScanAttributeName()
		{
			SkipXmlName();
			SwitchState(StateTag);
			return TokenParamValue;
		}

		protected virtual int ScanSymbol()
		{
			SkipNumber();
			SwitchState(StateTag);
			return TokenParamValue;
		}

		/// <summary>
		/// The first character was already matched by a rule and is consumed unchecked. Letters,
		/// digits, '_', ':' and '-' follow, so "ns:a-b=x" stops at '='.
		/// </summary>
		protected override void SkipXmlName()
		{
			m_cursorPosition++;
			int textLength = m_text.Length;
			while (m_cursorPosition < textLength)
			{
				char ch = m_text[m_cursorPosition];
				if (!
					(
					(ch >= 'a') && (ch <= 'z')
					|| (ch >= 'A') && (ch <= 'Z')
					|| (ch >= '0') && (ch <= '9')
					|| (ch == '_')
					|| (ch == ':')
					|| (ch == '-')
					)
				)
					break;
				m_cursorPosition++;
			}
		}

		/// <summary>
		/// The characters before the name decide its kind. Directly after "&lt;" or "&lt;/" it is a
		/// tag name; otherwise it is an attribute name. In "&lt;a b=" 'a' is a tag name and 'b' a
		/// parameter name, and in "&lt; a" the space makes 'a' a parameter name.
		/// </summary>
		protected virtual int ScanTagName()
		{
			int kind = ((m_cursorPosition > 0) && (m_text[m_cursorPosition - 1] == '<') ||
				((m_cursorPosition > 1) && (m_text[m_cursorPosition - 1] == '/') && (m_text[m_cursorPosition - 2] == '<'))) ?
				TokenTagName : TokenParamName;
			SkipXmlName();
			return kind;
		}

		/// <summary>
		/// The state is reset and the first significant token is read before tree building, which
		/// expects a current token.
		/// </summary>
		public override void ParseSource()
		{
			ResetState();
			ParseNext();
			ValidateElements();
			base.ParseSource();
		}

		public override void SetDefaultOptions()
		{
			UpdateState(SyntaxCapabilities.LineScan | SyntaxCapabilities.CaretPosChanged);
		}

		/// <summary>
		/// Function id 0 is the start state; there '&lt;' is classed as punctuation and every other
		/// case is left to the base class.
		/// </summary>
		public override CharClass ClassifyCharacter(FsmAction action)
		{
			if (action.FunctionID == 0) //Start state
			{
				char ch = action.Ch;
				if (ch == '<')
					return CharClass.Punctuation;
			}
			return base.ClassifyCharacter(action);
		}

		protected virtual bool IsCommentKind(int token)
		{
			return token == TokenComment;
		}

		/// <summary>
		/// No-token, comment and CDATA tokens are skipped by ParseNext, so CDATA never reaches the
		/// tree. Text and whitespace are returned to the parser, which handles them in default
		/// branches.
		/// </summary>
		protected override bool IsPrintableToken(int nextToken)
		{
			return (nextToken != TokenNone) &&
				!IsCommentKind(nextToken) &&
				(nextToken != TokenCdata) &&
				(nextToken != TokenCdataText);
		}

		/// <summary>
		/// Merges a run of consecutive comment tokens into one node. An unterminated comment spread
		/// over several tokens therefore becomes a single node, flagged multi-line if the line
		/// changed during the run.
		/// </summary>
		protected virtual bool ParseComments()
		{
			int startLine = m_currentLine;
			SyntaxRegion comment = new global::SyntaxNode(TokenPosition, string.Empty, 7, NodeFlags.None);
			AddToParent(comment);
			Point commentEnd = TokenEnd;
			while (IsCommentKind(TokenKind))
			{
				commentEnd = TokenEnd;
				NextToken();
			}
			if (m_currentLine != startLine)
				comment.Flags = comment.Flags | NodeFlags.MultyLine;
			comment.Range.End = commentEnd;
			return true;
		}

		/// <summary>
		/// Comment runs found while skipping become nodes under the current NodeStack top. After
		/// ParseComments, TokenKind already holds the next non-comment token, so it is reused
		/// instead of calling NextToken again.
		/// </summary>
		protected virtual int ParseNext()
		{
			StartPosition = TokenEnd;
			int nextToken = NextToken();
			while (!this.Eof && !IsPrintableToken(nextToken))
				if (IsCommentKind(TokenKind))
				{
					ParseComments();
					nextToken = TokenKind;
				}
				else
					nextToken = NextToken();
			return nextToken;
		}

		protected virtual void AddToParent(SyntaxRegion node)
		{
			NodeStack.Peek().AddNode(node);
		}

		/// <summary>
		/// Moves forward to the '&gt;' closing an end tag, then one token past it, so "&lt;/a
		/// &gt;" is consumed whole.
		/// </summary>
		protected virtual void SkipToEndTag()
		{
			while (!Eof)
			{
				if (TokenKind == TokenCloseTag)
					break;
				ParseNext();
			}
			ParseNext();
		}

		/// <summary>
		/// Works on the node at the top of NodeStack. Its first tag name becomes its TagName, and
		/// attribute names go to ParseAttributes. "/&gt;" finishes the element with no children.
		/// After '&gt;' the children are parsed by ParseEndTag, unless the token after '&lt;' was
		/// "!", in which case no end tag is looked for.
		/// </summary>
		protected virtual bool ParseElementContent()
		{
			bool eResult = true;
			SyntaxRegion charData = NodeStack.Peek();
			bool AnswerElementNode = (CurToken == "!");
			while (!Eof)
			{
				// Token kinds are read through the XmlLexerToken enumeration here and in the other
				// parse methods.
				switch ((XmlLexerToken)TokenKind)
				{
					case XmlLexerToken.ParamName:
						{
							if (!this.ParseAttributes())
								eResult = false;
							break;
						}
					case XmlLexerToken.TagName:
						{
							if (charData.TagName == String.Empty)
								charData.TagName = CurToken;
							ParseNext();
							break;
						}
					case XmlLexerToken.CloseEndTag:
						{
							charData.AddItem(new XmlMarker(TokenPosition, XmlLexerToken.CloseEndTag.ToString(), null));
							ParseNext();
							return eResult;
						}
					case XmlLexerToken.CloseTag:
						{
							charData.AddItem(new XmlMarker(TokenPosition, XmlLexerToken.CloseTag.ToString(), null));
							ParseNext();
							if (!AnswerElementNode)
								if (!ParseEndTag())
									eResult = false;
							return eResult;
						}
					default:
						{
							ParseNext();
							break;
						}
				}
			}
			return eResult;
		}

		protected virtual bool ParseElementBody(SyntaxRegion tagNode)
		{
			bool eResult = true;
			ParseNext();
			bool AnswerElementNode = (CurToken == "?");
			NodeStack.Push(tagNode);
			try
			{
				if (!ParseElementContent())
					eResult = false;
			}
			finally
			{
				NodeStack.Pop();
			}
			tagNode.Range.End = StartPosition;
			if (!AnswerElementNode)
			{
				Point finish = tagNode.Range.End;
				if (finish.Y != tagNode.Range.Start.Y)
				{
					tagNode.Flags = NodeFlags.XmlEndTag | NodeFlags.MultyLine;
					tagNode.AddItem(new XmlMarker(StartPosition, NodePropertyKeys.EndTag, null));
				}
			}
			return eResult;
		}

		protected virtual bool ParseOpenTagNode()
		{
			// The node is attached to its parent before its body is parsed, so siblings keep
			// source order.
			SyntaxRegion tagNode = new global::SyntaxNode(TokenPosition, string.Empty, 2);
			AddToParent(tagNode);
			return ParseElementBody(tagNode);
		}

		/// <summary>
		/// Parses the content of the NodeStack top until its end tag. Open tags recurse through
		/// ParseOpenTagNode, and every other token becomes a plain node of kind 6.
		/// </summary>
		protected virtual bool ParseEndTag()
		{
			bool eResult = true;
			SyntaxRegion parentListElement = NodeStack.Peek();
			while (!Eof)
			{
				XmlLexerToken kind = (XmlLexerToken)TokenKind;
				switch (kind)
				{
					case XmlLexerToken.OpenEndTag:
						{
							// Created before the name is known but attached only if the name after
							// "</" matches the parent's tag name.
							SyntaxRegion endTag = new global::SyntaxNode(TokenPosition, string.Empty, 3, NodeFlags.MultyLine);
							PushParseOff();
							try
							{
								ParseNext();
								if ((TokenKind == TokenTagName) && (CurToken == parentListElement.TagName))
									parentListElement.AddNode(endTag);
							}
							finally
							{
								PopParseOff(CurToken != parentListElement.TagName);
							}
							// On a mismatch an "expected end tag" error is recorded on the parent
							// and the method returns with the mismatched name as the current
							// token, so the enclosing level continues from it.
							if (CurToken != parentListElement.TagName)
							{
								parentListElement.AddParserError(new MarkerCopy(TokenPosition, parentListElement.TagName, String.Format("{0} end tag {1}", parentListElement.TagName, CommonLabels.Expected)));
								return eResult;
							}
							SkipToEndTag();
							endTag.Range.End = StartPosition;
							return eResult;
						}
					case XmlLexerToken.OpenTag:
						{
							if (!ParseOpenTagNode())
								eResult = false;
							break;
						}
					case XmlLexerToken.CloseTag:
					default:
						{
							AddToParent(new global::SyntaxNode(TokenPosition, CurToken, 6));
							ParseNext();
							break;
						}
				}
			}
			return eResult;
		}

		/// <summary>
		/// Collects name and value pairs into a temporary container that is pushed while scanning,
		/// so comments met in between attach to it. A value needs a preceding name, with any '='
		/// skipped; a value without a name is dropped.
		/// </summary>
		protected virtual bool ParseAttributes()
		{
			string ParamName = String.Empty;
			Point PosParamName = Point.Empty;
			SyntaxRegion ParamNode = null;
			SyntaxRegion TagArrt = new global::SyntaxNode(TokenPosition, String.Empty, 5);
			NodeStack.Push(TagArrt);
			try
			{
				bool End = false;
				while (!(Eof || End))
				{
					switch ((XmlLexerToken)TokenKind)
					{
						case XmlLexerToken.ParamName:
							{
								PosParamName = TokenPosition;
								ParamName = CurToken;
								ParseNext();
								break;
							}
						case XmlLexerToken.ParamValue:
							{
								if (ParamName != String.Empty)
								{
									ParamNode = new global::SyntaxNode(PosParamName, ParamName, 4);
									ParamNode.AddItem(new XmlMarker(TokenPosition, XmlNodeType.XmlParameter.ToString(), CurToken));
									ParamNode.Range.End = TokenEnd;
									TagArrt.AddNode(ParamNode);
								}
								ParamName = String.Empty;
								ParseNext();
								break;
							}
						case XmlLexerToken.Equal:
							{
								ParseNext();
								break;
							}
						// The closing token is left unconsumed so ParseElementContent can record
						// its marker.
						case XmlLexerToken.CloseTag:
						case XmlLexerToken.CloseEndTag:
							{
								End = true;
								break;
							}
						default:
							{
								ParseNext();
								break;
							}
					}
				}
			}
			finally
			{
				NodeStack.Pop();
			}

			// The container is attached to the element only if it received at least one parameter
			// node.
			TagArrt.Range.End = StartPosition;
			if (TagArrt.HasNodes)
				NodeStack.Peek().AddNode(TagArrt);
			// False when a name was left without a value; "<a b>" ends with ParamName "b" and
			// returns false.
			return ParamName == String.Empty;
		}

		/// <summary>
		/// Top-level content is parsed with the root as parent. Then every node still above the
		/// root on NodeStack gets a missing-end-tag error, is closed at StartPosition and is
		/// popped.
		/// </summary>
		protected virtual bool ValidateElements()
		{
			bool eResult = true;
			SyntaxRegion rootNode = NodeStack.Root;
			rootNode.NodeKind = 1;
			rootNode.StartTagStart = Point.Empty;
			eResult = ParseEndTag();
			NodeStack.Root.Range.End = StartPosition;
			SyntaxRegion parentNode = NodeStack.Peek();
			while (!object.ReferenceEquals(parentNode, NodeStack.Root))
			{
				parentNode.AddParserError(new MarkerCopy(parentNode.StartTagStart, parentNode.TagName, CommonLabels.MissingEndTag));
				parentNode.Range.End = StartPosition;
				NodeStack.Pop();
				parentNode = NodeStack.Peek();
				eResult = false;
			}
			return eResult;
		}
	}

	/// <summary>
	/// Parses XML inside doc-comment lines. The "///" or "'''" prefix is stripped before scanning,
	/// and its length is added back to node positions after validation.
	/// </summary>
	[ToolboxItem(false)]
	internal class DocCommentHighlighter : XmlHighlighter
	{
		/// <summary>
		/// Maps a line number to the number of characters stripped from the start of that line.
		/// </summary>
		private Hashtable Indentations;
		public DocCommentHighlighter()
		{
			Indentations = new Hashtable();
		}

		/// <summary>
		/// Strips leading whitespace and the comment prefix and reports how many characters went.
		/// For "    /// &lt;a&gt;" (11 characters) the body becomes " &lt;a&gt;" (4), so
		/// TemplateNodeLen is 7.
		/// </summary>
		private bool ExtractXmlIndentation(ref string body, out int TemplateNodeLen)
		{
			TemplateNodeLen = 0;
			if (body.TrimStart().StartsWith(@"///"))
			{
				TemplateNodeLen = body.Length;
				body = body.TrimStart().Substring(@"///".Length);
				TemplateNodeLen -= body.Length;
				return true;
			}
			if (body.TrimStart().StartsWith(@"'''"))
			{
				TemplateNodeLen = body.Length;
				body = body.TrimStart().Substring(@"'''".Length);
				TemplateNodeLen -= body.Length;
				return true;
			}
			return false;
		}

		/// <summary>
		/// After each base call m_text is checked. Lines without a doc-comment prefix are skipped
		/// by moving to the next line number, and the loop ends at the first prefixed line or when
		/// m_text is null. m_currentLine then points at the line actually used.
		/// </summary>
		protected override void ScanDocCommentLine(int lineNumber)
		{
			base.ScanDocCommentLine(lineNumber);
			while (m_text != null)
			{
				int indent;
				if (ExtractXmlIndentation(ref m_text, out indent))
				{
					Indentations[lineNumber] = indent;
					break;
				}
				lineNumber++;
				base.ScanDocCommentLine(lineNumber);
			}
			m_currentLine = lineNumber;
		}

		/// <summary>
		/// Adds the stripped prefix length back to X for the item's line; with a pad of 7, X 1
		/// becomes 8. Lines with no entry stay unchanged.
		/// </summary>
		protected virtual void ShiftItemIndent(IObjectValue item)
		{
			object pad = Indentations[item.Location.Y];
			if (pad != null)
				item.Location = new Point(item.Location.X + (int)pad, item.Location.Y);
		}

		protected virtual void ShiftAttributeIndent(Marker attribute)
		{
			object pad = Indentations[attribute.Location.Y];
			if (pad != null)
				attribute.Location = new Point(attribute.Location.X + (int)pad, attribute.Location.Y);
		}

		/// <summary>
		/// Clears the node's flags, including the multi-line flags set during parsing. Start and
		/// end are shifted separately by the pads of their own lines, then items, attributes and
		/// child nodes are shifted recursively.
		/// </summary>
		protected virtual void ShiftNodeIndent(SyntaxRegion node)
		{
			node.Flags = NodeFlags.None;
			Hashtable Points = Indentations;
			object remove = Points[node.Range.Start.Y];
			if (remove != null)
				node.Range.Start = new Point(node.Range.Start.X + (int)remove, node.Range.Start.Y);
			remove = Indentations[node.Range.End.Y];
			if (remove != null)
				node.Range.End = new Point(node.Range.End.X + (int)remove, node.Range.End.Y);

			if (node.HasItems)
				foreach (IObjectValue item in node.Items)
					ShiftItemIndent(item);

			if (node.HasAttributes)
				foreach (Marker attribute in node.Attributes)
					ShiftAttributeIndent(attribute);
			if (node.HasNodes)
				foreach (SyntaxRegion xmlNode in node.Nodes)
					ShiftNodeIndent(xmlNode);
		}

		/// <summary>
		/// Pads from an earlier parse are cleared before the base reset, so they never shift nodes
		/// of a new one.
		/// </summary>
		public override void ResetState()
		{
			Indentations.Clear();
			base.ResetState();
		}

		/// <summary>
		/// Shifting is done after validation, so the errors and ranges set there are shifted too.
		/// </summary>
		protected override bool ValidateElements()
		{
			bool result = base.ValidateElements();
			ShiftNodeIndent(NodeStack.Root);
			return result;
		}
	}

	/// <summary>
	/// Typed indexer over RangeHelper; the "as" cast yields null for an element that is not a
	/// SyntaxRegion.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	internal class XmlNodeList : RangeHelper, BorderStyleFlags, IList, ICollection, IEnumerable
	{
		public new SyntaxRegion this[int index]
		{
			get { return base[index] as SyntaxRegion; }
			set { base[index] = value; }
		}

		public XmlNodeList()
		{
		}
	}

	[System.Reflection.DefaultMember("Item")]
	internal class XmlItemList : RangeHelper, ISyntaxNodeList, IList, ICollection, IEnumerable
	{
		/// <summary>
		/// Returns null for an element that is not an IObjectValue.
		/// </summary>
		public new IObjectValue this[int index]
		{
			get { return base[index] as IObjectValue; }
			set { base[index] = value; }
		}

		public XmlItemList()
		{
		}
	}

	[System.Reflection.DefaultMember("Item")]
	internal class XmlAttributeList : RangeHelper, ElementEnumerator, IList, ICollection, IEnumerable
	{
		/// <summary>
		/// Returns null for an element that is not a Marker.
		/// </summary>
		public new Marker this[int index]
		{
			get { return base[index] as Marker; }
			set { base[index] = value; }
		}

		public XmlAttributeList()
		{
		}
	}
}
