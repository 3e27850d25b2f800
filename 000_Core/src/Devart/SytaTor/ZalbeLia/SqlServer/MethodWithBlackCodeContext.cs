using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): a CLR method (EXTERNAL NAME assembly.class.method).
  /// </summary>
  internal class MethodWithBlackCodeContext : CodeContext
  {
    public MethodWithBlackCodeContext(CodeContexts id)
      : base(id, DeclarationType.ClrMethod, DeclarationType.ClrClass | DeclarationType.Assembly)
    {
    }
  }
}
