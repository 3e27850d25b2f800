using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): all data types, system and user, the user ones qualified by schema and database.
  /// </summary>
  internal class SqlServerTypesContext : CodeContext
  {
    public SqlServerTypesContext(CodeContexts id)
      : base(id, DeclarationType.AllDataTypes | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
