using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the variables after FETCH ... INTO.
  /// </summary>
  internal class ForIntoContext : CodeContext
  {
    public ForIntoContext(CodeContexts id)
      : base(id, DeclarationType.Variable | DeclarationType.Parameter)
    {
    }
  }
}
