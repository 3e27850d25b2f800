using System.Collections;
using Devart.Data.MySql;

namespace Devart.Common.Devart.Data.MySql98838
{
  /// <summary>The type names that the routine parameter tokenizer knows as keywords, with their parameter types (the same table as TypeCodes).</summary>
  internal static class SqlKeywordTable
  {
    public static Hashtable Keywords
    {
      get { return TypeCodes.Keywords; }
    }
  }
}
