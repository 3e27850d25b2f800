using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): a user dataset (table, view,
  /// table-valued function or synonym), qualified by schema and database; more kinds may be given.
  /// </summary>
  internal class UserDatasetContext : CodeContext
  {
    public UserDatasetContext(CodeContexts id)
      : this(id, null)
    {
    }

    public UserDatasetContext(CodeContexts id, BitSet types)
      : base(id, DeclarationType.Table | DeclarationType.View | DeclarationType.TableValuedFunction | DeclarationType.Synonym | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Schema | DeclarationType.Database)
    {
      if (types != null)
        AddType(types);
    }
  }
}
