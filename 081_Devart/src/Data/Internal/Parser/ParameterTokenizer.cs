/*
 * Tokenizes SQL text for parameter handling by specializing the shared scanner. It registers
 * handlers for '@', '.', file-path lexemes and literal continuation, and it adjusts how comments,
 * identifiers, numbers and delimited content are scanned. ScanToken takes a state and returns one,
 * and the depth of nested block comments is packed into the upper 16 bits of that state so it
 * carries over between calls. Handlers advance the shared index ix over chars and either return a
 * token id or restore ix and fall back to DefaultDecodeToken.
 */
using System;
using Devart.Data.Internal;
using System.Collections.Generic;
using Devart.Data;

namespace Devart.Data.Internal.Parser
{
  internal class ParameterTokenizer : SqlScanner
  {
    private CharHandler atHandler;
    private CharHandler dotHandler;
    private CharHandler pathHandler;
    private int nestedCount;

    /// <summary>
    /// The classifier is set once for the type, before any instance is created.
    /// </summary>
    static ParameterTokenizer()
    {
      Classifier = ParameterCharClassifier.Create();
    }

    /// <summary>
    /// True only when ix is on the last character and that character is a backslash. Number and
    /// literal scanning use this to carry a literal on into state 15.
    /// </summary>
    private bool IsAtTrailingBackslash
    {
      get
      {
        if (ix == chars.Length - 1)
          return chars[ix] == '\\';
        return false;
      }
    }

    /// <summary>
    /// Extended mode is switched on, and ';' is registered as a statement terminator.
    /// </summary>
    public ParameterTokenizer()
    {
      extendedMode = true;
      this.AddTerminator(";");
    }

    /// <summary>
    /// Applies only when the state is 34 and a token source is set; it then peeks at the next token
    /// id. A next id of 35 is returned as it is, and so is a keyword that is neither reserved nor
    /// in symbols. Anything else falls back to 34. symbols must be sorted ascending for
    /// BinarySearch to work.
    /// </summary>
    public sealed override int ConvertToIDENTIFIER(int state, List<int> symbols)
    {
      if (state == 34 && tokenSource != null)
      {
        int nextTokenID = tokenSource.GetNextTokenID();
        if (nextTokenID != 35)
        {
          if (!Classifier.IsKeyword(nextTokenID) || (symbols != null && symbols.BinarySearch(nextTokenID) >= 0) || Classifier.IsReserved(nextTokenID))
            return 34;
        }
        return nextTokenID;
      }

      return state;
    }

    /// <summary>
    /// Every state except 7, 5, 23 and 26 counts as a delimited identifier.
    /// </summary>
    protected sealed override bool IsDelimitedIdentifier(int state)
    {
      return state != 7 &&
             state != 5 &&
             state != 23 &&
             state != 26;
    }

    /// <summary>
    /// Splits the incoming state into nestedCount and its low 16 bits before scanning, then packs
    /// the current count back in afterwards. For example, 0x00020001 gives nestedCount 2 and state
    /// 1.
    /// </summary>
    public sealed override int ScanToken(int state, int offset, string text, ref int start, ref int length, ref int tokenId)
    {
      UnpackNestedCountAndTag(ref state);
      int result = base.ScanToken(state, offset, text, ref start, ref length, ref tokenId);
      PackNestedCountAndTag(ref result);
      return result;
    }

    protected sealed override int LineCommentStyle
    {
      get { return 4; }
    }

    protected sealed override int BlockCommentStyle
    {
      get { return 16; }
    }

    protected sealed override int StringQuoteStyle
    {
      get { return 64; }
    }

    protected sealed override int IdentifierQuoteStyle
    {
      get { return 2304; }
    }

    protected sealed override int ParameterStyle
    {
      get { return 1024; }
    }

    /// <summary>
    /// The base handlers are set up first. This then registers handlers in state 0 for '@', for '.'
    /// and for each character of lexeme 13, and a handler for state 15.
    /// </summary>
    protected sealed override void InitializeHandlers()
    {
      base.InitializeHandlers();
      atHandler = new CharHandler(GetAtGT);
      dotHandler = new CharHandler(GetDot);
      pathHandler = new CharHandler(GetFilePath);
      RegisterHandler(0, '@', atHandler);
      RegisterHandler(0, '.', dotHandler);
      RegisterHandler(0, Classifier.GetLexeme(13).ToCharArray(), pathHandler);
      RegisterHandler(15, new CharHandler(ContinueLiteral));
    }

    /// <summary>
    /// An opening block-comment lexeme starts a nested comment at depth 1; anything else is decoded
    /// normally.
    /// </summary>
    protected sealed override int GetCommentToken()
    {
      if (MatchLexeme(Classifier.GetLexeme(1)))
      {
        nestedCount = 1;
        return GetComplexComment();
      }
      return DefaultDecodeToken();
    }

    /// <summary>
    /// Walks the text counting openers and closers, calling itself again after each nested opener.
    /// If the text ends with depth still above zero, state 1 keeps the comment open for the next
    /// call; otherwise the state is 0. The token is 4 either way. For example, an opener, a nested
    /// opener and one closer leave depth 1 and state 1.
    /// </summary>
    protected sealed override int GetComplexComment()
    {
      string opennedComment = Classifier.GetLexeme(1);
      string closedComment = Classifier.GetLexeme(0);

      while (nestedCount > 0 && ix < chars.Length)
      {
        if ((ix + opennedComment.Length <= chars.Length) && (String.Compare(opennedComment, 0, chars, ix, opennedComment.Length, StringComparison.CurrentCulture) == 0))
        {
          ix = ix + opennedComment.Length;
          nestedCount++;
          return GetComplexComment();
        }
        else
          if ((ix + closedComment.Length <= chars.Length) && String.Compare(closedComment, 0, chars, ix, closedComment.Length) == 0)
          {
            nestedCount--;
            ix = ix + closedComment.Length;
          }
          else
            ix++;
      }

      if (nestedCount > 0)
        SetState(1);
      else
        SetState(0);

      return 4;
    }

    /// <summary>
    /// After the base token: ':' directly followed by ':' becomes token 251, and "@@" consumes the
    /// second '@'. A token starting with '$' is rescanned as an identifier, which keeps ids 244,
    /// 252, 253 and 254 and maps anything else to 7. Nothing changes at the end of the text or
    /// before whitespace.
    /// </summary>
    protected sealed override int DefaultDecodeToken()
    {
      int tokenId = base.DefaultDecodeToken();

      if (ix < chars.Length)
      {
        if (!Char.IsWhiteSpace(chars[ix]))
        {
          if (chars[tokenStart] == ':' && chars[ix] == ':')
          {
            ix++;
            return 251;
          }

          if (chars[tokenStart] == '@' && chars[ix] == '@')
            ix++;
          else
            if (chars[tokenStart] == '$')
            {
              int token = GetIdentifierToken();

              switch (token)
              {
                case 244:
                case 252:
                case 254:
                case 253:
                  tokenId = token;
                  break;
                default:
                  tokenId = 7;
                  break;
              }
            }
        }
      }

      return tokenId;
    }

    /// <summary>
    /// True when the character belongs to class 26 or class 27.
    /// </summary>
    private bool CheckInsideSquare(char closeDelimiter)
    {
      return Classifier.HasClass(closeDelimiter, new int[] { 26, 27 });
    }

    /// <summary>
    /// Skips the starting character and one optional class-8 character. It returns 29 when a
    /// bracketed path scans as kind 2 or 33. It also returns 29 when there is no bracket and the
    /// text ends or the next character is outside classes 26 and 27. Otherwise ix is restored and
    /// the text is decoded normally.
    /// </summary>
    private int GetFilePath()
    {
      int beginPosition = ix;
      ix++;
      if (ix < chars.Length && GetCharClass(chars[ix]) == 8)
        ix++;
      BracketState bracketState = CheckBrackets(ix, true);

      if (bracketState == BracketState.SuccessOpen)
      {
        int pathKind = ScanPath(GetCharClass(chars[ix]) == 2, false);
        if (pathKind == 2 || pathKind == 33)
          return 29;
      }
      else if (bracketState == BracketState.NoBracket)
      {
        if (ix == chars.Length || (ix < chars.Length && !CheckInsideSquare(chars[ix])))
          return 29;
      }

      ix = beginPosition;
      return DefaultDecodeToken();
    }

    /// <summary>
    /// A number is scanned only with an open bracket or no bracket at all; other bracket states
    /// scan an identifier instead. With no bracket and a trailing backslash, the backslash is
    /// consumed and state 15 hands the next call to ContinueLiteral.
    /// </summary>
    protected sealed override int GetNumericLiteral()
    {
      BracketState bracketState = CheckBrackets(ix, true);

      if (bracketState == BracketState.SuccessOpen || bracketState == BracketState.None)
      {
        int token = base.GetNumericLiteral();
        if (bracketState == BracketState.None && IsAtTrailingBackslash)
        {
          ix++;
          SetState(15);
        }
        return token;
      }

      return GetIdentifierToken();
    }

    /// <summary>
    /// Continues a literal in state 15. If nothing was read, the state resets and the text is
    /// scanned as an identifier. Otherwise token 28 is returned, and state 15 is kept only when the
    /// text again ends in a backslash, which is then consumed.
    /// </summary>
    private int ContinueLiteral()
    {
      int beginPosition = ix;
      ReadLiteralBody(true);

      if (ix == beginPosition)
      {
        SetState(0);
        return GetIdentifierToken();
      }

      if (!IsAtTrailingBackslash)
        SetState(0);
      else
        ix++;

      return 28;
    }

    /// <summary>
    /// An unclosed bracket makes the text scan as a number. A keyword or token 1 that is not
    /// reserved and is followed by a single ':' becomes token 6.
    /// </summary>
    protected sealed override int GetIdentifierToken()
    {
      BracketState bracketState = CheckBrackets(ix, true);
      if (bracketState == BracketState.Unclosed)
        return base.GetNumericLiteral();

      int token = base.GetIdentifierToken();
      if ((Classifier.IsKeyword(token) || token == 1) && !Classifier.IsReserved(token) && IsBSDNamedParameter())
        return 6;

      return token;
    }

    /// <summary>
    /// With tag 2, an opening '[' is closed by ']'.
    /// </summary>
    protected sealed override int GetCloseDelimiter(out char closeDelimiter)
    {
      int tag = base.GetCloseDelimiter(out closeDelimiter);
      if (tag == 2 && closeDelimiter == '[')
        closeDelimiter = ']';
      return tag;
    }

    /// <summary>
    /// Reads up to the closing delimiter, where a doubled delimiter counts as one literal
    /// character. Tracing "ab]]c]" with ']': the pair after b is absorbed and the last ']' closes
    /// the content, giving state 0. Text that ends without a closing delimiter keeps the tag as the
    /// state, so the content stays open for the next call. The token is always 13.
    /// </summary>
    protected sealed override int GetContent()
    {
      bool backslash = false;
      bool symbolInnerCondition = false;
      char closeDelimiter;

      int tag = GetCloseDelimiter(out closeDelimiter);

      while (ix < chars.Length)
      {
        symbolInnerCondition = false;

        if (backslash)
        {
          symbolInnerCondition = chars[ix] == closeDelimiter;
          if (!symbolInnerCondition)
            break;
        }

        backslash = (chars[ix] == closeDelimiter) && !symbolInnerCondition;
        ix++;
      }

      if (!backslash)
        SetState(tag);
      else
        SetState(0);

      return 13;
    }

    /// <summary>
    /// Returns 22 for '@' and 23 for '@@' when an identifier follows. If none follows, ix is
    /// restored and the text is decoded normally.
    /// </summary>
    private int GetAtGT()
    {
      int beginPosition = ix;
      int tempToken;

      ix++;

      if (ix < chars.Length && chars[ix] == '@')
      {
        ix++;
        tempToken = 23;
      }
      else
        tempToken = 22;

      if (!GetIdentifier(false))
      {
        ix = beginPosition;
        tempToken = DefaultDecodeToken();
      }

      return tempToken;
    }

    /// <summary>
    /// A dot followed by a digit starts a number such as ".5".
    /// </summary>
    private int GetDot()
    {
      if ((ix + 1 < chars.Length) && Char.IsDigit(chars[ix + 1]))
        return GetNumericLiteral();
      else
        return DefaultDecodeToken();
    }

    /// <summary>
    /// Consumes one ':' and returns true. If the next character is '=' or ':', ix steps back to the
    /// colon and false is returned. With no colon, nothing is consumed.
    /// </summary>
    private bool IsBSDNamedParameter()
    {
      if (ix < chars.Length && chars[ix] == ':')
        ix++;
      else
        return false;

      if (ix < chars.Length && (chars[ix] == '=' || chars[ix] == ':'))
      {
        ix--;
        return false;
      }
      return true;
    }

    /// <summary>
    /// nestedCount comes from the upper 16 bits, and the state keeps the lower 16.
    /// </summary>
    private void UnpackNestedCountAndTag(ref int tokenId)
    {
      nestedCount = ((tokenId >> 16) & 0xFFFF);
      tokenId &= 0xFFFF;
    }

    private void PackNestedCountAndTag(ref int tokenId)
    {
      tokenId &= 0xFFFF;
      tokenId = tokenId | (nestedCount << 16);
    }
  }
}
