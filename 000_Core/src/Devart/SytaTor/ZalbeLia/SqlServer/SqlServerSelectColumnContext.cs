using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): a select column of SQL Server, with the CTEs, schemas, table-valued functions and system variables that the factory adds.
  /// </summary>
  internal class SqlServerSelectColumnContext : SelectColumnContext
  {
    public SqlServerSelectColumnContext(CodeContexts id)
      : base(id)
    {
    }
  }
}
