using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the column list of an insert, update or delete statement: the target's columns.
  /// </summary>
  internal class CrudColumnListContext : DmlColumnContext
  {
    public CrudColumnListContext(CodeContexts id)
      : base(id)
    {
    }
  }
}
