/*
 * Turns a parsed SQL UPDATE into service requests. UpdateExecutor hands the statement to a private
 * UpdateRunner, which builds the request with SqlRequestBuilder.BuildUpdate, sends it once per
 * parameter set, and returns the ids of rows the service reports as changed. For some tables the
 * executor also asks for extra columns whenever certain columns are being updated.
 */
namespace Devart.Data.FreshBooksClassic
{
  using System;
  using System.Collections.Generic;

  internal sealed class UpdateExecutor : UpdateCommand2<RecordContext, JsonToXmlConverter>
  {
    internal UpdateExecutor(RecordContext connection, Devart.Data.Expressions.SqlUpdate statement)
      : base(connection, statement)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(Devart.Data.Expressions.SqlUpdate statement)
    {
        return new UpdateRunner(this.GetConnection(), statement);
    }

    protected override List<ColumnMetadata> GetAdditionalColumns(ISchemaProvider table, Devart.Data.Expressions.SqlDmlStatement statement)
    {
        // Stays null unless one of the rules below matches, which means no extra columns.
        List<ColumnMetadata> result = null;

        if (table.Name == "Project")
        {
            List<Devart.Data.Expressions.SqlColumn> columns = ((Devart.Data.Expressions.SqlUpdate)statement).Columns;

            // For Project, setting either BillMethod or Rate (any letter case) brings in both, so
            // the two are always sent together.
            if (columns.Exists(delegate(Devart.Data.Expressions.SqlColumn column) { return column.Name.ToLower() == "billmethod" || column.Name.ToLower() == "rate"; }))
            {
                result = new List<ColumnMetadata>();
                result.Add(table.GetTable("BillMethod"));
                result.Add(table.GetTable("Rate"));
            }
        }
        else if (table.Name == "Recurring")
        {
            List<Devart.Data.Expressions.SqlColumn> columns = ((Devart.Data.Expressions.SqlUpdate)statement).Columns;

            // For Recurring, setting any column whose lowercase name starts with "autobill" brings
            // in all five Autobill columns listed below.
            if (columns.Exists(delegate(Devart.Data.Expressions.SqlColumn column) { return column.Name.ToLower().StartsWith("autobill"); }))
            {
                result = new List<ColumnMetadata>();
                result.Add(table.GetTable("Autobill_GatewayName"));
                result.Add(table.GetTable("Autobill_Card_Number"));
                result.Add(table.GetTable("Autobill_Card_Name"));
                result.Add(table.GetTable("Autobill_Card_Expiration_Month"));
                result.Add(table.GetTable("Autobill_Card_Expiration_Year"));
            }
        }

        return result;
    }

    private sealed class UpdateRunner : UpdateCommand2<RecordContext, JsonToXmlConverter>.KeyFilterBase
    {
        internal UpdateRunner(RecordContext connection, Devart.Data.Expressions.SqlUpdate statement)
            : base(connection, statement)
        {
        }

        protected override JsonToXmlConverter CreateResult(Devart.Data.Expressions.SqlUpdate statement, IParameterCollection parameters)
        {
            return SqlRequestBuilder.BuildUpdate((XmlTableInfo)this.TargetTable, statement, parameters);
        }

        protected override IDataRecordReader ReadResult(IParameterCollection parameters)
        {
            string requiredValue = ValueForRequiredColumns(parameters);
            // A single execution gives a reader with either no values or one id, depending on
            // whether the service reported a change.
            string[] requiredValues = (requiredValue == null) ? new string[] { } : new string[] { requiredValue };

            return this.BuildReader<string>(requiredValues);
        }

        protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection parameters)
        {
            List<string> requiredValues = new List<string>();

            string requiredValue = null;

            // Repeats while parameters.IsReadOnly() reports true; only ids of changed rows are
            // collected, so the reader can hold fewer values than there were passes.
            while (parameters.IsReadOnly())
            {
                requiredValue = ValueForRequiredColumns(parameters);

                if (requiredValue != null)
                    requiredValues.Add(requiredValue);
            }

            return this.BuildReader<string>(requiredValues.ToArray());
        }

        private string ValueForRequiredColumns(IParameterCollection parameters)
        {
            // The id is read from the built request before it is sent, so it is available for the
            // return value below.
            string value = this.Result.GetIdValue(parameters);

            // Sends the request text together with the table's RowName; a result of 0 counts as
            // "not changed", and the method then returns null instead of the id.
            int result = this.GetConnection().SendAndCheckStatusFor((string)this.Result.GetValue(parameters), ((XmlTableInfo)this.TargetTable).RowName);

            return result != 0 ? value : null;
        }
    }
  }
}
