using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Shell.Common
{
  /// <summary>
  /// A set of bit positions of any size, compared by value: the base of the object type masks.
  /// </summary>
  public partial class BitSet : IEquatable<BitSet>, IComparable<BitSet>
  {
    private readonly ulong[] words;

    public BitSet(int bit)
    {
      words = new ulong[bit / 64 + 1];
      words[bit / 64] = 1UL << (bit % 64);
    }

    protected BitSet(ulong[] words)
    {
      int length = words.Length;
      while (length > 0 && words[length - 1] == 0)
        length--;
      this.words = words.Take(length).ToArray();
    }

    protected ulong[] Words { get { return words; } }

    public bool IsEmpty { get { return words.Length == 0; } }

    /// <summary>True when this set and the other share a bit.</summary>
    public bool Contains(BitSet other)
    {
      if (other == null)
        return false;
      for (int i = 0; i < Math.Min(words.Length, other.words.Length); i++)
        if ((words[i] & other.words[i]) != 0)
          return true;
      return false;
    }

    protected static ulong[] Or(BitSet a, BitSet b)
    {
      ulong[] result = new ulong[Math.Max(a.words.Length, b.words.Length)];
      for (int i = 0; i < result.Length; i++)
        result[i] = (i < a.words.Length ? a.words[i] : 0) | (i < b.words.Length ? b.words[i] : 0);
      return result;
    }

    public IEnumerable<int> Bits
    {
      get
      {
        for (int i = 0; i < words.Length * 64; i++)
          if ((words[i / 64] & (1UL << (i % 64))) != 0)
            yield return i;
      }
    }

    public bool Equals(BitSet other)
    {
      return !ReferenceEquals(other, null) && words.SequenceEqual(other.words);
    }

    /// <summary>Orders sets by their highest bits (the keys of sorted lists of masks); equal sets compare 0.</summary>
    public int CompareTo(BitSet other)
    {
      if (ReferenceEquals(other, null))
        return 1;
      if (words.Length != other.words.Length)
        return words.Length.CompareTo(other.words.Length);
      for (int i = words.Length - 1; i >= 0; i--)
        if (words[i] != other.words[i])
          return words[i].CompareTo(other.words[i]);
      return 0;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as BitSet);
    }

    public override int GetHashCode()
    {
      int hash = 17;
      foreach (ulong word in words)
        hash = hash * 31 + word.GetHashCode();
      return hash;
    }
  }
}
