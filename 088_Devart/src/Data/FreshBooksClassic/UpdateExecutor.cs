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
        return new UpdateRunner(this.g(), statement);
    }

    /// <summary>
    /// Project updates touching BillMethod or Rate bring in both fields. Recurring updates touching
    /// any column starting with "autobill" bring in all five autobill fields. Otherwise returns
    /// null.
    /// </summary>
    protected override List<ColumnDefinition> GetMissingColumns(ITable table, Devart.Data.Expressions.SqlDmlStatement statement)
    {
        List<ColumnDefinition> result = null;

        if (table.Name == "Project")
        {
            List<Devart.Data.Expressions.SqlColumn> columns = ((Devart.Data.Expressions.SqlUpdate)statement).Columns;

            if (columns.Exists(delegate(Devart.Data.Expressions.SqlColumn column) { return column.Name.ToLower() == "billmethod" || column.Name.ToLower() == "rate"; }))
            {
                result = new List<ColumnDefinition>();
                result.Add(table.GetField("BillMethod"));
                result.Add(table.GetField("Rate"));
            }
        }
        else if (table.Name == "Recurring")
        {
            List<Devart.Data.Expressions.SqlColumn> columns = ((Devart.Data.Expressions.SqlUpdate)statement).Columns;

            if (columns.Exists(delegate(Devart.Data.Expressions.SqlColumn column) { return column.Name.ToLower().StartsWith("autobill"); }))
            {
                result = new List<ColumnDefinition>();
                result.Add(table.GetField("Autobill_GatewayName"));
                result.Add(table.GetField("Autobill_Card_Number"));
                result.Add(table.GetField("Autobill_Card_Name"));
                result.Add(table.GetField("Autobill_Card_Expiration_Month"));
                result.Add(table.GetField("Autobill_Card_Expiration_Year"));
            }
        }

        return result;
    }

    private sealed class UpdateRunner : UpdateRunnerBase
    {
        internal UpdateRunner(RecordContext connection, Devart.Data.Expressions.SqlUpdate statement)
            : base(connection, statement)
        {
        }

        protected override JsonToXmlConverter ExecuteUpdate(Devart.Data.Expressions.SqlUpdate statement, IParameterCollection parameters)
        {
            return SqlRequestBuilder.BuildUpdate((XmlTableInfo)this.d(), statement, parameters);
        }

        protected override ExecutionResult ReadStringArray(IParameterCollection parameters)
        {
            string requiredValue = ValueForRequiredColumns(parameters);
            // An empty array means the row was not reported as updated.
            string[] requiredValues = (requiredValue == null) ? new string[] { } : new string[] { requiredValue };

            return this.a<string>(requiredValues);
        }

        protected override ExecutionResult ReadAllStrings(IDataRecordReader parameters)
        {
            List<string> requiredValues = new List<string>();

            string requiredValue = null;

            while (parameters.bod())
            {
                // Rows the service did not report as updated are left out, so the array can be
                // shorter than the row count.
                requiredValue = ValueForRequiredColumns(parameters);

                if (requiredValue != null)
                    requiredValues.Add(requiredValue);
            }

            return this.a<string>(requiredValues.ToArray());
        }

        private string ValueForRequiredColumns(IParameterCollection parameters)
        {
            string value = this.f().a(parameters);

            int result = this.g().h1((string)this.f().g0(parameters), ((XmlTableInfo)this.d()).RowName());

            // The value is returned only when h1 reports a nonzero result for this row.
            return result != 0 ? value : null;
        }
    }
  }
}
