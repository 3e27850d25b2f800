using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the objects a DBCC command takes: tables, views and their indexes, databases.
  /// </summary>
  internal class DbccContext : CodeContext
  {
    public DbccContext(CodeContexts id)
      : base(id, DeclarationType.Table | DeclarationType.View | DeclarationType.Index | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database, DeclarationType.Table | DeclarationType.View)
    {
    }
  }
}
