/*
 * Builds static token lookup tables once, in the static constructor. They are copies of the shared
 * SqlTokens symbol and keyword tables. The symbols gain the double quote as a quote token. The
 * keywords gain fourteen words numbered 3001 to 3014, plus a list of further words numbered from
 * 1.
 */
using System.Collections;
using Devart.Common.Devart.Data.SQLite1141465;

namespace Devart.Data.SQLite
{
  internal class SqlKeywordTable
  {
    public const int BeginToken = 3001;
    public const int TriggerToken = 3002;
    public const int CascadeToken = 3003;
    public const int ConstraintToken = 3004;
    public const int ForeignToken = 3005;
    public const int KeyToken = 3006;
    public const int ReferencesToken = 3007;
    public const int OffsetToken = 3008;
    public const int ForToken = 3009;
    public const int LimitToken = 3010;
    public const int IntersectToken = 3011;
    public const int ExceptToken = 3012;
    public const int EndToken = 3013;
    public const int WhenToken = 3014;

    public static Hashtable QuoteTokenMap;
    public static Hashtable KeywordTokens;
    public static char[] QuoteChars;
    public static char[] TrimQuoteChars;

    static SqlKeywordTable()
    {
      // Hashtable's dictionary constructor copies the entries, so the additions below leave the
      // SqlTokens tables unchanged. Hashtable.Add throws on a key already present, so no added
      // word may already be in SqlTokens.Keywords or appear twice; otherwise the type fails to
      // initialize.
      QuoteTokenMap = new Hashtable(SqlTokens.Symbols);
      KeywordTokens = new Hashtable(SqlTokens.Keywords);
      QuoteChars = new char[] { '"' };
      TrimQuoteChars = new char[] { '"' };

      QuoteTokenMap.Add("\"", 10002);

      KeywordTokens.Add("BEGIN", BeginToken);
      KeywordTokens.Add("TRIGGER", TriggerToken);
      KeywordTokens.Add("CASCADE", CascadeToken);
      KeywordTokens.Add("CONSTRAINT", ConstraintToken);
      KeywordTokens.Add("FOREIGN", ForeignToken);
      KeywordTokens.Add("KEY", KeyToken);
      KeywordTokens.Add("REFERENCES", ReferencesToken);
      KeywordTokens.Add("OFFSET", OffsetToken);
      KeywordTokens.Add("FOR", ForToken);
      KeywordTokens.Add("LIMIT", LimitToken);
      KeywordTokens.Add("INTERSECT", IntersectToken);
      KeywordTokens.Add("EXCEPT", ExceptToken);
      KeywordTokens.Add("END", EndToken);
      KeywordTokens.Add("WHEN", WhenToken);

      // reserved words numbered from 1 in this order; a null entry leaves its number unused
      string[] reservedWords = {
        "_ROWID_", "MAIN", "OID", "ROWID", "SQLITE_MASTER", "SQLITE_SEQUENCE", "SQLITE_TEMP_MASTER", "ABORT",
        "ADD", "AFTER", "ANALYZE", "ASC", "ATTACH", "AUTOINCREMENT", "BEFORE", "BETWEEN",
        "CASE", "CAST", "CHECK", "COLLATE", "CONFLICT", "CURRENT_DATE", "CURRENT_TIME", "CURRENT_TIMESTAMP",
        "DATABASE", "DEFAULT", "DEFERRABLE", "DEFERRED", "DESC", "DETACH", "EACH", "ELSE",
        null, "ESCAPE", "EXCLUSIVE", "EXISTS", "EXPLAIN", "FAIL", "FALSE", "GLOB",
        "IF", "IGNORE", "IMMEDIATE", "IN", "INDEX", "INITIALLY", "INSTEAD", "IS",
        "ISNULL", "LIKE", "MATCH", "NATURAL", "NOT", "NOTNULL", "OF", "PLAN",
        "PRAGMA", "PRIMARY", "QUERY", "RAISE", "REINDEX", "RENAME", "REPLACE", "RESTRICT",
        "ROW", "SET", "TABLE", "TEMP", "TEMPORARY", "THEN", "TO", "TRANSACTION",
        "VACUUM", "VALUES", "VIEW", "VIRTUAL", "USE", "TOP", "PRECISION", "SCALE"
      };

      // The number is the array index plus one: _ROWID_ gets 1, ELSE 32, ESCAPE 34 and SCALE 80,
      // with 33 left unused by the null entry.
      for (int i = 0; i < reservedWords.Length; i++)
      {
        if (reservedWords[i] != null)
          KeywordTokens.Add(reservedWords[i], i + 1);
      }
    }
  }
}
