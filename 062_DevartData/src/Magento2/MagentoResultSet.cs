/*
 * Reads Magento REST responses as rows of a JSON-backed result set, paging through list endpoints
 * and mapping each requested field to a token in the current record. The query constructor sets
 * the paging state and fetches the first page at once. Each later Retrieve call sends the next
 * page number and limit and replaces the row buffer. When a selected field is marked as extended
 * info, each list row is swapped for a separate GET of that entity by its access key. Array fields
 * that name another metadata object are flattened through a nested result set built over the
 * in-memory array.
 */
using System;
using System.Data;
using System.Linq;

using Devart.Data.Magento;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
  internal class MagentoResultSet : JsonResultSetBase
  {
    protected IMagentoService nativeService;
    protected MagentoMetadataObject mdObject;
    protected MagentoQuery query;
    protected IParameters parameters;
    /// <summary>
    /// One-based, and incremented after every non-empty response, so it always names the next page
    /// to request.
    /// </summary>
    private int page = 1;
    private int limit;
    private bool withoutPaging = false;
    private bool hasExtendedInfoFields = false;

    internal MagentoResultSet(IMagentoService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, MagentoQuery query, IParameters parameters)
      : base(fields)
    {
      this.nativeService = nativeService;
      this.mdObject = (MagentoMetadataObject)mdObject;

      this.query = query;
      this.parameters = parameters;

      // Paging is off for single-entity queries and for endpoints that do not page; a
      // ":customlimit" parameter also turns it off below, after fixing one page.
      withoutPaging = query.SingleResult || !query.SupportPaging;
      hasExtendedInfoFields = FieldsInfo.Any(field => ((MagentoMetadataField)mdObject.GetField(field.Name)).ExtendedInfoField);

      if (!withoutPaging)
      {
        if (!parameters.Contains(":customlimit"))
        {
          // Default page size: with 1200 matching rows the pages fetched are 1, 2 and 3, holding
          // 500, 500 and 200 rows.
          limit = 500;
        }
        else
        {
          limit = (int)parameters[":customlimit"].Value;
          withoutPaging = true;

          // The custom limit is written into the page and limit parameters only here, because
          // Retrieve rewrites them only while paging is on.
          parameters[query.ApiPageParam].Value = page;
          parameters[query.ApiLimitParam].Value = limit;
        }
      }

      Retrieve();
    }

    /// <summary>
    /// Wraps an already-loaded array without calling a service; GetArraValue passes a null service.
    /// hasMoreRecords is cleared so the whole array is the only page.
    /// </summary>
    internal MagentoResultSet(IMagentoService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, JArray records)
      : base(fields, records.Count())
    {
      this.nativeService = nativeService;
      this.mdObject = (MagentoMetadataObject)mdObject;

      withoutPaging = true;
      this.records = records;
      count = records.Count;
      position = -1;
      page = 1;

      hasMoreRecords = false;
    }

    protected override bool Retrieve()
    {
      if (!withoutPaging)
      {
        // Page parameters are set only when the query declares a page parameter.
        if (parameters.Contains(query.ApiPageParam))
        {
          parameters[query.ApiPageParam].Value = page;
          parameters[query.ApiLimitParam].Value = limit;
        }
      }
      try
      {
        JToken response = nativeService.Execute(query, parameters);
        records = ExtractRecords(response);
        hasMoreRecords = records != null && records.Count > 0;

        if (hasMoreRecords)
        {
          count = records.Count;
          position = -1;

          // Another page is expected only while total_count exceeds the rows covered so far: with
          // total_count 1200 and limit 500, page 2 gives 1200 > 1000, so page 3 follows; page 3
          // gives 1200 > 1500, which is false.
          hasMoreRecords = !withoutPaging && ((long)response["total_count"] > page * limit);
          page++;
          return true;
        }
        else
        {
          return false;
        }
      }
      catch (MagentoException exception)
      {
        // For a single-entity lookup, a "No such entity…" or "…doesn't exist" error becomes an
        // empty result; every other error propagates.
        if(query.SingleResult && (exception.Message.StartsWith("No such entity") || exception.Message.EndsWith(" doesn't exist")))
        {
          count = 0;
          hasMoreRecords = false;
          return false;
        }

        throw;
      }
    }

    protected override JObject PrepareCurrentRecord(JObject currentRecord)
    {
      // Without extended-info fields, list queries and single results are read directly from the
      // row already fetched.
      if (query == null || query.SingleResult || !hasExtendedInfoFields)
        return base.PrepareCurrentRecord(currentRecord);

      try
      {
        // First throws if no field is marked AccessKeyField; the key value builds the URL
        // mdObject.Url + "/" + key, and the object returned by that GET is read in place of the
        // list row.
        MagentoMetadataField key = (MagentoMetadataField)mdObject.Fields.First(f => ((MagentoMetadataField)f).AccessKeyField);
        JToken keyValue = currentRecord[key.ApiName];

        MagentoQuery innerQuery = new MagentoQuery("GET");
        innerQuery.Uri.Append(mdObject.Url + "/" + keyValue.ToString());
        return (JObject)nativeService.Execute(innerQuery, new Parameters());
      }
      catch
      {
        // По идее, сюда дойти не должно
        throw;
      }
    }

    protected virtual JArray ExtractRecords(JToken queryResponse)
    {
      // Order matters: a bare array is the row set; an "items" array is used for list queries; a
      // lone object becomes a one-row array for single-result queries; an "items" array is then
      // accepted even for single results; anything else yields null, which Retrieve treats as no
      // rows.
      if (queryResponse == null)
        return null;
      else if (queryResponse is JArray)
        return (JArray)queryResponse;
      else if (queryResponse["items"] is JArray && !query.SingleResult)
        return (JArray)queryResponse["items"];
      else if (queryResponse is JObject && query.SingleResult)
        return new JArray() {queryResponse};
      else if (queryResponse["items"] is JArray)
        return (JArray)queryResponse["items"];
      else
      {
        return null;
      }
    }

    protected override void Dispose(bool disposing)
    {
      nativeService = null;
      base.Dispose(disposing);
    }

    protected override JToken GetToken(int i)
    {
      FieldInfo fieldInfo = FieldsInfo[i];
      MagentoMetadataField field = (MagentoMetadataField)mdObject.GetField(fieldInfo.Name);

      JObject token = currentRecord;

      JToken value;
      // Custom attributes arrive as an array of attribute_code/value pairs, so the field is found
      // by matching its ApiName against attribute_code; a missing array gives null.
      if (field.IsComplexType && field.APIPath[0] == "custom_attributes")
      {
        value = null;
        if (!(token["custom_attributes"] is JArray))
          return null;

        foreach (JObject customAttribute in token["custom_attributes"])
        {
          if ((string)customAttribute["attribute_code"] == field.ApiName)
          {
            value = customAttribute["value"];
            break;
          }
        }
      }
      else
      {
        if (field.IsComplexType)
        {
          // Other complex fields walk APIPath through nested objects; any missing or non-object
          // step gives null.
          foreach (string path in field.APIPath)
          {
            token = token[path] as JObject;
            if (token == null)
              return null;
          }
        }

        value = token[field.ApiName];
      }

      if (value != null && value.Type == JTokenType.Property)
        value = ((JProperty)value).Value;

      // Null, missing, empty-string and empty-array values fall back to the field's DefaultValue
      // when one is set; otherwise the empty value itself is returned.
      if (value == null || value.Type == JTokenType.Null || value.Type == JTokenType.None || value.Type == JTokenType.Undefined
        || value.Type == JTokenType.String && string.IsNullOrEmpty(((string)value))
        || value.Type == JTokenType.Array && ((JArray)value).Count == 0)
      {
        if (!string.IsNullOrEmpty(field.DefaultValue))
          return new JValue(field.DefaultValue);
      }
      else if (field.NativeType == BdStructs.NAType.VArray)
      {
        // Array-typed values are turned into a JSON string by GetArraValue.
        return (JToken)GetArraValue(field, (JArray)value);
      }

      // For Customers, a default billing or shipping address id of "0" is reported as null.
      if (mdObject.Name == "Customers" && (field.Name == "DefaultBillingAddress" || field.Name == "DefaultShippingAddress")
          && (value != null && value.Type == JTokenType.String && ((string)value) == "0"))
        return null;

      return value;
    }

    public override string GetString(int i)
    {
      // For enums (like state)
      IMetadataField mdField = mdObject.GetField(FieldsInfo[i].Name);
      if (mdField.NativeType == BdStructs.NAType.VString || mdField.NativeType == BdStructs.NAType.FixString)
      {
        return FindEnumValue(mdField, base.GetString(i));
      }

      return base.GetString(i);
    }

    public override DateTime GetDateTime(int i)
    {
      DateTime value = base.GetDateTime(i);
      // Date-typed columns drop the time of day, so an 18:30 timestamp becomes midnight of the
      // same day.
      if (FieldsInfo[i].DbType == DbType.Date)
      {
        return value.Date;
      }
      else
      {
        return value;
      }
    }

    private string GetArraValue(MagentoMetadataField mdField, JArray jArray)
    {
      int i = (int)TypeCodes.ArrayOfVarcharCommaSeparated;
      // An empty or numeric ArrayObject names no metadata object, so the array is returned
      // unchanged as compact JSON.
      if (string.IsNullOrEmpty(mdField.ArrayObject) || int.TryParse(mdField.ArrayObject, out i))
        return jArray.ToString(Formatting.None);

      IMetadataObject objMeta = mdField.Parent.Metadata.GetObject(mdField.ArrayObject);
      JArray arr = new JArray();
      // Each element is read as a row of the named object; only non-null fields are kept, and rows
      // with no non-null field are dropped from the resulting compact JSON array.
      MagentoResultSet nestedResultSet = new MagentoResultSet(null, objMeta, SqlShimUtils.CreateFieldInfoCollection(objMeta.Fields), jArray);
      while (nestedResultSet.Read())
      {
        JObject item = new JObject();
        bool added = false;
        for (int i1 = 0; i1 < nestedResultSet.FieldCount; i1++)
        {
          if (!nestedResultSet.IsDBNull(i1))
          {
            item.Add(nestedResultSet.GetName(i1), new JValue(nestedResultSet.GetValue(i1)));
            added = true;
          }
        }
        if (added)
          arr.Add(item);
      }

      return arr.ToString(Formatting.None);
    }
  }
}
