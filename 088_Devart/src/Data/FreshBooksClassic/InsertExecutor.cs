/*
 * Turns a parsed SQL INSERT into a service request. InsertExecutor hands the statement to a
 * private InsertRunner, which builds the request with SqlRequestBuilder.BuildInsert, sends it and
 * returns the value the service sends back. For the Project table the executor can also ask for
 * one extra column to be included.
 */
namespace Devart.Data.FreshBooksClassic
{
  using System;
  using System.Collections.Generic;

  internal sealed class InsertExecutor : InsertCommandBase<RecordContext, JsonToXmlConverter>
  {
    internal InsertExecutor(RecordContext connection, Devart.Data.Expressions.SqlInsert statement)
      : base(connection, statement)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(Devart.Data.Expressions.SqlInsert statement)
    {
        return new InsertRunner(this.GetConnection(), statement);
    }

    protected override List<ColumnMetadata> GetAdditionalColumns(ISchemaProvider table, Devart.Data.Expressions.SqlDmlStatement statement)
    {
        List<ColumnMetadata> result = null;

        // Only Project inserts get an extra column; every other table returns null, meaning
        // nothing is added.
        if (table.Name == "Project")
        {
            List<Devart.Data.Expressions.SqlColumn> columns = ((Devart.Data.Expressions.SqlInsert)statement).Columns;

            // The name match ignores case, so "Rate" or "RATE" in the INSERT column list also
            // counts as present and nothing is added.
            if (!columns.Exists(delegate(Devart.Data.Expressions.SqlColumn column) { return column.Name.ToLower() == "rate"; }))
            {
                result = new List<ColumnMetadata>();
                result.Add(table.GetTable("Rate"));
            }
        }

        return result;
    }

    private sealed class InsertRunner : InsertCommandBase<RecordContext, JsonToXmlConverter>.InsertStatementBase
    {
        internal InsertRunner(RecordContext connection, Devart.Data.Expressions.SqlInsert statement)
            : base(connection, statement)
        {
        }

        protected override JsonToXmlConverter CreateResult(Devart.Data.Expressions.SqlInsert statement, IParameterCollection parameters)
        {
            return SqlRequestBuilder.BuildInsert((XmlTableInfo)this.TargetTable, statement, parameters);
        }

        protected override IDataRecordReader ReadResult(IParameterCollection parameters)
        {
            // Sends the request built for these parameter values and reads one string back from
            // the response, which is handed to Await as the reader's value.
            string newId = this.GetConnection().SendAndReadValue((string)this.Result.GetValue(parameters));

            return this.Await<string>(newId);
        }
    }
  }
}
