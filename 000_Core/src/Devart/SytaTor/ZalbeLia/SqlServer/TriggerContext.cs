using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): triggers, qualified by schema and database.
  /// </summary>
  internal class TriggerContext : CodeContext
  {
    public TriggerContext(CodeContexts id)
      : base(id, DeclarationType.Trigger | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
