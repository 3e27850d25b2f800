using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// The MailChimp (API 2.0) delete, which no file holds: the request RequestFactory builds for the
  /// row's keys (its parent request first when it has one) is sent and its reply checked for errors
  /// (ExecuteAndCheck); one row a call. A row is found by the keys its request names, as
  /// MailChimpUpdateCommand finds it: a folder by its id and Type, a list's member, segment or
  /// group by its id and ListId.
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

    protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider table)
    {
      string name = table.Name.ToLowerInvariant();
      if (name == "folders")
        return table.Fields.Where(column => column.Primary || column.Name == "Type").ToArray();
      if (name == "listmembers" || name == "savedsegments" || name == "staticsegments" || name == "interestgroups")
        return table.Fields.Where(column => column.Primary || column.Name == "ListId").ToArray();
      return base.GetPrimaryKeyColumns(table);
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

      // A delete by other columns than the keys runs once for each row its lookup finds.
      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection rows)
      {
        int deleted = 0;
        for (; rows.IsReadOnly(); deleted++)
          Send(Result, rows);
        return new ReaderRow(deleted);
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
