using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): a column list given to a built-in procedure: the columns of the table source.
  /// </summary>
  internal class ColumnExceptListBpContext : CodeContext
  {
    public ColumnExceptListBpContext(CodeContexts id)
      : base(id, DeclarationType.Column, null, CodeContext.TypesTree.TableSourceTypes)
    {
    }
  }
}
