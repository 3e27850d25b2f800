/*
 * Carries out SQL SELECT and UNION statements as Magento REST reads. Transform and
 * TransformPartial reshape the statement for the API. The nested RemoteOperation generates the
 * request in Prepare and keeps it, and ExecuteRemote hands it back to this operation.
 * CreateNativeResultSet then chooses the result-set class from the object name, the resolved
 * request path or the object's SubItemName. Prepare must run before ExecuteRemote, because the
 * query field is set only there.
 */
using System;
using Devart.Data.Expressions;
using Devart.Data.Linq.SqlGeneration;
using Devart.Data.Magento;

namespace Devart.Data.Magento2
{
  sealed class MagentoSelectOperation : SelectOperation<IMagentoService, QueryBase>
  {
    internal MagentoSelectOperation(IMagentoService service, SqlUnion union, bool byPassCache)
      : base(service, union, byPassCache) { }
    internal MagentoSelectOperation(IMagentoService service, SqlSelect select, bool byPassCache)
      : base(service, select, byPassCache) { }

    protected override SqlSelect Transform(SqlSelect statement)
    {
      return MagentoSelectTransformer.Transform(Metadata, statement);
    }

    /// <summary>
    /// Removes ORDER BY and LIMIT first and tries to translate again. If that still fails,
    /// every filter, grouping, distinct and limit is stripped, so the whole object is fetched and
    /// the rest is done on the client.
    /// </summary>
    protected override SqlSelect TransformPartial(SqlSelect statement)
    {
      // Working on a clone leaves the caller's statement with all its clauses.
      SqlSelect transformed = (SqlSelect)statement.Clone();
      if (transformed.OrderBy != null)
      {
        transformed.OrderBy = null;
        // LIMIT goes with ORDER BY, since a limit applied to unsorted server results would pick
        // different rows.
        transformed.Limit = null;

        var query = MagentoSelectTransformer.Transform(Metadata, transformed);
        // A null result means the reduced statement still cannot be translated, so the fallback
        // below applies.
        if (query != null)
          return query;
      }

      transformed.GroupBy = null;
      transformed.Having = null;
      transformed.IsDistinct = false;
      transformed.Limit = null;
      transformed.OrderBy = null;
      transformed.Where = null;
      return transformed;
    }

    protected override IOperation CreateRemoteOperation(SqlSelect statement)
    {
      return new RemoteOperation(this, statement);
    }

    protected override ResultSetBase CreateNativeResultSet(IMagentoService service, IMetadataObject mdObject,
      FieldInfoCollection fields, QueryBase query, IParameters parameters)
    {
      var magentoQuery = (MagentoQuery)query;
      // The checks run in this order: ProductMedias by name, then a request path ending in
      // "categories", then a multi-row customers/addresses read, then objects with a SubItemName,
      // else the generic result set. Paths are tested after the URI is formatted with the current
      // parameter values, so the suffix test sees the actual request path.
      if (mdObject.Name == "ProductMedias")
        return new ProductMediasResultSet(service, mdObject, fields, (MagentoQuery)query, parameters);
      else if (magentoQuery.Uri.Format(parameters).ToString().EndsWith("categories"))
        return new CategoriesResultSet(service, mdObject, fields, magentoQuery, parameters);
      else if (!magentoQuery.SingleResult && ((MagentoQuery)query).Uri.Format(parameters).ToString().EndsWith("customers/addresses"))
      {
        // A multi-row read of customers/addresses is replaced by a paged customers/search request.
        // Page size and current page are added as Int32 parameters to the shared collection, and
        // GetOrdinal after Add lets the placeholders point at them, giving
        // customers/search?searchCriteria[page_size]={limit}&searchCriteria[currentPage]={page}.
        var searchAllCustomerAddressesQuery = new MagentoQuery("GET");
        searchAllCustomerAddressesQuery.Uri.Append("customers/search");
        parameters.Add(searchAllCustomerAddressesQuery.ApiPageParam, System.Data.DbType.Int32);
        parameters.Add(searchAllCustomerAddressesQuery.ApiLimitParam, System.Data.DbType.Int32);
        searchAllCustomerAddressesQuery.Uri.Append("?");
        searchAllCustomerAddressesQuery.Uri.Append("searchCriteria[page_size]=");
        searchAllCustomerAddressesQuery.Uri.AppendPlaceholder(parameters.GetOrdinal(searchAllCustomerAddressesQuery.ApiLimitParam));
        searchAllCustomerAddressesQuery.Uri.Append("&");
        searchAllCustomerAddressesQuery.Uri.Append("searchCriteria[currentPage]=");
        searchAllCustomerAddressesQuery.Uri.AppendPlaceholder(parameters.GetOrdinal(searchAllCustomerAddressesQuery.ApiPageParam));

        return new AllCustomerAddressesResultSet(service, mdObject, fields, searchAllCustomerAddressesQuery, parameters);
      }
      else if (!string.IsNullOrEmpty(((MagentoMetadataObject)mdObject).SubItemName))
        return new MagentoSubItemsResultSet(service, mdObject, fields, magentoQuery, parameters);
      else
        return new MagentoResultSet(service, mdObject, fields, magentoQuery, parameters);
    }

    sealed class RemoteOperation : RemoteOperationBase
    {
      private SelectOperation<IMagentoService, QueryBase> operation;
      private QueryBase query;

      internal RemoteOperation(SelectOperation<IMagentoService, QueryBase> operation, SqlSelect statement)
        : base(operation.Service, statement)
      {
        this.operation = operation;
      }

      protected override QueryBase Prepare(SqlSelect statement, IParameters parameters)
      {
        query = MagentoQueryGenerator.PerformQuery(MdObject, statement, parameters);
        return query;
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        // Uses the query stored by Prepare rather than generating it again.
        return operation.CreateResultSet(Service, MdObject, Fields, this.query, parameters);
      }
    }

  }
}
