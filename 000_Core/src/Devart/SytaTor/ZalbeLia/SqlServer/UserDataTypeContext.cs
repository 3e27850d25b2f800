using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): user data types (alias, table and CLR types), qualified by schema and database.
  /// </summary>
  internal class UserDataTypeContext : CodeContext
  {
    public UserDataTypeContext(CodeContexts id)
      : base(id, DeclarationType.UserDataTypes | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
