using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the linked server of OPENQUERY.
  /// </summary>
  internal class OpenQueryContext : CodeContext
  {
    public OpenQueryContext(CodeContexts id)
      : base(id, DeclarationType.LinkedServer)
    {
    }
  }
}
