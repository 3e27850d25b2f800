/*
 * Runs SQL UPDATE statements against the FreshBooks service, sending one request per parameter
 * row. The nested remote operation builds the request with the query generator and reads the row
 * id from the query before sending. It returns that id for each row the service reports as
 * updated, and rows answered with a tolerated error are left out of the result. The outer class
 * also asks for related fields that must be supplied when certain columns change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooksClassic
{
  internal sealed class FreshBooksUpdateOperation : UpdateOperation<IFreshBooksService, FreshBooksQuery>
  {
    internal FreshBooksUpdateOperation(IFreshBooksService service, SqlUpdate statement)
      : base(service, statement)
    {
    }

    #region IOperation members

    protected override IOperation CreateRemoteOperation(SqlUpdate statement)
    {
      return new RemoteOperation(Service, statement);
    }

    #endregion

    /// <summary>
    /// For Project, changing BillMethod or Rate pulls in both fields. For Recurring, changing any
    /// column whose lowercased name starts with autobill pulls in all five autobill fields. Every
    /// other case returns null.
    /// </summary>
    protected override List<IMetadataField> GetRequiredFields(IMetadataObject mdObject, SqlDmlStatement stmt)
    {
      List<IMetadataField> retVal = null;
      if (mdObject.Name == "Project" && ((SqlUpdate)stmt).Columns.Exists(x => x.Name.ToLower() == "billmethod" || x.Name.ToLower() == "rate"))
      {
        retVal = new List<IMetadataField>();
        retVal.Add(mdObject.GetField("BillMethod"));
        retVal.Add(mdObject.GetField("Rate"));
      }
      else if (mdObject.Name == "Recurring" && ((SqlUpdate)stmt).Columns.Exists(x => x.Name.ToLower().StartsWith("autobill")))
      {
        retVal = new List<IMetadataField>();
        retVal.Add(mdObject.GetField("Autobill_GatewayName"));
        retVal.Add(mdObject.GetField("Autobill_Card_Number"));
        retVal.Add(mdObject.GetField("Autobill_Card_Name"));
        retVal.Add(mdObject.GetField("Autobill_Card_Expiration_Month"));
        retVal.Add(mdObject.GetField("Autobill_Card_Expiration_Year"));
      }
      return retVal;
    }

    private sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(IFreshBooksService service, SqlUpdate statement)
        : base(service, statement)
      {
      }

      protected override FreshBooksQuery Prepare(SqlUpdate statement, IParameters parameters)
      {
        return FreshBooksQueryGenerator.PerformUpdate((FreshBooksMetadataObject)MdObject, statement, parameters);
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        var result = SingleUpdate(parameters);
        // A row that was not updated gives an empty result set instead of a null entry.
        return CreateResultSet(result != null ? new[] { result } : new string[0]);
      }

      protected override IResultSet BulkExecuteRemote(IBulkParameters parameters)
      {
        var list = new List<string>();
        string result = null;
        while (parameters.Next())
        {
          result = SingleUpdate(parameters);
          if (result != null)
            list.Add(result);
        }
        // With no parameter rows, or no row updated, the result set is empty.
        return CreateResultSet(list.ToArray());
      }

      private string SingleUpdate(IParameters parameters)
      {
        // The id is read before sending so it can be returned if the update succeeds; FormatId
        // throws when no id index was registered.
        var id = Query.FormatId(parameters);
        int result = Service.Update((string)Query.Format(parameters), ((FreshBooksMetadataObject)MdObject).ApiName);
        return result == 0 ? null : id;
      }
    }
  }
}
