using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Net;
using Devart.Data.Expressions;
using Devart.Data.Rest;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho.APIVersion1
{
  /// <summary>
  /// The API 1 connection (API Version=1), the counterpart of 108's ZohoConnection for API 2: it
  /// signs each request with the Security Token, sends it to the Domain setting's address
  /// (https:// is put before a bare host name) and builds the XML-writing commands of APIVersion1.
  /// </summary>
  internal sealed class ZohoProvider : ConnectionBase, ZohoConnectionOptions, IDataCommand
  {
    private readonly ZohoSessionContext options;
    private readonly TimeZoneInfo timeZone;
    private RestClient client;

    public ZohoProvider(ZohoSessionContext options)
      : base(options, "zoho")
    {
      this.options = options;
      if (!string.IsNullOrEmpty(options.TimeZoneId()))
        timeZone = TimeZoneInfo.FindSystemTimeZoneById(options.TimeZoneId());
    }

    public string BaseUrl
    {
      get
      {
        string domain = options.Domain().TrimEnd('/');
        return domain.Contains("://") ? domain : "https://" + domain;
      }
    }

    /// <summary>The account's zone; null when the Zoho Time Zone setting is empty.</summary>
    public TimeZoneInfo TimeZone => timeZone;

    public override IDataReaderCore Execute(SqlNode node, bool nested = false)
    {
      switch (node.Type)
      {
        case SqlNodeType.Union:
          return new ZohoSelectQuery(this, (SqlUnion)node, nested);
        case SqlNodeType.Select:
          return new ZohoSelectQuery(this, (SqlSelect)node, nested);
        case SqlNodeType.Insert:
          return new InsertCommand(this, (SqlInsert)node);
        case SqlNodeType.Update:
          return new XmlUpdateCommand(this, (SqlUpdate)node);
        case SqlNodeType.Delete:
          return new DeleteCommand(this, (SqlDelete)node);
        case SqlNodeType.StoredProcedure:
          return new GetDeletedProcedure(this, (SqlStoredProcedure)node);
        default:
          return base.Execute(node, nested);
      }
    }

    /// <summary>Checks the session with the cheapest request the API has (the module list).</summary>
    public void Validate()
    {
      Send("/crm/private/json/Info/getModules?scope=crmapi");
    }

    /// <summary>The reader of a select's request; the product detail tables read their parent module's records.</summary>
    internal IDataRecordReader ExecuteSelect(string moduleName, string url, ColumnInfoCollection columns)
    {
      switch (moduleName)
      {
        case "InvoiceProductDetails": return new InvoiceProductDetails(url, this, columns);
        case "PurchaseOrderProductDetails": return new PurchaseOrderProductDetails(url, this, columns);
        case "QuoteProductDetails": return new QuoteProductDetails(url, this, columns);
        case "SalesOrderProductDetails": return new SalesOrderProductDetails(url, this, columns);
        case "Users": return new ZohoRecordReader(this, columns);
        default: return new ZohoDataReader(url, moduleName, this, columns);
      }
    }

    internal string[] WriteCreateRecord(string moduleName, string xmlData)
    {
      return ReadIds(Send(string.Format("/crm/private/json/{0}/insertRecords?scope=crmapi&version=4&xmlData={1}", moduleName, Uri.EscapeDataString(xmlData))));
    }

    internal string[] WriteUpdateRecords(string moduleName, string xmlData)
    {
      return ReadIds(Send(string.Format("/crm/private/json/{0}/updateRecords?scope=crmapi&version=4&xmlData={1}", moduleName, Uri.EscapeDataString(xmlData))));
    }

    internal void WriteDeleteRecords(string moduleName, string id)
    {
      Send(string.Format("/crm/private/json/{0}/deleteRecords?scope=crmapi&id={1}", moduleName, Uri.EscapeDataString(id)));
    }

    /// <summary>The ids of the module's records deleted since the given time (all of them when it is null).</summary>
    internal string[] GetDeletedIds(string moduleName, DateTime? since)
    {
      string url = string.Format("/crm/private/json/{0}/getDeletedRecordIds?scope=crmapi", moduleName);
      if (since != null)
        url += "&lastModifiedTime=" + Uri.EscapeDataString(since.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
      JToken result = Send(url)["response"]?["result"]?["DeletedIDs"];
      return result == null ? new string[0] : ((string)result).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Sends a request under the base address with the token added, and turns the service's
    /// "error" answer into a ZohoException.
    /// </summary>
    internal JToken Send(string pathAndQuery)
    {
      return Request(BaseUrl + pathAndQuery);
    }

    /// <summary>Sends a request to a whole address (a select's, built on BaseUrl) with the token added.</summary>
    public JToken Request(string address)
    {
      string url = address + "&authtoken=" + Uri.EscapeDataString(options.SecurityToken());
      JToken answer = ExecuteWithRetry(() => (JToken)client.RequestJsonObject(url, "POST", null, Options.ConnectionTimeout));
      JToken error = answer["response"]?["error"];
      if (error != null)
        throw new ZohoException(string.Format("{0} (code {1})", (string)error["message"], (string)error["code"]));
      return answer;
    }

    /// <summary>The "Id" values of every record detail in a write's answer, in order.</summary>
    private static string[] ReadIds(JToken answer)
    {
      return answer.SelectTokens("$..FL[?(@.val == 'Id')].content").Select(t => (string)t).ToArray();
    }

    protected override void ResetConnection()
    {
      if (string.IsNullOrEmpty(options.SecurityToken()))
        throw new ZohoException("Security Token is invalid.");
      client = new RestClient(options.CreateProxy(), false, false);
    }

    protected override void Disconnect()
    {
      client = null;
    }

    protected override IColumnCollection CreateSession(INameMapper source)
    {
      return new ZohoMetadataLoader(this, source);
    }

    /// <summary>Connections with the same token share a pool.</summary>
    protected override int GetRetryLimit(ConnectionOptions connection)
    {
      return ((ZohoSessionContext)connection).SecurityToken().GetHashCode();
    }

    /// <summary>API 1 signs every request with the token itself, so there is no session to lose.</summary>
    protected override bool IsSessionLost(Exception e)
    {
      return false;
    }

    protected override DbException WrapException(Exception x)
    {
      return x as ZohoException ?? new ZohoException(x.Message, x);
    }
  }
}
