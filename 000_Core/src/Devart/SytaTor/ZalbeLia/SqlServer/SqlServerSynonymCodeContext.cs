using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): synonyms of SQL Server, with schemas that the factory adds to the base synonym context.
  /// </summary>
  internal class SqlServerSynonymCodeContext : SynonymCodeContext
  {
    public SqlServerSynonymCodeContext(CodeContexts id)
      : base(id)
    {
    }
  }
}
