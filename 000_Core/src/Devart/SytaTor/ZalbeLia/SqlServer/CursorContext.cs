using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): cursors and cursor variables and parameters (OPEN, FETCH, CLOSE, DEALLOCATE).
  /// </summary>
  internal class CursorContext : CodeContext
  {
    public CursorContext(CodeContexts id)
      : base(id, DeclarationType.CursorTypes | DeclarationType.CursorParameter)
    {
    }
  }
}
