/*
 * Carries out SQL INSERT statements as Magento create requests. The nested RemoteOperation first
 * checks that a RETURNING clause is allowed for the object. It then runs the prepared query, which
 * may be an aggregate of a base query plus dependent foreign queries. It returns either the
 * created data as a MagentoResultSet or a count of one row. Not-found errors during the insert are
 * reported as a missing parent object.
 */
using Newtonsoft.Json.Linq;
using System;
using Devart.Data.Expressions;
using Devart.Data.Linq.SqlGeneration;

namespace Devart.Data.Magento2
{
  sealed class MagentoInsertOperation : InsertOperation<IMagentoService, QueryBase>
  {
    internal MagentoInsertOperation(IMagentoService service, SqlInsert statement)
      : base(service, statement) { }

    protected override IOperation CreateRemoteOperation(SqlInsert statement)
    {
      return new RemoteOperation(Service, statement);
    }

    protected override bool IsAggregateRefreshResult { get { return false; } }

    sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(IMagentoService service, SqlInsert statement)
        : base(service, statement) { }

      protected override QueryBase Prepare(SqlInsert statement, IParameters parameters)
      {
        return MagentoQueryGenerator.PerformDml(MdObject, statement, parameters);
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        CheckReturning();

        try
        {
          var json = ExecuteQuery(Query, parameters);
          if (HasReturning)
          {
            // For these objects the response token is placed under an "id" property, or "class_id"
            // for TaxClasses, so the result set can map it like any other returned object.
            if (MdObject.Name == "ProductDownloadableLinks" || MdObject.Name == "ProductDownloadableLinkSamples" || MdObject.Name == "TaxClasses"
              || MdObject.Name == "ProductMedias" || MdObject.Name == "СonfigurableProductOptions")
            {
              var result = new JObject();
              result.Add(MdObject.Name == "TaxClasses" ? "class_id" : "id", json);
              json = result;
            }

            // A single token is wrapped in a one-element array; an array response is passed as is.
            return new MagentoResultSet(Service, MdObject, Fields, json is JArray ? (JArray)json : new JArray { json });
          }
          else
            return new StatisticsResultSet(1);
        }
        catch (MagentoException ex)
        {
          if (ex.Message.StartsWith("No such entity") || ex.Message.EndsWith(" doesn't exist"))
            throw new MagentoException("One of the parent objects could not be found.", ex.InnerException);
          throw;
        }
      }

      private JToken ExecuteQuery(QueryBase query, IParameters parameters)
      {
        if (query is AggregateQuery)
        {
          var aggregateQuery = (AggregateQuery)query;
          var json = ExecuteQuery(aggregateQuery.BaseQuery, parameters);

          if (aggregateQuery.LinkKeyFields != null)
          {
            foreach (var property in aggregateQuery.LinkKeyFields)
            {
              var field = (MagentoMetadataField)MdObject.GetField(property);
              parameters["@p_" + (field).Name].Value = json[field.ApiName];
            }
          }

          foreach (var foreignQuery in aggregateQuery.ForeignQueries)
            ExecuteQuery(foreignQuery, parameters);

          return json;
        }
        else
          return Service.Create((MagentoQuery)query, parameters);
      }

      private void CheckReturning()
      {
        if (HasReturning)
        {
          if (String.Equals(MdObject.Name, "CategoryProducts", StringComparison.InvariantCultureIgnoreCase)
            || String.Equals(MdObject.Name, "СonfigurableProductLinks", StringComparison.InvariantCultureIgnoreCase))
          {
            throw new NotSupportedException(string.Format("Returning operation is not supported for table '{0}'.", MdObject.Name));
          }
        }
      }
    }
  }
}
