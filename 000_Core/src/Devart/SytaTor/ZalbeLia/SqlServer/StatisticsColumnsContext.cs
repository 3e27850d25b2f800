using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the columns of statistics: the columns of their table or view.
  /// </summary>
  internal class StatisticsColumnsContext : CodeContext
  {
    public StatisticsColumnsContext(CodeContexts id)
      : base(id, DeclarationType.Column, null, DeclarationType.Table | DeclarationType.View)
    {
    }
  }
}
