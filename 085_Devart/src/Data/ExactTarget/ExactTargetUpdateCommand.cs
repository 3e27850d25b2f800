using System;
using System.Collections.Generic;
using System.Linq;

#if EXTERNAL

namespace Devart.Data.ExactTarget
#else

namespace Devart.Data.ExactTarget
#endif
{
  internal sealed class ExactTargetUpdateCommand : UpdateCommand2<ExactTargetConnection, XmlPropertyFormatter>
  {
    internal ExactTargetUpdateCommand(ExactTargetConnection connection, Expressions.SqlUpdate node)
      : base(connection, node) {
    }

    protected override IDataReaderCore CreateUpdateCommand(Expressions.SqlUpdate node) {
      return new UpdateResultBuilder(Connection, node);
    }

    protected override bool IsCustom {
      get { return Table.Custom; }
    }

    protected override ColumnMetadata[] SelectFilteredColumns(ISchemaProvider table) {
      if (String.Equals(table.Name, "SendClassification", StringComparison.InvariantCultureIgnoreCase))
        return table.Fields.Where(
          delegate(ColumnMetadata cur) {
            return
              cur.Primary ||
              cur.Name == "SenderProfile_ObjectID" ||
              cur.Name == "DeliveryProfile_ObjectID";
          }).ToArray();
      else if (String.Equals(table.Name, "QueryDefinition", StringComparison.InvariantCultureIgnoreCase))
        return table.Fields.Where(
          delegate(ColumnMetadata cur) {
            return cur.Primary || cur.Name == "DataExtensionTarget_CustomerKey";
          }).ToArray();
      else if (String.Equals(table.Name, "AccountUser", StringComparison.InvariantCultureIgnoreCase))
        return table.Fields.Where(
          delegate(ColumnMetadata cur) {
            return cur.Primary || cur.Name == "Client_ID";
          }).ToArray();
      else
        return base.SelectFilteredColumns(table);
    }

    private sealed class UpdateResultBuilder : UpdateRequestBase
    {
      private XmlPropertyFormatter _batchRequest;

      internal UpdateResultBuilder(ExactTargetConnection connection, Expressions.SqlUpdate update)
        : base(connection, update) {
      }

      protected override XmlPropertyFormatter CreateResult(Expressions.SqlUpdate node, IParameterCollection parameters) {
        _batchRequest = ExactTargetRequestBuilder.BuildDmlRequest(Input, node, parameters, true);
        return ExactTargetRequestBuilder.BuildDmlRequest(Input, node, parameters, false);
      }

      protected override IDataRecordReader CreateCommand(IParameterCollection parameters) {
        SoapResult res = Connection.ExecuteSingle((IRequestContext)Input, Result, parameters);
        if (!res.Success) {
          if (res.Message.Contains("the UpdateCommand affected 0 of the expected 1 records"))
            return new ExecutionResult(0);
          else
            throw new ExactTargetException(res.Message);
        }

        if (HasWhere) {
          if (IsBatch) {
            Newtonsoft.Json.Linq.JObject values = new Newtonsoft.Json.Linq.JObject();

            Dictionary<ColumnMetadata, int> indexByField = new Dictionary<ColumnMetadata, int>();
            foreach (ColumnMetadata field in Input.Fields.Where(f => f.Primary))
              indexByField.Add(field, indexByField.Count);

            foreach (ColumnInfo column in Parameters)
              values.Add(column.Name, Newtonsoft.Json.Linq.JToken.FromObject(res.Results[indexByField[Input.GetColumn(column.Name)]]));

            return new WithCacheReaderResult(new Newtonsoft.Json.Linq.JObject[] { values }, Parameters, 1);
          } else {
            return CreateResult(new string[] { res.Results.First() });
          }
        } else {
          return new ExecutionResult(1);
        }
      }

      protected override IDataRecordReader CreateWrapper(IReadOnlyParameterCollection reader) {
        List<SoapResult> res = Connection.ExecuteBatched((IRequestContext)Input, _batchRequest, reader);

        List<SoapResult> results = res;
        int successCount = results.Count(cur => cur.Success);
        if (res.Count == 1 && successCount == 0)
          throw new ExactTargetException(res.First().Message);

        if (HasWhere) {
          if (IsBatch) {
            Dictionary<ColumnMetadata, int> indexByField = new Dictionary<ColumnMetadata, int>();
            foreach (ColumnMetadata field in Input.Fields.Where(f => f.Primary))
              indexByField.Add(field, indexByField.Count);

            Newtonsoft.Json.Linq.JObject[] values = new Newtonsoft.Json.Linq.JObject[successCount];
            int index = 0;
            foreach (SoapResult result in res.Where(cur => cur.Success)) {
              Newtonsoft.Json.Linq.JObject value = new Newtonsoft.Json.Linq.JObject();
              foreach (ColumnInfo column in Parameters)
                value.Add(column.Name, Newtonsoft.Json.Linq.JToken.FromObject(result.Results[indexByField[Input.GetColumn(column.Name)]]));

              values[index] = value;
              ++index;
            }

            return new WithCacheReaderResult(values, Parameters, successCount);
          } else {
            return CreateResult(results.Where(cur => cur.Success).Select(cur => cur.Results.First()).ToArray());
          }
        } else {
          return new ExecutionResult(successCount);
        }
      }
    }
  }
}
