using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): a plain database name.
  /// </summary>
  internal class SimpleDatabaseContext : CodeContext
  {
    public SimpleDatabaseContext(CodeContexts id)
      : base(id, DeclarationType.Database)
    {
    }
  }
}
