using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): user functions and CLR methods (a hybrid call: function or method of a CLR type).
  /// </summary>
  internal class UserFunctionOrHybridContext : CodeContext
  {
    public UserFunctionOrHybridContext(CodeContexts id)
      : base(id, DeclarationType.Function | DeclarationType.TableValuedFunction | DeclarationType.ClrMethod | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
