/*
 * Fetches Marketo results one page at a time and turns each page into the JSON rows the base
 * reader walks. For labelled objects, each result item holds a nested array that is flattened into
 * rows, with the parent's related fields copied into every record, optionally after replacing the
 * item with its dynamic content. The paging mode decides whether another page follows, and an
 * optional record limit trims the last page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data.Marketo.Types;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Marketo
{
  internal partial class MarketoPagedReader : MarketoJsonReader
  {
    private IMarketoClient client;
    private PagedGetRequest request;
    protected IParameterCollection parameters;
    private int remainingRecordCount;

    public MarketoPagedReader(IMarketoClient client, PagedGetRequest request, IParameterCollection parameters, ColumnInfoCollection columns)
      : base(client, request.GetObject(), columns, 0)
    {
      this.client = client;
      this.request = request;
      this.parameters = parameters;
      // A negative count means no limit, since LoadNextPage applies it only when it is zero or
      // more.
      remainingRecordCount = request.ResolvePagingCount(parameters);
      position = 0;
      rowCount = 0;
      // hasMorePages starts true so the first read loads a page.
      hasMorePages = true;
    }

    internal JObject JsonResult
    {
      get { return _result; }
    }

    protected override bool LoadNextPage()
    {
      MarketoResponse response = client.FetchPage(request, parameters);
      if (request.GetObject().HasLabel)
      {
        MarketoObject table = client.ToDataReader().GetObject2(request.GetObject().Label);
        MarketoFieldMetadata keyField = table.FindKeyField();
        IEnumerable<KeyValuePair<string, MarketoFieldMetadata>> relatedFields = request.GetObject().GetFieldsByRelatedObject(table.Name)
          .Select(field => new KeyValuePair<string, MarketoFieldMetadata>(GetColumnName(field), field));

        JArray data = new JArray();
        MarketoFieldMetadata objectColumn = table.Fields.Cast<MarketoFieldMetadata>()
          .Where(field => field.ApiName == request.GetObject().Description)
          .Single();
        foreach (JToken item in response.Result)
        {
          JToken value = item;
          int id;
          if (keyField != null && objectColumn.ContentReadMode == ContentReadMode.e && !request.GetObject().IsHidden)
          {
            id = value[keyField.ApiName].Value<int>();
            value = GetDynamicContent(table, id);
          }
          JArray collection = value[request.GetObject().Description] as JArray;
          // Items without the nested array add no rows.
          if (collection == null)
            continue;
          foreach (JToken record in collection)
          {
            foreach (KeyValuePair<string, MarketoFieldMetadata> pair in relatedFields)
              record[pair.Key] = value[pair.Value.ApiName];
            data.Add(record);
          }
        }

        _rows = data;
      }
      else if (String.IsNullOrEmpty(request.GetObject().DefaultValue))
      {
        _rows = response.Result;
      }
      else if (response.Result != null && response.Result.Count > 0)
      {
        JToken first = response.Result[0];
        JToken token = first.SelectToken(request.GetObject().DefaultValue);
        _rows = token == null ? new JArray() : token as JArray;
      }
      else
      {
        _rows = new JArray();
      }

      rowCount = _rows.Count;
      // -1 puts the cursor before the first row of the new page.
      position = -1;

      switch (request.GetObject().Update)
      {
        case PagingMode.OffsetPaging:
        case PagingMode.PagePaging:
          // A short page is taken as the last; a full page moves the offset on by the rows
          // received.
          if (rowCount < request.ReturnLimit)
            hasMorePages = false;
          else
          {
            request.AdvanceOffset(_rows.Count);
            hasMorePages = true;
          }
          break;
        case PagingMode.None:
          hasMorePages = false;
          break;
        case PagingMode.BatchSize:
          hasMorePages = !String.IsNullOrEmpty(request.NextPageToken);
          break;
      }

      if (remainingRecordCount >= 0)
      {
        // With a limit of 250 and pages of 200, the first page keeps 200 and leaves 50; the second
        // is cut to 50 rows, paging stops and the limit reaches 0.
        if (rowCount >= remainingRecordCount)
        {
          rowCount = remainingRecordCount;
          hasMorePages = false;
        }

        remainingRecordCount -= rowCount;
      }
      return true;
    }
  }
}
