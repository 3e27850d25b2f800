/*
 * Reads MailChimp API results into JSON rows, one page per request. The constructor picks a paging
 * mode. Endpoints without limit support read a single page. A ":customlimit" parameter fixes the
 * page size, derives the start from ":customoffset", and reads a single page. Otherwise pages of
 * 100 rows are read from page 0. LoadNextPage writes the page or offset and the limit into the
 * shared parameter collection, sends the request, stores the rows, and decides whether another
 * page follows. GetString turns columns with NativeType 6 into names through ResolveEnumName.
 */
using Devart.Data;
using Devart.Data.MailChimp;
using Newtonsoft.Json.Linq;
using System;

namespace Devart.Data.MailChimpV2
{
  internal partial class PagedMailChimpReader : JsonDataReader
  {
    private MailChimpConnection connection;
    private ISchemaProvider entity;
    private ApiRequestConfig config;
    private IParameterCollection context;
    private int pageIndex;
    private int pageSize;
    private int offset;
    private bool singlePage;

    internal PagedMailChimpReader(IMailChimpConnection apiConnection, ISchemaProvider schema, ColumnInfoCollection columns, ApiRequestConfig requestConfig, IParameterCollection parameters)
      : base(columns, 0)
    {
      this.connection = (MailChimpConnection) apiConnection;
      this.entity = schema;
      this.config = requestConfig;
      this.context = parameters;
      // Endpoints that cannot take a limit are read in one request.
      this.singlePage = !requestConfig.SupportLimit;
      if (!this.singlePage)
      {
        if (parameters.Contains(":customlimit"))
        {
          // The cast needs a boxed int value. Any other stored type throws InvalidCastException.
          this.pageSize = (int) parameters[":customlimit"].Value;
          this.offset = 0;
          if (parameters.Contains(":customoffset"))
            this.offset = (int) parameters[":customoffset"].Value;
          // Turns the offset into a page number at pageSize rows per page; for example offset 250
          // with a limit of 100 gives page 2.
          this.pageIndex += this.pageSize > 0 ? this.offset / this.pageSize : 0;
          // For APIs other than v3, only the remainder within the page is kept. For example, 250
          // with a limit of 100 leaves 50. For v3 the full offset is kept and sent as is by
          // LoadNextPage.
          if (!requestConfig.IsAPIv3 && this.pageSize > 0)
            this.offset %= this.pageSize;
          this.singlePage = true;
        }
        else
        {
          this.pageIndex = 0;
          this.pageSize = 100;
          // An offset of -1 counts as no offset, so v3 requests fall back to pageIndex * pageSize.
          this.offset = -1;
        }
      }
      this.LoadNextPage();
    }

    protected override bool LoadNextPage()
    {
      // The paging values are written only if the parameter collection already holds the page
      // parameter. Otherwise the request goes out unchanged.
      if (this.config.SupportLimit && this.context.Contains(this.config.ApiPageParam))
      {
        if (this.config.IsAPIv3)
          this.context[this.config.ApiPageParam].Value = (this.offset > 0 ? this.offset : this.pageIndex * this.pageSize);
        else
          this.context[this.config.ApiPageParam].Value = this.pageIndex;
        this.context[this.config.ApiLimitParam].Value = this.pageSize;
      }
      try
      {
        JToken response = this.connection.SendRequest(this.config, this.context);
        this._rows = this.ExtractResults(response);
        // A null or empty row set ends reading, and the method returns false.
        this.hasMorePages = this._rows != null && this._rows.Count > 0;
        if (this.hasMorePages)
        {
          this.rowCount = this._rows.Count;
          this.position = -1;
          ++this.pageIndex;
          // A page shorter than pageSize is the last one. For example, 37 rows at a limit of 100
          // stop paging.
          this.hasMorePages = !this.singlePage && this.rowCount >= this.pageSize;
          if (this.hasMorePages && !this.config.IsAPIv3 && this.offset > 0 && this.pageIndex * this.pageSize >= this.offset)
            this.hasMorePages = false;
          return true;
        }
        return false;
      }
      catch (MailChimpException ex)
      {
        // These two error messages are treated as an empty result. Any other MailChimpException is
        // rethrown.
        if (ex.Message.StartsWith("Invalid MailChimp List ID") || ex.Message.StartsWith("Conversation not found for that ID"))
        {
          this.rowCount = 0;
          this.hasMorePages = false;
          return false;
        }
        throw;
      }
    }

    protected virtual JArray ExtractResults(JToken response)
    {
      // Tries, in this order: a bare array, an array under RetrieveResultName, then a single
      // object wrapped as a one-row array. Anything else gives null.
      if (response is JArray)
        return (JArray) response;
      if (response[this.config.RetrieveResultName] is JArray)
        return (JArray) response[this.config.RetrieveResultName];
      if (response is JObject)
      {
        JArray jarray = new JArray();
        jarray.Add(response);
        return jarray;
      }
      return (JArray) null;
    }

    protected override void DisposeCore(bool disposing)
    {
      this.connection = (MailChimpConnection) null;
      base.DisposeCore(disposing);
    }

    public override string GetString(int i)
    {
      ColumnMetadata tableField = this.entity.GetTable(this.Schema[i].Name);
      // Only columns whose table field has NativeType 6 go through ResolveEnumName. All others
      // return the base string.
      if (tableField.NativeType != (byte) 6)
        return base.GetString(i);
      return this.ResolveEnumName(tableField, base.GetString(i));
    }
  }
}
