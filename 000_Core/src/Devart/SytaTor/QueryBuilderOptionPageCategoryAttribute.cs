using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>The "Query Builder" category of the options tree, a top category that the query builder's pages go under.</summary>
  public class QueryBuilderOptionPageCategoryAttribute : OptionPageCategoryAttribute
  {
    public const string Category = "QueryBuilder";

    public QueryBuilderOptionPageCategoryAttribute()
      : base(Category)
    {
      Name = "QueryBuilder";
    }
  }
}
