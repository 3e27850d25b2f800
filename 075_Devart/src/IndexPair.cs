/*
 * Pair of indices with value equality, usable as a dictionary key; ToInt and FromInt convert
 * through First only, so Second is dropped and comes back as 0.
 */
using Devart.Shell.TextCompare;
using Devart.Shell.Compare;
using Devart.Shell;

internal struct IndexPair
{
  public int First;
  public int Second;
  public IndexPair(int first)
  {
    First = first;
    Second = 0;
  }
  public IndexPair(int first, int second)
  {
    First = first;
    Second = second;
  }
  public override int GetHashCode()
  {
    // Parsed as (First + Second * 344454037) ^ First.
    return First + Second * 344454037 ^ First;
  }
  public override bool Equals(object obj)
  {
    IndexPair p = (IndexPair)obj;
    return First == p.First && Second == p.Second;
  }
  public static int ToInt(IndexPair pair)
  {
    return pair.First;
  }
  public static IndexPair FromInt(int value)
  {
    return new IndexPair(value);
  }
}
