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
        return RestCommandFactory.CreateModification((TableDefinition)this.GetTable(), insert, command, this.GetContext());
      }

      /// <summary>
      /// Public tables return a string id; others return an int id, or the int result of
      /// ExecuteInsert when no entity comes back.
      /// </summary>
      protected override IDataRecordReader ReadResult(IParameterCollection command)
      {
        if (this.GetRequest().ReturnsEntity())
        {
          if (((TableDefinition)this.GetTable()).IsPublic)
          {
            string id = this.GetContext().ExecuteAndGetId<string>(this.GetRequest(), command);
            return this.CreateIdReader<string>(id);
          }
          int numericId = this.GetContext().ExecuteAndGetId<int>(this.GetRequest(), command);
          return this.CreateIdReader<int>(numericId);
        }
        int result = this.GetContext().ExecuteInsert(this.GetRequest(), command);
        return this.CreateIdReader<int>(result);
      }
    }
  }
}
