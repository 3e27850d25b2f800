using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>The "Query Execution" category of the options tree, a top category that the providers' query execution pages go under.</summary>
  public class QueryExecutionOptionPageCategoryAttribute : OptionPageCategoryAttribute
  {
    public const string Category = "QueryExecution";

    public QueryExecutionOptionPageCategoryAttribute()
      : base(Category)
    {
      Name = "QueryExecution";
    }
  }
}
