namespace Devart.Common
{
  /// <summary>SqlIdentifier is the select statement's list item (cq): bi5 is its Format.</summary>
  internal sealed partial class SqlIdentifier : cq
  {
    string cq.bi5(string separator)
    {
      return Format(separator);
    }
  }
}
