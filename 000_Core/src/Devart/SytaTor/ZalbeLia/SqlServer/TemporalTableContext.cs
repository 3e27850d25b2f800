using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the history table of a system-versioned (temporal) table.
  /// </summary>
  internal class TemporalTableContext : CodeContext
  {
    public TemporalTableContext(CodeContexts id)
      : base(id, DeclarationType.Table | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
