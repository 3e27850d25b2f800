namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// The grammar's actions under their obfuscated name, as the obfuscated pieces of the generated
  /// Sql92 parser call them, by name or by number (2: create an expression node, 4 and 5: begin and
  /// end a nested expression, 6: hand on an operand, 12: a parenthesized query); SqlParserBase runs
  /// each through the eMethodCallback that does it.
  /// </summary>
  internal enum f
  {
    e = 1,
    Create = 2,
    Clause = 9
  }
}
