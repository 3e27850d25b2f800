using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the INCLUDE columns of an index: the columns of its table or view.
  /// </summary>
  internal class IncludeColumnsContext : CodeContext
  {
    public IncludeColumnsContext(CodeContexts id)
      : base(id, DeclarationType.Column, null, DeclarationType.Table | DeclarationType.View)
    {
    }
  }
}
