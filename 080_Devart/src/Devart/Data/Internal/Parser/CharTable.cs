/*
 * Classifies characters and tokens for a SQL dialect. The constructor first loads the dialect's
 * strings (comment markers, quotes, identifier characters, delimiters) from an XML schema into
 * signifiers, then builds the ASCII flag table, so InitCharFlags overrides can rely on signifiers
 * being filled. Token queries read the per-token flag array and the keyword-to-type dictionary
 * that a subclass assigns. Most token predicates here throw NotSupportedException until they are
 * overridden. ResolveToken caches the token types derived from signifiers on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Antlr.Runtime;

namespace Devart.Data.Internal.Parser
{
  internal abstract partial class CharTable
  {
    protected const ushort LetterFlag = 256;
    protected const ushort DigitFlag = 512;
    protected const ushort IdentifierFlag = 1024;
    protected const ushort QuotedIdentifierFlag = 2048;
    protected const ushort SymbolFlag = 4096;
    protected const ushort IdentifierStartFlag = 8192;
    /// <summary>
    /// Equals LetterFlag | DigitFlag | IdentifierFlag (256 + 512 + 1024): the bits that let a
    /// non-first ASCII character continue an identifier.
    /// </summary>
    protected const ushort IdentifierMask = 1792;
    protected Dictionary<string, int> tokenTypes;
    protected int[] tokenFlags;
    /// <summary>
    /// Holds 29 slots at the fixed indexes that ReadTokenSignifiers assigns; a slot is null when
    /// the schema lacks that attribute.
    /// </summary>
    protected string[] signifiers;
    protected int[] cachedTokenTypes;
    private string _name;
    /// <summary>
    /// Indexed by character code, so only characters below 128 can be classified here; the lookup
    /// methods test the code first.
    /// </summary>
    protected ushort[] charClassTable = new ushort[128];

    public abstract int StateCount { get; }

    public abstract int RuleCount { get; }

    public IList GetEmptyList() => (IList) null;

    public virtual string[] TokenNames => throw new NotSupportedException();

    public virtual string DefaultFormat => "{0} {1}";

    public abstract bool IsExcludedToken(int token, int[] tokens);

    public virtual IList<string> GetTokensByCategory(ParseMode mode) => throw new NotSupportedException();

    /// <summary>
    /// Any token outside the flag array, negative ones included, gets flags 0.
    /// </summary>
    public int GetFlags(int token) => token >= 0 && token < this.tokenFlags.Length ? this.tokenFlags[token] : 0;

    public virtual bool IsSymbolToken(int token) => throw new NotSupportedException();

    public virtual bool IsStringToken(int token) => throw new NotSupportedException();

    public virtual bool IsLetterToken(int token) => throw new NotSupportedException();

    public virtual bool IsTerminator(int token, bool checkIsReserved) => throw new NotSupportedException();

    public virtual bool IsEndOfInput(int token) => throw new NotSupportedException();

    public virtual bool IsNullToken(int token) => throw new NotSupportedException();

    public virtual bool IsEmptyToken(int token) => throw new NotSupportedException();

    public virtual bool IsMarkerToken(int token) => throw new NotSupportedException();

    public virtual bool IsEndMarker(int token) => false;

    public virtual bool IsNumeric(int token) => throw new NotSupportedException();

    public virtual bool IsSymbol(int token) => throw new NotSupportedException();

    public virtual bool IsUnderscore(int token) => throw new NotSupportedException();

    public virtual bool IsCharG(int token) => throw new NotSupportedException();

    public virtual bool IsCharD(int token) => throw new NotSupportedException();

    public virtual bool IsCharE(int token) => throw new NotSupportedException();

    public virtual bool IsParameter(int token) => throw new NotSupportedException();

    public virtual bool IsNewline(int token) => throw new NotSupportedException();

    public virtual bool IsStatementEnd(int token) => throw new NotSupportedException();

    public virtual bool IsExecuteCommand(int token) => throw new NotSupportedException();

    public virtual bool IsIdentifier(int token) => throw new NotSupportedException();

    public virtual bool IsEndOfStatement(int token) => throw new NotSupportedException();

    public virtual bool IsDigitChar(int token) => throw new NotSupportedException();

    public virtual bool IsSpecialKeyword(int token) => throw new NotSupportedException();

    public virtual bool IsIdentifierStart(int token) => throw new NotSupportedException();

    public virtual bool IsAtVariable(string hostNameString) => hostNameString.StartsWith("@");

    public bool IsWildcardToken(IToken token)
    {
      if (this.IsNewline(token.TokenIndex))
        return token.Text.CompareTo("*") == 0;
      return false;
    }

    /// <summary>
    /// Trims the text, then requires it to start with the block comment start marker (slot 1) and
    /// end with the end marker (slot 0); a missing marker makes StartsWith or EndsWith throw.
    /// </summary>
    public bool IsBlockComment(string nameString)
    {
      nameString = nameString.Trim();
      if (nameString.StartsWith(this.signifiers[1]))
        return nameString.EndsWith(this.signifiers[0]);
      return false;
    }

    public bool IsNationalString(string hostNameString)
    {
      hostNameString = hostNameString.Trim();
      // Slot 14 is the national prefix and is skipped if present; at least two characters must
      // follow it, and only the last character is tested against the quote characters in slot 24.
      // For example, if slot 14 held N, "N'x'" gives num 1 and length 4 > 2, and it passes when '
      // is a quote character.
      string str = this.signifiers[14];
      int num = 0;
      if (hostNameString.StartsWith(str))
        num = str.Length;
      if (hostNameString.Length <= num + 1)
        return false;
      string signifier = this.signifiers[24];
      return signifier.IndexOf(hostNameString[hostNameString.Length - 1]) >= 0;
    }

    /// <summary>
    /// No flag table is read here; the character goes through the same signifier slot checks as
    /// MatchesAnySignifier.
    /// </summary>
    public bool ContainsAnyFlag(char targetChar, params int[] tokenTypes)
    {
      return this.MatchesAnySignifier(targetChar.ToString(), tokenTypes);
    }

    private bool MatchesSignifier(string target, int tokenType)
    {
      // Slot 7 (identifier quotes) matches any substring. Slots 26 and 27 test only the first
      // character as an identifier character, so an empty string throws. Every other slot needs a
      // case-insensitive match of the whole text, and a null slot never matches.
      switch (tokenType)
      {
        case 7:
          return this.signifiers[tokenType].Contains(target);
        case 26:
          return this.IsIdentifierChar(target[0], false);
        case 27:
          return this.IsIdentifierChar(target[0], true);
        default:
          return string.Compare(this.signifiers[tokenType], target, true) == 0;
      }
    }

    public bool MatchesAnySignifier(string target, params int[] tokenTypes)
    {
      foreach (int tokenType in tokenTypes)
      {
        if (this.MatchesSignifier(target, tokenType))
          return true;
      }
      return false;
    }

    public int ResolveToken(int tokenType)
    {
      // Cache indexes are signifier slots 0 to 28; any other index throws IndexOutOfRangeException
      // before LoadTokenType is reached.
      if (this.cachedTokenTypes == null)
        this.cachedTokenTypes = new int[29];
      int reservedWordValue = this.cachedTokenTypes[tokenType];
      // Zero means not yet cached, so a type that resolves to 0 is reloaded on every call.
      if (reservedWordValue != 0)
        return reservedWordValue;
      return this.LoadTokenType(tokenType);
    }

    public string GetSignifier(int tokenType) => this.signifiers[tokenType];

    public virtual int MapToCanonical(int token)
    {
      // Known kinds pass through unchanged. Others become 7, 14 or 9, tested in that order, so a
      // token that is both an identifier and a newline becomes 7; anything unmatched becomes -1.
      if (!TokenKinds.IsKnownKind(token))
      {
        if (this.IsIdentifier(token))
          token = 7;
        else if (this.IsNewline(token))
          token = 14;
        else if (this.IsParameter(token))
          token = 9;
        else
          token = -1;
      }
      return token;
    }

    public virtual int MapFromCanonical(int reservedWord) => throw new NotSupportedException();

    public virtual string GetTokenText(int code) => throw new NotSupportedException();

    public int GetTokenTypeOf(string value, int defaultToken)
    {
      int num = defaultToken;
      // A case-insensitive match on the program delimiter (slot 17) returns 18 before the
      // dictionary is consulted.
      if (this.MatchesAnySignifier(value, 17))
        return 18;
      if (!this.tokenTypes.TryGetValue(value, out num))
        return defaultToken;
      return num;
    }

    public virtual bool IsQuotedName(string identifier) => this.MatchesAnySignifier(identifier, 7);

    protected virtual void InitCharFlags()
    {
      // These are plain assignments, not ORs: they reset ASCII letters to LetterFlag and digits to
      // DigitFlag, so overrides must call this before adding their own bits.
      for (ushort index = 65; index <= (ushort) 90; ++index)
        this.charClassTable[(int) index] = (ushort) 256;
      for (ushort index = 97; index <= (ushort) 122; ++index)
        this.charClassTable[(int) index] = (ushort) 256;
      for (ushort index = 48; index <= (ushort) 57; ++index)
        this.charClassTable[(int) index] = (ushort) 512;
    }

    protected virtual bool IsCompoundToken(int token) => throw new NotSupportedException();

    protected virtual bool IsPartialToken(int token) => throw new NotSupportedException();

    protected CharTable()
    {
      // LoadSchema must run first because InitCharFlags overrides read the loaded signifiers. Both
      // steps run before any derived constructor body, so OpenSchemaStream and InitCharFlags
      // overrides cannot use fields that such a constructor sets.
      this.LoadSchema();
      this.InitCharFlags();
    }

    protected int LoadTokenType(int tokenType)
    {
      int num = 0;
      switch (tokenType)
      {
        case 4:
        case 7:
        case 11:
        case 16:
        case 17:
          // Looks up the signifier text as a keyword; text absent from tokenTypes throws
          // KeyNotFoundException, and a null slot throws ArgumentNullException.
          num = this.tokenTypes[this.signifiers[tokenType]];
          break;
        // Slots 0, 1, 8 to 10, 18 to 24, 26 and 27 throw NotSupportedException; 2, 3, 5, 6, 12 to
        // 15, 25, 28 and any other value throw ArgumentOutOfRangeException.
        case 0:
        case 1:
        case 8:
        case 9:
        case 10:
        case 18:
        case 19:
        case 20:
        case 21:
        case 22:
        case 23:
        case 24:
        case 26:
        case 27:
          throw new NotSupportedException();
        default:
          throw new ArgumentOutOfRangeException(tokenType.ToString());
      }
      // Only nonzero results are cached, in line with ResolveToken's use of 0 as an empty slot.
      if (num != 0)
        this.cachedTokenTypes[tokenType] = num;
      return num;
    }

    public bool IsLetterChar(char target)
    {
      ushort index = (ushort) target;
      // Characters at or above 128 are never letters here, even where char.IsLetter would accept
      // them.
      if (index < (ushort) 128)
        return ((int) this.charClassTable[(int) index] & 256) != 0;
      return false;
    }

    private bool IsIdentifierChar(char target, bool startChar)
    {
      if (this.IsLetterChar(target))
        return true;
      ushort index = (ushort) target;
      // For a start character, ASCII uses IdentifierStartFlag and other characters accept any
      // Unicode letter or one listed in slot 27. For a following character, ASCII uses
      // IdentifierMask and others accept letters, digits or slot 26 characters. For example, 'é'
      // as a start character is accepted through char.IsLetter.
      if (startChar)
      {
        if (index < (ushort) 128)
          return ((int) this.charClassTable[(int) index] & 8192) != 0;
        return char.IsLetter(target) || (this.signifiers[27].IndexOf(target) > -1);
      }
      if (index < (ushort) 128)
        return ((int) this.charClassTable[(int) index] & 1792) != 0;
      return char.IsLetterOrDigit(target) || (this.signifiers[26].IndexOf(target) > -1);
    }

    public void LoadSchema()
    {
      // Each load starts from 29 empty slots, so any slot the schema omits stays null.
      this.signifiers = new string[29];
      Stream schemaStream = this.OpenSchemaStream();
      XmlTextReader xmlTextReader = new XmlTextReader(schemaStream);
      xmlTextReader.XmlResolver = null;
      xmlTextReader.MoveToContent();
      this._name = xmlTextReader.GetAttribute("name");
      while (xmlTextReader.Read())
      {
        // Only the first TokenSignifiers element is read, and reading stops right after it.
        if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.LocalName == "TokenSignifiers")
        {
          this.ReadTokenSignifiers(xmlTextReader);
          break;
        }
      }
      xmlTextReader.Close();
    }

    protected virtual Stream OpenSchemaStream() => (Stream) null;

    /// <summary>
    /// Stops at the end of a TokenSignifiers element or at end of input, and ignores unknown elements.
    /// Missing attributes leave null, except the string escape, which falls back to "\0".
    /// </summary>
    private void ReadTokenSignifiers(XmlTextReader reader)
    {
      reader.MoveToContent();
      while (reader.Read())
      {
        if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "TokenSignifiers")
          break;
        if (reader.NodeType == XmlNodeType.Element)
        {
          if (reader.LocalName == "BlockComment")
          {
            // BlockComment's end marker goes to slot 0 and its start marker to slot 1, the order
            // IsBlockComment relies on.
            this.signifiers[0] = reader.GetAttribute("end");
            this.signifiers[1] = reader.GetAttribute("start");
          }
          else if (reader.LocalName == "ControlComment")
          {
            this.signifiers[2] = reader.GetAttribute("start");
            this.signifiers[3] = reader.GetAttribute("end");
          }
          else if (reader.LocalName == "DbLinkPrefix")
            this.signifiers[4] = reader.GetAttribute("value");
          else if (reader.LocalName == "ExecuteScriptCommand")
            this.signifiers[5] = reader.GetAttribute("value");
          else if (reader.LocalName == "ExecuteScriptCommandEx")
            this.signifiers[6] = reader.GetAttribute("value");
          else if (reader.LocalName == "Identifier")
          {
            // Slot 7 feeds IsQuotedName and the 2048 bits that SqlTokenizer sets; slots 26 and 27
            // feed IsIdentifierChar and SqlTokenizer.InitCharFlags.
            this.signifiers[7] = reader.GetAttribute("quote");
            this.signifiers[26] = reader.GetAttribute("valid");
            this.signifiers[27] = reader.GetAttribute("start");
          }
          else if (reader.LocalName == "LineComment")
          {
            this.signifiers[8] = reader.GetAttribute("start");
            this.signifiers[10] = reader.GetAttribute("prefix");
          }
          else if (reader.LocalName == "LineCommentEx")
            this.signifiers[9] = reader.GetAttribute("start");
          else if (reader.LocalName == "MemberAccess")
            this.signifiers[11] = reader.GetAttribute("start");
          else if (reader.LocalName == "MemoryCapacity")
            this.signifiers[12] = reader.GetAttribute("value");
          else if (reader.LocalName == "MonetaryValue")
            this.signifiers[13] = reader.GetAttribute("value");
          else if (reader.LocalName == "NationalStringPrefix")
            this.signifiers[14] = reader.GetAttribute("value");
          else if (reader.LocalName == "Number")
            this.signifiers[15] = reader.GetAttribute("value");
          else if (reader.LocalName == "Parameter")
          {
            this.signifiers[16] = reader.GetAttribute("value");
            this.signifiers[25] = reader.GetAttribute("unnamed");
          }
          else if (reader.LocalName == "ProgramDelimiter")
            this.signifiers[17] = reader.GetAttribute("value");
          else if (reader.LocalName == "ProgramLabel")
          {
            this.signifiers[18] = reader.GetAttribute("end");
            this.signifiers[19] = reader.GetAttribute("start");
          }
          else if (reader.LocalName == "Region")
          {
            this.signifiers[20] = reader.GetAttribute("end");
            this.signifiers[21] = reader.GetAttribute("start");
          }
          else if (reader.LocalName == "StatementDelimiter")
            this.signifiers[22] = reader.GetAttribute("value");
          else if (reader.LocalName == "String")
          {
            // Slot 24 holds the quote characters that IsNationalString tests.
            this.signifiers[24] = reader.GetAttribute("quote");
            string attribute = reader.GetAttribute("escape");
            this.signifiers[23] = string.IsNullOrEmpty(attribute) ? "\0" : attribute;
          }
        }
      }
    }
  }
}
