using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the object argument of
  /// a system stored procedure of SQL Server (sp_help, sp_procoption, ...);
  /// the kinds are given, qualified by schema and database.
  /// </summary>
  internal class SqlNativeCommandContext : CodeContext
  {
    /// <summary>The number of the procedure's arguments that the context covers (0: not given).</summary>
    public int ArgumentCount { get; private set; }

    public SqlNativeCommandContext(CodeContexts id, BitSet types)
      : base(id, types, DeclarationType.Schema | DeclarationType.Database)
    {
    }

    public SqlNativeCommandContext(CodeContexts id, int argumentCount, BitSet types)
      : this(id, types)
    {
      ArgumentCount = argumentCount;
    }
  }
}
