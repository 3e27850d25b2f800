/*
 * Row-event arguments for a data adapter running Oracle commands. Before the updated event is
 * raised, dotted column and parameter names are resolved so object-typed parameters get nested
 * attribute values and other parameters get values from parent rows. Both types expose the command
 * as an OracleCommand.
 */
namespace Devart.Data.Oracle {
  using System;
  using System.Data;
  using System.Data.Common;

  internal class ObjectRowUpdatedEventArgs : RowUpdatedEventArgs {
    public ObjectRowUpdatedEventArgs(DataRow row, IDbCommand command, System.Data.StatementType statementType, DataTableMapping tableMapping)
      :
      base(row, command, statementType, tableMapping) {
      // Both passes need a command and a row; without either, the arguments stay as the base class
      // built them.
      if ((command != null) && (row != null)) {
        foreach (DataColumn column in row.Table.Columns) {
          string columnName = column.ColumnName;
          // A column named like ADDR.CITY splits into relation ADDR and field CITY; names without
          // a dot are skipped.
          int separatorPosition = columnName.IndexOf(".");
          if (separatorPosition >= 0) {
            string relationName = columnName.Substring(0, separatorPosition);
            string fieldName = columnName.Substring(separatorPosition + 1);
            int parameterIndex = -1;
            int i = 0;
            // Takes the first parameter whose source column equals the prefix; the loop's cast
            // needs every parameter to be an OracleParameter.
            foreach (OracleParameter param in command.Parameters) {
              if (((IDataParameter)param).SourceColumn == relationName) {
                parameterIndex = i;
                break;
              }
              i++;
            }
            if (parameterIndex >= 0) {
              OracleParameter parameter = (OracleParameter)command.Parameters[parameterIndex];
              if (parameter.OracleDbType == OracleDbType.Object) {
                LoaderStringValue obj;
                // An empty object parameter gets a new LoaderStringValue from its type name and
                // the command's connection, so later columns with the same prefix fill that same
                // instance; an existing value must already be a LoaderStringValue.
                if ((parameter.Value == null) || (parameter.Value == System.DBNull.Value)) {
                  if ((parameter.ObjectTypeName == null) || (parameter.ObjectTypeName == ""))
                    throw new ArgumentException(Devart.Common.ResourceLookup.GetString("ObjectTypeNameMustBeSpecified"));
                  parameter.Value = obj = new LoaderStringValue(parameter.ObjectTypeName,
                                                    (OracleConnection)command.Connection);
                }
                else
                  obj = (LoaderStringValue)parameter.Value;
                // Only one level is written: a remainder like CITY.ZIP, with another dot, is
                // ignored.
                if (fieldName.IndexOf('.') < 0)
                  obj.SetAttributeValue(fieldName, row[column]);
              }
            }
          }
        }

        // A parameter source column like DEPT.NAME is filled from the parent row reached through
        // relation DEPT, in the parameter's source version; with no parent row or no such column
        // the value is left as it was.
        foreach (OracleParameter param in command.Parameters) {
          string columnName = param.SourceColumn;
          int separatorPosition = columnName.IndexOf(".");
          if (separatorPosition >= 0) {
            string relationName = columnName.Substring(0, separatorPosition);
            columnName = columnName.Substring(separatorPosition + 1);

            DataRow relationRow = row.GetParentRow(relationName, param.SourceVersion);
            if (relationRow != null) {
              DataColumnCollection columns = relationRow.Table.Columns;
              int index = columns.IndexOf(columnName);
              if (index >= 0) {
                DataColumn column = columns[index];
                param.Value = relationRow[column, param.SourceVersion];
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// The cast throws if the command is not an OracleCommand.
    /// </summary>
    public OracleCommand OracleCommand {
      get {
        return (OracleCommand)Command;
      }
    }
  }

  internal class OracleRowUpdatingEventArgs : RowUpdatingEventArgs {
    public OracleRowUpdatingEventArgs(DataRow row, IDbCommand command, System.Data.StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping) {
    }

    public OracleCommand OracleCommand {
      get {
        return (OracleCommand)Command;
      }
      set {
        Command = value;
      }
    }
  }
}
