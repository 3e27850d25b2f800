/*
 * Runs DELETE statements against the REST service. DeleteCommand2 creates a DeleteExecutor, which
 * builds the request with RestCommandFactory.Delete and returns the number of deleted records
 * through a ReaderRow.
 */
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  internal sealed class DeleteCommand2 : DeleteBuilderBase<RequestContext, RequestResult>
  {
    internal DeleteCommand2(RequestContext context, SqlDelete delete)
      : base(context, delete)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlDelete delete)
    {
      return new DeleteExecutor(this.GetConnection(), delete);
    }

    private sealed class DeleteExecutor : DeleteBuilderBase<RequestContext, RequestResult>.TableResolver
    {
      internal DeleteExecutor(RequestContext context, SqlDelete delete)
        : base(context, delete)
      {
      }

      protected override RequestResult CreateResult(SqlDelete delete, IParameterCollection command)
      {
        return RestCommandFactory.Delete((TableDefinition)this.TargetTable, delete, command, this.GetConnection());
      }

      protected override IDataRecordReader ReadResult(IParameterCollection command)
      {
        return new ReaderRow(this.DeleteRecord(command));
      }

      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection command)
      {
        int count = 0;
        // Runs one delete per iteration while command.IsReadOnly() holds and sums the per-record
        // counts.
        while (command.IsReadOnly())
          count += this.DeleteRecord(command);
        return new ReaderRow(count);
      }

      private int DeleteRecord(IParameterCollection command)
      {
        // When the request returns the entity, success is judged by the returned id; otherwise the
        // count from ExecuteDelete is used.
        if (this.Result.ReturnsEntity())
        {
          // IsPublic tables use string ids, where null or empty means nothing was deleted; other
          // tables use int ids, where 0 means nothing was deleted.
          if (((TableDefinition)this.TargetTable).IsPublic)
          {
            string id = this.GetConnection().ExecuteAndGetId<string>(this.Result, command);
            if (string.IsNullOrEmpty(id))
              return 0;
            else
              return 1;
          }
          int num = this.GetConnection().ExecuteAndGetId<int>(this.Result, command);
          if (num == 0)
            return 0;
          return 1;
        }
        else
          return this.GetConnection().ExecuteDelete(this.Result, command);
      }
    }
  }
}
