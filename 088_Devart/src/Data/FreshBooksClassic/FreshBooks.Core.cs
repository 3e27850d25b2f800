namespace Devart.Data.FreshBooksClassic
{
  /// <summary>
  /// Runs a delete as one service call per affected row.
  /// </summary>
  internal sealed class DeleteExecutor : DeleteBuilderBase<RecordContext, JsonToXmlConverter>
  {
    internal DeleteExecutor(RecordContext connection, Devart.Data.Expressions.SqlDelete statement)
      : base(connection, statement)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(Devart.Data.Expressions.SqlDelete statement)
    {
        return new DeleteRunner(this.g(), statement);
    }

    private sealed class DeleteRunner : CommandRunnerBase
    {
        internal DeleteRunner(RecordContext connection, Devart.Data.Expressions.SqlDelete statement)
            : base(connection, statement)
        {
        }

        protected override JsonToXmlConverter ExecuteDelete(Devart.Data.Expressions.SqlDelete statement, IParameterCollection parameters)
        {
            return SqlRequestBuilder.BuildDelete((XmlTableInfo)this.d(), statement, parameters);
        }

        protected override ExecutionResult ReadRowCount(IParameterCollection parameters)
        {
            int rowsAffected = DeleteRow(parameters);

            return new CountResult(rowsAffected);
        }

        /// <summary>
        /// Sums the per-row counts. For example, three rows deleted with 1 each gives 3.
        /// </summary>
        protected override ExecutionResult ReadRowsCount(IDataRecordReader parameters)
        {
            int rowsAffected = 0;

            while (parameters.bod())
                rowsAffected += DeleteRow(parameters);

            return new CountResult(rowsAffected);
        }

        private int DeleteRow(IParameterCollection parameters)
        {
            // The row id is read from the parameters as a string and passed to the delete call.
            string id = (string)this.f().g0(parameters);

            return this.g().h2(id);
        }
    }
  }
}
