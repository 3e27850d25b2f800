namespace Devart.SytaTor
{
  /// <summary>
  /// An item of a parsed select statement's select or from list: its text, its alias and its kind.
  /// </summary>
  public class SelectedItemInfo
  {
    public string Name { get; set; }

    public string Alias { get; set; }

    public ExpressionType Type { get; set; }
  }
}
