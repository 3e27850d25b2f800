/*
 * Reads Magento REST results page by page. The main constructor prepares page and limit parameters
 * on the request, and LoadNextPage calls ExecuteGet, extracts the item array and decides from
 * total_count whether another page follows. A second constructor wraps an item array already in
 * memory with paging off. FormatArrayValue uses that second constructor to turn nested arrays of
 * objects into compact JSON through the schema of the array's element type. Missing-entity errors
 * on complete-set requests are treated as an empty result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Devart.Common;
using Devart.Data.Expressions;
using Devart.Data.Magento;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
  internal partial class MagentoPagedReader : JsonDataReader
  {
    protected StoreContext apiClient;
    protected EntityLink tableMetadata;
    protected MagentoRequestBuilder request;
    protected Devart.Data.IParameterCollection queryParams;
    private int pageNumber;
    private int pageSize;
    private bool pagingDisabled;
    private bool hasExtendedInfo;
    
    internal MagentoPagedReader(StoreContext client, ISchemaProvider table, ColumnInfoCollection fields, MagentoRequestBuilder requestBuilder, Devart.Data.IParameterCollection parameters)
      : base(fields, 0)
    {
      this.apiClient = client;
      this.tableMetadata = (EntityLink) table;
      this.request = requestBuilder;
      this.queryParams = parameters;
      // Paging is off for complete-set requests and for requests not marked as paged, and
      // LoadNextPage then writes no page parameters.
      this.pagingDisabled = requestBuilder.IsCompleteSet() || !requestBuilder.IsPaged();
      this.pageNumber = 1;
      this.hasExtendedInfo = this.Schema.Any<ColumnInfo>((Func<ColumnInfo, bool>)(field => ((ApiField) table.GetTable(field.Name)).ExtendedInfoField));
      if (!this.pagingDisabled)
      {
        // In the ':customlimit' branch the page size comes from that parameter and paging is
        // switched off, so page 1 with that limit is fetched once; otherwise pages of 500 rows are
        // requested.
        if (parameters.fp(":customlimit"))
        {
          this.pageSize = (int)parameters.fn(":customlimit").br3();
          this.pagingDisabled = true;
          parameters.fn(requestBuilder.GetPageParameter()).br4(this.pageNumber);
          parameters.fn(requestBuilder.GetLimitParameter()).br4(this.pageSize);
        }
        else
          this.pageSize = 500;
      }
      // The first page is fetched during construction, so request errors surface from the
      // constructor.
      this.LoadNextPage();
    }

    /// <summary>
    /// Builds a reader over an in-memory item array with no client or request; it has no further
    /// pages, and position -1 puts the cursor before the first item.
    /// </summary>
    internal MagentoPagedReader(StoreContext client, ISchemaProvider table, ColumnInfoCollection fields, JArray items)
      : base(fields, items.Count<JToken>())
    {
      this.apiClient = client;
      this.tableMetadata = (EntityLink) table;
      this.pagingDisabled = true;
      this._rows = items;
      this.rowCount = items.Count;
      this.position = -1;
      this.pageNumber = 1;
      this.hasMorePages = false;
    }

    protected override bool LoadNextPage()
    {
      // Page number and size are written only when paging is on and the fp check on the page
      // parameter passes.
      if (!this.pagingDisabled && this.queryParams.fp(this.request.GetPageParameter()))
      {
        this.queryParams.fn(this.request.GetPageParameter()).br4(this.pageNumber);
        this.queryParams.fn(this.request.GetLimitParameter()).br4(this.pageSize);
      }
      try
      {
        JToken jsonDoc = this.apiClient.ExecuteGet(this.request, this.queryParams);
        this._rows = this.ExtractItems(jsonDoc);
        this.hasMorePages = this._rows != null && this._rows.Count > 0;
        if (this.hasMorePages)
        {
          this.rowCount = this._rows.Count;
          this.position = -1;
          // More pages follow only while total_count exceeds the rows requested so far. With
          // total_count 1200 and pageSize 500 the check is 1200 > 500 after page 1, 1200 > 1000
          // after page 2, and 1200 > 1500, which is false, after page 3.
          this.hasMorePages = !this.pagingDisabled && (int) jsonDoc["total_count"] > this.pageNumber * this.pageSize;
          ++this.pageNumber;
          return true;
        }
        // An empty or missing item array returns false with hasMorePages already left false, which
        // ends paging.
        return false;
      }
      catch (MagentoException ex)
      {
        // For complete-set requests, Magento errors that start with 'No such entity' or end with "
        // doesn't exist" become an empty result; every other MagentoException propagates.
        if (this.request.IsCompleteSet() && (ex.Message.StartsWith("No such entity") || ex.Message.EndsWith(" doesn't exist")))
        {
          this.rowCount = 0;
          this.hasMorePages = false;
          return false;
        }
        throw;
      }
    }
    
    /// <summary>
    /// The order of checks matters: a bare array is used directly, an 'items' array wins for list
    /// requests, a complete-set object becomes a one-element array, and 'items' is tried last for
    /// any other response.
    /// </summary>
    protected virtual JArray ExtractItems(JToken response)
    {
      if (response == null)
        return (JArray) null;
      if (response is JArray)
        return (JArray) response;
      if (response["items"] is JArray && !this.request.IsCompleteSet())
        return (JArray) response["items"];
      if (response is JObject && this.request.IsCompleteSet())
      {
        var jarray = new JArray();
        jarray.Add(response);
        return jarray;
      }
      if (response["items"] is JArray)
        return (JArray) response["items"];
      return (JArray) null;
    }
    
    protected override void DisposeCore(bool disposing)
    {
      this.apiClient = (StoreContext) null;
      base.DisposeCore(disposing);
    }

    public override string GetString(int i)
    {
      ColumnMetadata property = this.tableMetadata.GetTable(this.Schema[i].Name);
      // Native types 1 and 2 holding a JSON array are rendered by FormatArrayValue instead of the
      // base string conversion.
      if ((property.NativeType == 1 || property.NativeType == 2) && this.GetToken(i) is JArray items)
        return this.FormatArrayValue((ApiField)property, items);
      return base.GetString(i);
    }

    public override DateTime GetDateTime(int i)
    {
      DateTime dateTime = base.GetDateTime(i);
      // Date columns drop the time part of the base result.
      if (this.Schema[i].DbType == DbType.Date)
        return dateTime.Date;
      return dateTime;
    }

    private string FormatArrayValue(ApiField field, JArray items)
    {
      int number;
      // Arrays with no element type name, or with a numeric ArrayObject, are returned as compact
      // JSON unchanged.
      if (string.IsNullOrEmpty(field.ArrayObject) || int.TryParse(field.ArrayObject, out number))
        return items.ToString(Formatting.None);
      ISchemaProvider metadata = field.bqe().Metadata.bo1(field.ArrayObject);
      var jarray = new JArray();
      // Items are read through a nested reader built on the element type's metadata; here
      // NextResult is the row-advance call.
      MagentoPagedReader reader = new MagentoPagedReader((StoreContext) null, metadata, DataUtilities.BuildColumnDefinitions(metadata.Fields), items);
      while (reader.NextResult())
      {
        var jobject = new JObject();
        bool flag = false;
        for (int index = 0; index < reader.FieldCount; ++index)
        {
          // Only non-null columns are copied, and a row with no non-null column is left out of the
          // result.
          if (!reader.IsDBNull(index))
          {
            jobject.Add(reader.GetName(index), (JToken) new JValue(reader.GetValue(index)));
            flag = true;
          }
        }
        if (flag)
          jarray.Add((JToken) jobject);
      }
      return jarray.ToString(Formatting.None);
    }
  }
}
