namespace Devart.Shell.Common
{
  /// <summary>
  /// The set operators of BitSet that the completion engine's declaration masks are written with:
  /// '|' joins kinds, '&amp;' keeps the shared ones, '==' compares by value, and a ulong is read as the first 64 bits.
  /// </summary>
  public partial class BitSet
  {
    /// <summary>The set of no bits.</summary>
    public static readonly BitSet Empty = new BitSet(new ulong[0]);

    public static BitSet operator |(BitSet a, BitSet b)
    {
      if (ReferenceEquals(a, null)) return b;
      if (ReferenceEquals(b, null)) return a;
      return new BitSet(Or(a, b));
    }

    public static BitSet operator &(BitSet a, BitSet b)
    {
      if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return new BitSet(new ulong[0]);
      ulong[] result = new ulong[System.Math.Min(a.words.Length, b.words.Length)];
      for (int i = 0; i < result.Length; i++)
        result[i] = a.words[i] & b.words[i];
      return new BitSet(result);
    }

    /// <summary>The bits not in the set, over at least the first 128 bits.</summary>
    public static BitSet operator ~(BitSet a)
    {
      ulong[] words = a == null ? new ulong[0] : a.words;
      ulong[] result = new ulong[System.Math.Max(words.Length, 2)];
      for (int i = 0; i < result.Length; i++)
        result[i] = ~(i < words.Length ? words[i] : 0UL);
      return new BitSet(result);
    }

    public static bool operator ==(BitSet a, BitSet b)
    {
      return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
    }

    public static bool operator !=(BitSet a, BitSet b)
    {
      return !(a == b);
    }

    public static implicit operator BitSet(ulong value)
    {
      return new BitSet(new[] { value });
    }
  }
}
