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

    protected override IDataReaderCore CreateSelectForStatement(Expressions.SqlUpdate node) {
      return new UpdateResultBuilder(GetConnection(), node);
    }

    protected override bool TreatEmptyStringAsNull {
      get { return Table.Custom; }
    }

    protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider table) {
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
        return base.GetPrimaryKeyColumns(table);
    }

    private sealed class UpdateResultBuilder : KeyFilterBase
    {
      private XmlPropertyFormatter _batchRequest;

      internal UpdateResultBuilder(ExactTargetConnection connection, Expressions.SqlUpdate update)
        : base(connection, update) {
      }

      protected override XmlPropertyFormatter CreateResult(Expressions.SqlUpdate node, IParameterCollection parameters) {
        _batchRequest = ExactTargetRequestBuilder.BuildDmlRequest(TargetTable, node, parameters, true);
        return ExactTargetRequestBuilder.BuildDmlRequest(TargetTable, node, parameters, false);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection parameters) {
        SoapResult res = GetConnection().ExecuteSingle((IRequestContext)TargetTable, Result, parameters);
        if (!res.Success) {
          if (res.Message.Contains("the UpdateCommand affected 0 of the expected 1 records"))
            return new ReaderRow(0);
          else
            throw new ExactTargetException(res.Message);
        }

        if (HasRowSource) {
          if (HasFilter) {
            Newtonsoft.Json.Linq.n values = new Newtonsoft.Json.Linq.n();

            Dictionary<ColumnMetadata, int> indexByField = new Dictionary<ColumnMetadata, int>();
            foreach (ColumnMetadata field in TargetTable.Fields.Where(f => f.Primary))
              indexByField.Add(field, indexByField.Count);

            foreach (ColumnInfo column in ResultMapping)
              values.Add(column.Name, Newtonsoft.Json.Linq.JToken.FromObject(res.Results[indexByField[TargetTable.GetTable(column.Name)]]));

            return new JsonTokenArrayCursor(new Newtonsoft.Json.Linq.n[] { values }, ResultMapping, 1);
          } else {
            return BuildReader(new string[] { res.Results.First() });
          }
        } else {
          return new ReaderRow(1);
        }
      }

      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection reader) {
        List<SoapResult> res = GetConnection().ExecuteBatched((IRequestContext)TargetTable, _batchRequest, reader);

        List<SoapResult> results = res;
        int successCount = results.Count(cur => cur.Success);
        if (res.Count == 1 && successCount == 0)
          throw new ExactTargetException(res.First().Message);

        if (HasRowSource) {
          if (HasFilter) {
            Dictionary<ColumnMetadata, int> indexByField = new Dictionary<ColumnMetadata, int>();
            foreach (ColumnMetadata field in TargetTable.Fields.Where(f => f.Primary))
              indexByField.Add(field, indexByField.Count);

            Newtonsoft.Json.Linq.n[] values = new Newtonsoft.Json.Linq.n[successCount];
            int index = 0;
            foreach (SoapResult result in res.Where(cur => cur.Success)) {
              Newtonsoft.Json.Linq.n value = new Newtonsoft.Json.Linq.n();
              foreach (ColumnInfo column in ResultMapping)
                value.Add(column.Name, Newtonsoft.Json.Linq.JToken.FromObject(result.Results[indexByField[TargetTable.GetTable(column.Name)]]));

              values[index] = value;
              ++index;
            }

            return new JsonTokenArrayCursor(values, ResultMapping, successCount);
          } else {
            return BuildReader(results.Where(cur => cur.Success).Select(cur => cur.Results.First()).ToArray());
          }
        } else {
          return new ReaderRow(successCount);
        }
      }
    }
  }
}
