/*
 * Row-updated event data whose GetSQLiteCommand returns the base Command cast to SQLiteCommand,
 * throwing InvalidCastException for another command type; SQLiteDataAdapter's OnRowUpdated raises
 * handlers only for this args type.
 */
using System.Data;
using System.Data.Common;

namespace Devart.Data.SQLite
{
  /// <include file='XmlDocuments/SQLiteRowUpdatedEventArgs.xml' path='docs/item[@name="SQLiteRowUpdatedEventArgs"]/*'/>
  internal class SQLiteRowUpdatedEventArgs : RowUpdatedEventArgs
  {
    #region Constructors

    /// <include file='XmlDocuments/SQLiteRowUpdatedEventArgs.xml' path='docs/item[@name="SQLiteRowUpdatedEventArgsctor"]/*'/>
    public SQLiteRowUpdatedEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(dataRow, command, statementType, tableMapping)
    {
    }
    #endregion

    #region Public methods

    /// <include file='XmlDocuments/SQLiteRowUpdatedEventArgs.xml' path='docs/item[@name="SQLiteRowUpdatedEventArgsPropertyCommand"]/*'/>
    public SQLiteCommand GetSQLiteCommand()
    {
      return (SQLiteCommand)Command;
    }
    #endregion
  }
}
