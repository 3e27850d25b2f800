using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the objects that NOT FOR REPLICATION can be set on: triggers, check and foreign key constraints.
  /// </summary>
  internal class NotForReplicationListContext : CodeContext
  {
    public NotForReplicationListContext(CodeContexts id)
      : base(id, DeclarationType.Trigger | DeclarationType.CheckConstraint | DeclarationType.ForeignKey | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
