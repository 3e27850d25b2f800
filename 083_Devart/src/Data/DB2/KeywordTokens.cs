/*
 * Extends the shared SQL vocabulary with DB2 words. The static constructor copies the operator and
 * keyword tables from SqlLexicon, adds the double quote to the first and twenty procedural and
 * clause keywords to the second, and records the double quote as the quote character. NeedQuote in
 * DB2Utils consults Keywords to decide whether a name must be quoted.
 */
using System.Collections;
using Devart.Common;

namespace Devart.Data.DB2
{
#region Keywords scanner
  internal class KeywordTokens
  {
    #region Fields
    public static Hashtable QuoteTokens;
    public static Hashtable Keywords;
    public static char[] QuoteChars;
    public static char[] IdentifierQuoteChars;
    #endregion

    #region Tokens
    /// <summary>
    /// Codes start at 3001, clear of the 1000 and 2000 ranges SqlLexicon uses.
    /// </summary>
    public const int BeginToken = 3001;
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
    #endregion

    static KeywordTokens()
    {
      // The Hashtable(IDictionary) constructor copies the entries but not the source's ignore-case
      // comparer, so these copies compare keys case-sensitively and lookups must pass upper-case
      // text, as NeedQuote does.
      QuoteTokens = new Hashtable(SqlLexicon.OperatorTokens);
      Keywords = new Hashtable(SqlLexicon.SqlKeywordTokens);
      QuoteChars = new char[] { '"' };
      IdentifierQuoteChars = new char[] { '"' };

      QuoteTokens.Add("\"", 10002);

      // Each added word must be absent from the copied SqlLexicon keywords, or Add throws and the
      // type initializer fails.
      Keywords.Add("BEGIN", BeginToken);
      Keywords.Add("DECLARE", DeclareToken);
      Keywords.Add("PROCEDURE", ProcedureToken);
      Keywords.Add("FUNCTION", FunctionToken);
      Keywords.Add("TRIGGER", TriggerToken);

      Keywords.Add("CASCADE", CascadeToken);
      
      Keywords.Add("CONSTRAINT", ConstraintToken);
      Keywords.Add("FOREIGN", ForeignToken);
      Keywords.Add("KEY", KeyToken);
      Keywords.Add("REFERENCES", ReferencesToken);

      Keywords.Add("OFFSET", OffsetToken);
      Keywords.Add("FOR", ForToken);
      Keywords.Add("LOCK", LockToken);
      Keywords.Add("LIMIT", LimitToken);
      
      Keywords.Add("EXCEPT", ExceptToken);
      Keywords.Add("INTERSECT", IntersectToken);

      Keywords.Add("END", EndToken);
      Keywords.Add("TYPE", TypeToken);
      Keywords.Add("ASC", AscToken);
      Keywords.Add("DESC", DescToken);
    }
  }
  #endregion
}
