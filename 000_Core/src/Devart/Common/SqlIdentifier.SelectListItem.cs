namespace Devart.Common
{
  /// <summary>SqlIdentifier is the select statement's list item (ISelectListItem): bi5 is its Format.</summary>
  internal sealed partial class SqlIdentifier : ISelectListItem
  {
    string ISelectListItem.bi5(string separator)
    {
      return Format(separator);
    }
  }
}
