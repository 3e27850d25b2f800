using System.Collections;
using Devart.Common;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>The symbols and keywords of the SQL Server executor's lexer (MsSqlExecutor, SqlRestore): the SQL tables of SqlLexem.</summary>
  internal static class MsSqlLexem
  {
    public static readonly Hashtable symbols = SqlLexem.Symbols;

    public static readonly Hashtable keywords = SqlLexem.Keywords;
  }
}
