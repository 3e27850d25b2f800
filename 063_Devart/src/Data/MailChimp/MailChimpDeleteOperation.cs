/*
 * Turns SQL DELETE statements into MailChimp API calls. GetKeyFields tells the base operation
 * which fields identify a row. The nested RemoteOperation builds the DML query in Prepare and
 * sends it through the service's Delete in ExecuteRemote, then reports how many rows were
 * affected.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.MailChimp
{
  internal sealed class MailChimpDeleteOperation : DeleteOperation<IMailChimpService, QueryBase>
  {
    internal MailChimpDeleteOperation(IMailChimpService service, SqlDelete statement)
      : base(service, statement)
    {
    }

    protected override IOperation CreateRemoteOperation(SqlDelete statement)
    {
      return (new RemoteOperation(this, statement));
    }

    protected override IMetadataField[] GetKeyFields(IMetadataObject mdObject)
    {
      List<IMetadataField> fields;

      // Member objects are addressed by their email hash rather than the primary field. For every
      // object, the keys of all parent objects are appended so the request can reach the nested
      // resource.
      if (mdObject.Name == "ListMembers" || mdObject.Name == "StaticSegmentMembers")
      {
        fields = new List<IMetadataField>(mdObject.Fields.Where(x => x.Name == "EmailHash"));
      }
      else
      {
        fields = new List<IMetadataField>(mdObject.Fields.Where(x => x.Primary));
      }

      fields.AddRange(((MailChimpMetadataObject)mdObject).GetAllParents().Keys.ToArray());

      var fieldsArray = fields.ToArray();

      return (fieldsArray);
    }

    #region Nested types

    private sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(MailChimpDeleteOperation operation, SqlDelete statement)
        : base(operation.Service, statement)
      {
      }

      protected override QueryBase Prepare(SqlDelete statement, IParameters parameters)
      {
        var query = MailChimpQueryGenerator.PerformDml(this.MdObject, statement, parameters);

        return (query);
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        try
        {
          this.Service.Delete((MailChimpQuery)this.Query, parameters);
        }
        catch (MailChimpException ex)
        {
          // A not-found response is reported as zero rows deleted instead of an error; any other
          // failure propagates. A call that returns normally always counts as one row.
          if (ex.Message == "The requested resource could not be found.")
          {
            return (new StatisticsResultSet(0));
          }
          else
          {
            throw;
          }
        }

        return (new StatisticsResultSet(1));
      }
    }

    #endregion
  }
}
