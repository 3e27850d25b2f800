/*
 * Splits SQL text into tokens one line at a time. It extends the base lexer with nested block
 * comments, '@' variables and '@@' system variables, money literals, '::' type casts,
 * dollar-prefixed keywords, labels, bracket-quoted names, and strings continued across lines with
 * a trailing backslash. ScanToken carries the comment nesting depth from line to line in the upper
 * 16 bits of the state value, while the lower 16 bits hold the base lexer state. ResetTables
 * routes special characters to the private scanners; the money and variable scanners rewind
 * tokenEnd and fall back to ScanIdentifier when their form does not match.
 */
using System;

namespace Devart.Data.Internal.Parser
{
	internal class BlockAwareLexer : AbstractSqlLexer
	{
		/// <summary>
		/// Lexer states kept in the lower 16 bits of the packed state. StateInBlockComment resumes
		/// an unterminated comment on the next line, and StateContinuation resumes a string whose
		/// line ended with a backslash.
		/// </summary>
		private const int StateNormal = 0;
		private const int StateInBlockComment = 1;
		private const int StateContinuation = 15;

		/// <summary>
		/// Token kind codes this lexer returns or compares against.
		/// </summary>
		private const int KindName = 1;
		private const int KindQuotedName = 2;
		private const int KindComment = 4;
		private const int KindWhitespace = 5;
		private const int KindLabel = 6;
		private const int KindIdentifier = 7;
		private const int KindQuotedString = 13;
		private const int KindVariable = 22;
		private const int KindSystemVariable = 23;
		private const int KindNewLine = 26;
		private const int KindStringPart = 28;
		private const int KindMoney = 29;
		private const int KindAnyName = 34;
		private const int KindNone = 35;
		private const int KindTypeCast = 251;
		private const int DollarKeyword1 = 244;
		private const int DollarKeyword2 = 252;
		private const int DollarKeyword3 = 253;
		private const int DollarKeyword4 = 254;

		/// <summary>
		/// Kinds from ScanNumber that ScanMoneyLiteral accepts as the numeric part of a money
		/// literal.
		/// </summary>
		private const int NumberInteger = 2;
		private const int NumberDecimal = 33;

		private const int CharClassDigit = 2;
		private const int CharClassSign = 8;
		private const int CharFlagLetter = 26;
		private const int CharFlagIdentifierPart = 27;

		/// <summary>
		/// Values handed to the base lexer through the Get*Mask overrides.
		/// </summary>
		private const int NumberMask = 4;
		private const int DigitMask = 16;
		private const int LetterMask = 64;
		private const int SpecialMask = 2304;
		private const int ExcludeMask = 1024;

		ParseCallback atSignHandler;
		ParseCallback dotHandler;
		ParseCallback moneyHandler;
		/// <summary>
		/// Nesting level of the current block comment, zero outside one; it survives between lines
		/// only through the packed state in ScanToken.
		/// </summary>
		int commentDepth;
		/// <summary>
		/// True only when tokenEnd sits on the last character of the line and that character is a
		/// backslash.
		/// </summary>
		bool IsLineContinuation()
		{
			return tokenEnd == currentLine.Length - 1 && currentLine[tokenEnd] == '\\';
		}
		static BlockAwareLexer()
		{
			CharTable = SqlTokenizer.Instance;
		}
		public BlockAwareLexer()
		{
			allowLiteralPrefix = true;
			SetPattern(";");
		}
		/// <summary>
		/// For a KindAnyName request, the current token's kind is returned instead only when it is
		/// an identifier kind that is neither a digit kind nor in allowedKinds; KindNone is also
		/// passed through. allowedKinds must be sorted ascending for BinarySearch to find entries.
		/// </summary>
		public override int MatchKind(int kind, System.Collections.Generic.List<int> allowedKinds)
		{
			if (kind == KindAnyName && currentToken != null)
			{
				int newKind = currentToken.TokenIndex;
				if (newKind != KindNone && (!CharTable.IsIdentifier(newKind) || (allowedKinds != null && allowedKinds.BinarySearch(newKind) >= 0) || CharTable.IsDigitChar(newKind)))
					return KindAnyName;
				return newKind;
			}
			
			return kind;
		}
		protected override bool IsTokenAccepted(int kind)
		{
			return (kind != KindComment && kind != KindWhitespace && kind != KindSystemVariable && kind != KindNewLine);
		}
		/// <summary>
		/// Example: state 0x00020001 unpacks to commentDepth 2 and base state 1; if the base scan
		/// returns kind 4 and leaves depth 1, the packed result is 0x00010004.
		/// </summary>
		public override int ScanToken(int state, int position, string text, ref int reserved_identifier_counter, ref int reserved_depth_counter, ref int max_reserved_depth_counter)
		{
			UnpackState(ref state);
			int tokenId = base.ScanToken(state, position, text, ref reserved_identifier_counter, ref reserved_depth_counter, ref max_reserved_depth_counter);
			PackState(ref tokenId);
			return tokenId;
		}
		protected override int GetNumberMask()
		{
			return NumberMask;
		}
		protected override int GetDigitMask()
		{
			return DigitMask;
		}
		protected override int GetLetterMask()
		{
			return LetterMask;
		}
		protected override int GetSpecialMask()
		{
			return SpecialMask;
		}
		protected override int GetExcludeMask()
		{
			return ExcludeMask;
		}
		/// <summary>
		/// Routes '@', '.' and the money signifier characters in the normal state to the private
		/// scanners, and the continuation state to ScanContinuedString.
		/// </summary>
		protected override void ResetTables()
		{
			base.ResetTables();
			atSignHandler = new ParseCallback(ScanVariable);
			dotHandler = new ParseCallback(ScanDotOrNumber);
			moneyHandler = new ParseCallback(ScanMoneyLiteral);
			RegisterHandler(StateNormal, '@', atSignHandler);
			RegisterHandler(StateNormal, '.', dotHandler);
			RegisterHandler(StateNormal, CharTable.GetSignifier(13).ToCharArray(), moneyHandler);
			RegisterHandler(StateContinuation, new ParseCallback(ScanContinuedString));
		}
		/// <summary>
		/// An opening delimiter starts a comment at depth 1; anything else is scanned as an
		/// identifier.
		/// </summary>
		protected override int ScanPrefixedName()
		{
			if (MatchesLiteral(CharTable.GetSignifier(1)))
			{
				commentDepth = 1;
				return ScanUntilTerminator();
			}
			
			return ScanIdentifier();
		}
		/// <summary>
		/// Counts delimiters along the line: an opener raises the depth, a closer lowers it, and
		/// other characters are skipped one at a time. At depth 1, the sequence open, close, close
		/// moves the depth to 2, 1, then 0 and ends the comment. If the line ends with the depth
		/// above zero, StateInBlockComment makes the next line keep scanning the comment.
		/// </summary>
		protected override int ScanUntilTerminator()
		{
			string open = CharTable.GetSignifier(1);
			string close = CharTable.GetSignifier(0);
			while (commentDepth > 0 && tokenEnd < currentLine.Length)
			{
				//try to find next opening delimiter
				if ((tokenEnd + open.Length <= currentLine.Length) && string.Compare(open, 0, currentLine, tokenEnd, open.Length, StringComparison.CurrentCulture) == 0)
				{
					tokenEnd += open.Length;
					++commentDepth;
					// The recursive call continues the same scan from the new position, so each
					// opener on a line adds one stack frame.
					return ScanUntilTerminator();
				}
				//try to find next closing delimiter
				if ((tokenEnd + close.Length <= currentLine.Length) && string.Compare(close, 0, currentLine, tokenEnd, close.Length) == 0)
				{
					--commentDepth;
					tokenEnd += close.Length;
				}
				else
					++tokenEnd;
			}
			if (commentDepth > 0)
				SetState(StateInBlockComment);
			else
				SetState(StateNormal);
			return KindComment;
		}
		/// <summary>
		/// A following character can extend the token: '::' after a ':'-started token makes a type
		/// cast, and a second '@' after an '@'-started token is absorbed. A '$'-started token is
		/// rescanned and kept only as one of the four dollar keywords, otherwise as a plain
		/// identifier.
		/// </summary>
		protected override int ScanIdentifier()
		{
			int tokenId = base.ScanIdentifier();
			
			// Nothing is extended when the identifier ends the line or is followed by whitespace.
			if (tokenEnd < currentLine.Length && !Char.IsWhiteSpace(currentLine[tokenEnd]))
			{
				if (currentLine[tokenStart] == ':' && currentLine[tokenEnd] == ':') //param declaration or type initialization
				{
					++tokenEnd;
					tokenId = KindTypeCast;
				}
				else if (currentLine[tokenStart] == '@' && currentLine[tokenEnd] == '@') //system variable
					++tokenEnd;
				else if (currentLine[tokenStart] == '$')
				{
					int keywordId = ScanIdentifierOrKeyword();
					switch (keywordId)
					{
						case DollarKeyword1:
						case DollarKeyword2:
						case DollarKeyword3:
						case DollarKeyword4:
							tokenId = keywordId;
							break;
						default:
							tokenId = KindIdentifier;
							break;
					}
				}
			}
			return tokenId;
		}
		bool IsIdentifierChar(char c)
		{
			return CharTable.ContainsAnyFlag(c, new int[] { CharFlagLetter, CharFlagIdentifierPart });
		}
		/// <summary>
		/// Consumes the signifier and an optional sign. The token is money when an integer or
		/// decimal number follows, or when the prefix scan finishes at the line end or before a
		/// non-identifier character. Otherwise tokenEnd is rewound to the signifier and the text is
		/// rescanned as an identifier.
		/// </summary>
		int ScanMoneyLiteral()
		{
			int startPos = tokenEnd++;
			
			if (tokenEnd < currentLine.Length && AbstractSqlLexer.ClassifyChar(currentLine[tokenEnd]) == CharClassSign)
				++tokenEnd;
			
			ParseState state = ScanLiteralPrefix(tokenEnd, true);
			if (state == ParseState.InAlias)
			{
				var tokenId = ScanNumber(AbstractSqlLexer.ClassifyChar(currentLine[tokenEnd]) == CharClassDigit, false);
				if (tokenId == NumberInteger || tokenId == NumberDecimal)
					return KindMoney;
			}
			else if (state == ParseState.Done)
				if (tokenEnd == currentLine.Length || (tokenEnd < currentLine.Length && !IsIdentifierChar(currentLine[tokenEnd])))
					return KindMoney;
			
			tokenEnd = startPos;
			return ScanIdentifier();
		}
		/// <summary>
		/// Only prefix states InAlias and the zero value are scanned as numbers; any other state
		/// goes to ScanIdentifierOrKeyword.
		/// </summary>
		protected override int ScanNumericLiteral()
		{
			ParseState state = ScanLiteralPrefix(tokenEnd, true);
			if (state == ParseState.InAlias || state == 0)
			{
				int tokenId = base.ScanNumericLiteral();
			
				// A number in the zero state that stops on a trailing backslash consumes it and
				// switches to StateContinuation, so the next line goes to ScanContinuedString.
				if (state == 0 && IsLineContinuation())
				{
					++tokenEnd;
					SetState(StateContinuation);
				}
			
				return tokenId;
			}
			return ScanIdentifierOrKeyword();
		}
		/// <summary>
		/// If ScanQuoted consumes nothing, the lexer returns to the normal state and rescans.
		/// Otherwise it returns a string part, and it stays in StateContinuation only when this
		/// line also ends with a backslash, which is consumed.
		/// </summary>
		int ScanContinuedString()
		{
			int startPos = tokenEnd;
			ScanQuoted(true);
			
			if (tokenEnd == startPos)
			{
				SetState(StateNormal);
				return ScanIdentifierOrKeyword();
			}
			else
			{
				if (!IsLineContinuation())
					SetState(StateNormal);
				else
					++tokenEnd;
				
				return KindStringPart;
			}
		}
		protected override int ScanIdentifierOrKeyword()
		{
			ParseState state = ScanLiteralPrefix(tokenEnd, true);
			// A prefix state of InClause makes the token a numeric literal instead of a name.
			if (state == ParseState.InClause)
				return base.ScanNumericLiteral();
			
			
			int tokenId = base.ScanIdentifierOrKeyword();
			
			// An identifier or name that is not a digit kind and is followed by a lone colon
			// becomes a label, with the colon included.
			if ((CharTable.IsIdentifier(tokenId) || tokenId == KindName)
				&& !CharTable.IsDigitChar(tokenId)
				&& ConsumeLabelColon())
				tokenId = KindLabel;
			return tokenId;
		}
		protected override int ReadStringEscape(out char qc)
		{
			int tokenId = base.ReadStringEscape(out qc);

			// A quoted name opened with '[' closes with ']'.
			if (tokenId == KindQuotedName && qc == '[')
				qc = ']';
			
			return tokenId;
		}
		/// <summary>
		/// A doubled quote is an escape: the first quote sets openQuote, and the second sets
		/// closeQuote and clears it. The string ends at a quote followed by any other character.
		/// For the characters abc''d'x, the loop stops on x, just past the final quote.
		/// </summary>
		protected override int ScanQuotedString()
		{
			bool openQuote = false;
			bool closeQuote = false;
			char quote;
			int quote_tokenId = ReadStringEscape(out quote);
			while (tokenEnd < currentLine.Length)
			{
				closeQuote = false;
				if (openQuote)
				{
					closeQuote = (currentLine[tokenEnd] == quote);
					if (!closeQuote) //a single quote closes the string
					{
						break;
					}
				}

				openQuote = (currentLine[tokenEnd] == quote && !closeQuote);
				++tokenEnd;
			}
			//unexpected end of string
			if (!openQuote)
			{
				// The line ran out before a closing quote, so the quote kind from ReadStringEscape
				// is kept as the state for the next line.
				SetState(quote_tokenId);
			}
			else
				SetState(StateNormal);
			return KindQuotedString;
		}
		/// <summary>
		/// Skips one '@', or two for a system variable, then requires ScanDelimitedPattern to
		/// match. On failure, tokenEnd goes back to the '@' and ScanIdentifier handles the text,
		/// including its '@@' case.
		/// </summary>
		int ScanVariable()
		{
			int startPos = -1;
			int tokenId = 0;
			
			startPos = tokenEnd;
			bool result = false;
			tokenEnd = tokenEnd + 1;
			
			if (tokenEnd < currentLine.Length && currentLine[tokenEnd] == '@') //@@
			{
				tokenEnd = tokenEnd + 1;
				tokenId = KindSystemVariable;
			}
			else
				tokenId = KindVariable;
			result = ScanDelimitedPattern(false);
			if (!result)
			{
				tokenEnd = startPos;
				tokenId = ScanIdentifier();
			}
			return tokenId;
		}
		/// <summary>
		/// A dot followed by a digit, as in .5, starts a number; any other dot goes to
		/// ScanIdentifier.
		/// </summary>
		int ScanDotOrNumber()
		{
			if (tokenEnd + 1 < currentLine.Length && Char.IsDigit(currentLine[tokenEnd + 1]))
				return ScanNumericLiteral();
			else
				return ScanIdentifier();
		}
		/// <summary>
		/// Example: lbl: returns true with tokenEnd past the colon, while x:= and x:: return false
		/// with tokenEnd back on the colon.
		/// </summary>
		bool ConsumeLabelColon()
		{
			if (tokenEnd < currentLine.Length && currentLine[tokenEnd] == ':')
				++tokenEnd;
			else
				return false;
			if (tokenEnd < currentLine.Length && (currentLine[tokenEnd] == '=' || currentLine[tokenEnd] == ':'))
			{
				--tokenEnd;
				return false;
			}
			return true;
		}
		/// <summary>
		/// Bits 16 to 31 become commentDepth; bits 0 to 15 are passed on as the base state.
		/// </summary>
		void UnpackState(ref int packedState)
		{
			commentDepth = (packedState >> 16) & 0xffff;
			packedState = packedState & 0xffff;
		}
		/// <summary>
		/// Keeps only the low 16 bits of the scan result and stores commentDepth above them.
		/// </summary>
		void PackState(ref int packedState)
		{
			packedState = packedState & 0xffff;
			packedState = packedState | (commentDepth << 16);
		}
	}
}
