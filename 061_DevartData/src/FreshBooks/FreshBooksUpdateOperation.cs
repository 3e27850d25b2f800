/*
 * Runs a SQL UPDATE as one FreshBooks update request per parameter set and returns the ids of the
 * rows the service accepted. GetRequiredFields first tells the base class which extra fields a
 * Project or Recurring update must also carry. The remote operation then builds the body with
 * FreshBooksQueryGenerator and sends it with the object's ApiName, which ValidateResponse uses to
 * match tolerated errors.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  internal sealed class FreshBooksUpdateOperation : UpdateOperation<IFreshBooksService, FreshBooksQuery>
  {
    internal FreshBooksUpdateOperation(IFreshBooksService service, SqlUpdate statement)
      : base(service, statement)
    {
    }

    protected override IOperation CreateRemoteOperation(SqlUpdate statement)
    {
      IOperation remoteOp = new RemoteOperation(this.Service, statement);
      return remoteOp;
    }

    protected override List<IMetadataField> GetRequiredFields(IMetadataObject mdObject, SqlDmlStatement stmt)
    {
      List<IMetadataField> list = null;
      // Setting either BillMethod or Rate in a Project update pulls in both fields, and column
      // names are matched in lowercase.
      if (mdObject.Name == "Project" && ((SqlUpdate)stmt).Columns.Exists(x => (x.Name.ToLower() == "billmethod" || x.Name.ToLower() == "rate")))
      {
        list = new List<IMetadataField>();
        list.Add(mdObject.GetField("BillMethod"));
        list.Add(mdObject.GetField("Rate"));
      }
      else if (mdObject.Name == "Recurring" && ((SqlUpdate)stmt).Columns.Exists(x => x.Name.ToLower().StartsWith("autobill")))
      {
        list = new List<IMetadataField>();
        list.Add(mdObject.GetField("Autobill_GatewayName"));
        list.Add(mdObject.GetField("Autobill_Card_Number"));
        list.Add(mdObject.GetField("Autobill_Card_Name"));
        list.Add(mdObject.GetField("Autobill_Card_Expiration_Month"));
        list.Add(mdObject.GetField("Autobill_Card_Expiration_Year"));
      }

      return list;
    }

    private sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(IFreshBooksService service, SqlUpdate statement)
        : base(service, statement)
      {
      }

      protected override FreshBooksQuery Prepare(SqlUpdate statement, IParameters parameters)
      {
        FreshBooksQuery q = FreshBooksQueryGenerator.PerformUpdate((FreshBooksMetadataObject)MdObject, statement, parameters);
        return q;
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        var id = SingleUpdate(parameters);
        // A row the service did not accept yields an empty id array rather than an array holding
        // null.
        IResultSet resultSet = this.CreateResultSet(id != null ? new[] { id } : new string[0]);
        return resultSet;
      }

      protected override IResultSet BulkExecuteRemote(IBulkParameters parameters)
      {
        List<string> ids = new List<string>();
        string updatedId = null;
        while (parameters.Next())
        {
          // Null ids are skipped, so only accepted rows are listed; for example, three sets with
          // the middle one refused give two ids.
          updatedId = SingleUpdate(parameters);
          if (updatedId != null)
          {
            ids.Add(updatedId);
          }
        }

        IResultSet resultSet = this.CreateResultSet(ids.ToArray());
        return resultSet;
      }

      private string SingleUpdate(IParameters parameters)
      {
        // The id is taken from the parameters before the request is sent, so it names the targeted
        // row and is not read from the response.
        string id = this.Query.FormatId(parameters);
        var count = Service.Update((string)this.Query.Format(parameters), ((FreshBooksMetadataObject)MdObject).ApiName);
        // Update returns 0 when a tolerated error came back, and that is mapped to null here.
        string result = count == 0 ? null : id;
        return result;
      }
    }
  }
}
