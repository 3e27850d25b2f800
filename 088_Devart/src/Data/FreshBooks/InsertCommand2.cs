/*
 * Runs INSERT statements against the REST service. InsertCommand2 creates an InsertExecutor, which
 * builds the request with RestCommandFactory.Insert and executes it on the connection in
 * ReadResult.
 */
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  internal sealed class InsertCommand2 : InsertCommandBase<RequestContext, RequestResult>
  {
    internal InsertCommand2(RequestContext context, SqlInsert insert)
      : base(context, insert)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlInsert insert)
    {
      return new InsertExecutor(this.GetConnection(), insert);
    }

    private sealed class InsertExecutor : InsertCommandBase<RequestContext, RequestResult>.InsertStatementBase
    {
      internal InsertExecutor(RequestContext context, SqlInsert insert)
        : base(context, insert)
      {
      }

      protected override RequestResult CreateResult(SqlInsert insert, IParameterCollection command)
      {
        return RestCommandFactory.Insert((TableDefinition)this.TargetTable, insert, command, this.GetConnection());
      }

      protected override IDataRecordReader ReadResult(IParameterCollection command)
      {
        // If the request returns the entity, the new id is read as a string for IsPublic tables
        // and as an int otherwise; if not, the count from ExecuteInsert is used. Each value goes
        // to Await with its matching type argument.
        if (this.Result.ReturnsEntity())
        {
          if (((TableDefinition)this.TargetTable).IsPublic)
          {
            string id = this.GetConnection().ExecuteAndGetId<string>(this.Result, command);
            return this.Await<string>(id);
          }
          int numericId = this.GetConnection().ExecuteAndGetId<int>(this.Result, command);
          return this.Await<int>(numericId);
        }
        int result = this.GetConnection().ExecuteInsert(this.Result, command);
        return this.Await<int>(result);
      }
    }
  }
}
