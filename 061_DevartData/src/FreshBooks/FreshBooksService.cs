/*
 * Connects the SQL layer to the FreshBooks XML API. Every request is a UTF-8 XML body POSTed to
 * one URL through an XmlRestClient with a FreshBooksAuthorizer. InternalLogin creates that client
 * and authorizer, so it has to run before any request; InternalLogout clears them. CreateOperation
 * maps each statement kind to its operation class, and those classes call back into Retrieve,
 * Create, Update and Delete. ValidateResponse checks each response and lets two specific error
 * codes pass for Update and Delete but not for Create.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Devart.Data.Expressions;
using Devart.Data.Rest;

namespace Devart.Data.FreshBooks
{
  internal class FreshBooksService : ServiceBase, IFreshBooksService
  {
    private FreshBooksConnectionOptions connectOptions;
    private XmlRestClient restClient;
    private IAuthorizer authorizer = null;

    private string baseUrl;

    /// <summary>
    /// Static, so the language list is fetched once and shared by every service instance without
    /// being refreshed.
    /// </summary>
    static string[] languages = null;

    private readonly TimeZoneInfo timeZoneInfo;

    public FreshBooksService(FreshBooksConnectionOptions connectOptions)
      : base(connectOptions, "freshbooks")
    {
      this.connectOptions = connectOptions;
      // Server is joined to the path with no separator, so it must end with a slash for the URL to
      // come out right.
      this.baseUrl = new Uri(connectOptions.Server + "api/2.1/xml-in").AbsoluteUri;

      if (!String.IsNullOrEmpty(connectOptions.FreshbooksTimeZone))
      {
        // FindSystemTimeZoneById throws for an unknown id, so a bad FreshbooksTimeZone makes
        // construction fail.
        this.timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(connectOptions.FreshbooksTimeZone);
      }
      else
      {
        this.timeZoneInfo = TimeZoneInfo.Local;
      }
    }

    public string[] Languages
    {
      get
      {
        // The first caller sends language.list directly through the client and caches the text of
        // every code element; this request is neither wrapped in InvokeApiCall nor passed to
        // ValidateResponse.
        if (languages == null)
        {          
          byte[] raw = Encoding.UTF8.GetBytes(@"<request method=""language.list""/>");
          using (MemoryStream stream = new MemoryStream())
          {
            stream.Write(raw, 0, raw.Length);
            stream.Position = 0;
            var response = restClient.SendRequest(baseUrl, "POST", stream, authorizer);
            // Code elements are matched in the default namespace of the response's root element,
            // because a bare local name would not match namespaced elements.
            languages = response.Descendants(XName.Get("code", ((XElement)response.FirstNode).GetDefaultNamespace().NamespaceName))
                           .Select(x => x.Value)
                           .ToArray();
          }
        }

        return languages;
      }
    }

    public TimeZoneInfo TimeZone
    {
      get
      {
        return this.timeZoneInfo;
      }
    }

    public XDocument Retrieve(string query)
    {
      byte[] raw = Encoding.UTF8.GetBytes(query);
      using (MemoryStream stream = new MemoryStream())
      {
        stream.Write(raw, 0, raw.Length);
        // The stream is rewound so the client reads the body from its start and not from after the
        // written bytes.
        stream.Position = 0;
        // The lambda captures the stream, so the send has to finish before the using block
        // disposes it.
        var response = InvokeApiCall(() =>
        {
          return restClient.SendRequest(baseUrl, "POST", stream, authorizer);
        });
        ValidateResponse(response);
        return response;
      }
    }

    public string Create(string body)
    {
      var response = PostDmlRequest(body);
      ValidateResponse(response, throwIdExc: true);
      // On success the new id is the text of the first child of the root response element.
      var result = (((XElement)response.FirstNode).FirstNode as XElement).Value;
      return result;
    }

    public int Update(string body, string objectName)
    {
      var response = PostDmlRequest(body);
      ValidateResponse(response, objName: objectName);
      // Returns 1 for status "ok" and 0 when ValidateResponse let a tolerated error through; the
      // update operation turns 0 into a missing id.
      var result = ((XElement)response.FirstNode).Attribute(XName.Get("status")).Value == "ok" ? 1 : 0;
      return result;
    }

    public int Delete(string body)
    {
      var response = PostDmlRequest(body);
      ValidateResponse(response);
      var result = ((XElement)response.FirstNode).Attribute(XName.Get("status")).Value == "ok" ? 1 : 0;
      return result;
    }

    private XDocument PostDmlRequest(string body)
    {
      byte[] raw = Encoding.UTF8.GetBytes(body);
      using (MemoryStream stream = new MemoryStream())
      {
        stream.Write(raw, 0, raw.Length);
        stream.Position = 0;
        var result = InvokeApiCall(() =>
        {
          return restClient.SendRequest(baseUrl, "POST", stream, authorizer);;
        });
        return result;
      }
    }

    public override IOperation CreateOperation(SqlNode statement, bool byPassCache = false)
    {
      switch (statement.Type)
      {
        case SqlNodeType.Union:
          return new FreshBooksSelectOperation(this, (SqlUnion)statement, byPassCache);
        case SqlNodeType.Select:
          return new FreshBooksSelectOperation(this, (SqlSelect)statement, byPassCache);
        case SqlNodeType.Delete:
          return new FreshBooksDeleteOperation(this, (SqlDelete)statement);
        case SqlNodeType.Insert:
          return new FreshBooksInsertOperation(this, (SqlInsert)statement);
        case SqlNodeType.Update:
          return new FreshBooksUpdateOperation(this, (SqlUpdate)statement);
      }
      return base.CreateOperation(statement, byPassCache);
    }

    protected override void InternalLogin()
    {
      // The authorizer and client are rebuilt on each login, and then system.current is sent with
      // the token; its response is not read.
      authorizer = new FreshBooksAuthorizer(connectOptions.AuthenticationToken);
      restClient = new XmlRestClient(connectOptions.GetWebProxy(), false, false);

      byte[] raw = Encoding.UTF8.GetBytes(@"<request method=""system.current""/>");
      using (MemoryStream stream = new MemoryStream())
      {
        stream.Write(raw, 0, raw.Length);
        stream.Position = 0;
        var response = restClient.SendRequest(baseUrl, "POST", stream, authorizer);
      }
    }

    protected override void InternalLogout()
    {
      authorizer = null;
      restClient = null;
    }

    protected override IServiceMetadata CreateMetadata(IMetadataStore store)
    {
      IServiceMetadata mdObject = FreshBooksMetadata.SingletonInstance;
      return mdObject;
    }

    protected override int HashConnectOptions(SqlShimConnectionOptions connectOptions)
    {
      FreshBooksConnectionOptions options = (FreshBooksConnectionOptions)connectOptions;
      // Token and server hashes are XORed into the key, so both have to be non-null or GetHashCode
      // throws.
      int hashCode = options.AuthenticationToken.GetHashCode() ^ options.Server.GetHashCode();

      return hashCode;
    }

    protected override bool IsUnauthorizedException(Exception ex)
    {
      // Always false, so no exception is reported to the base class as unauthorized.
      bool result = false;
      return result;
    }

    protected override DbException WrapException(Exception ex)
    {
      DbException exception = new FreshBooksException(ex.Message, ex);
      return exception;
    }

    private void ValidateResponse(XDocument response, bool throwIdExc = false, string objName = null)
    {
      // A document with more than two top-level nodes is rejected before its root is inspected.
      if (response.Nodes().Count() > 2)
      {
        throw new Exception("The response body contain more then one error messages.");
      }

      var resNode = response.FirstNode as XElement;
      if (resNode == null || resNode.Name.LocalName != "response")
      {
        throw new InvalidOperationException("Invalid response.");
      }
      else if (resNode.Attribute(XName.Get("status")).Value == "ok")
      {
        return;
      }

      // An error response is read by position: the first child is the message, the second the
      // code, and the third a value compared with objName + "_id".
      var errMsgNode = (XElement)resNode.FirstNode;
      var errCodeNode = (XElement)resNode.FirstNode.NextNode;
      var errCodeValueNode = (XElement)resNode.FirstNode.NextNode.NextNode;
      // With throwIdExc false, code 50010 passes when objName is empty or the message contains,
      // for example, "project_id" for objName "project". Code 40040 passes when the third child
      // equals that text exactly. Any other error becomes a FreshBooksException carrying the
      // message and code.
      if (!throwIdExc && ((errCodeNode.Value == "50010" && (String.IsNullOrEmpty(objName) || errMsgNode.Value.Contains(objName + "_id")))
        || (errCodeNode.Value == "40040" && (String.IsNullOrEmpty(objName) || String.Compare(errCodeValueNode.Value, (objName + "_id")) == 0))))
      {
        return;
      }

      throw new FreshBooksException(errMsgNode.Value, errCodeNode.Value);
    }
  }
}
