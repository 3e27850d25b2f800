/*
 * Builds the DB2 lexer tables once, in the static constructor, as copies of the shared SQL symbol
 * and keyword tables with DB2 entries added. The symbol table also carries a quote-char setting
 * that the Lexer constructor reads. The keyword table maps upper-case words to the codes declared
 * here.
 */
using System.Collections;

namespace Devart.Data.DB2.Devart.Data.Utilities
{
  // Lexer tables for DB2 SQL
  internal class LexerTables
  {
    // Lexer settings and symbols
    public static Hashtable SettingCodes;

    // Keywords
    public static Hashtable KeywordCodes;

    // Delimiter characters
    public static char[] DelimiterChars;

    // Quote characters
    public static char[] QuoteChars;

    // Keywords
    public const int BeginToken = 3001;
    /// <summary>
    /// These codes are the values stored in KeywordCodes and returned as a keyword token's code;
    /// each word here gets its own code.
    /// </summary>
    public const int DeclareToken = 3002;
    public const int ProcedureToken = 3003;
    public const int FunctionToken = 3005;
    public const int TriggerToken = 3006;
    public const int CascadeToken = 3007;
    public const int ConstraintToken = 3008;
    public const int ForeignToken = 3009;
    public const int KeyToken = 3010;
    public const int ReferencesToken = 3011;
    public const int OffsetToken = 3014;
    public const int ForToken = 3015;
    public const int LockToken = 3016;
    public const int LimitToken = 3017;
    public const int IntersectToken = 3018;
    public const int ExceptToken = 3019;
    public const int EndToken = 3020;
    public const int TypeToken = 3021;
    public const int AscToken = 3022;
    public const int DescToken = 3023;

    static LexerTables()
    {
      // The Hashtable(IDictionary) constructor copies the entries, so the additions below leave
      // the shared tables unchanged.
      SettingCodes = new Hashtable(global::Devart.Common.SqlTokens.SymbolTokens);
      KeywordCodes = new Hashtable(global::Devart.Common.SqlTokens.KeywordTokens);

      DelimiterChars = new char[] {'"'};
      QuoteChars = new char[] {'"'};

      // The key " stored with QuoteCharSetting makes the Lexer use the double quote for quoted
      // identifiers.
      SettingCodes.Add("\"", global::Devart.Common.Lexer.QuoteCharSetting);

      // Hashtable.Add throws on a key already present, so none of these words may already be in
      // the copied table. The keys are upper case because the Lexer upper-cases names before the
      // lookup.
      KeywordCodes.Add("BEGIN", BeginToken);
      KeywordCodes.Add("DECLARE", DeclareToken);
      KeywordCodes.Add("PROCEDURE", ProcedureToken);
      KeywordCodes.Add("FUNCTION", FunctionToken);
      KeywordCodes.Add("TRIGGER", TriggerToken);
      KeywordCodes.Add("CASCADE", CascadeToken);
      KeywordCodes.Add("CONSTRAINT", ConstraintToken);
      KeywordCodes.Add("FOREIGN", ForeignToken);
      KeywordCodes.Add("KEY", KeyToken);
      KeywordCodes.Add("REFERENCES", ReferencesToken);
      KeywordCodes.Add("OFFSET", OffsetToken);
      KeywordCodes.Add("FOR", ForToken);
      KeywordCodes.Add("LOCK", LockToken);
      KeywordCodes.Add("LIMIT", LimitToken);
      KeywordCodes.Add("EXCEPT", ExceptToken);
      KeywordCodes.Add("INTERSECT", IntersectToken);
      KeywordCodes.Add("END", EndToken);
      KeywordCodes.Add("TYPE", TypeToken);
      KeywordCodes.Add("ASC", AscToken);
      KeywordCodes.Add("DESC", DescToken);
    }
  }
}
