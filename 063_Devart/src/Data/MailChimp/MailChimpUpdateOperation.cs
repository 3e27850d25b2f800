/*
 * Turns SQL UPDATE statements into MailChimp update calls, for single rows and for bulk parameter
 * sets. GetKeyFields names the fields that locate a row, and Prepare builds the query.
 * ExecuteRemote or BulkExecuteRemote then run it through the recursive ExecuteQuery. A not-found
 * response counts as a row not updated rather than as an error. For templates, a response showing
 * the template inactive is turned into that same not-found error.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
  using System;

  internal sealed class MailChimpUpdateOperation : UpdateOperation<IMailChimpService, QueryBase>
  {
    internal MailChimpUpdateOperation(IMailChimpService service, SqlUpdate statement)
      : base(service, statement)
    {
    }

    protected override IOperation CreateRemoteOperation(SqlUpdate statement)
    {
      return (new RemoteOperation(this, statement));
    }

    protected override bool IsAggregateRefreshResult
    {
      get { return false; }
    }

    protected override IMetadataField[] GetKeyFields(IMetadataObject mdObject)
    {
      // Fields marked RequiredForUpdate are sent as keys alongside the primary ones, followed by
      // the keys of all parent objects that form the request path.
      List<MailChimpMetadataField> fields = new List<MailChimpMetadataField>(mdObject.Fields.OfType<MailChimpMetadataField>().Where(x => x.Primary || x.RequiredForUpdate));

      fields.AddRange(((MailChimpMetadataObject)mdObject).GetAllParents().Keys.ToArray());

      var fieldsArray = fields.ToArray();

      return (fieldsArray);
    }

    #region Nested types

    private sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(MailChimpUpdateOperation operation, SqlUpdate statement)
        : base(operation.Service, statement)
      {
      }

      protected override QueryBase Prepare(SqlUpdate statement, IParameters parameters)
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
          // A missing resource, including an inactive template flagged by ExecuteQuery, gives zero
          // rows updated; other errors propagate.
          if (ex.Message == "The requested resource could not be found.")
          {
            return new StatisticsResultSet(0);
          }
          else
          {
            throw;
          }
        }
      } /*ExecuteRemote*/

      /// <summary>
      /// Runs the query once per parameter row and collects each response, flattening array
      /// responses into their elements. Rows that hit not-found add nothing and the loop continues.
      /// The affected count is the number of collected tokens: three rows, where one is not found
      /// and two return single objects, give 2.
      /// </summary>
      protected override IResultSet BulkExecuteRemote(IBulkParameters parameters)
      {
        var result = new JArray();

        while (parameters.Next())
        {
          try
          {
            var ret = this.ExecuteQuery(Query, parameters);
            if (ret is JArray)
            {
              foreach (JToken token in (JArray)ret)
              {
                result.Add(token);
              }
            }
            else
            {
              result.Add(ret);
            }
          }
          catch (MailChimpException ex)
          {
            if (ex.Message != "The requested resource could not be found.")
            {
              throw;
            }
          }
        }

        // With RETURNING, the collected tokens become the returned rows; otherwise only their
        // count is reported.
        if (this.HasReturning)
        {
          return (new MailChimpResultSet(this.Service, this.MdObject, this.Fields, result));
        }
        else
        {
          return (new StatisticsResultSet(result.Count));
        }
      } /*BulkExecuteRemote*/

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
          var result = this.Service.Update((MailChimpQuery)query, parameters);

          // An updated template whose response has active set to false is reported with the
          // not-found message, so the callers above count it as not updated.
          if (string.Equals(MdObject.Name, "Templates") && !(bool)result["active"])
          {
            throw new MailChimpException("The requested resource could not be found.", null);
          }

          return result;
        }
      }

    }

    #endregion
  }
}
