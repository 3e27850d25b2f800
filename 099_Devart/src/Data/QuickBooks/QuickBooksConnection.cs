using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Devart.Data.Expressions;
using Devart.Data.Rest;
using Newtonsoft.Json.Linq;

namespace Devart.Data.QuickBooks
{
    internal partial class QuickBooksConnection : ConnectionBase, IQueryHost, IDataCommand, IDisposable
  {
    #region Fields
    
    private QuickBooksConnectionStringBuilder2 _connection;
    private IRestRequestFilter _Rest;
    private RestClient _HTTPRequest;
    private Preferences _Preferences;
    private string _RestService = "https://quickbooks.api.intuit.com/v3";
    # endregion
    
    #region Constructors    

    static QuickBooksConnection() {}

    public QuickBooksConnection(QuickBooksConnectionStringBuilder2 connection)
      : base(connection, "quickbooks")
    {
      this._connection = connection;
    }

    #endregion

    #region Properties

    public Preferences GetPreferences()
    {
      return _Preferences;
    }

    #endregion
    
    private JToken Post(string operation, string body, bool isMinorVersion, string param = null)
    {
      MemoryStream stream = new MemoryStream();
      byte[] bytes = Encoding.UTF8.GetBytes(body);
      System.Guid g = System.Guid.NewGuid();
      string GuidString = g.ToString("N");
      // The minor version is fixed at 8 and sent only when the caller asks for it.
      string s_minor = isMinorVersion ? string.Format("&minorversion={0}", 8) : "";

      // The request id is a fresh GUID in "N" form (32 hex digits, no dashes), so no two calls
      // share one; param is placed before minorversion and must carry its own leading "&" because
      // it is appended as is.
      string requestUri = string.Format("{0}/company/{1}/{2}?requestid={3}{4}{5}", 
        this._RestService, this._connection.CompanyId, operation.ToLowerInvariant(), GuidString, param, s_minor);
      JToken jResp = null;
      try
      {
        stream.Write(bytes, 0, bytes.Length);
        // The stream must be rewound after writing, or the request would send an empty body.
        stream.Position = 0;
        jResp = ExecuteWithRetry(() => (JToken)this._HTTPRequest.RequestJsonObject(requestUri, "POST",  
          stream, "application/json;charset=\"utf-8\"", this._Rest));
        // Only single operations are checked here; batch responses are checked per item by
        // ParseBatch instead.
        CheckResponse(jResp);
      }
      finally
      {
        if (stream != null)
          stream.Dispose();
      }
      return jResp;
    }

    /// <summary>
    /// Sends all operations in one POST to the batch endpoint and maps each reply item back through
    /// ParseBatch.
    /// </summary>
    public NamedFlag[] ExecuteBatch(string operation, string body, bool isVersion2, bool isMinorVersion)
    {
      MemoryStream stream = new MemoryStream();
      byte[] bytes = Encoding.UTF8.GetBytes(body);
      System.Guid g = System.Guid.NewGuid();
      string GuidString = g.ToString("N");
      string s_minor = isMinorVersion ? string.Format("&minorversion={0}", 8) : "";

      // Unlike Post, the operation name is not part of the path here and no extra param is
      // appended.
      string requestUri = string.Format("{0}/company/{1}/batch?requestid={2}{3}", this._RestService, this._connection.CompanyId, GuidString, s_minor);
      JToken jResp = null;
      try
      {
        stream.Write(bytes, 0, bytes.Length);
        stream.Position = 0;
        jResp = ExecuteWithRetry(() => (JToken)this._HTTPRequest.RequestJsonObject(requestUri, "POST",  
          stream, "application/json;charset=\"utf-8\"", this._Rest));
      }
      finally
      {
        if (stream != null)
          stream.Dispose();
      }
      return ParseBatch(jResp, operation, isVersion2);
    }
    
    public override IDataReaderCore Execute(SqlNode node, bool throwOnUnsupportedStatement = false)
    {
      switch (node.Type)
      {
        case SqlNodeType.Union:
          return new QuickBooksSelectBuilder(this, (SqlUnion) node, throwOnUnsupportedStatement);
        case SqlNodeType.Select:
          return new QuickBooksSelectBuilder(this, (SqlSelect) node, throwOnUnsupportedStatement);
        case SqlNodeType.Delete:
          return new DeleteCommand(this, (SqlDelete) node);
        case SqlNodeType.Insert:
          return new InsertCommand(this, (SqlInsert) node);
        case SqlNodeType.Update:
          return new QuickBooksUpdateCommand(this, (SqlUpdate) node);
#if QUICKBOOKS_STORED_PROCEDURES
        case SqlNodeType.StoredProcedure:
          return new StoredProcedureCommand(this, (SqlStoredProcedure) node);
#endif
      }
      return base.Execute(node, throwOnUnsupportedStatement);
    }

    #region Provider's members

    /// <summary>
    /// The EstablishConnection method.
    /// </summary>
    protected override void ResetConnection()
    {
        // Credentials and the client are created on every open, and the endpoint is chosen before
        // LoadPreferences because the preferences call uses it.
        this._Rest = new OAuthAuthorizer(this._connection.AccessToken,
          this._connection.AccessTokenSecret, this._connection.ConsumerKey, this._connection.ConsumerSecret);
        this._HTTPRequest = new RestClient(this._connection.CreateProxy(), false, false);
        if (this._connection.UseSandbox)
          this._RestService = "https://sandbox-quickbooks.api.intuit.com/v3";
        else this._RestService = "https://quickbooks.api.intuit.com/v3";
        // Preferences must be loaded here because AddCustomFields reads them when the schema is
        // built.
        this.LoadPreferences();
    }

    /// <summary>
    /// The CloseConnection method.
    /// </summary>
    protected override void Disconnect()
    {
      this._Rest = null;
      this._HTTPRequest = null;
    }

    protected override IColumnCollection CreateSession(INameMapper storage)
    {
      return new QuickBooksSchema(this);
    }

    /// <summary>
    /// The CalcDSHash method.
    /// </summary>
    /// <param name="dataSource"><b>DataSource</b> class object.</param>
    /// <returns>Hash code of specified <b>DataSource</b> class object.</returns>
    protected override int GetRetryLimit(ConnectionOptions dataSource)
    {
      QuickBooksConnectionStringBuilder2 ds = (QuickBooksConnectionStringBuilder2)dataSource;

      // The hash XORs the five credential values, so two sources with the same company and keys
      // share one cache entry.
      int dsKey = (ds.CompanyId).GetHashCode() ^
        (ds.AccessToken).GetHashCode() ^
        (ds.AccessTokenSecret).GetHashCode() ^
        (ds.ConsumerKey).GetHashCode() ^
        (ds.ConsumerSecret).GetHashCode();
      return dsKey;
    }

    /// <summary>
    /// The CanHandleLeaveTransaction method.
    /// </summary>
    /// <param name="ex">An <b>Exception</b> object.</param>
    /// <returns>True if the provider can handle the exception; otherwise false.</returns>
    protected override bool IsSessionLost(Exception ex)
    {
      return false;
    }

    /// <summary>
    /// The WrapException method.
    /// </summary>
    /// <param name="ex">An <b>Exception</b> class object.</param>
    /// <returns>The wrapper exception.</returns>
    protected override DbException WrapException(Exception ex)
    {
      var respEx = ex as RestResponseException;
      if (respEx != null)
      {
        // A JSON fault body goes through CheckResponse, which may throw its own error; if it
        // returns, control falls through to the checks below.
        if (respEx.Response() != null)
          CheckResponse((JToken)respEx.Response());
        else
          return new QuickBooksException(respEx.Message, respEx.InnerException);
      }

      var httpEx = ex as RestException2;
      if (httpEx != null)
      {
        // A 401 keeps the plain message because its body is not parsed as a fault list.
        if (httpEx.StatusCode() == HttpStatusCode.Unauthorized)
          return new QuickBooksException(ex.Message, ex.InnerException);

        string msgType;
        FaultList messages = GetErrorList(httpEx, out msgType);
        var message = httpEx.Message;
        if (messages.Count > 0)
          message = string.IsNullOrEmpty(messages[0].Element) ? messages[0].Message : messages[0].Element;
        return new QuickBooksException(message, msgType, messages);
      }
      return new QuickBooksException(ex.Message, ex);
    }

    /// <summary>
    /// The ShouldWait method.
    /// </summary>
    /// <param name="ex">E <b>Exception</b> class object.</param>
    /// <returns>True if the query must be repeated after some waiting.</returns>
    protected override bool IsTransientError(Exception ex)
    {
      RestException2 httpEx = ex as RestException2;
      if (httpEx != null)
      {
        string msgType;
        FaultList messages = GetErrorList(httpEx, out msgType);
        // Only "service" faults with code 3001 cause a retry; the call blocks for 10 seconds
        // before returning true.
        if (msgType.ToLowerInvariant() == "service" && messages.Count > 0)
        {
          foreach (Fault msg in messages)
          {
            if (msg.Code == 3001)
            {
              Thread.Sleep(10000);
              return true;
            }
          }
        }
      }
      return base.IsTransientError(ex);
    }

    /// <summary>
    /// Reads the fault type and the errors from the response XML.
    /// </summary>
    private FaultList GetErrorList(RestException2 httpEx, out string msgType)
    {
      // Stays "Unexpected" when the body has no IntuitResponse/Fault element or that element has
      // no type attribute.
      msgType = "Unexpected";
      FaultList messages = new FaultList();
      if (httpEx.ResponseDocument != null)
      {
        // Element lookups use the root's default namespace, so the XML must declare one
        // consistently.
        XNamespace ns = httpEx.ResponseDocument.Root.GetDefaultNamespace().NamespaceName;

        XElement fault = httpEx.ResponseDocument.Element(XName.Get("IntuitResponse", ns.NamespaceName));
        if (fault != null)
        {
          fault = fault.Element(XName.Get("Fault", ns.NamespaceName));
        }
        if (fault != null)
        {
          XAttribute type = fault.Attribute(XName.Get("type"));
          if (type != null && !string.IsNullOrEmpty(type.Value))
            msgType = type.Value;

          IEnumerable<XElement> errors = fault.Elements(XName.Get("Error", ns.NamespaceName));
        
          foreach (XElement error in errors)
          {
            string sMessage = "";
            string sDetail = "";
            int code = 0;

            type = error.Attribute(XName.Get("code"));
            if (type != null && !string.IsNullOrEmpty(type.Value))
              code = int.Parse(type.Value);

            XElement element = error.Element(XName.Get("Message", ns.NamespaceName));
            if (element != null && !string.IsNullOrEmpty(element.Value))
              sMessage = element.Value;

            element = error.Element(XName.Get("Detail", ns.NamespaceName));
            if (element != null && !string.IsNullOrEmpty(element.Value))
              sDetail = element.Value;

            messages.Add(new Fault(code, sMessage, sDetail, null));
          }
        }
      }
      return messages;
    }

    /// <summary>
    /// The LoadPreferences method.
    /// </summary>
    private Preferences LoadPreferences()
    {
      // This GET goes through the client directly, not through Request, so it has no retry
      // wrapper.
      string requestUri = _RestService + string.Format("/company/{0}/preferences", this._connection.CompanyId);

      JToken jResp = this._HTTPRequest.RequestJsonToken(requestUri, "GET", null, this._Rest);
      _Preferences = Preferences.FromJson(jResp);

      return _Preferences;
    }
    #endregion
  }

}
