/*
 * Row-updating event data that exposes the base Command as a SQLiteCommand in both directions, so
 * a handler can read the command about to run or replace it. SQLiteDataAdapter raises its
 * RowUpdating handlers only for this args type.
 */
using System.Data;
using System.Data.Common;

namespace Devart.Data.SQLite
{
	/// <include file='XmlDocuments/SQLiteRowUpdatingEventArgs.xml' path='docs/item[@name="SQLiteRowUpdatingEventArgs"]/*'/>
	internal class SQLiteRowUpdatingEventArgs : RowUpdatingEventArgs
	{
		#region Constructors

		/// <include file='XmlDocuments/SQLiteRowUpdatingEventArgs.xml' path='docs/item[@name="SQLiteRowUpdatingEventArgsctor"]/*'/>
    public SQLiteRowUpdatingEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(dataRow, command, statementType, tableMapping)
		{
		}
		#endregion

		#region Public methods

    /// <include file='XmlDocuments/SQLiteRowUpdatingEventArgs.xml' path='docs/item[@name="SQLiteRowUpdatingEventArgsPropertyCommand"]/*'/>
    public SQLiteCommand GetSQLiteCommand()
    {
      // A null Command comes back as null, which the command builder's handler tests for; another
      // command type throws InvalidCastException.
      return (SQLiteCommand)Command;
    }

    public void SetSQLiteCommand(SQLiteCommand value)
    {
      Command = value;
    }
    #endregion
	}
}
