/*
 * Runs SQL DELETE statements against the Magento service. The outer operation passes the statement
 * to a nested remote operation. That operation turns the statement into a MagentoQuery with
 * MagentoQueryGenerator.PerformDml, then calls Service.Delete once per parameter row and returns
 * the number of calls that answered true as a statistics result.
 */
using Devart.Common;
using SqlExpression = Devart.Data.Expressions.SqlExpression;

namespace Devart.Data.Magento
{
  internal sealed class MagentoDeleteOperation : DeleteOperation<IMagentoService, MagentoQuery>
  {
    internal MagentoDeleteOperation(IMagentoService service, Devart.Data.Expressions.SqlDelete statement)
      : base(service, statement)
    {
    }

    protected override IOperation CreateRemoteOperation(Devart.Data.Expressions.SqlDelete statement)
    {
      return new RemoteOperation(Service, statement);
    }

    private sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(IMagentoService service, Devart.Data.Expressions.SqlDelete statement)
        : base(service, statement)
      {
      }

      protected override MagentoQuery Prepare(Devart.Data.Expressions.SqlDelete statement, IParameters parameters)
      {
        return MagentoQueryGenerator.PerformDml(MdObject, statement, parameters);
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        // A single call reports one affected row when Delete returns true and zero otherwise, so
        // the count is always 0 or 1.
        if (Service.Delete(Query, parameters))
          return new StatisticsResultSet(1);
        else
          return new StatisticsResultSet(0);
      }

      protected override IResultSet BulkExecuteRemote(IBulkParameters parameters)
      {
        // Every bulk row reuses the same Query. Only rows whose Delete returns true are counted,
        // so three rows with one false give 2.
        int count = 0;
        while (parameters.Next())
        {
          if (Service.Delete(Query, parameters))
            count++;
        }
        return new StatisticsResultSet(count);
      }
    }
  }
}
