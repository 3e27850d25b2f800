using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): user functions (scalar and table-valued), qualified by schema and database.
  /// </summary>
  internal class UserFunctionsContext : CodeContext
  {
    public UserFunctionsContext(CodeContexts id)
      : base(id, DeclarationType.Function | DeclarationType.TableValuedFunction | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
