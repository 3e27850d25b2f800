using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the select list of a DML statement, with the linked servers and servers that the factory adds.
  /// </summary>
  internal class SqlServerDmlSelectListContext : DmlSelectListContext
  {
    public SqlServerDmlSelectListContext(CodeContexts id)
      : base(id)
    {
    }
  }
}
