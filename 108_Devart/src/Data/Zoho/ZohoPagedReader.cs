/*
 * Pages through the JSON results of a Zoho request. The constructor decides whether paging
 * applies, sets the page and limit parameters and loads the first page. LoadNextPage then runs the
 * request again with the next page number whenever the base reader needs more rows. Paging is off
 * for the alternate format, for requests that are not single-result, and when a :customlimit
 * parameter fixes the row count. Otherwise pages of 200 are requested until one comes back short
 * or empty. Column metadata lets picklist strings be mapped to their option names.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho
{
  internal partial class ZohoPagedReader : JsonDataReader
  {
    protected ZohoConnection RequestExecutor;
    protected ISchemaProvider Table;
    /// <summary>
    /// One entry per Schema item in Schema order, found by the item's name. GetString indexes it by
    /// ordinal.
    /// </summary>
    private ColumnMetadata[] directives;
    protected ZohoJsonValueConverter Request;
    protected IParameterCollection Parameters;
    protected int PageNumber;
    protected int PageSize;
    protected bool PagingDisabled;

    internal ZohoPagedReader(IDataCommand command, ISchemaProvider table, ColumnInfoCollection fields, ZohoJsonValueConverter request, IParameterCollection parameters) : base(fields, 0)
    {
      this.RequestExecutor = (ZohoConnection)command;
      this.Table = table;

      this.directives = Schema.Select(x => (ColumnMetadata)table.GetTable(x.Name)).ToArray();
      this.Request = request;
      this.Parameters = parameters;
      // Paging applies only to single-result requests in the standard format.
      PagingDisabled = request.UseAlternateFormat || !request.IsSingleResult;
      this.PageNumber = 1;

      if (!PagingDisabled)
      {
        parameters[request.PageParameterName].Value = this.PageNumber;
        // A :customlimit value becomes the limit parameter and turns paging off, so only one page
        // is fetched.
        if (parameters.Contains(":customlimit"))
        {
          this.PageSize = (int)parameters[":customlimit"].Value;
          PagingDisabled = true;
          parameters[request.LimitParameterName].Value = this.PageSize;
        }
        else
          this.PageSize = 200; // ZOHO API LIMIT
      }
      // The first page is loaded here, so constructing the reader already runs the request.
      LoadNextPage();
    }

    /// <summary>
    /// Writes the current page number and size into the parameters before each request. A non-empty
    /// result resets position to -1, so reading starts at the first row, and moves PageNumber on.
    /// More pages are expected only while paging is on and the page was full: 200 rows of 200
    /// fetches again, but 150 rows stops.
    /// </summary>
    protected override bool LoadNextPage()
    {
      if (!PagingDisabled && this.Parameters.Contains(this.Request.PageParameterName))
      {
        this.Parameters[this.Request.PageParameterName].Value = this.PageNumber;
        this.Parameters[this.Request.LimitParameterName].Value = this.PageSize;
      }

      try
      {
        JToken jo = RequestExecutor.ExecuteRequest(this.Request, this.Parameters);

        this._rows = ExtractRecords(jo);
        this.hasMorePages = this._rows != null && this._rows.Count > 0;
        if (this.hasMorePages)
        {
          this.rowCount = this._rows.Count;
          this.position = -1;
          this.PageNumber++;

          this.hasMorePages = (!PagingDisabled && !(this.rowCount < this.PageSize));

          return true;
        }

        return false;
      }
      catch (ZohoException ex)
      {
        // In the alternate format, a not-found error means there is no record, so it becomes an
        // empty result. Every other Zoho error is rethrown.
        if (ex.Message == "The requested resource could not be found." && this.Request.UseAlternateFormat)
        {
          this.rowCount = 0;
          this.hasMorePages = false;
          return false;
        }
        else
          throw;
      }
    }
    
    /// <summary>
    /// Accepts a bare array, an array under the request's root key or, in the alternate format
    /// only, a single object wrapped as a one-element array. Anything else, including null, yields
    /// null, which LoadNextPage treats as no rows.
    /// </summary>
    protected virtual JArray ExtractRecords(JToken jc)
    {
      if (jc != null)
      {
        if (jc is JArray)
          return (JArray)jc;
        else if (jc[this.Request.RootKeyName] is JArray)
          return (JArray)jc[this.Request.RootKeyName];
        else if (jc is JObject && this.Request.UseAlternateFormat)
        {
          var ar = new JArray();
          ar.Add(jc);
          return ar;
        }
      }
      
      return null;
    }

    /// <summary>
    /// Drops the connection and column metadata before the base releases its own state.
    /// </summary>
    protected override void DisposeCore(bool disposing)
    {
      this.RequestExecutor = null;
      directives = null;
      base.DisposeCore(disposing);
    }

    /// <summary>
    /// Picklist and multi-picklist values are translated through ResolveEnumName. Other columns
    /// return the base string unchanged.
    /// </summary>
    public override string GetString(int i)
    {
      ColumnMetadata column = this.directives[i];
      if (column.IsPicklist() || column.IsMultiPicklist())
        return ResolveEnumName(column, base.GetString(i));
      return base.GetString(i);
    }

    /// <summary>
    /// With no nested table name, or a numeric one, returns the array as compact JSON. Otherwise it
    /// reads the items as rows of the named nested table and keeps only non-null fields under their
    /// column names. Rows with no non-null field are dropped.
    /// </summary>
    private string SerializeNestedArray(ColumnMetadata column, JArray array)
    {
      int number;
      if (String.IsNullOrEmpty(column.ArrayObject) || int.TryParse(column.ArrayObject, out number))
        return array.ToString(Formatting.None);

      ISchemaProvider nestedTable = column.Owner.Database.GetColumn(column.ArrayObject);
      JArray result = new JArray();
      ZohoPagedReader reader = new ZohoPagedReader(null, nestedTable, DataUtilities.BuildColumnDefinitions(nestedTable.Fields), array);
      while (reader.NextResult())
      {
        JObject item = new JObject();
        bool hasValues = false;
        for (int index = 0; index < reader.FieldCount; index++)
        {
          if (!reader.IsDBNull(index))
          {
            item.Add(reader.GetName(index), new JValue(reader.GetValue(index)));
            hasValues = true;
          }
        }
        if (hasValues)
          result.Add(item);
      }
      return result.ToString(Formatting.None);
    }
  }
}
