namespace Devart.SytaTor
{
  /// <summary>The kind of statement the query builder designs.</summary>
  public enum DesignStatementType
  {
    Select,
    Update,
    Delete
  }
}
