/*
 * Runs SQL SELECT and UNION statements against the FreshBooks service. SelectTransformer first
 * rewrites each statement against the FreshBooks metadata, either in full or in partial form. A
 * nested remote operation then builds the query with the query generator, using the service's time
 * zone. Rows come from a lines result set for virtual objects and from the regular result set for
 * all others, and both read through the service.
 */
using System;
using System.Xml.XPath;
using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooksClassic
{
  internal sealed class FreshBooksSelectOperation : SelectOperation<FreshBooksService, Query>
  {
    #region Construction

    #region Generic approach

    /// <summary>
    /// Custom constructor for <see cref="FreshBooksSelectOperation"/>.
    /// </summary>
    /// <param name="service">The optimized data service.</param>
    /// <param name="union">The SQL union.</param>
    internal FreshBooksSelectOperation(FreshBooksService service, SqlUnion union, bool byPassCache)
      : base(service, union, byPassCache, null)
    {
    }

    /// <summary>
    /// Custom constructor for <see cref="FreshBooksSelectOperation"/>.
    /// </summary>
    /// <param name="service">The optimized data service.</param>
    /// <param name="select">The SQL statement.</param>
    internal FreshBooksSelectOperation(FreshBooksService service, SqlSelect select, bool byPassCache)
      : base(service, select, byPassCache, null)
    {
    }

    #endregion

    #region RWT-specific approach
    /// <summary>
    /// Passes false to request a full rewrite; TransformPartial passes true for the partial form.
    /// </summary>
    protected override SqlSelect Transform(SqlSelect statement)
    {
      return SelectTransformer.Transform((FreshBooksMetadata)this.Metadata, statement, false);
    }

    protected override SqlSelect TransformPartial(SqlSelect statement)
    {
      return SelectTransformer.Transform((FreshBooksMetadata)this.Metadata, statement, true);
    }
    #endregion

    #endregion

    #region IOperation members

    protected override IOperation CreateRemoteOperation(SqlSelect statement)
    {
      return new RemoteOperation(Service, statement);
    }

    #endregion

    // Inner operations
    private sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(FreshBooksService service, SqlSelect statement)
        : base(service, statement)
      {
      }

      protected override Query Prepare(SqlSelect statement, IParameters parameters)
      {
        // The service's time zone is passed on so that date values in the query are formatted for
        // the configured zone.
        return FreshBooksQueryGenerator.Perform((FreshBooksMetadataObject)MdObject, statement, parameters, Service.TimeZone);
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        // Virtual metadata objects read their rows through FreshBooksLinesResultSet. Both result
        // sets receive the same prepared query, parameters, object, service and selected fields.
        if (((FreshBooksMetadataObject)MdObject).Virtual)
          return new FreshBooksLinesResultSet(Query, parameters, (FreshBooksMetadataObject)MdObject, Service, Fields);
        return new FreshBooksResultSet(Query, parameters, (FreshBooksMetadataObject)MdObject, Service, Fields);
      }
    }
  }
}
