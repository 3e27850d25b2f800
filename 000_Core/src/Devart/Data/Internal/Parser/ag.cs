namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// The SQL keyword table under its obfuscated name, as the generated Sql92 parser reads it when
  /// it sets up its lookup tables: the tokenizer's one instance.
  /// </summary>
  internal static class ag
  {
    public static CharTable a() => SqlTokenizer.Instance;
  }
}
