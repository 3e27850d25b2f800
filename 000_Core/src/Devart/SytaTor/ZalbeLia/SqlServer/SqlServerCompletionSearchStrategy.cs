using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Search strategy of SQL Server code completion (027's SqlServerCompleteFactory): the
  /// declarations by name that the code context allows.
  /// </summary>
  internal class SqlServerCompletionSearchStrategy : DeclarationsByNameSearchStrategy
  {
    public SqlServerCompletionSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
      : base(container, parameters)
    {
    }
  }
}
