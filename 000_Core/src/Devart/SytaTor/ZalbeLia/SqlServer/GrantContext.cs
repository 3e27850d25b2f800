using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the securables of GRANT, DENY and REVOKE: schema- and database-level objects.
  /// </summary>
  internal class GrantContext : CodeContext
  {
    public GrantContext(CodeContexts id)
      : base(id, DeclarationType.SchemaLevelObjects | DeclarationType.DatabaseLevelObjects | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
