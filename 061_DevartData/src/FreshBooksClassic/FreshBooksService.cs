/*
 * Connects to the FreshBooks XML API and routes SQL statements to the matching operations. Login
 * creates the authorizer from the authentication token and the REST client, then sends a
 * system.current request; logout clears both, so every request method needs a prior login. Each
 * call posts an XML body to one endpoint built from the server address. ValidateResponse checks
 * the responses and throws FreshBooksException for errors, except for two codes it tolerates on
 * updates and deletes. The service also exposes its time zone and a cached list of language codes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Devart.Data.Expressions;
using Devart.Data.FreshBooks;
using Devart.Data.Rest;

namespace Devart.Data.FreshBooksClassic
{
  internal class FreshBooksService : ServiceBase, IFreshBooksService
  {
    private FreshBooksConnectionOptions connectOptions;
    private XmlRestClient restClient;
    private string baseUrl;
    IAuthorizer authorizer = null;

    public FreshBooksService(FreshBooksConnectionOptions connectOptions)
      : base(connectOptions, "freshbooks")
    {
      this.connectOptions = connectOptions;
      // Server is concatenated directly with the path, so it must end with a slash for the two to
      // join correctly.
      baseUrl = new Uri(connectOptions.Server + "api/2.1/xml-in").AbsoluteUri;
      // An unknown time zone id makes FindSystemTimeZoneById throw, so construction fails.
      if (!string.IsNullOrEmpty(connectOptions.FreshbooksTimeZone))
        timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(connectOptions.FreshbooksTimeZone);
      else
        timeZoneInfo = TimeZoneInfo.Local;
    }

    #region Locale features

    /// <summary>
    /// Static, so the list is fetched once and shared by all service instances; the first read
    /// needs a logged-in restClient.
    /// </summary>
    static string[] languages = null;

    public string[] Languages
    {
      get
      {
        if (languages == null)
        {
          var request = Encoding.UTF8.GetBytes("<request method=\"language.list\"/>");
          using (var body = new MemoryStream())
          {
            body.Write(request, 0, request.Length);
            body.Position = 0;

            var result = restClient.SendRequest(baseUrl, "POST", body, null, authorizer);

            // Collects the value of every code element in the namespace of the response's root
            // element.
            languages = result.Descendants(XName.Get("code", ((XElement)result.FirstNode).GetDefaultNamespace().NamespaceName)).Select(x => x.Value).ToArray();
          }
        }
        return languages;
      }
    }

    private TimeZoneInfo timeZoneInfo;

    public TimeZoneInfo TimeZone
    {
      get
      {
        return timeZoneInfo;
      }
    }

    #endregion

    #region API invocation

    public XDocument Retrieve(string query)
    {
      var request = Encoding.UTF8.GetBytes(query);
      using (var body = new MemoryStream())
      {
        body.Write(request, 0, request.Length);
        body.Position = 0;

        // The send goes through InvokeApiCall, and the response is then validated before it is
        // returned.
        var response = InvokeApiCall<XDocument>(
          () => restClient.SendRequest(baseUrl, "POST", body, null, authorizer)
          );
        ValidateResponse(response);
        return response;
      }
    }

    public string Create(string body)
    {
      var response = PostDmlRequest(body);

      ValidateResponse(response, true);
      // The new id is the text of the first child of the root's first element. Because throwIdExc
      // is true, every error status throws before this point.
      var id = ((XElement)((XElement)response.FirstNode).FirstNode).Value;
      return id;
    }

    public int Update(string body, string objectName)
    {
      var response = PostDmlRequest(body);

      ValidateResponse(response, false, objectName);
      // Returns 1 for an ok status and 0 when ValidateResponse let through one of the tolerated
      // error codes for this object name.
      return ((XElement)response.FirstNode).Attribute(XName.Get("status")).Value == "ok" ? 1 : 0;
    }

    public int Delete(string body)
    {
      var response = PostDmlRequest(body);

      ValidateResponse(response);
      // No object name is passed here, so either tolerated code passes for any object and the
      // result is 0.
      return ((XElement)response.FirstNode).Attribute(XName.Get("status")).Value == "ok" ? 1 : 0;
    }

    private XDocument PostDmlRequest(string body)
    {
      var request = Encoding.UTF8.GetBytes(body);
      using (var stream = new MemoryStream())
      {
        stream.Write(request, 0, request.Length);
        stream.Position = 0;

        var response = InvokeApiCall<XDocument>(
          () => restClient.SendRequest(baseUrl, "POST", stream, null, authorizer)
          );
        return response;
      }
    }

    #endregion

    #region IService members

    /// <summary>
    /// Unions and selects both use the select operation; any other node type goes to the base
    /// class.
    /// </summary>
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

        default:
          return base.CreateOperation(statement, byPassCache);
      }
    }

    #endregion

    #region ServiceBase overrides

    protected override void InternalLogin()
    {
      authorizer = new FreshBooksAuthorizer(connectOptions.AuthenticationToken);
      restClient = new XmlRestClient(connectOptions.GetWebProxy(), false, false);
      var request = Encoding.UTF8.GetBytes("<request method=\"system.current\"/>");
      using (var body = new MemoryStream())
      {
        body.Write(request, 0, request.Length);
        body.Position = 0;

        // Login succeeds unless this call throws; the response itself is not examined.
        var result = restClient.SendRequest(baseUrl, "POST", body, null, authorizer);
      }
    }

    protected override void InternalLogout()
    {
      authorizer = null;
      restClient = null;
    }

    protected override IServiceMetadata CreateMetadata(IMetadataStore store)
    {
      // Every service shares the same metadata instance, whatever store is passed in.
      return FreshBooksMetadata.SingletonInstance;
    }

    protected override int HashConnectOptions(SqlShimConnectionOptions connectOptions)
    {
      var freshBooksOptions = (FreshBooksConnectionOptions)connectOptions;
      // Combines the token and server hashes with XOR; a null token or server throws here.
      var hash = freshBooksOptions.AuthenticationToken.GetHashCode() ^ freshBooksOptions.Server.GetHashCode();
      return hash;
    }

    protected override bool IsUnauthorizedException(Exception ex)
    {
      // No exception is ever treated as an authorization failure.
      return false;
    }

    protected override System.Data.Common.DbException WrapException(Exception ex)
    {
      return new FreshBooksException(ex.Message, ex);
    }

    private void ValidateResponse(XDocument response, bool throwIdExc = false, string objName = null)
    {
      // A document with more than two top-level nodes is treated as carrying several errors.
      if (response.Nodes().Count() > 2)
        throw new Exception("The response body contain more then one error messages.");
      var resElement = response.FirstNode as XElement;
      if (resElement == null || resElement.Name.LocalName != "response")
        throw new InvalidOperationException("Invalid response.");
      if (resElement.Attribute(XName.Get("status")).Value == "ok")
        return;
      // An error response is read by position: the first child is the message, the second is the
      // code, and the third is compared with the object's id name.
      var el1 = (XElement)resElement.FirstNode;
      var el2 = (XElement)resElement.FirstNode.NextNode;
      var el3 = (XElement)resElement.FirstNode.NextNode.NextNode;
      // Code 50010 is ignored when no object name is given, or when its message contains the
      // object name plus _id; code 40040 is ignored the same way when the third element equals
      // that name. For example, an update with objName client ignores a 50010 whose message
      // contains client_id. Neither code is ignored when throwIdExc is true.
      if (!throwIdExc && el2.Value == "50010" && (string.IsNullOrEmpty(objName) || !string.IsNullOrEmpty(objName) && el1.Value.Contains(objName + "_id")))
        return;
      if (!throwIdExc && el2.Value == "40040" && (string.IsNullOrEmpty(objName) || !string.IsNullOrEmpty(objName) && string.Compare(el3.Value, objName + "_id") == 0))
        return;
      throw new FreshBooksException(el1.Value, el2.Value);
    }

    #endregion
  }
}
