namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// A clause editor of the query builder that shows its clause's items in a grid, one a row (the select list, the
  /// INSERT and UPDATE pairs); a grid tab page holds one. Written from 004's GridTabPage and TabbedQueryEditor.
  /// </summary>
  public interface IGridEditor
  {
    /// <summary>Focuses the row of the clause item at the index and opens its cell for editing.</summary>
    void ActivateColumn(int index);
  }
}
