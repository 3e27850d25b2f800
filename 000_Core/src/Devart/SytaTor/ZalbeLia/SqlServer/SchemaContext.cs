using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): schema names, qualified by database.
  /// </summary>
  internal class SchemaContext : CodeContext
  {
    public SchemaContext(CodeContexts id)
      : base(id, DeclarationType.Schema, DeclarationType.Database)
    {
    }
  }
}
