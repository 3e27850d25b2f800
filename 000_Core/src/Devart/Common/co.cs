namespace Devart.Common
{
  /// <summary>
  /// TextSpan under its obfuscated name (ObjectName2, SQLite's LimitClause and the select
  /// statement's modifier ranges derive from it); the short member names (dpu, b, h, i, a, k, l)
  /// are TextSpan's own (TextSpan.Names.cs), so a co and the plain spans of the name lists answer
  /// the same calls.
  /// </summary>
  internal class co : TextSpan
  {
  }
}
