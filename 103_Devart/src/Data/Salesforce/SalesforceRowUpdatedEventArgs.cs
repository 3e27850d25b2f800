using System.Data;
using System.Data.Common;

namespace Devart.Data.Salesforce {
  /// <summary>
  /// Describes parameters used for the row updated event of a <see cref="SalesforceDataAdapter"/>.
  /// </summary>
  internal class SalesforceRowUpdatedEventArgs : RowUpdatedEventArgs {
    /// <summary>
    /// Initializes a new instance of the <see cref="SalesforceRowUpdatedEventArgs"/> class.
    /// </summary>
    /// <param name="dataRow">The DataRow sent through an <see cref="System.Data.IDataAdapter.Update(System.Data.DataSet)"/>.</param>
    /// <param name="command">The <see cref="IDbCommand"/> executed when <see cref="System.Data.IDataAdapter.Update(System.Data.DataSet)"/> is called.</param>
    /// <param name="statementType">Whether the command is an UPDATE, INSERT, DELETE, or SELECT statement.</param>
    /// <param name="tableMapping">The <see cref="System.Data.Common.DataTableMapping"/> sent through an <see cref="System.Data.IDataAdapter.Update(System.Data.DataSet)"/>.</param>
    public SalesforceRowUpdatedEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) 
      : base(dataRow, command, statementType, tableMapping) {
    }

    /// <summary>
    /// Gets the <see cref="SalesforceCommand"/> executed when performing the Update.
    /// </summary>
    public SalesforceCommand GetSalesforceCommand() {
      // Throws InvalidCastException if Command is not a SalesforceCommand.
      return (SalesforceCommand)base.Command;
    }
  }
}
