using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): a column list that names the columns of the table sources of the statement.
  /// </summary>
  internal class ColumnExceptListContext : CodeContext
  {
    public ColumnExceptListContext(CodeContexts id)
      : base(id, DeclarationType.Column, null, CodeContext.TypesTree.TableSourceTypes)
    {
    }
  }
}
