using System.Data;
using System.Data.Common;

namespace Devart.Data.Salesforce {
  /// <summary>
  /// Describes parameters used for the row updating event of a <see cref="SalesforceDataAdapter"/>.
  /// </summary>
  internal class SalesforceRowUpdatingEventArgs : RowUpdatingEventArgs {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="SalesforceRowUpdatingEventArgs"/> class.
    /// </summary>
    /// <param name="dataRow">The DataRow sent through an <see cref="System.Data.IDataAdapter.Update(System.Data.DataSet)"/>.</param>
    /// <param name="command">The <see cref="IDbCommand"/> executed when <see cref="System.Data.IDataAdapter.Update(System.Data.DataSet)"/> is called.</param>
    /// <param name="statementType">Whether the command is an UPDATE, INSERT, DELETE, or SELECT statement.</param>
    /// <param name="tableMapping">The <see cref="System.Data.Common.DataTableMapping"/> sent through an <see cref="System.Data.IDataAdapter.Update(System.Data.DataSet)"/>.</param>
    public SalesforceRowUpdatingEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(dataRow, command, statementType, tableMapping) {
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets the <see cref="SalesforceCommand"/> to execute when performing the Update.
    /// </summary>
    public SalesforceCommand GetSalesforceCommand() {
      // Throws InvalidCastException if a handler has set Command to another IDbCommand type.
      return (SalesforceCommand)base.Command;
    }

    /// <summary>
    /// Sets the <see cref="SalesforceCommand"/> to execute when performing the Update.
    /// </summary>
    public void SetSalesforceCommand(SalesforceCommand value) {
      // Base Command accepts any IDbCommand, so the getter's cast only holds while the setter here
      // is used.
      base.Command = value;
    }
    #endregion
  }
}
