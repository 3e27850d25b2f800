namespace Devart.SytaTor
{
  /// <summary>A constraint of a table: its kind (Type: "Primary", "ForeignKey"...) and its columns (the query builder marks key columns by it).</summary>
  public interface IDbConstraint : IDbObject
  {
    string Type { get; }

    IDbObjectCollection Columns { get; }
  }
}
