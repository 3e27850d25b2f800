/*
 * Names the search command category and the search module identifier as string constants.
 */
namespace Devart.SytaTor.SqlSearch
{
  internal static class SqlSearchCommandCategories
  {
    public const string SqlSearch = "SqlSearch";
  }

  internal static class SqlSearchConstants
  {
    public const string ModuleIdSqlSearch = "A45F8674-34DE-456F-AF53-790ACC602C22";
  }
}
