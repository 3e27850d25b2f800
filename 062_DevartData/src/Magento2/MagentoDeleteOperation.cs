/*
 * Carries out SQL DELETE statements as Magento REST delete requests. GetKeyFields chooses the
 * fields a delete must be keyed on. The nested RemoteOperation builds the request through
 * MagentoQueryGenerator.PerformDml and sends it with Service.Delete. It reports one affected row
 * on success and zero when the error message says the entity is already gone.
 */
using System;
using System.Collections.Generic;
using Devart.Data.Expressions;
using Devart.Data.Linq.SqlGeneration;
using Devart.Data.Magento;
using System.Linq;

namespace Devart.Data.Magento2
{
  sealed class MagentoDeleteOperation : DeleteOperation<IMagentoService, QueryBase>
  {
    internal MagentoDeleteOperation(IMagentoService service, SqlDelete statement)
      : base(service, statement)
    { }

    protected override IOperation CreateRemoteOperation(SqlDelete statement)
    {
      return new RemoteOperation(this, statement);
    }

    protected override IMetadataField[] GetKeyFields(IMetadataObject mdObject)
    {
      var keys = new List<MagentoMetadataField>(mdObject.Fields.OfType<MagentoMetadataField>().Where(x => x.Primary || x.RequiredDMLKey));

      // Objects other than the two downloadable-link ones also need every parent key. Contains
      // keeps a field that is already primary or required from being listed twice.
      if (mdObject.Name != "ProductDownloadableLinks" && mdObject.Name != "ProductDownloadableLinkSamples")
      {
        foreach (var key in ((MagentoMetadataObject)mdObject).GetAllParents().Keys.ToArray())
          if (!keys.Contains(key))
            keys.Add(key);
      }

      return keys.ToArray();
    }

    sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(MagentoDeleteOperation operation, SqlDelete statement)
        : base(operation.Service, statement) { }

      protected override QueryBase Prepare(SqlDelete statement, IParameters parameters)
      {
        return MagentoQueryGenerator.PerformDml(MdObject, statement, parameters);
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        IResultSet result;
        try
        {
          Service.Delete((MagentoQuery)Query, parameters);
        }
        catch (MagentoException ex)
        {
          // These messages count as nothing to delete, so the statement returns a count of 0
          // instead of failing. Any other Magento error is rethrown unchanged.
          if (ex.Message.StartsWith("No such entity") || ex.Message.EndsWith(" doesn't exist")
            || ex.Message.EndsWith("Category does not contain specified product") || ex.Message.EndsWith("There is no downloadable sample with provided ID.")
            || (MdObject.Name == "SalesOrderShipmentTracks" && ex.Message.StartsWith("Server internal error. See details in report api")))
            return new StatisticsResultSet(0);
          else
            throw;
        }
        result = new StatisticsResultSet(1);
        return result;
      }
    }
  }
}
