/*
 * Reads MailChimp API responses as rows for the base JSON result set. The query constructor sets
 * up paging, writes it into the query parameters and fetches the first batch. Later calls to
 * Retrieve fetch the following pages until a short or empty page arrives. The second constructor
 * wraps records already in hand, so it never pages, and it resolves fields through their returning
 * name when one is set. GetToken maps each column to a value in the current record, following
 * parent objects for complex fields, and GetString converts enum fields.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace Devart.Data.MailChimp
{
  internal class MailChimpResultSet : JsonResultSetBase
  {
    private IMailChimpService nativeService;
    protected IMetadataObject mdObject;
    private bool returningMode = false;

    private MailChimpQuery query;
    private IParameters parameters;

    private int page;
    private int limit;
    private int offset;
    private bool withoutPaging;

    internal MailChimpResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields,
      MailChimpQuery query, IParameters parameters):base(fields, 0)
    {
      this.nativeService = nativeService;
      this.mdObject = mdObject;
      this.query = query;
      this.parameters = parameters;
      // Single-result queries and queries without limit support are fetched in one call with no
      // paging parameters.
      this.withoutPaging = query.SingleResult || !query.SupportLimit;
      if (!this.withoutPaging)
      {
        if (parameters.Contains(":customlimit"))
        {
          this.limit = (int)parameters[":customlimit"].Value;
          this.offset = 0;
          if (parameters.Contains(":customoffset"))
          {
            this.offset = (int)parameters[":customoffset"].Value;
          }
          // Example: an offset of 2500 adds 2 to page, and the page parameter receives 2500
          // itself, because a positive offset takes precedence over page times limit.
          this.page += this.offset / 1000;
          this.withoutPaging = true;
          parameters[query.ApiPageParam].Value = (this.offset > 0 ? this.offset : (this.page * this.limit));
          parameters[query.ApiLimitParam].Value = this.limit;
        }
        else
        {
          // Default paging fetches 1000 records per call from page 0, and an offset of -1 makes
          // Retrieve compute the position as page times limit.
          this.page = 0;
          this.limit = 1000;
          this.offset = -1;
        }
      }

      Retrieve();
    }

    /// <summary>
    /// Wraps records that are already loaded, so no request is made and hasMoreRecords stays false.
    /// </summary>
    internal MailChimpResultSet(
      IMailChimpService nativeService,
      IMetadataObject mdObject,
      FieldInfoCollection fields,
      JArray records)
      : base(fields, records.Count())
    {
      this.nativeService = nativeService;
      this.mdObject = mdObject;
      this.withoutPaging = true;
      this.records = records;
      this.count = records.Count;
      this.position = -1;
      this.page = 0;
      this.hasMoreRecords = false;
      this.returningMode = true;
    }
    
    protected override bool Retrieve()
    {
      if (!this.withoutPaging && this.parameters.Contains(query.ApiPageParam))
      {
        parameters[query.ApiPageParam].Value = (this.offset > 0 ? this.offset : (this.page * this.limit));
        parameters[query.ApiLimitParam].Value = this.limit;
      }
      
      try
      {
        JToken queryResponse = this.nativeService.Execute(this.query, this.parameters);
        this.records = ExtractRecords(queryResponse);
        this.hasMoreRecords = this.records != null && this.records.Count > 0;
        if (this.hasMoreRecords)
        {
          this.count = records.Count;
          this.position = -1;
          this.page++;
          // With a limit of 1000, a full page of 1000 records allows another call, while a page of
          // 400 ends paging.
          this.hasMoreRecords = !this.withoutPaging && !(this.count < this.limit);
          return true;
        }
        else
        {
          return false;
        }
      }
      catch (MailChimpException mailChimpEx)
      {
        // A not-found error on a single-result query is reported as an empty result instead of
        // being rethrown.
        if (mailChimpEx.Message == "The requested resource could not be found." && query.SingleResult)
        {
          this.count = 0;
          this.hasMoreRecords = false;
          return false;
        }
        else
        {
          throw;
        }
      }
    }

    /// <summary>
    /// Checks in order for a bare array, then an array under the query's result name, then a lone
    /// object that is wrapped as one record for single-result queries. A null result makes Retrieve
    /// report no records.
    /// </summary>
    protected virtual JArray ExtractRecords(JToken queryResponse)
    {
      if (queryResponse is JArray)
        return (JArray)queryResponse;

      if (queryResponse[query.RetrieveResultName] is JArray)
        return (JArray)queryResponse[query.RetrieveResultName];

      if (queryResponse is JObject && query.SingleResult)
        return new JArray() { queryResponse };

      return null;
    }

    protected override void Dispose(bool disposing)
    {
      this.nativeService = null;
      base.Dispose(disposing);
    }

    protected override JToken GetToken(int i)
    {
      FieldInfo Fi = this.FieldsInfo[i];
      MailChimpMetadataField metadataField = (MailChimpMetadataField)this.mdObject.GetField(Fi.Name);

      // Custom fields bound to specific lists yield null for records whose list_id is not among
      // those lists.
      if (metadataField.Custom && metadataField.CustomFieldLists.Count > 0 && !metadataField.CustomFieldLists.Contains((string)this.currentRecord["list_id"]))
        return null;

      string apiName = this.returningMode && !string.IsNullOrEmpty(metadataField.ReturningApiName) ? metadataField.ReturningApiName : metadataField.ApiName;
      JToken dataValue = this.currentRecord[metadataField.IsComplexType ? metadataField.ParentFieldName : apiName];
      if (dataValue is JArray && dataValue.Count() == 0)
      {
        if (dataValue.Count() == 0)
          return null;
      }

      if (metadataField.IsComplexType && dataValue != null && dataValue.Type != JTokenType.Null)
        dataValue = dataValue[apiName];

      if (dataValue != null && dataValue.Type == JTokenType.Property)
        dataValue = ((JProperty)dataValue).Value;

      // An integer zero in a field whose name ends in _id is reported as null.
      if (dataValue != null && apiName.EndsWith("_id") && dataValue.Type == JTokenType.Integer && Convert.ToInt64(dataValue) == 0)
        return null;

      return dataValue;
    }

    public override string GetString(int i)
    {
      IMetadataField field = mdObject.GetField(this.FieldsInfo[i].Name);
      if (field.NativeType == NativeTypes.Enum)
        return FindEnumValue(field, base.GetString(i));
      else
        return base.GetString(i);
    }
  }
}
