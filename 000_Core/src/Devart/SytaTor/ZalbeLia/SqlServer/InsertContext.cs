using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the target of an INSERT statement.
  /// </summary>
  internal class InsertContext : InsertDmlTargetContext
  {
    public InsertContext(CodeContexts id)
      : base(id)
    {
    }
  }
}
