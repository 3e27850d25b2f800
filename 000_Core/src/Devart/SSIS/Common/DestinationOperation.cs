namespace Devart.SSIS.Common
{
  /// <summary>What a destination (DestinationComponentBase) does with its input rows: its Operation property.</summary>
  public enum DestinationOperation
  {
    BulkInsert,
    Insert,
    Update,
    Delete
  }
}
