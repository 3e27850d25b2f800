/*
 * Token and character classification on top of CharTable, shared as one instance that the static
 * constructor builds. Token flags and keyword types come from KeywordTable, and the schema is an
 * embedded resource read during base construction. Most predicates test bits of a token's flag
 * word through HasFeature. MapToCanonical and MapFromCanonical translate between this grammar's
 * token numbers and the canonical numbering.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Devart.Data.Internal.Parser
{
  internal class SqlTokenizer : CharTable
  {
    private static SqlTokenizer _instance;
    private Dictionary<int, string> _keywords;

    static SqlTokenizer() => _instance = new SqlTokenizer();

    public static SqlTokenizer Instance => SqlTokenizer._instance;

    public override string[] TokenNames => global::SqlExpressionParser.TokenNames;

    public override int StateCount => 152;

    public override int RuleCount => 39;

    public override string DefaultFormat => "{2} {0} {1}";

    public override bool IsExcludedToken(int token, int[] tokens)
    {
      // Tokens 34 and 35 are always excluded. Above 40, terminators count as excluded unless
      // present in tokens, which BinarySearch requires to be sorted ascending.
      if (token == 34 || token == 35)
        return true;
      if (token > 40 && this.IsTerminator(token, true))
        return Array.BinarySearch<int>(tokens, token) < 0;
      return false;
    }

    public override IList<string> GetTokensByCategory(ParseMode mode)
    {
      int num = 0;
      List<string> stringList = new List<string>();
      // The masks are Strict 16, Lenient 256 | 1024 = 1280 and Recovery 256 | 1024 | 2048 = 3328;
      // any other mode keeps 0 and yields an empty list.
      if (mode == ParseMode.Strict)
        num = 16;
      else if (mode == ParseMode.Lenient)
        num = 1280;
      else if (mode == ParseMode.Recovery)
        num = 3328;
      foreach (KeyValuePair<string, int> keyValuePair in KeywordTable.KeywordMap)
      {
        // Each keyword's token type serves as its index into the flag array.
        if (this.HasFeature(keyValuePair.Value, num))
          stringList.Add(keyValuePair.Key);
      }
      return stringList;
    }

    public override bool IsSymbolToken(int token)
    {
      if (this.IsIdentifier(token))
        return this.HasFeature(token, 8);
      return false;
    }

    public override bool IsStringToken(int token)
    {
      if (this.IsIdentifier(token))
        return this.HasFeature(token, 64);
      return false;
    }

    public override bool IsLetterToken(int token)
    {
      if (this.IsIdentifier(token))
        return this.HasFeature(token, 256);
      return false;
    }

    public override bool IsTerminator(int token, bool checkIsReserved)
    {
      switch (token)
      {
        case 34:
        case 35:
          return true;
        default:
          // With checkIsReserved set, an identifier token that lacks the 512 bit also counts as a
          // terminator.
          if (checkIsReserved && this.IsIdentifier(token))
            return !this.IsDigitChar(token);
          return false;
      }
    }

    public override bool IsEndOfInput(int token) => token == 35;

    public override bool IsEndMarker(int token)
    {
      if (token != 240)
        return token == 248;
      return true;
    }

    public override bool IsNumeric(int token) => this.HasFeature(token, 1);

    public override bool IsSymbol(int token) => this.HasFeature(token, 4096);

    public override bool IsCharD(int token) => token == 68;

    public override bool IsCharE(int token) => token == 69;

    public override bool IsUnderscore(int token) => token == 95;

    public override bool IsCharG(int token) => token == 71;

    public override bool IsParameter(int token) => this.HasFeature(token, 16);

    public override bool IsStatementEnd(int token)
    {
      switch (token)
      {
        case 5:
        case 39:
          return true;
        default:
          return token == -1;
      }
    }

    public override bool IsNewline(int token)
    {
      // True when flag bit 32 is set, and true for token 10 even without that bit.
      if (!this.HasFeature(token, 32))
        return token == 10;
      return true;
    }

    public override bool IsExecuteCommand(int token) => token == 5;

    public override bool IsIdentifier(int token)
    {
      int flags = this.GetFlags(token);
      // Toggling bit 32 lets the cases below reject flag words 32, 0 (which includes tokens
      // outside the flag array) and 33. For example, a flag word of 8 becomes 40 and counts as an
      // identifier, while 32 becomes 0 and does not.
      flags ^= 32;
      switch (flags)
      {
        case 0:
        case 32:
          return false;
        default:
          return flags != 1;
      }
    }

    public override bool IsEndOfStatement(int token) => token == 39;

    public override bool IsDigitChar(int token) => this.HasFeature(token, 512);

    public bool IsProgramLabel(int token)
    {
      if (this.IsIdentifierStart(token))
        return this.HasFeature(token, 1024);
      return false;
    }

    public override bool IsSpecialKeyword(int token) => token == 146;

    public override bool IsIdentifierStart(int token) => this.HasFeature(token, 2048);

    public override int MapToCanonical(int token)
    {
      // The explicit entries below override the base result, which therefore only applies to
      // tokens not listed.
      int num = base.MapToCanonical(token);
      if (token == 13)
        num = 27;
      else if (token == 7)
        num = 4;
      else if (token == 23)
        num = 10;
      else if (token == 26)
        num = 16;
      else if (token == 12)
        num = 2;
      else if (token == 14)
        num = 33;
      else if (token == 24)
        num = 14;
      else if (token == 15)
        num = 28;
      else if (token == 16)
        num = 29;
      else if (token == 34)
        num = 1;
      else if (token == 11)
        num = 32;
      else if (token == 17)
        num = 30;
      else if (token == 27)
        num = 19;
      else if (token == 18)
        num = 6;
      else if (token == 35)
        num = 13;
      else if (token == 10)
        num = 17;
      else if (token == 33)
        num = 23;
      else if (token == 6)
        num = 3;
      else if (token == 30)
        num = 22;
      else if (token == 5)
        num = 5;
      else if (token == 19)
        num = 7;
      return num;
    }

    public override int MapFromCanonical(int reservedWord)
    {
      int num = -1;
      // Values above 40 pass through unchanged. For the 21 listed pairs this inverts
      // MapToCanonical; for example, 34 maps to 1 and 1 maps back to 34. Any other value up to 40
      // gives -1.
      if (reservedWord > 40)
        return reservedWord;
      if (reservedWord == 27)
        num = 13;
      else if (reservedWord == 4)
        num = 7;
      else if (reservedWord == 10)
        num = 23;
      else if (reservedWord == 16)
        num = 26;
      else if (reservedWord == 2)
        num = 12;
      else if (reservedWord == 33)
        num = 14;
      else if (reservedWord == 14)
        num = 24;
      else if (reservedWord == 28)
        num = 15;
      else if (reservedWord == 29)
        num = 16;
      else if (reservedWord == 1)
        num = 34;
      else if (reservedWord == 32)
        num = 11;
      else if (reservedWord == 30)
        num = 17;
      else if (reservedWord == 19)
        num = 27;
      else if (reservedWord == 6)
        num = 18;
      else if (reservedWord == 13)
        num = 35;
      else if (reservedWord == 17)
        num = 10;
      else if (reservedWord == 23)
        num = 33;
      else if (reservedWord == 3)
        num = 6;
      else if (reservedWord == 22)
        num = 30;
      else if (reservedWord == 5)
        num = 5;
      else if (reservedWord == 7)
        num = 19;
      return num;
    }

    /// <summary>
    /// Codes with no keyword give the fixed text "Unknown token" instead of throwing.
    /// </summary>
    public override string GetTokenText(int code) => this._keywords.ContainsKey(code) ? this._keywords[code] : "Unknown token";

    protected override void InitCharFlags()
    {
      // Runs inside the base constructor after LoadSchema and before this class's constructor
      // body, so it reads KeywordTable.KeywordMap directly rather than tokenTypes.
      base.InitCharFlags();
      int mergeTokType = 0;
      foreach (KeyValuePair<string, int> keyword in KeywordTable.KeywordMap)
      {
        // Only one-character keywords whose type has bit 32 set mark their character. The byte
        // cast keeps only the low 8 bits of the type, leaving the class bits of 256 and up alone
        // apart from the SymbolFlag added next; an empty key would throw at index 0.
        if ((keyword.Value & 32) != 0 && keyword.Key.Length <= 1)
        {
          char keywordChar = keyword.Key.ToString()[0];
          mergeTokType = keywordChar;
          this.charClassTable[mergeTokType] |= (byte) keyword.Value;
          this.charClassTable[mergeTokType] |= (ushort) 4096;
        }
      }
      string delimiter = this.signifiers[7];
      // Characters from slots 7, 26 and 27 get QuotedIdentifierFlag, IdentifierFlag and
      // LetterFlag. A character of 128 or above in those slots would index past the table, and a
      // null slot throws on Length.
      for (int index = 0; index < delimiter.Length; ++index)
        this.charClassTable[(int) delimiter[index]] |= (ushort) 2048;
      string identValidCharacters = this.signifiers[26];
      for (int index = 0; index < identValidCharacters.Length; ++index)
        this.charClassTable[(int) identValidCharacters[index]] |= (ushort) 1024;
      string identStartCharacters = this.signifiers[27];
      for (int index = 0; index < identStartCharacters.Length; ++index)
        this.charClassTable[(int) identStartCharacters[index]] |= (ushort) 256;
    }

    private SqlTokenizer()
    {
      this.tokenTypes = KeywordTable.KeywordMap;
      this.tokenFlags = KeywordTable.KeywordFlags;
      // Builds the reverse map from token type to keyword text for GetTokenText; Add throws
      // ArgumentException if two keywords share a type.
      this._keywords = new Dictionary<int, string>(this.tokenTypes.Count);
      foreach (KeyValuePair<string, int> tokenKeyword in this.tokenTypes)
        this._keywords.Add(tokenKeyword.Value, tokenKeyword.Key);
    }

    /// <summary>
    /// True when any of the requested bits is set; tokens with no flags never match.
    /// </summary>
    private bool HasFeature(int token, int features) => (this.GetFlags(token) & features) != 0;

    /// <summary>
    /// GetManifestResourceStream returns null when the resource is missing.
    /// </summary>
    protected override Stream OpenSchemaStream() => this.GetType().Assembly.GetManifestResourceStream("Devart.Data.Parser.Sql92Schema.xml");
  }
}
