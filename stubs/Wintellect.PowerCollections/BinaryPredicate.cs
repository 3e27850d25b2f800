// Stand-in for Wintellect.PowerCollections.BinaryPredicate: a test on two items, as the studio passes it to Algorithms.
namespace Wintellect.PowerCollections
{
  public delegate bool BinaryPredicate<T>(T item1, T item2);
}
