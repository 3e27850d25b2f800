using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): SQL Server data types: the base data type context, with the type sets that the factory adds to it.
  /// </summary>
  internal class SqlServerDataTypeContext : DataTypeContext
  {
    public SqlServerDataTypeContext(CodeContexts id)
      : base(id)
    {
    }
  }
}
