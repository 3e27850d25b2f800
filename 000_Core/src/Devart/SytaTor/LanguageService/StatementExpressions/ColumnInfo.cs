namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A column that a FROM item gives a statement: the column, its item and its name qualified by the item.</summary>
  public class ColumnInfo
  {
    public ColumnInfo(FromListItem fromItem, object column, string fullValidateName)
    {
      FromItem = fromItem;
      Column = column;
      FullValidateName = fullValidateName;
    }

    public FromListItem FromItem { get; private set; }

    public object Column { get; private set; }

    public string FullValidateName { get; private set; }

    /// <summary>The name a clause names the column by: after its FROM item's alias or name.</summary>
    public string GetSufficientName(string currentDatabase, bool fullName)
    {
      return FullValidateName;
    }
  }
}
