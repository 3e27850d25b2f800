/*
 * Turns SQL INSERT statements into MailChimp create calls. Prepare builds the query, which may be
 * an AggregateQuery made of a base query plus follow-up foreign queries. ExecuteRemote runs it
 * through the recursive ExecuteQuery. When the statement has a RETURNING part, the base query's
 * response becomes the returned row; otherwise one row is reported.
 */
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
  internal sealed class MailChimpInsertOperation : InsertOperation<IMailChimpService, QueryBase>
  {
    internal MailChimpInsertOperation(IMailChimpService service, SqlInsert statement)
      : base(service, statement)
    {
    }

    protected override IOperation CreateRemoteOperation(SqlInsert statement)
    {
      return (new RemoteOperation(Service, statement));
    }

    protected override bool IsAggregateRefreshResult
    {
      get { return false; }
    }

    #region Nested types

    private sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(IMailChimpService service, SqlInsert statement)
        : base(service, statement)
      {
      }

      protected override QueryBase Prepare(SqlInsert statement, IParameters parameters)
      {
        var query = MailChimpQueryGenerator.PerformDml(this.MdObject, statement, parameters);

        return (query);
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        try
        {
          var ret = this.ExecuteQuery(Query, parameters);
          if (this.HasReturning)
          {
            // A single JSON object is wrapped in a one-element array so the result set always
            // reads an array.
            return (new MailChimpResultSet(this.Service, this.MdObject, this.Fields,
              ret is JArray ? (JArray)ret : new JArray { ret }));
          }
          else
          {
            return (new StatisticsResultSet(1));
          }
        }
        catch (MailChimpException ex)
      {
        // On insert, a not-found error is rethrown with a message naming a missing parent object,
        // keeping the original inner exception; other errors propagate unchanged.
        if (ex.Message == "The requested resource could not be found.")
        {
          throw new MailChimpException("One of the parent objects could not be found.", ex.InnerException);
        }
        throw;
      }
      } /* ExecuteRemote */

      private JToken ExecuteQuery(QueryBase query, IParameters parameters)
      {
        if (query is AggregateQuery)
        {
          var aggrQuery = (AggregateQuery)query;

          var result = this.ExecuteQuery(aggrQuery.BaseQuery, parameters);

          if (aggrQuery.LinkKeyFields != null)
          {
            foreach (var fieldName in aggrQuery.LinkKeyFields)
            {
              var field = (MailChimpMetadataField)MdObject.GetField(fieldName);
              parameters["@p_" + field.Name].Value = result[field.ApiName];
            }
          }

          foreach (var query2 in aggrQuery.ForeignQueries)
          {
            this.ExecuteQuery(query2, parameters);
          }

          return result;
        }
        else
        {
          var result = this.Service.Create((MailChimpQuery)query, parameters);

          return result;
        }
      }

    }

    #endregion
  }
}
