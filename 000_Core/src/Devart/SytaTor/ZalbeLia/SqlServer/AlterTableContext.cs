using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the table of ALTER TABLE, qualified by schema and database.
  /// </summary>
  internal class AlterTableContext : CodeContext
  {
    public AlterTableContext(CodeContexts id)
      : base(id, DeclarationType.Table | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
