using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// A provider's rules for writing rows of a table: the statements to run before and after the DML (such as
  /// SQL Server's IDENTITY_INSERT around inserts of identity values) and the columns that can be written.
  /// </summary>
  public interface IDmlObjectHelper
  {
    /// <summary>Whether the statements before the DML change the session so that it must not be reused as it was.</summary>
    bool PreDmlModifiesSessionIrreversibly { get; }

    /// <summary>The statements to run before writing the columns <paramref name="insertIndexList"/> of <paramref name="dmlTable"/>.</summary>
    IList<string> GetPreDmlStatements(IDbTable dmlTable, IList<int> insertIndexList);

    /// <summary>The statements that undo the last GetPreDmlStatements, run after the DML.</summary>
    IList<string> GetPostDmlStatements();

    bool CanInsertInto(IDbColumn column);

    bool CanUpdateColumn(IDbColumn column);
  }
}
