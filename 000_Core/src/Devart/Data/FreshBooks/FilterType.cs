namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// The search filters a FreshBooks column takes (088 FilterItem, FreshBooksModel, RestCommandFactory): equal to a
  /// value, not equal, or between two bounds (two search names).
  /// </summary>
  internal enum FilterType
  {
    Equals,
    NotEquals,
    Between
  }
}
