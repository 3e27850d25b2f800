/*
 * Reads rows from MailChimp responses as a JSON result set, fetching page after page through the
 * service. The constructor works out page, limit and offset, either from the :customlimit and
 * :customoffset parameters or from defaults of 100 rows from page 0, then runs the first fetch.
 * Each Retrieve writes the paging values into the query parameters, executes the query, extracts
 * the row array and decides whether another page follows. GetToken and GetString map each column
 * to a value in the current JSON record using field metadata.
 */
using System;
using System.Data;
using System.Linq;

using Devart.Data;
using Devart.Data.MailChimp;

using Newtonsoft.Json.Linq;
using System.Data.SqlTypes;

namespace Devart.Data.MailChimpV2
{
  internal class MailChimpResultSet : JsonResultSetBase
  {
    private IMailChimpService nativeService;
    private IMetadataObject mdObject;
    private MailChimpQuery query;
    private IParameters parameters;

    private int page;
    private int limit;
    private int offset;
    private bool withoutPaging;

    internal MailChimpResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, MailChimpQuery query, IParameters parameters)
      : base(fields, 0)
    {
      this.nativeService = nativeService;
      this.mdObject = mdObject;
      this.query = query;
      this.parameters = parameters;

      withoutPaging = !query.SupportLimit;
      if (!withoutPaging)
      {
        if (parameters.Contains(":customlimit"))
        {
          limit = (int)parameters[":customlimit"].Value;

          offset = 0;
          if (parameters.Contains(":customoffset"))
            offset = (int)parameters[":customoffset"].Value;
          // Page starts at 0. For example, a custom offset of 250 with a limit of 100 gives page 2.
          // Under API v2 the offset then becomes 50.
          page += (limit > 0) ? offset / limit : 0;
          if (!query.IsAPIv3 && limit > 0)
            offset = offset % limit;
          // A custom limit fetches only its computed page, with no further pages after it.
          withoutPaging = true;
        }
        else
        {
          page = 0;
          limit = 100;
          // An offset of -1 marks default paging, so Retrieve sends page * limit under v3 and
          // skips the v2 stop check.
          offset = -1;
        }
      }

      Retrieve();
    }

    protected override bool Retrieve()
    {
      if (query.SupportLimit)
      {
        if (parameters.Contains(query.ApiPageParam))
        {
          // Under API v3 the page parameter carries a record offset: the custom offset when
          // positive, else page * limit, e.g. page 2 with limit 100 gives 200. Under v2 it carries
          // the page number.
          if (query.IsAPIv3)
            parameters[query.ApiPageParam].Value = (offset > 0) ? offset : (page * limit);
          else
            parameters[query.ApiPageParam].Value = page;
          parameters[query.ApiLimitParam].Value = limit;
        }
      }

      try
      {
        JToken result = nativeService.Execute(query, parameters);

        records = ExtractRecords(result);
        hasMoreRecords = records != null && records.Count > 0;
        if (hasMoreRecords)
        {
          count = records.Count;
          position = -1;
          // The page is advanced after each non-empty fetch, so the next Retrieve asks for the
          // following page.
          page++;

          // A short page ends paging, e.g. 37 rows with a limit of 100.
          hasMoreRecords = !withoutPaging && (count >= limit);
          if (hasMoreRecords)
          {
            // Under API v2 with a positive offset, paging stops once page * limit reaches the
            // offset.
            if (!query.IsAPIv3 && offset > 0 && (page * limit >= offset))
              hasMoreRecords = false;
          }

          return true;
        }
        else
          return false;
      }
      catch (MailChimpException e)
      {
        // An unknown list or conversation id is treated as an empty result; any other MailChimp
        // error is rethrown.
        if (e.Message.StartsWith("Invalid MailChimp List ID") || e.Message.StartsWith("Conversation not found for that ID"))
        {
          count = 0;
          hasMoreRecords = false;
          return false;
        }
        else
          throw;
      }
    }

    /// <summary>
    /// Accepts a bare array, an object whose RetrieveResultName property is an array, or a single
    /// object taken as one row. Anything else gives null, which Retrieve treats as no rows.
    /// </summary>
    protected virtual JArray ExtractRecords(JToken queryResponse)
    {
      JArray records;
      if (queryResponse is JArray)
        records = (JArray)queryResponse;
      else if (queryResponse[query.RetrieveResultName] is JArray)
        records = (JArray)queryResponse[query.RetrieveResultName];
      else if (queryResponse is JObject)
        records = new JArray() { queryResponse };
      else
        records = null;

      return records;
    }

    protected override void Dispose(bool disposing)
    {
      nativeService = null;
      base.Dispose(disposing);
    }

    protected override Newtonsoft.Json.Linq.JToken GetToken(int i)
    {
      FieldInfo fieldInfo = FieldsInfo[i];
      MailChimpMetadataField fieldMetadata = (MailChimpMetadataField)mdObject.GetField(fieldInfo.Name);

      // A custom field tied to specific lists reads as null for records whose list_id is not among
      // them.
      if (fieldMetadata.Custom && fieldMetadata.CustomFieldLists.Count > 0)
      {
        if (!fieldMetadata.CustomFieldLists.Contains((string)currentRecord["list_id"]))
          return null;
      }

      // A nested field is read in two steps, first its parent property and then its ApiName inside
      // it. A plain field is read by its ApiName directly.
      JToken result = currentRecord[fieldMetadata.IsComplexType ? fieldMetadata.ParentFieldName : fieldMetadata.ApiName];
      if (result is JArray && result.Count() == 0)
      {
        if (result.Count() == 0)
          return null;
      }
      if (fieldMetadata.IsComplexType && result != null && result.Type != JTokenType.Null)
      {
        result = result[fieldMetadata.ApiName];
      }
      // If the lookup yields a JProperty, its value is used.
      if (result != null && result.Type == JTokenType.Property)
      {
        result = ((JProperty)result).Value;
      }
      // Integer values of 0 in fields ending in _id read as null, e.g. list_id 0.
      if (result != null && fieldMetadata.ApiName.EndsWith("_id") && result.Type == JTokenType.Integer && Convert.ToInt64(result) == 0)
      {
        return null;
      }

      return result;
    }

    public override string GetString(int i)
    {
      IMetadataField mdField = mdObject.GetField(FieldsInfo[i].Name);

      // For enum fields, the raw string is mapped through FindEnumValue.
      if (mdField.NativeType == (int)EnumType.Enum)
      {
        return FindEnumValue(mdField, base.GetString(i));
      }
      else
      {
        return base.GetString(i);
      }
    }

  }
}
