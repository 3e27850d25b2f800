using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): a database that qualifies a name.
  /// </summary>
  internal class DatabaseOwnerContext : CodeContext
  {
    public DatabaseOwnerContext(CodeContexts id)
      : base(id, DeclarationType.Database)
    {
    }
  }
}
