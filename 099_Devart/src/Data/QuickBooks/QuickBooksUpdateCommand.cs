/*
 * Runs UPDATE statements against the service's tables through the generic UpdateCommand2 pipeline.
 * CreateSelectForStatement hands that pipeline a nested executor. The executor builds an update
 * request with QuickBooksSqlBuilder, sends it through QbCommandExecutor, and reads the affected
 * records back by key. GetPrimaryKeyColumns and GetAdditionalColumns widen the set of columns the
 * pipeline carries: SyncToken and required fields always, and extra columns for certain tables
 * depending on which columns the statement sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.QuickBooks
{
  internal sealed class QuickBooksUpdateCommand : UpdateCommand2<IQueryHost, ParameterCollection2>
  {
    /// <summary>
    /// Turns an UPDATE into service calls. The result built by CreateResult is evaluated against
    /// each row's parameters, and the returned key names become the reader's rows.
    /// </summary>
    private sealed class PreviewUpdateExecutor : UpdateCommand2<IQueryHost, ParameterCollection2>.KeyFilterBase
    {
      internal PreviewUpdateExecutor(IQueryHost host, SqlUpdate statement)
        : base(host, statement)
      {
      }

      protected override ParameterCollection2 CreateResult(SqlUpdate statement, IParameterCollection parameters)
      {
        return QuickBooksSqlBuilder.BuildUpdateCommand((ColumnInfo) this.TargetTable, statement, parameters);
      }

      /// <summary>
      /// Evaluates Result against the parameters to get a single string. It passes that string, the
      /// table name and the table's Primary flag to the connection, and wraps the one query string
      /// it gets back in a reader.
      /// </summary>
      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        string name = (string)this.Result.GetValue(parameters);
        string query = this.GetConnection().ib(this.TargetTable.Name, name, ((ColumnInfo) this.TargetTable).Primary);
        return this.BuildReader(new string[1]
        {
          query
        });
      }

      /// <summary>
      /// Each NamedFlag holds a key in Name when IsEnabled is true, or an error text when it is
      /// false. The first disabled entry throws with that text, so later keys are discarded and no
      /// reader is built. For example, with results [ok "1", failed "X", ok "3"], a
      /// QuickBooksException("X") is thrown.
      /// </summary>
      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection rows)
      {
        QbCommandExecutor executor = new QbCommandExecutor(this.GetConnection(), this.TargetTable, true);
        List<NamedFlag> results = executor.a(this.Result, rows, "update");
        string[] keys = new string[results.Count];
        for (int index = 0; index < results.Count; index++)
        {
          if (!results[index].IsEnabled)
            throw new QuickBooksException(results[index].Name);

          keys[index] = results[index].Name;
        }

        return this.BuildReader(keys);
      }
    }

    internal QuickBooksUpdateCommand(IQueryHost host, SqlUpdate statement)
      : base(host, statement)
    {
    }

    /// <summary>
    /// Empty string values stay as values and are not turned into nulls by the base command.
    /// </summary>
    protected sealed override bool TreatEmptyStringAsNull
    {
      get { return false; }
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlUpdate statement)
    {
      return new QuickBooksUpdateCommand.PreviewUpdateExecutor(this.GetConnection(), statement);
    }

    /// <summary>
    /// SyncToken is always added to the key fields, along with every field flagged as required for
    /// update; GetTable must find SyncToken on the table.
    /// </summary>
    protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider table)
    {
      List<ColumnMetadata> fields = new List<ColumnMetadata>(base.GetPrimaryKeyColumns(table));
      fields.Add(table.GetTable((string) "SyncToken"));
      // Casts each field to ApiField, so every field of the table must be one, or
      // InvalidCastException is thrown.
      fields.AddRange(table.Fields.Where(field => ((ApiField) field).RequiredForUpdate));
      return fields.ToArray();
    }

    /// <summary>
    /// Returns null unless a rule for the table applies. Table names are compared case-sensitively.
    /// Bill and Transfer always get their extra columns. Employee, Item and TimeActivity get theirs
    /// only when the statement sets a related column. For example, UPDATE Item SET ParentRefId=...
    /// adds both SubItem and ParentRefId.
    /// </summary>
    protected override List<ColumnMetadata> GetAdditionalColumns(ISchemaProvider table, SqlDmlStatement statement)
    {
      List<ColumnMetadata> fields = null;
      // Matches any updated column whose name starts with PrimaryAddr, ignoring case. It then adds
      // every field whose ParentFieldName is exactly PrimaryAddr.
      if (table.Name == "Employee" && ((SqlUpdate)(object)statement).Columns.Find(column => column.Name.StartsWith("PrimaryAddr", StringComparison.InvariantCultureIgnoreCase)) != null)
      {
        fields = new List<ColumnMetadata>();
        fields.AddRange(table.Fields.Where(field => ((ApiField) field).ParentFieldName == (string) "PrimaryAddr"));
      }
      else if (table.Name == "Bill")
      {
        fields = new List<ColumnMetadata>();
        fields.Add(table.GetTable((string) "VendorRefId"));
      }
      else if (table.Name == "Item" && ((SqlUpdate)(object)statement).Columns.Find(column => column.Name.Equals("SubItem", StringComparison.InvariantCultureIgnoreCase) || column.Name.Equals("ParentRefId", StringComparison.InvariantCultureIgnoreCase)) != null)
      {
        fields = new List<ColumnMetadata>();
        fields.Add(table.GetTable((string) "SubItem"));
        fields.Add(table.GetTable((string) "ParentRefId"));
      }
      else if (table.Name == "TimeActivity" && ((SqlUpdate)(object)statement).Columns.Find(column => column.Name.Equals("NameOf", StringComparison.InvariantCultureIgnoreCase) || column.Name.Equals("EmployeeRefId", StringComparison.InvariantCultureIgnoreCase) || column.Name.Equals("VendorRefId", StringComparison.InvariantCultureIgnoreCase)) != null)
      {
        fields = new List<ColumnMetadata>();
        fields.Add(table.GetTable((string) "EmployeeRefId"));
        fields.Add(table.GetTable((string) "VendorRefId"));
      }
      else if (table.Name == "Transfer")
      {
        fields = new List<ColumnMetadata>();
        fields.Add(table.GetTable((string) "FromAccountRefId"));
        fields.Add(table.GetTable((string) "ToAccountRefId"));
        fields.Add(table.GetTable((string) "Amount"));
      }
      return fields;
    }
  }
}
