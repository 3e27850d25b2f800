// Stand-in for Wintellect.PowerCollections.Pair<TFirst, TSecond>: two values held together, compared by both (the tree's query
// builder and editors keep ranges as Pair<int, int> and compare them with == to default).
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
  public struct Pair<TFirst, TSecond>
  {
    public TFirst First;

    public TSecond Second;

    public Pair(TFirst first, TSecond second)
    {
      First = first;
      Second = second;
    }

    public override bool Equals(object obj)
    {
      return obj is Pair<TFirst, TSecond> && this == (Pair<TFirst, TSecond>)obj;
    }

    public override int GetHashCode()
    {
      int first = First == null ? 0 : EqualityComparer<TFirst>.Default.GetHashCode(First);
      int second = Second == null ? 0 : EqualityComparer<TSecond>.Default.GetHashCode(Second);
      return first * 31 ^ second;
    }

    public override string ToString()
    {
      return string.Format("First: {0}, Second: {1}", First, Second);
    }

    public static bool operator ==(Pair<TFirst, TSecond> left, Pair<TFirst, TSecond> right)
    {
      return EqualityComparer<TFirst>.Default.Equals(left.First, right.First) && EqualityComparer<TSecond>.Default.Equals(left.Second, right.Second);
    }

    public static bool operator !=(Pair<TFirst, TSecond> left, Pair<TFirst, TSecond> right)
    {
      return !(left == right);
    }
  }
}
