using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the columns of a constraint: the columns of its table.
  /// </summary>
  internal class ConstraintColumnContext : CodeContext
  {
    public ConstraintColumnContext(CodeContexts id)
      : base(id, DeclarationType.Column, null, DeclarationType.Table)
    {
    }
  }
}
