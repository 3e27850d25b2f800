/*
 * Builds DELETE execution for the Magento 2 store. The builder hands the SQL delete node to a
 * nested executor, which translates it into a REST request for the target table and sends it over
 * the connection. The key columns that identify a row combine the table's own primary and
 * detail-primary fields with the keys of its link chain. Service errors meaning the entity is
 * already gone are reported as zero affected rows instead of being rethrown.
 */
using System;
using System.Linq;
using Devart.Data.Expressions;
using Devart.Data.Magento;

namespace Devart.Data.Magento2
{
  internal sealed class DeleteCommandBuilder : DeleteBuilderBase<StoreContext, ExpressionBase>
  {
    internal DeleteCommandBuilder(StoreContext command, SqlDelete deleteNode)
      : base(command, deleteNode)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlDelete node)
    {
      return new DeleteExecutor(this, node);
    }

    protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider table)
    {
      var idParams = table.Fields.OfType<ApiField>().Where(p => p.IsPrimaryKey || p.IsDetailPrimaryKey).ToList();

      if (table.Name != "ProductDownloadableLinks" && table.Name != "ProductDownloadableLinkSamples")
      {
        // Link-chain keys are appended without duplicates. The two downloadable-link tables skip
        // this step and use only their own key fields.
        foreach (var param in ((EntityLink)table).ResolveLinkChain().Keys.ToArray())
          if (!idParams.Contains(param))
            idParams.Add(param);
      }

      return idParams.ToArray();
    }

    private sealed class DeleteExecutor : DeleteBuilderBase<StoreContext, ExpressionBase>.TableResolver
    {
      internal DeleteExecutor(DeleteCommandBuilder owner, SqlDelete node)
        : base(owner.GetConnection(), node)
      {
      }

      protected override ExpressionBase CreateResult(SqlDelete node, IParameterCollection context)
      {
        return QueryFactory.TranslateDml(TargetTable, node, context);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection context)
      {
        try
        {
          GetConnection().ExecuteRequest((MagentoRequestBuilder)Result, context);
        }
        catch (MagentoException ex)
        {
          bool alreadyMissing = ex.Message.StartsWith("No such entity")
            || ex.Message.EndsWith(" doesn't exist")
            || ex.Message.EndsWith("Category does not contain specified product")
            || ex.Message.EndsWith("There is no downloadable sample with provided ID.")
            || (TargetTable.Name == "SalesOrderShipmentTracks" && ex.Message.StartsWith("Server internal error. See details in report api"));

          if (!alreadyMissing)
            throw;

          // A row holding 0 reports that nothing was deleted. A successful request yields 1.
          return new ReaderRow(0);
        }

        return new ReaderRow(1);
      }
    }
  }
}
