namespace Devart.SytaTor
{
  /// <summary>Makes the query builder view (the visual designer) of a SQL document.</summary>
  public interface IQueryBuilderService
  {
    IQueryBuilder CreateQueryBuilder();
  }
}
