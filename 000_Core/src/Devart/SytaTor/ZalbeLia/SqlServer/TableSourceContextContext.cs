using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): a table source of SQL Server (the base table source context).
  /// </summary>
  internal class TableSourceContextContext : TableSourceContext
  {
    public TableSourceContextContext(CodeContexts id)
      : base(id)
    {
    }
  }
}
