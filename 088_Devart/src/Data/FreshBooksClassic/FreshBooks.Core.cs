/*
 * Turns a parsed SQL DELETE into service requests. DeleteExecutor hands the statement to a private
 * DeleteRunner, which builds its request with SqlRequestBuilder.BuildDelete for the target table,
 * sends it once per parameter set, and returns the total affected-row count as a one-row reader.
 */
namespace Devart.Data.FreshBooksClassic
{
  internal sealed class DeleteExecutor : DeleteBuilderBase<RecordContext, JsonToXmlConverter>
  {
    internal DeleteExecutor(RecordContext connection, Devart.Data.Expressions.SqlDelete statement)
      : base(connection, statement)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(Devart.Data.Expressions.SqlDelete statement)
    {
        return new DeleteRunner(this.GetConnection(), statement);
    }

    private sealed class DeleteRunner : DeleteBuilderBase<RecordContext, JsonToXmlConverter>.TableResolver
    {
        internal DeleteRunner(RecordContext connection, Devart.Data.Expressions.SqlDelete statement)
            : base(connection, statement)
        {
        }

        protected override JsonToXmlConverter CreateResult(Devart.Data.Expressions.SqlDelete statement, IParameterCollection parameters)
        {
            return SqlRequestBuilder.BuildDelete((XmlTableInfo)this.TargetTable, statement, parameters);
        }

        protected override IDataRecordReader ReadResult(IParameterCollection parameters)
        {
            int rowsAffected = DeleteRow(parameters);

            return new ReaderRow(rowsAffected);
        }

        protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection parameters)
        {
            int rowsAffected = 0;

            // Repeats while parameters.IsReadOnly() reports true, adding each request's count; if
            // it reports false at once, no request is sent and the row holds 0.
            while (parameters.IsReadOnly())
                rowsAffected += DeleteRow(parameters);

            return new ReaderRow(rowsAffected);
        }

        private int DeleteRow(IParameterCollection parameters)
        {
            // The request text is produced by Result from the current parameter values, and
            // SendAndCheckStatus's return becomes this row's affected count.
            string id = (string)this.Result.GetValue(parameters);

            return this.GetConnection().SendAndCheckStatus(id);
        }
    }
  }
}
