/*
 * Tokenizes XML with a small lexer state machine, highlights the tokens and builds a nested
 * outline tree of elements, attributes and comments. DefineRules binds handler methods to each
 * lexer state and to specific characters. Every handler advances ibStart through szSource, may
 * switch the state, and returns a token type that MapStateToStyle turns into a style.
 * ResetAndParse then runs a recursive-descent parser that pulls tokens through ParseNextToken,
 * pushes and pops element nodes on CurrentParserContext, and uses LastPoint as the end position of
 * whatever was parsed last.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	[ToolboxBitmap(typeof(XmlHighlighter), "Images.XmlParser.bmp")]
	[ToolboxItem(true)]
	internal class XmlHighlighter : ParserBase
	{
		#region Lexer states

		/// <summary>
		/// StateNone is re-entered after "&gt;", "/&gt;", "--&gt;" and "]]&gt;". StateStart is
		/// entered on "&lt;", StateName on "=" until one value has been read, StateValue on
		/// "&lt;!--" and StateEnd on "&lt;![CDATA[".
		/// </summary>
		protected const int StateNone			= 0;    // Text outside of tags

		protected const int StateStart	    = 1;	// Inside a tag
		protected const int StateName	    = 2;	// Param value state

		protected const int StateValue		= 3;    // Comment state
		protected const int StateEnd      = 4;	// CDATA state
		
		/// <summary>
		/// Compared right after the '&lt;' has been consumed, which is why the string starts at
		/// '!'.
		/// </summary>
		private const string cdataStart = "![CDATA[";		// CDATA start string

		#endregion

		// States events handlers
		protected FinishLexeme TextRule;                 // Default char inside a tag event handler
		/// <summary>
		/// Each delegate is created in DefineRules and bound there to lexer states and characters,
		/// so DefineRules shows which Read method a given rule actually runs.
		/// </summary>
		protected FinishLexeme TagCloseRule;		                // Brackets event handler
		protected FinishLexeme EqualsRule;	                    // '=' event handler
		protected FinishLexeme QuoteRule;			// Quoted string inside a tag event handler
		protected FinishLexeme AttributeNameRule;	                // XML tag or parameter name event handler
		protected FinishLexeme ContentRule;                     // Text besides tags event handler
		protected FinishLexeme ElementNameRule;                   // Unquoted parameter value event handler
		protected FinishLexeme AttributeValueRule;                   // Quoted parameter value event handler
		protected FinishLexeme DigitRule;                     // Numeric parameter value event handler 
		protected FinishLexeme CommentStartRule;                     // Comment start event handler
		protected FinishLexeme CommentBodyRule;                  // Comment body event handler
		protected FinishLexeme CdataRule;                   // CDATA body event handler
		protected FinishLexeme CdataEndRule;                   // CDATA end event handler

		/// <summary>
		/// Position reached by the last parsed token
		/// </summary>
		protected Point LastPoint = new Point();

        /// <summary>
        /// Constructor
        /// </summary>
		public XmlHighlighter() : base()
		{
		}

		#region Lexer states handlers

		/// <summary>
		/// Start comment body parsing handler
		/// </summary>
		/// <returns>XmlLexerToken.Comment or XmlLexerToken.WhiteSpace</returns>
		protected virtual int ReadCommentStart()
		{
			// restart is true only when the character before '!' is '<', so the "--" check runs
			// only for a real "<!--" opener. The caller reaches this with ibStart on the '!',
			// which the next line skips.
			bool restart = (ibStart - 1 >= 0) && (szSource[ibStart - 1] == '<' );
			ibStart++;
			// The bound of Length - 1 guarantees that both dash characters exist before they are
			// indexed.
			if ((restart) && (ibStart < szSource.Length - 1)) 
			{
				if ((szSource[ibStart] == '-') && (szSource[ibStart + 1] == '-')) 
				{
					ibStart += 2;
					SetLexerState(StateValue);
					return (int)XmlLexerToken.Comment;
				}
			}
			return (int)XmlLexerToken.WhiteSpace;
		}

		/// <summary>
		/// Comment body lexeme event handler 
		/// </summary>
		/// <returns>XmlLexerToken.Comment</returns>
		protected virtual int ReadCommentBody()
		{
			int l = szSource.Length;
			// At or past the end of the text, one position is still consumed so the lexer makes
			// progress and the comment stays open in StateValue.
			if (ibStart >= l)
			{
				ibStart++;
				return (int)XmlLexerToken.Comment;
			}
			// Consumes up to and including "-->" and returns to StateNone. If no terminator is
			// found, it consumes the rest of the text and keeps StateValue, so the comment carries
			// on into the next text lexed. For example, in "a -->b", the token ends after '>' and
			// "b" is lexed in StateNone.
			while (ibStart < l)
			{
				if ((ibStart < l - 2) && 
					(szSource[ibStart] == '-') && (szSource[ibStart + 1] == '-') && (szSource[ibStart + 2] == '>')) 
				{
					ibStart += 3;
					SetLexerState(StateNone);
					break;
				}
				ibStart++;
			}
			return (int)XmlLexerToken.Comment;
		}

		/// <summary>
		/// CDATA block body parser
		/// </summary>
		/// <returns>XmlLexerToken.CDATA or XmlLexerToken.CDataBody</returns>
		protected virtual int ReadCdataEnd()
		{
			// Bound to ']' in StateEnd. Only a full "]]>" closes the block. A lone ']' is treated
			// as ordinary CDATA body.
			int l = szSource.Length;
			if ((ibStart < l - 2) && (szSource[ibStart] == ']') && 
				(szSource[ibStart + 1] == ']') && (szSource[ibStart + 2] == '>')) 
			{
				ibStart += 3;
				SetLexerState(StateNone);
				return (int)XmlLexerToken.CDATA;
			}
			return ReadCdataBody();
		}

		/// <summary>
		/// CDATA content handler
		/// </summary>
		/// <returns>XmlLexerToken.CDataBody</returns>
		protected virtual int ReadCdataBody()
		{
			int l = szSource.Length;	
			if (ibStart >= l)
			{
				ibStart++;
				return (int)XmlLexerToken.CDataBody;
			}
			// Stops on the first ']' of "]]>" without consuming it. The next lexeme then starts on
			// ']' and is routed to ReadCdataEnd, which emits the closing token separately from the
			// body.
			while (ibStart < l)
			{
				if ((ibStart < l - 2) && 
					(szSource[ibStart] == ']') && 
					(szSource[ibStart + 1] == ']') && 
					(szSource[ibStart + 2] == '>')) return (int)XmlLexerToken.CDataBody;

				ibStart++;
			}
			return (int)XmlLexerToken.CDataBody;
		}
		
		/// <summary>
		/// White space handler
		/// </summary>
		/// <returns>XmlLexerToken.WhiteSpace</returns>
		protected virtual int ReadWhitespace()
		{			
			WhiteSpaces();
			return (int)XmlLexerToken.WhiteSpace;
		}

		/// <summary>
		/// Handler of text besides comments and tags
		/// </summary>
		/// <returns>XmlLexerToken.CommentBody</returns>
		protected virtual int ReadTextUntilTag()
		{
			// The first character is consumed unconditionally. The loop then stops before the next
			// '<', leaving that '<' for the StateNone '<' rule.
			ibStart++;
			int l = szSource.Length;
			while (ibStart < l)
			{
                if (szSource[ibStart] == '<') break;
				ibStart++;
			}					
			return (int)XmlLexerToken.CommentBody;
		}

		/// <summary>
		/// Check brackets and iniciate comment or CDATA block parser 
		/// </summary>
		/// <returns>Tag bracket, comment or CDATA token</returns>
		protected virtual int ReadTagOpen()
		{
			// Handles '<', '>' and '/' in the states where DefineRules binds this method. Any
			// other character, or a '/' not followed by '>', gives a Symbol token and leaves the
			// state unchanged.
			char c = szSource[ibStart];
			int l = szSource.Length;
			ibStart++;
			if (c == '<') 
			{
				SetLexerState(StateStart);               					
				// After '<', "</" gives OpenEndTag, "<![CDATA[" consumes the whole opener and
				// enters StateEnd, and "<!--" goes to ReadCommentStart. Anything else, including
				// '<' at the end of the text, gives a plain OpenTag with only the '<' consumed.
				if (ibStart < l) 
				{
					c = szSource[ibStart];
					if (c == '/') 
					{
						ibStart++;
						return (int)XmlLexerToken.OpenEndTag;	// OPEN XML TAG STATE
					}
					else if (c == '!') 
					{
						// check CDATA block start
						string szPeek = szSource.Substring(ibStart);
						if (szPeek.StartsWith(cdataStart))
						{
  							SetLexerState(StateEnd);
							ibStart += cdataStart.Length;
							return (int)XmlLexerToken.CDATA;
						}
					}

					// ibStart still points at the '!' here, so the two dashes are checked at +1
					// and +2. The bound of l - 2 keeps both indexes in range.
					if ((c == '!') && (ibStart < l - 2) && (szSource[ibStart + 1] == '-') && (szSource[ibStart + 2] == '-')) 
						return ReadCommentStart();

					return (int)XmlLexerToken.OpenTag;
				}
				else
					return (int)XmlLexerToken.OpenTag;
			}
			if (c == '>') 
			{
				SetLexerState(StateNone);				
				return (int)XmlLexerToken.CloseTag;
			}
			
			if ((c == '/') && (ibStart < l)) 
			{
				c = szSource[ibStart];
				if (c == '>') 
				{
					ibStart++;
					SetLexerState(StateNone);				
					return (int)XmlLexerToken.CloseEndTag;
				}
			}
			return (int)XmlLexerToken.Symbol;
		}
		

		/// <summary>
		/// Equal sign handler
		/// </summary>
		/// <returns>XmlLexerToken.Equal</returns>
		protected virtual int ReadTagEnd()
		{
			// Switches to StateName, so the lexeme after '=' is read as an attribute value rather
			// than a name.
			ibStart++;
			SetLexerState(StateName);
			return (int)XmlLexerToken.Equal;
		}

		/// <summary>
		/// Parse quoted string
		/// </summary>
		/// <returns>XmlLexerToken.ParamValue</returns>
		protected virtual int ReadQuotedRun()
		{
			int l = szSource.Length;
			// The opening quote character is also the only terminator, so `'a"b'` is a single
			// value. An unterminated value runs to the end of the text and includes no closing
			// quote.
			char escape = szSource[ibStart];
			ibStart++;
			while (ibStart < l) 
			{
				char c = szSource[ibStart];
				if (c == escape) 
				{
					ibStart++;
					break;
				}
				ibStart++;
			}
			return (int)XmlLexerToken.ParamValue;
		}	

		/// <summary>
		/// Parse quoted parameter value and return to the tag state
		/// </summary>
		/// <returns>XmlLexerToken.ParamValue</returns>
		protected virtual int ReadQuotedValue()
		{
			// Bound only in StateName, so the quoted value after '=' drops back to StateStart for
			// the next attribute.
			ReadQuotedRun();
			SetLexerState(StateStart);
			return (int)XmlLexerToken.ParamValue;
		}

		/// <summary>
		/// Parse unquoted parameter value and return to the tag state
		/// </summary>
		/// <returns>XmlLexerToken.ParamValue</returns>
		protected virtual int ReadParamName()
		{
			// Unquoted values that begin with a letter are read with the name scanner, so they
			// stop at the first character outside the name set.
			ReadXmlName();
			SetLexerState(StateStart);
			return (int)XmlLexerToken.ParamValue;
		}

		/// <summary>
		/// Parse numeric parameter value and return to the tag state
		/// </summary>
		/// <returns>XmlLexerToken.ParamValue</returns>
		protected virtual int ReadUnquotedValue()
		{
			ReadNumber();
			SetLexerState(StateStart);
			return (int)XmlLexerToken.ParamValue;
		}

		/// <summary>
		/// Next identifier parser
		/// </summary>
		protected override void ReadXmlName()
		{
			// The first character is skipped without a check, because the lookup that dispatched
			// here already matched it as a letter. The loop then accepts ASCII letters, digits,
			// '_', ':' and '-'. For example, "xml:lang=\"en\"" stops at '='.
			ibStart++;
			int l = szSource.Length;
			for (; ibStart < l; ibStart++)
			{
				char c = szSource[ibStart];
				if (((c >= 'a') && (c <= 'z')) || ((c >= 'A') && (c <= 'Z')) || ((c >= '0') && (c <= '9'))) continue;
				if ((c == '_') || (c == ':') || (c == '-')) continue;
				break; // Misc char
			}			
		}

		/// <summary>
		/// Identifier parser
		/// </summary>
		/// <returns>XmlLexerToken.TagName or XmlLexerToken.ParamName</returns>
		protected virtual int ReadElementNameStart()
		{
			// A name directly after '<' or "</" is a TagName; any other name is a ParamName. In
			// "<a href", 'a' is a TagName and "href" is a ParamName, while "< a" gives a ParamName
			// because of the space.
			int nType = (ibStart > 0 && szSource[ibStart - 1] == '<' || 
				ibStart > 1 && szSource[ibStart - 1] == '/' && szSource[ibStart - 2] == '<') ? (int)XmlLexerToken.TagName : (int)XmlLexerToken.ParamName;

			ReadXmlName();
			return nType;
		}		
		#endregion

		#region State machine starting method and handlers initialization

		/// <summary>
		/// Set pasing in motion
		/// </summary>
		public override void ResetAndParse()
		{
			// Order matters: line shifts are cleared first, ParseNextToken loads the first
			// terminal token, and ReportUnclosedTags then parses the whole tree from the root
			// before the base call runs.
			ResetLineShifts();

			ParseNextToken();

			ReportUnclosedTags();

			base.ResetAndParse();
		}

		/// <inheritdoc />
		public override void ConfigureOptions()
		{
			SetOptions(SyntaxOptions.Outline | SyntaxOptions.SmartIndent);
		}

		/// <inheritdoc />
		public override CharCategory ClassifyCharacter(CaretState state)
		{
			// Only when state.kind is 0 does '<' count as a bracket. Every other case falls back
			// to the base classification.
			if (state.kind == 0)
			{
				char c = state.lastChar;
				if (c == '<')
					return CharCategory.Bracket;
			}
			return base.ClassifyCharacter(state);
		}

		/// <inheritdoc />
		protected override void DefineStyles() 
		{
			AddSchemeSetting("idents", Color.Maroon);
			AddSchemeSetting("numbers", Color.Green);
			AddSchemeSetting("reswords", Color.Red);
			AddSchemeSetting("comments", Color.Green, FontStyle.Regular, true);
			AddSchemeSetting("xml_comments", Color.Gray, FontStyle.Regular, true);
			AddSchemeSetting("symbol", SystemColors.ControlText);
		    AddSchemeSetting("whitespace", Color.Empty);
		    AddSchemeSetting("strings", Color.Blue);
            AddSchemeSetting("directives", Color.Blue);
        }

        /// <inheritdoc />
        protected override void RegisterLanguage()
        {
            SupportedExtensions.Add("xml");
        }

        /// <summary>
        /// Create char handlers and bind them to the lexer states
        /// </summary>
        protected override void DefineRules()
        {
            // Each state gets a default rule plus character-specific rules. StateName has no '<'
            // binding, so '<' after '=' falls to its default rule. StateValue sends every
            // character to the comment-body handler. StateEnd sends only ']' to the terminator
            // check.
            base.DefineRules();

            TextRule = new FinishLexeme(ReadWhitespace);       
            TagCloseRule = new FinishLexeme(ReadTagOpen);					
            EqualsRule = new FinishLexeme(ReadTagEnd);			
            QuoteRule = new FinishLexeme(ReadQuotedRun);		
            AttributeNameRule = new FinishLexeme(ReadElementNameStart);
            ContentRule = new FinishLexeme(ReadTextUntilTag);				
            AttributeValueRule = new FinishLexeme(ReadQuotedValue);
            ElementNameRule = new FinishLexeme(ReadParamName);
            DigitRule = new FinishLexeme(ReadUnquotedValue);
            CommentStartRule = new FinishLexeme(ReadCommentStart);
            CommentBodyRule = new FinishLexeme(ReadCommentBody);
            CdataRule = new FinishLexeme(ReadCdataBody);
            CdataEndRule = new FinishLexeme(ReadCdataEnd);

            AddLookup(StateNone, ContentRule);
            AddLookup(StateNone, '<', TagCloseRule);

            AddLookup(StateStart, TextRule);
            AddLookup(StateStart, new char[]{'/', '>', '<'}, TagCloseRule);
            AddLookup(StateStart, '=', EqualsRule);
            AddLookup(StateStart, new char[]{'"', '\''}, QuoteRule);
            AddLookup(StateStart, 'a', 'z', AttributeNameRule);
            AddLookup(StateStart, 'A', 'Z', AttributeNameRule);

            AddLookup(StateName, TextRule);
            AddLookup(StateName, new char[]{'/', '>'}, TagCloseRule);
            AddLookup(StateName, new char[]{'"', '\''}, AttributeValueRule);
            AddLookup(StateName, 'A', 'Z', ElementNameRule);
            AddLookup(StateName, 'a', 'z', ElementNameRule);
            AddLookup(StateName, '0', '9', DigitRule);
            
            AddLookup(StateValue, CommentBodyRule);

            AddLookup(StateEnd, ']', CdataEndRule);
            AddLookup(StateEnd, CdataRule);
        }
        
        /// <summary>
		/// Determine the style of a token
        /// </summary>
        /// <param name="type">Token type</param>
        /// <returns>Style index</returns>
		protected override int MapStateToStyle(int type)
		{
			// Returns numeric style indexes. Structural tokens (brackets, '=' and the CDATA
			// markers) share one style, and any token type not listed, such as Symbol or
			// WhiteSpace, gets the default index 6.
			switch (type)
			{
				case (int)XmlLexerToken.OpenTag:
				case (int)XmlLexerToken.CloseTag:
				case (int)XmlLexerToken.OpenEndTag:
				case (int)XmlLexerToken.CloseEndTag:
				case (int)XmlLexerToken.Equal:
				case (int)XmlLexerToken.CDATA:
					return 7;
				case (int)XmlLexerToken.TagName:
					return 0;
				case (int)XmlLexerToken.ParamName:
					return 2;
				case (int)XmlLexerToken.ParamValue:
					return 8;
				case (int)XmlLexerToken.CommentBody:
				case (int)XmlLexerToken.CDataBody:
					return 5;
				case (int)XmlLexerToken.Comment:
					return 3;
				default:
					return 6;
			}
		}

		/// <summary>
		/// Check whether the token belongs to a comment
		/// </summary>
		protected virtual bool IsCloseTagState(int type)
		{
			// Only Comment tokens count. The tree parser gathers runs of them into one comment
			// node.
			return type == (int)XmlLexerToken.Comment;
		}

		/// <summary>
		/// Check whether the token is taken by the tree parser
		/// </summary>
		protected override bool IsTerminalToken(int type)
		{
			// Symbol, Comment, CDATA and CDataBody tokens are never seen by the tree parser. Every
			// other token type, including WhiteSpace, is returned to it.
			if (type != (int)XmlLexerToken.Symbol && !IsCloseTagState(type) && type != (int)XmlLexerToken.CDATA)
				return type != (int)XmlLexerToken.CDataBody;
			return false;
		}
		#endregion

		#region Tree parsing
		/// <summary>
		/// Called while the current token is a Comment. Consumes consecutive Comment lexemes into
		/// one node whose end is the end of the last of them. The node is flagged Import2 when
		/// those lexemes cross onto another line. Always returns true.
		/// </summary>
		protected virtual bool ParseAttributeGroup() 
		{
			int line = currentLine;
			HighlightRun element = new XmlNodeContainer(GetPoint(), string.Empty, 7, NodeFlags.Static2);
			AddNode(element);						

			Point pt = GetEndPoint();
			while (IsCloseTagState(GetState()))
			{
				pt = GetEndPoint();
				GetNextLexeme();
			}

			if (currentLine != line)
				element.Flags |= NodeFlags.Import2;

			element.Range.End = pt;
			return true;
		}

		protected virtual int ParseNextToken() 
		{
			// LastPoint is captured before advancing, so after the call it holds the end of the
			// token just left behind. Node ranges are closed with this value.
			LastPoint = GetEndPoint();
			int nTokenType = GetNextLexeme();
			// Skips non-terminal tokens until a terminal one or the buffer end is reached. Comment
			// runs are turned into nodes on the way, and afterwards the current state is re-read
			// instead of lexing again, because ParseAttributeGroup has already advanced.
			while (!IsBufferEnd() && !IsTerminalToken(nTokenType))	
			{
				if (IsCloseTagState(GetState()))
				{
					ParseAttributeGroup();
					nTokenType = GetState();
				}
				else
					nTokenType = GetNextLexeme();
			}	
			return nTokenType;
		}

		protected virtual void AddNode(HighlightRun node) 
		{
			CurrentParserContext.CurrentNode.AddNode(node);
		}

		protected virtual void SkipToEndTag() 
		{
		    // Advances until the current token is '>' and then consumes it. This finishes an end
		    // tag after its name has been matched.
		    while (!IsBufferEnd()) {
		        if (GetState() == (int)XmlLexerToken.CloseTag) break;
		        ParseNextToken();
		    }
		    ParseNextToken();
		}

		protected virtual bool ParseTagContents()
		{
			bool bRes = true;
			HighlightRun element = CurrentParserContext.CurrentNode;
			// A "!" lexeme current on entry marks the element as a directive. Its '>' then ends
			// the element without parsing any child content.
			bool isDirective = GetLexemeValue() == "!";

			while (!IsBufferEnd())
			{
				switch ((XmlLexerToken)GetState())
				{
					case XmlLexerToken.ParamName:
						if (!ParseAttributes())
							bRes = false;
						break;
					case XmlLexerToken.TagName:
						// Only the first TagName sets the name, so later names inside the same tag
						// are skipped.
						if (element.Name == string.Empty)
							element.Name = GetLexemeValue();
						ParseNextToken();
						break;
					// "/>" ends the element with no content. ">" is recorded as an item and then,
					// unless this is a directive, ParseContent reads the children up to the
					// matching end tag.
					case XmlLexerToken.CloseEndTag:
						element.AddItem(new XmlNodeEntry(GetPoint(), XmlLexerToken.CloseEndTag.ToString(), null));
						ParseNextToken();
						return bRes;
					case XmlLexerToken.CloseTag:
						element.AddItem(new XmlNodeEntry(GetPoint(), XmlLexerToken.CloseTag.ToString(), null));
						ParseNextToken();
						if (!isDirective && !ParseContent())
							bRes = false;
						return bRes;
					default:
						ParseNextToken();
						break;
				}
			}
			return bRes;
		}

		protected virtual bool ParseTaggedNode(HighlightRun element)		
		{			
			bool bRes = true;
			// Moves past the OpenTag token so the lexeme checked next is the first one inside the
			// tag.
			ParseNextToken();
			bool isDeclaration = GetLexemeValue() == "?";

			// The pop in finally keeps the parser context's node stack balanced even when parsing
			// throws.
			CurrentParserContext.PushNode(element);
			try
			{
				if (!ParseTagContents())
					bRes = false;
			}
			finally
			{
				CurrentParserContext.PopNode();
			}			
			element.Range.End = LastPoint;

			// Elements spanning more than one line, other than "<?" declarations, get Final2 |
			// Import2 and an end marker at LastPoint. Single-line elements keep their flags.
			if (!isDeclaration && element.Range.End.Y != element.Range.Start.Y)
			{
				element.Flags = NodeFlags.Final2 | NodeFlags.Import2;
				element.AddItem(new XmlNodeEntry(LastPoint, SnippetStrings.TagEnd, null));
			}

			return bRes;
		}

		protected virtual bool ParseChildTag()
		{
			HighlightRun element = new XmlNodeContainer(GetPoint(), string.Empty, 2);
			AddNode(element);
			return ParseTaggedNode(element);
		}

		/// <summary>
		/// Parses the children of CurrentNode until its matching end tag or the buffer end. Text
		/// tokens and stray '&gt;' become style-6 text nodes, and each '&lt;' starts a nested child
		/// element.
		/// </summary>
		protected virtual bool ParseContent()
		{
			bool bRes = true;
			HighlightRun collection = CurrentParserContext.CurrentNode;

			while (!IsBufferEnd())
			{
				switch ((XmlLexerToken)GetState())
				{
					case XmlLexerToken.OpenEndTag:
						HighlightRun closeEndElement = new XmlNodeContainer(GetPoint(), string.Empty, 3, NodeFlags.Import2);
						
						GetPoint();
						// Peeks at the name after "</" and attaches the closing node only when it
						// equals the current element's name. The RestoreState argument is true
						// exactly when the names differ.
						SaveState();
                        
						try
						{
							ParseNextToken();
							if ((GetState() == (int)XmlLexerToken.TagName) && (GetLexemeValue() == collection.Name))
							{
								collection.AddNode(closeEndElement);					
							}
						}
						finally
						{
							RestoreState(GetLexemeValue() != collection.Name);
						}
						
						// A mismatched end tag records an "end tag expected" error on the current
						// element and returns to the caller without consuming the rest of that end
						// tag.
						if (GetLexemeValue() != collection.Name)
						{
							collection.AddError(new TextToken(GetPoint(), collection.Name,
								String.Format("{0} end tag {1}", collection.Name, CommonResources.ErrorsExpected)));
							return bRes;
						}
						
						// On a match, the remainder of "</name>" through '>' is consumed, the
						// closing node's end is set, and control returns so the enclosing
						// ParseTaggedNode can close the element. For example, "<a>x</a>" ends here
						// with a matched "a".
						SkipToEndTag();
						
						closeEndElement.Range.End = LastPoint;

						return bRes;
                    case XmlLexerToken.OpenTag:
					if (!ParseChildTag())
						bRes = false;
                        
					break;

                    case XmlLexerToken.CloseTag:
				default:
						AddNode(new XmlNodeContainer(GetPoint(), GetLexemeValue(), 6));				       
						ParseNextToken();
					break;
				}
			}
			
			return bRes;

		}

		protected virtual bool ParseAttributes()
		{
			string name = string.Empty;
			Point namePos = Point.Empty;
			HighlightRun collectionElement = null;
			// Attributes are gathered into a temporary style-5 container pushed as the current
			// node. It is attached to the enclosing element after the pop only when IsExpandable
			// is true.
			HighlightRun collection = new XmlNodeContainer(GetPoint(), string.Empty, 5);
			CurrentParserContext.PushNode(collection);
			try
			{
				bool bBreak = false;
				while (!IsBufferEnd() && !bBreak)	
				{
					switch ((XmlLexerToken)GetState()) 
					{
						// A later ParamName replaces any pending name that never got a value.
						case XmlLexerToken.ParamName:
							namePos = GetPoint();
							name = GetLexemeValue();
							ParseNextToken();
							break;
						case XmlLexerToken.ParamValue:
							// Each name/value pair becomes a style-4 node named after the
							// attribute. Its XmlParameter entry carries the value text, and its
							// range runs from the name to the end of the value.
							if (name != string.Empty) 
							{
								collectionElement = new XmlNodeContainer(namePos, name, 4);
								collectionElement.AddItem(new XmlNodeEntry(GetPoint(), XmlNodeType.XmlParameter.ToString(), GetLexemeValue()));							
								collectionElement.Range.End = GetEndPoint();
								collection.AddNode(collectionElement);				
							}
							name = string.Empty;
							ParseNextToken();
							break;
						case XmlLexerToken.Equal:
							ParseNextToken();
							break;
						// '>' and "/>" stop the loop without being consumed, leaving them for
						// ParseTagContents.
						case XmlLexerToken.CloseEndTag:
						case XmlLexerToken.CloseTag:
							bBreak = true;
							break;
						default:
							ParseNextToken();
							break;
					}
				}
			}
			finally 
			{
				CurrentParserContext.PopNode();
			}
			
			collection.Range.End = LastPoint;
			
			if (collection.IsExpandable)
				CurrentParserContext.CurrentNode.AddNode(collection);

			// Returns false only when a name is still pending with no value. For example, "<a x=1
			// y>" leaves "y" pending and reports failure.
			return name == string.Empty;
		}

		protected virtual bool ReportUnclosedTags()
		{
			bool bRes = true;
			HighlightRun rk = CurrentParserContext.RootNode;
			// The root is reset before the whole buffer is parsed as its content, and its range
			// then ends at the last consumed token.
			rk.ClipX = 1;
			rk.Start = Point.Empty;
			bRes = ParseContent();

			CurrentParserContext.RootNode.Range.End = LastPoint;
            
			// Check the DOM tree 
			HighlightRun rt = CurrentParserContext.CurrentNode;
			// Any element still current above the root gets an unclosed-tag error, is ended at
			// LastPoint and is popped, and the result becomes false.
			while (rt != CurrentParserContext.RootNode)
			{
				rt.AddError(new TextToken(rt.Start, rt.Name, CommonResources.ErrorsUnclosedTag));
				rt.Range.End = LastPoint;
				CurrentParserContext.PopNode();
				rt = CurrentParserContext.CurrentNode;
				bRes = false;
			}

			return bRes;
		}
		#endregion
	}
}
