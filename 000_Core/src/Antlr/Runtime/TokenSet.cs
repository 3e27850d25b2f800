namespace Antlr.Runtime
{
  /// <summary>
  /// The follow-set type of the generated parsers' tables under the name that 100's SqlParser and
  /// 086's SqlTextParser give it (other copies name it x): the runtime's own token bit set.
  /// </summary>
  internal class TokenSet : TokenBitSet
  {
    public TokenSet(ulong[] bits)
      : base(bits)
    {
    }
  }
}
