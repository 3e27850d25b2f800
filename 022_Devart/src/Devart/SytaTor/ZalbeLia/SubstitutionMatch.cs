namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// A match given by a start position and a length, not by an end position.
  /// </summary>
  public struct SubstitutionMatch
  {
    public int Position;
    public int Length;
  }
}
