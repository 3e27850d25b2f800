using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): an object of a table that sp_fulltext_*_setoption takes; the kinds are given.
  /// </summary>
  internal class FulltextSetOptionContext : CodeContext
  {
    public FulltextSetOptionContext(CodeContexts id, BitSet types)
      : base(id, types, DeclarationType.Table | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Table)
    {
    }
  }
}
