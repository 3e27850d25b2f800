namespace Devart.Common
{
  /// <summary>
  /// A select-list, GROUP BY or ORDER BY item as the select statement reads it (SQLite's
  /// SelectStatement2 walks cu.f(), i() and j() as ISelectListItem): bi5(separator) is its text, the alias
  /// written after separator (null leaves the alias out). SqlIdentifier implements it.
  /// </summary>
  internal interface ISelectListItem
  {
    string bi5(string separator);
  }
}
