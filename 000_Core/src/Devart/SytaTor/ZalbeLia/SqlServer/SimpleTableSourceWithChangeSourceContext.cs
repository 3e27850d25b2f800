using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): a simple table source that may also be a change source function (CHANGETABLE).
  /// </summary>
  internal class SimpleTableSourceWithChangeSourceContext : CodeContext
  {
    public SimpleTableSourceWithChangeSourceContext(CodeContexts id)
      : base(id, DeclarationType.Table | DeclarationType.View | DeclarationType.ChangeSourceFunction | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
