/*
 * Runs an INSERT through the InsertCommandBase pipeline and supplies a nested executor that builds
 * the JSON request and turns the connection's answer into a key row. Empty strings are kept as
 * values instead of being read as null. For CustomerGroups, naming either CategoryAccess column
 * makes both of them additional columns, so the base class can fill the one not named with its
 * default.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Devart.Data.Expressions;

namespace Devart.Data.Bigcommerce
{
  internal sealed class CustomerGroupInsertCommand : InsertCommandBase<IBigcommerceConnection, JsonDataConverter>
  {
    internal CustomerGroupInsertCommand(IBigcommerceConnection command, SqlInsert insert)
      : base(command, insert)
    {
    }

    protected override bool TreatEmptyStringAsNull
    {
      get { return false; }
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlInsert statement)
    {
      return new InsertExecutor(GetConnection(), statement);
    }

    protected override List<ColumnMetadata> GetAdditionalColumns(ISchemaProvider table, SqlDmlStatement statement)
    {
      List<ColumnMetadata> autoColumns = null;
      // Returns null unless the table is CustomerGroups and the insert names at least one of the
      // two columns, matched ignoring case. RewriteInsert then removes from this list any column
      // the statement already names.
      if (table.Name == "CustomerGroups" &&
        ((SqlInsert)statement).Columns.Find(delegate(SqlColumn column)
        {
          return column.Name.Equals("CategoryAccess_Type", StringComparison.InvariantCultureIgnoreCase) ||
            column.Name.Equals("CategoryAccess_Categories", StringComparison.InvariantCultureIgnoreCase);
        }) != null)
      {
        autoColumns = new List<ColumnMetadata>();
        autoColumns.Add(table.GetTable("CategoryAccess_Type"));
        autoColumns.Add(table.GetTable("CategoryAccess_Categories"));
      }
      return autoColumns;
    }

    private sealed class InsertExecutor : InsertStatementBase
    {
      internal InsertExecutor(IBigcommerceConnection connection, SqlInsert statement)
        : base(connection, statement)
      {
      }

      protected override JsonDataConverter CreateResult(SqlInsert insert, IParameterCollection prms)
      {
        return RequestBuilder.BuildInsert((BigcommerceTable)TargetTable, insert, prms, GetConnection().Timeout);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection prms)
      {
        // The converter's metadata and the converter itself are each evaluated against the
        // parameters as strings and passed to the connection's GetValue. The answer is unboxed as
        // a string when the Id is a string, otherwise as a boxed long narrowed to int.
        object value = GetConnection().GetValue((string)Result.GetMetadata().GetValue(prms), (string)Result.GetValue(prms));
        if (((BigcommerceTable)TargetTable).HasStringId)
          return Await<string>((string)value);
        else
          return Await<int>((int)(long)value);
      }
    }
  }
}
