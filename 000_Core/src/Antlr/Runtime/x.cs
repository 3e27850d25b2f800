namespace Antlr.Runtime
{
  /// <summary>
  /// The follow-set type of the generated parsers' tables (SqlTokenParser, ParserTables,
  /// UpdateCommand2, ExpressionParser) under its obfuscated name: the runtime's own token bit set.
  /// </summary>
  internal class x : TokenBitSet
  {
    public x(ulong[] bits)
      : base(bits)
    {
    }
  }
}
