using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): an ANSI column list: the columns of the table sources.
  /// </summary>
  internal class AnsiStandardColumnListContext : CodeContext
  {
    public AnsiStandardColumnListContext(CodeContexts id)
      : base(id, DeclarationType.Column, null, CodeContext.TypesTree.TableSourceTypes)
    {
    }
  }
}
