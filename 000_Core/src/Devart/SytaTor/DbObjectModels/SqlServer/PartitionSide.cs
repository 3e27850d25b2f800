namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The side of its boundary values that a partition function puts them on.</summary>
  public enum PartitionSide
  {
    Left,
    Right,
    LEFT = Left,
    RIGHT = Right
  }
}
