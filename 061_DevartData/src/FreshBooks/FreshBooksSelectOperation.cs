/*
 * Runs SQL SELECT and UNION statements against FreshBooks. SelectTransformer first rewrites each
 * statement against the FreshBooks metadata, either fully or partially. The nested remote
 * operation then builds a Query that takes the service's time zone. It chooses the result set
 * class according to whether the target metadata object is virtual.
 */
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  internal sealed class FreshBooksSelectOperation : SelectOperation<FreshBooksService, Query>
  {
    internal FreshBooksSelectOperation(FreshBooksService service, SqlUnion union, bool byPassCache)
      : base(service, union, byPassCache)
    {
    }

    internal FreshBooksSelectOperation(FreshBooksService service, SqlSelect select, bool byPassCache)
      : base(service, select, byPassCache)
    {
    }

    protected override SqlSelect Transform(SqlSelect statement)
    {
      // The false flag requests the full transform, while TransformPartial passes true; both read
      // the same metadata cast to FreshBooksMetadata.
      SqlSelect result = SelectTransformer.Transform((FreshBooksMetadata)this.Metadata, statement, false);
      return result;
    }

    protected override SqlSelect TransformPartial(SqlSelect statement)
    {
      SqlSelect result = SelectTransformer.Transform((FreshBooksMetadata)this.Metadata, statement, true);
      return result;
    }

    protected override IOperation CreateRemoteOperation(SqlSelect statement)
    {
      IOperation remoteOp = new RemoteOperation(this.Service, statement);
      return remoteOp;
    }

    private sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(FreshBooksService service, SqlSelect statement)
        : base(service, statement)
      {
      }

      protected override Query Prepare(SqlSelect statement, IParameters parameters)
      {
        // The time zone comes from FreshbooksTimeZone when that option is set and from the local
        // zone otherwise, and it is handed to the generator with the parameters.
        Query q = FreshBooksQueryGenerator.Perform((FreshBooksMetadataObject)this.MdObject, statement, parameters, this.Service.TimeZone);
        return q;
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        // Both result set classes get the same query, parameters, object, service and selected
        // fields; only the class differs.
        if (((FreshBooksMetadataObject)MdObject).Virtual)
        {
          return new FreshBooksLinesResultSet(this.Query, parameters, (FreshBooksMetadataObject)this.MdObject, this.Service, this.Fields);
        }

        return new FreshBooksResultSet(this.Query, parameters, (FreshBooksMetadataObject)this.MdObject, this.Service, this.Fields);
      }
    }
  }
}
