using System.Linq;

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

    /// <summary>A set of no bits.</summary>
    public BitSet()
      : this(new ulong[0])
    {
    }

    public static BitSet operator |(BitSet a, BitSet b)
    {
      if (ReferenceEquals(a, null)) return b;
      if (ReferenceEquals(b, null)) return a;
      return Kinds(a, b, new BitSet(Or(a, b)));
    }

    /// <summary>A mask made of declaration kinds stays one (DbObjectType), as the completion engine casts it back.</summary>
    private static BitSet Kinds(BitSet a, BitSet b, BitSet result)
    {
      return a is Devart.SytaTor.DbObjectType || b is Devart.SytaTor.DbObjectType ? Devart.SytaTor.DbObjectType.FromBits(result) : result;
    }

    public static BitSet operator &(BitSet a, BitSet b)
    {
      if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return new BitSet(new ulong[0]);
      ulong[] result = new ulong[System.Math.Min(a.words.Length, b.words.Length)];
      for (int i = 0; i < result.Length; i++)
        result[i] = a.words[i] & b.words[i];
      return Kinds(a, b, new BitSet(result));
    }

    /// <summary>The bits in one set and not in the other.</summary>
    public static BitSet operator ^(BitSet a, BitSet b)
    {
      ulong[] x = a == null ? new ulong[0] : a.words, y = b == null ? new ulong[0] : b.words;
      ulong[] result = new ulong[System.Math.Max(x.Length, y.Length)];
      for (int i = 0; i < result.Length; i++)
        result[i] = (i < x.Length ? x[i] : 0UL) ^ (i < y.Length ? y[i] : 0UL);
      return Kinds(a, b, new BitSet(result));
    }

    /// <summary>The set moved up by that many bits (bit i becomes bit i + count).</summary>
    public static BitSet operator <<(BitSet a, int count)
    {
      if (a == null)
        return new BitSet();
      int length = a.words.Length == 0 ? 0 : a.Bits.Max() + count + 1;
      ulong[] result = new ulong[(length + 63) / 64];
      foreach (int bit in a.Bits)
        result[(bit + count) / 64] |= 1UL << ((bit + count) % 64);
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
