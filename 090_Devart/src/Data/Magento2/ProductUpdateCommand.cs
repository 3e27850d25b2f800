/*
 * Carries out SQL UPDATE statements against a Magento 2 store by sending REST PUT requests.
 * ProductUpdateCommand hands each statement to a ProductUpdateExecutor. The executor translates
 * the statement with QueryFactory.TranslateDml into a request expression and sends it, once in
 * ReadResult or repeatedly in ExecuteReaderCore. It turns the JSON replies into a
 * MagentoPagedReader when the statement has a row source, and otherwise into a ReaderRow holding a
 * count. Composite expressions send their head request first and pass values from its reply into
 * parameters before the other requests run, while replies meaning the target was not found count
 * as zero rows instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Debug=System.Diagnostics.Debug;
using System.Linq;
using Devart.Common;
using Devart.Data.Magento;
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
  internal sealed class ProductUpdateCommand : UpdateCommand2<StoreContext, ExpressionBase>
  {
    internal ProductUpdateCommand(StoreContext provider, SqlUpdate update) : base(provider, update) {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlUpdate statement) {
      return new ProductUpdateExecutor(this, statement);
    }

    protected override bool SupportsReturning {
      get { return false; }
    }

    /// <summary>
    /// Key columns are the fields that pass IsUpdatable, followed by the keys of the table's
    /// resolved link chain; for the latter the table is cast to EntityLink.
    /// </summary>
    protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider table) {
      IEnumerable<ApiField> x = table.Fields.OfType<ApiField>();
      var res = new List<ApiField>(x.Where(IsUpdatable));
      res.AddRange((table as EntityLink).ResolveLinkChain().Keys.ToArray());
      return res.ToArray();
    }

    private static bool IsUpdatable(ApiField field) {
      return (field.bps() || field.bp0() || field.RequiredForUpdate);
    }

    private sealed class ProductUpdateExecutor : UpdateCommand2<StoreContext, ExpressionBase>.KeyFilterBase
    {
      internal ProductUpdateExecutor(ProductUpdateCommand command, SqlUpdate statement) : base(command.GetConnection(), statement) {
      }

      protected override ExpressionBase CreateResult(SqlUpdate statement, IParameterCollection context) {
        return QueryFactory.TranslateDml(TargetTable, statement, context);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection context) {
        try {
          JToken jToken = ExecuteRequest(Result, context);
          // For these tables the reply is wrapped in an object under "class_id" (TaxClasses) or
          // "id", so the reader can map it to a named column.
          if (TargetTable.Name == "ProductDownloadableLinks" || TargetTable.Name == "ProductDownloadableLinkSamples" || TargetTable.Name == "TaxClasses") {
            var json = new JObject();
            json.Add(TargetTable.Name == "TaxClasses" ? "class_id" : "id", jToken);
            jToken = json;
          }
          // A single reply is put into a one-element array so MagentoPagedReader always receives
          // an array.
          if (HasRowSource) {
            JArray file;
            if (!(jToken is JArray)) {
              file = new JArray();
              file.Add(jToken);
            } else
              file = (JArray) jToken;

            return new MagentoPagedReader(GetConnection(), TargetTable, ResultMapping, file);
          }
          // Without a row source, one successful request reports one row.
          return new ReaderRow(1);
        }
        catch (MagentoException ex) {
          // Not-found errors report zero rows: messages ending in one of the three texts, or, for
          // a table with exactly one primary key, messages starting with "No such entity with "
          // plus that key's ApiName (for ApiName sku, "No such entity with sku"). Every other
          // error is rethrown.
          if (!ex.Message.EndsWith(" doesn't exist") 
            && !ex.Message.EndsWith("Category does not contain specified product") 
            && !ex.Message.EndsWith("There is no downloadable sample with provided ID.")) {
            if (TargetTable.Fields.Count(x => x.Primary) != 1
              || !ex.Message.StartsWith("No such entity with " + ((ApiField) TargetTable.Fields.First(x => x.Primary)).ApiName))
              throw;
          }
          return new ReaderRow(0);
        }
      }

      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection reader) {
        var array = new JArray();
        // Sends a request while reader.IsReadOnly() holds and gathers every reply into one array;
        // unlike ReadResult it also wraps replies for ProductMedias and
        // ConfigurableProductOptions, and a swallowed not-found error adds nothing.
        while (reader.IsReadOnly()) {
          try {
            JToken jToken = ExecuteRequest(Result, reader);
            if (TargetTable.Name == "ProductDownloadableLinks" || TargetTable.Name == "ProductDownloadableLinkSamples" || TargetTable.Name == "TaxClasses" 
              || TargetTable.Name == "ProductMedias" || TargetTable.Name == "ConfigurableProductOptions") {
              var json = new JObject();
              json.Add(TargetTable.Name == "TaxClasses" ? "class_id" : "id", jToken);
              jToken = json;
            }
            // An array reply adds each element, so a reply of three items counts as three rows in
            // the final count.
            if (jToken is JArray) {
              foreach (var j in (JArray)jToken)
                array.Add(j);
            }
            else
              array.Add(jToken);
          }
          catch (MagentoException ex) {
            if (!ex.Message.EndsWith(" doesn't exist") 
              && !ex.Message.EndsWith("Category does not contain specified product")
              && !ex.Message.EndsWith("There is no downloadable sample with provided ID.")) {
              if (TargetTable.Fields.Count(x => x.Primary) != 1
                || !ex.Message.StartsWith("No such entity with " + ((ApiField) TargetTable.Fields.First(x => x.Primary)).ApiName))
                throw;
            }
          }
        }

        if (HasRowSource)
          return new MagentoPagedReader(GetConnection(), TargetTable, ResultMapping, array);
        return new ReaderRow(array.Count);
      }

      private JToken ExecuteRequest(ExpressionBase entity, IParameterCollection context) {
        if (entity is CompositeExpression) {
          var composite = (CompositeExpression)entity;
          var jToken = ExecuteRequest(composite.Head, context);
          if (composite.ColumnNames != null) {
            foreach (var text in composite.ColumnNames) {
              ApiField field = (ApiField) ((EntityDefinition)TargetTable).GetTable(text);
              context.fn("@p_" + field.bpm()).br4(jToken[field.ApiName]);
            }
          }
          foreach (var expr in composite.Operands)
            ExecuteRequest(expr, context);
          return jToken;
        }
        return GetConnection().ExecutePut((MagentoRequestBuilder) entity, context);
      }
    }
  }

}
