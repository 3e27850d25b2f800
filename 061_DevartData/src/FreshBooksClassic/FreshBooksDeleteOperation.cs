/*
 * Runs SQL DELETE statements against the FreshBooks service. The outer operation creates a nested
 * remote operation for each statement. That operation turns the statement and its parameters into
 * a FreshBooksQuery through the query generator, formats it into a request body and passes the
 * body to Service.Delete. Single and bulk runs both report the total of the per-request counts
 * through a StatisticsResultSet.
 */
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooksClassic
{
  internal sealed class FreshBooksDeleteOperation : DeleteOperation<IFreshBooksService, FreshBooksQuery>
  {
    internal FreshBooksDeleteOperation(IFreshBooksService service, SqlDelete statement) : base(service, statement)
    {
    }

    #region IOperation members

    protected override IOperation CreateRemoteOperation(SqlDelete statement)
    {
      return new RemoteOperation(Service, statement);
    }

    #endregion

    private sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(IFreshBooksService service, SqlDelete statement)
        : base(service, statement)
      {
      }

      protected override FreshBooksQuery Prepare(SqlDelete statement, IParameters parameters)
      {
        return FreshBooksQueryGenerator.PerformDelete((FreshBooksMetadataObject)MdObject, statement, parameters);
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        return new StatisticsResultSet(SingleDelete(parameters));
      }

      /// <summary>
      /// Sends one delete request for each parameter row while Next returns true and adds up the
      /// returned counts; with no rows the result is 0.
      /// </summary>
      protected override IResultSet BulkExecuteRemote(IBulkParameters parameters)
      {
        int recordsAffected = 0;
        while (parameters.Next())
        {
          recordsAffected += SingleDelete(parameters);
        }
        return new StatisticsResultSet(recordsAffected);
      }

      /// <summary>
      /// Formats the prepared query with the current row's values into the request text, so every
      /// row becomes its own request.
      /// </summary>
      private int SingleDelete(IParameters parameters)
      {
        var result = Service.Delete((string)Query.Format(parameters));
        return result;
      }
    }
  }
}
