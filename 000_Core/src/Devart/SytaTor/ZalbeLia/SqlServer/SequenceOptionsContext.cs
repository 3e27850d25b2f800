using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the options of a sequence: the data type after AS.
  /// </summary>
  internal class SequenceOptionsContext : CodeContext
  {
    public SequenceOptionsContext(CodeContexts id)
      : base(id, DeclarationType.SystemDataType | DeclarationType.UserDataType | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
    }
  }
}
