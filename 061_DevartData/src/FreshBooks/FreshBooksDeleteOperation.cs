/*
 * Runs a SQL DELETE against FreshBooks. The nested remote operation first builds a FreshBooksQuery
 * from the metadata object, statement and parameters through FreshBooksQueryGenerator. It then
 * posts the formatted body through the service once for each parameter set and wraps the summed
 * counts in a StatisticsResultSet.
 */
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  internal sealed class FreshBooksDeleteOperation : DeleteOperation<IFreshBooksService, FreshBooksQuery>
  {
    internal FreshBooksDeleteOperation(IFreshBooksService service, SqlDelete statement)
      : base(service, statement)
    {
    }

    protected override IOperation CreateRemoteOperation(SqlDelete statement)
    {
      IOperation remoteOp = new RemoteOperation(this.Service, statement);
      return remoteOp;
    }

    private sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(IFreshBooksService service, SqlDelete statement)
        : base(service, statement)
      {
      }

      protected override FreshBooksQuery Prepare(SqlDelete statement, IParameters parameters)
      {
        FreshBooksQuery q = FreshBooksQueryGenerator.PerformDelete((FreshBooksMetadataObject)MdObject, statement, parameters);
        return q;
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        IResultSet resultSet = new StatisticsResultSet(SingleDelete(parameters));
        return resultSet;
      }

      protected override IResultSet BulkExecuteRemote(IBulkParameters parameters)
      {
        int deletedCount = 0;
        while (parameters.Next())
        {
          // The service returns 1 when the response status is "ok" and 0 otherwise, so the sum
          // counts accepted rows; for example, three sets with one refused give 2.
          deletedCount += SingleDelete(parameters);
        }
        IResultSet resultSet = new StatisticsResultSet(deletedCount);
        return resultSet;
      }

      private int SingleDelete(IParameters parameters)
      {
        // Format fills the prepared query with this parameter set, and its result is cast to
        // string because the service posts it as the request body.
        int statistic = Service.Delete((string)this.Query.Format(parameters));
        return statistic;
      }
    }
  }
}
