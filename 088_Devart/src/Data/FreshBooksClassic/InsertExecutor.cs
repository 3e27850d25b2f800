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
        return new InsertRunner(this.g(), statement);
    }

    /// <summary>
    /// A Project insert that lacks Rate gets the Rate field added to the statement's columns.
    /// Returns null when nothing needs to be added.
    /// </summary>
    protected override List<ColumnDefinition> GetMissingColumns(ITable table, Devart.Data.Expressions.SqlDmlStatement statement)
    {
        List<ColumnDefinition> result = null;

        if (table.Name == "Project")
        {
            List<Devart.Data.Expressions.SqlColumn> columns = ((Devart.Data.Expressions.SqlInsert)statement).Columns;

            // The column match is case-insensitive, so "RATE" also counts as present.
            if (!columns.Exists(delegate(Devart.Data.Expressions.SqlColumn column) { return column.Name.ToLower() == "rate"; }))
            {
                result = new List<ColumnDefinition>();
                result.Add(table.GetField("Rate"));
            }
        }

        return result;
    }

    private sealed class InsertRunner : InsertRunnerBase
    {
        internal InsertRunner(RecordContext connection, Devart.Data.Expressions.SqlInsert statement)
            : base(connection, statement)
        {
        }

        protected override JsonToXmlConverter ExecuteInsert(Devart.Data.Expressions.SqlInsert statement, IParameterCollection parameters)
        {
            return SqlRequestBuilder.BuildInsert((XmlTableInfo)this.d(), statement, parameters);
        }

        protected override ExecutionResult ReadRateValue(IParameterCollection parameters)
        {
            // The value returned is the id that the service assigned to the new record.
            string newId = this.g().h0((string)this.f().g0(parameters));

            return this.a<string>(newId);
        }
    }
  }
}
