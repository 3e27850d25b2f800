using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): XML schema collections, qualified by schema and database.
  /// </summary>
  internal class XmlCollectionContext : CodeContext
  {
    public XmlCollectionContext(CodeContexts id)
      : base(id, DeclarationType.XmlSchemaCollection | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
