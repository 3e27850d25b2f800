/*
 * A mutable pair of integers held in two public fields.
 */
namespace Devart.Shell.Vs {
internal struct IntPair {
  public int First;
  public int Second;

  public IntPair(int first, int second) {
    First = first;
    Second = second;
  }
}
}
