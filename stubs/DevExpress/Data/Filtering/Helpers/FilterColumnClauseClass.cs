// Stand-in for DevExpress.Data.Filtering.Helpers.FilterColumnClauseClass: the kind of filter clauses a column offers (the members its callers name).
namespace DevExpress.Data.Filtering.Helpers
{
  public enum FilterColumnClauseClass
  {
    Generic,
    String
  }
}
