using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): an external data source: keywords only, no declaration kind holds external data sources.
  /// </summary>
  internal class ExternalDataSourceContext : CodeContext
  {
    public ExternalDataSourceContext(CodeContexts id)
      : base(id)
    {
    }
  }
}
