using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): user and built-in functions, the user ones qualified by schema and database.
  /// </summary>
  internal class UserOrBuiltInFunctionsContext : CodeContext
  {
    public UserOrBuiltInFunctionsContext(CodeContexts id)
      : base(id, DeclarationType.Functions | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
