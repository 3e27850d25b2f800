using Devart.Data.Expressions;

namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// The MailChimp (API 2.0) delete, which no file holds: the request RequestFactory builds for the
  /// row's keys (its parent request first when it has one) is sent and its reply checked for errors
  /// (ExecuteAndCheck); one row a call.
  /// </summary>
  internal sealed class MailChimpDeleteCommand : DeleteBuilderBase<IMailChimpConnection, ExpressionBase>
  {
    internal MailChimpDeleteCommand(IMailChimpConnection connection, SqlDelete delete)
      : base(connection, delete)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlDelete delete)
    {
      return new DeleteExecutor(this, delete);
    }

    private sealed class DeleteExecutor : TableResolver
    {
      internal DeleteExecutor(MailChimpDeleteCommand owner, SqlDelete delete)
        : base(owner.GetConnection(), delete)
      {
      }

      protected override ExpressionBase CreateResult(SqlDelete delete, IParameterCollection context)
      {
        return RequestFactory.BuildRequest(TargetTable, delete, context);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection context)
      {
        Send(Result, context);
        return new ReaderRow(1);
      }

      private void Send(ExpressionBase request, IParameterCollection context)
      {
        CompositeExpression chain = request as CompositeExpression;
        if (chain == null)
        {
          GetConnection().ExecuteAndCheck((ApiRequestConfig)request, context);
          return;
        }
        Send(chain.Head, context);
        foreach (ExpressionBase child in chain.Operands)
          Send(child, context);
      }
    }
  }
}
