using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// Update command for the accounting service. The service needs SyncToken, certain required
  /// fields and some related fields in every update.
  /// </summary>
  internal sealed class QuickBooksUpdateCommand : SqlUpdateCommandBase<IQueryHost, QuickBooksStatement>
  {
    private sealed class PreviewUpdateExecutor : SqlUpdateCommandBase<IQueryHost, QuickBooksStatement>.ReturningUpdateBuilder
    {
      internal PreviewUpdateExecutor(IQueryHost host, SqlUpdate statement)
        : base(host, statement)
      {
      }

      protected override QuickBooksStatement CreateCommand(SqlUpdate statement, CompiledQuery parameters)
      {
        return QuickBooksSqlBuilder.BuildUpdateCommand((ColumnInfo) this.d(), statement, parameters);
      }

      /// <summary>
      /// Single-row case: the value read through the parameters and the table's primary field are
      /// passed to the host, and the string it returns is used as the only key.
      /// </summary>
      protected override DataResult BuildSingleRowResult(CompiledQuery parameters)
      {
        string name = (string) this.f().g3(parameters);
        string query = this.g().ib(this.d().Name, name, ((ColumnInfo) this.d()).Primary);
        return this.CreateResult(new string[1]
        {
          query
        });
      }

      /// <summary>
      /// Runs the updates and collects one name per row. The first row that reports failure throws
      /// with its name, so no partial result is returned.
      /// </summary>
      protected override DataResult BuildResultWithErrors(RowSource rows)
      {
        QbCommandExecutor executor = new QbCommandExecutor(this.g(), this.d(), true);
        List<NamedFlag> results = executor.a(this.f(), rows, "update");
        string[] keys = new string[results.Count];
        for (int index = 0; index < results.Count; index++)
        {
          if (!results[index].IsEnabled)
            throw new QuickBooksException(results[index].Name);

          keys[index] = results[index].Name;
        }

        return this.CreateResult(keys);
      }
    }

    internal QuickBooksUpdateCommand(IQueryHost host, SqlUpdate statement)
      : base(host, statement)
    {
    }

    /// <summary>
    /// Empty strings count as values here, so they pass the non-null check.
    /// </summary>
    protected sealed override bool TreatsEmptyStringAsNull
    {
      get { return false; }
    }

    protected override ai CreateUpdateExecutor(SqlUpdate statement)
    {
      return new QuickBooksUpdateCommand.PreviewUpdateExecutor(this.g(), statement);
    }

    /// <summary>
    /// SyncToken is always added to the key fields, along with every field flagged as required for
    /// update; bpa must find SyncToken on the table.
    /// </summary>
    protected override Devart.Data.ColumnInfo[] GetUpdateFields(DataObject table)
    {
      List<Devart.Data.ColumnInfo> fields = new List<Devart.Data.ColumnInfo>(base.GetUpdateFields(table));
      fields.Add(table.bpa((string) "SyncToken"));
      fields.AddRange(table.Fields.Where(field => ((ApiField) field).RequiredForUpdate));
      return fields.ToArray();
    }

    /// <summary>
    /// Returns the fields that must go with certain updates, or null when none apply. Employee
    /// address parts travel together. Bill always sends VendorRefId. Item sub-item fields travel as
    /// a pair. TimeActivity sends both the employee and the vendor reference. Transfer always sends
    /// both accounts and the amount.
    /// </summary>
    protected override List<Devart.Data.ColumnInfo> GetConditionalFields(DataObject table, SqlDmlStatement statement)
    {
      List<Devart.Data.ColumnInfo> fields = null;
      if (table.Name == "Employee" && ((SqlUpdate)(object)statement).Columns.Find(column => column.Name.StartsWith("PrimaryAddr", StringComparison.InvariantCultureIgnoreCase)) != null)
      {
        fields = new List<Devart.Data.ColumnInfo>();
        fields.AddRange(table.Fields.Where(field => ((ApiField) field).ParentFieldName == (string) "PrimaryAddr"));
      }
      else if (table.Name == "Bill")
      {
        fields = new List<Devart.Data.ColumnInfo>();
        fields.Add(table.bpa((string) "VendorRefId"));
      }
      else if (table.Name == "Item" && ((SqlUpdate)(object)statement).Columns.Find(column => column.Name.Equals("SubItem", StringComparison.InvariantCultureIgnoreCase) || column.Name.Equals("ParentRefId", StringComparison.InvariantCultureIgnoreCase)) != null)
      {
        fields = new List<Devart.Data.ColumnInfo>();
        fields.Add(table.bpa((string) "SubItem"));
        fields.Add(table.bpa((string) "ParentRefId"));
      }
      else if (table.Name == "TimeActivity" && ((SqlUpdate)(object)statement).Columns.Find(column => column.Name.Equals("NameOf", StringComparison.InvariantCultureIgnoreCase) || column.Name.Equals("EmployeeRefId", StringComparison.InvariantCultureIgnoreCase) || column.Name.Equals("VendorRefId", StringComparison.InvariantCultureIgnoreCase)) != null)
      {
        fields = new List<Devart.Data.ColumnInfo>();
        fields.Add(table.bpa((string) "EmployeeRefId"));
        fields.Add(table.bpa((string) "VendorRefId"));
      }
      else if (table.Name == "Transfer")
      {
        fields = new List<Devart.Data.ColumnInfo>();
        fields.Add(table.bpa((string) "FromAccountRefId"));
        fields.Add(table.bpa((string) "ToAccountRefId"));
        fields.Add(table.bpa((string) "Amount"));
      }
      return fields;
    }
  }
}
