using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the table argument of sp_fulltext_table.
  /// </summary>
  internal class Sp_fulltext_tableContext : CodeContext
  {
    public Sp_fulltext_tableContext(CodeContexts id)
      : base(id, DeclarationType.Table | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
