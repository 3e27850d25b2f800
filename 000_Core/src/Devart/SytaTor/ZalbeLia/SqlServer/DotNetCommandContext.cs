using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the object argument of
  /// a system stored procedure given from .NET code (the _bp contexts);
  /// the kinds are given, qualified by schema and database.
  /// </summary>
  internal class DotNetCommandContext : SqlNativeCommandContext
  {
    public DotNetCommandContext(CodeContexts id, BitSet types)
      : base(id, types)
    {
    }

    public DotNetCommandContext(CodeContexts id, int argumentCount, BitSet types)
      : base(id, argumentCount, types)
    {
    }
  }
}
