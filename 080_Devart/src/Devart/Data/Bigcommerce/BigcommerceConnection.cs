/*
 * Connects the SQL layer to a Bigcommerce store over its REST API. ResetConnection picks an
 * authenticator and base path from the options, builds the REST client and reads the store's
 * timezone. The request helpers then prefix queries with that path and run them through
 * ExecuteWithRetry, all using the same client and authenticator. Execute turns each parsed SQL
 * node into the matching reader or command object, and those objects call back into these helpers.
 * Disconnect drops the client and authenticator, so the helpers depend on ResetConnection having
 * run first.
 */
using System;
using Devart.Data.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.Bigcommerce
{
  internal class BigcommerceConnection : ConnectionBase, IBigcommerceConnection, IDataCommand, IDisposable
  {
    private readonly BigcommerceOptions _connectionOptions;
    private IRestRequestFilter _auth;
    private RestClient _client;
    /// <summary>
    /// Holds the store's daylight-saving offset set by ResetConnection, or null when dates are not
    /// adjusted.
    /// </summary>
    private TimeSpan? _timeOffset;
    /// <summary>
    /// Base API URL with no trailing slash; the helpers join a query to it with "/".
    /// </summary>
    private string _apipath;

    static BigcommerceConnection()
    {
    }

    public BigcommerceConnection(BigcommerceOptions options)
      : base(options, "Bigcommerce")
    {
      _connectionOptions = options;
    }

    /// <summary>
    /// Exposes the offset held in _timeOffset, which ResetConnection fills from the store's
    /// dst_offset.
    /// </summary>
    public TimeSpan? Timeout
    {
      get
      {
        return _timeOffset;
      }
      set
      {
        _timeOffset = value;
      }
    }

    #region API acceess
    private string Path
    {
      get
      {
        return _apipath;
      }
      set
      {
        _apipath = value;
      }
    }

    public JToken GetJson(string query, bool addpath = true)
    {
      // With addpath false the query is used as a complete URL; otherwise a Path ending in "/v2"
      // and the query "products" give ".../v2/products".
      string url = addpath ? string.Format("{0}/{1}", Path, query) : query;
      JToken result = null;
      try
      {
        result = ExecuteWithRetry<JToken>(() => _client.RequestJsonToken(url, "GET", null, _auth));
      }
      catch (BigcommerceException ex)
      {
        // Not-found answers and invalid-field answers yield null instead of an exception, so
        // callers must handle a null token; every other failure is rethrown.
        if (!IsExceptionMalformed(ex))
          throw;
      }
      return result;
    }

    public int GetCount(string query)
    {
      string url = string.Format("{0}/{1}", Path, query);
      try
      {
        ExecuteWithRetry<JToken>(() => _client.RequestJsonToken(url, "DELETE", "application/json;charset=\"utf-8\"", _auth));
      }
      catch (BigcommerceException ex)
      {
        // A 404 counts as no matching record and yields 0; any other error propagates, and success
        // yields 1.
        if (ex.StatusCode == 404)
          return 0;
        throw;
      }
      return 1;
    }

    public override IDataReaderCore Execute(SqlNode node, bool multicolumn = false)
    {
      // Select and union nodes become VirtualQuery readers, each DML node and the stored procedure
      // node get their own command object, and any other node type falls back to the base class.
      switch (node.Type)
      {
        case SqlNodeType.Union:
          return new VirtualQuery(this, (SqlUnion)node, multicolumn);
        case SqlNodeType.Select:
          return new VirtualQuery(this, (SqlSelect)node, multicolumn);
        case SqlNodeType.Delete:
          return new DeleteCommand2(this, (SqlDelete)node);
        case SqlNodeType.Insert:
          return new CustomerGroupInsertCommand(this, (SqlInsert)node);
        case SqlNodeType.Update:
          return new TableUpdateHandler(this, (SqlUpdate)node);
        case SqlNodeType.StoredProcedure:
          return new GetFakeDeletedProcedure(this, (SqlStoredProcedure)node);
        default:
          return base.Execute(node, multicolumn);
      }
    }
    #endregion

    protected override void ResetConnection()
    {
      // On-premises stores use a "userId:token" authenticator and the server's own api/v2 path,
      // with no separator inserted after Server. Other stores select the hosted API path by store
      // id and authenticate with the client id and access token.
      if (_connectionOptions.AuthenticationMethod == HostingPlatform.OnPremises)
      {
        _auth = new Authenticator(string.Format("{0}:{1}", _connectionOptions.UserId, _connectionOptions.AuthenticationToken));
        Path = _connectionOptions.Server + "api/v2";
      }
      else
      {
        _auth = new ClientTokenAuthenticator(_connectionOptions.ClientId, _connectionOptions.AccessToken);
        Path = string.Format("https://api.bigcommerce.com/stores/{0}/v2", _connectionOptions.StoreId);
      }
      _client = new RestClient(_connectionOptions.CreateProxy(), false, false);

      // The store record is fetched directly, not through ExecuteWithRetry, so a failure here
      // fails the reset; timezone.dst_offset is read as a number of seconds.
      JToken store = _client.RequestJsonToken(Path + "/store", "GET", null, _auth);
      int dst_offset = JSonFunctions.AsInteger(store["timezone"]["dst_offset"]);

      // For example, a dst_offset of 3600 sets a one-hour offset; a prepared connection, or
      // StoreDates off, leaves the offset null.
      if (_connectionOptions.StoreDates && !this.IsPrepared)
      {
        this.Timeout = TimeSpan.FromSeconds(dst_offset);
      }
      else
      {
        this.Timeout = null;
      }
    }

    protected override void Disconnect()
    {
      _auth = null;
      _client = null;
    }

    protected override IColumnCollection CreateSession(INameMapper restriction)
    {
      // Returns the same shared Metadata.Instance whatever restriction is passed.
      return Metadata.Instance;
    }


    protected override int GetRetryLimit(ConnectionOptions x)
    {
      BigcommerceOptions options = (BigcommerceOptions)x;
      return options.UserId.GetHashCode() ^ options.AuthenticationToken.GetHashCode() ^ options.Server.GetHashCode();
    }

    protected override bool IsSessionLost(Exception exception)
    {
      // No exception is treated as a lost session.
      return false;
    }    

    /// <summary>Sends a new record (POST) to the resource and answers the id of the record the service returns (a long, or a string for string-id tables).</summary>
    public object GetValue(string query, string body)
    {
      return Send(query, "POST", body);
    }

    /// <summary>Sends the changed fields (PUT) to the record's resource and answers the id of the record the service returns.</summary>
    public object SetValue(string query, string body)
    {
      return Send(query, "PUT", body);
    }

    private object Send(string query, string method, string body)
    {
      string url = string.Format("{0}/{1}", Path, query);
      // A null body is sent as an empty UTF-8 stream; the raw value of the answer's "id" member is
      // returned.
      return ((JValue)ExecuteWithRetry<JToken>(() => _client.ParseResponseToken(_client.SendRequest(url, method, new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(body ?? string.Empty)), "application/json", null, _auth)))["id"]).Value;
    }

    protected override System.Data.Common.DbException WrapException(Exception exception)
    {
      // Database exceptions pass through unchanged; anything else is wrapped in a
      // BigcommerceException that keeps the original as its inner exception.
      return exception as System.Data.Common.DbException ?? new BigcommerceException(exception.Message, exception);
    }

    private bool IsExceptionMalformed(BigcommerceException ex)
    {
      // Matches 404, and 400 messages shaped like "The field ... is invalid." compared
      // case-insensitively; GetJson turns these into a null result.
      if (ex.StatusCode == 404)
        return true;
      else if (ex.StatusCode == 400)
      {
        if (ex.Message.StartsWith("the field", StringComparison.InvariantCultureIgnoreCase) &&
          ex.Message.EndsWith("is invalid.", StringComparison.InvariantCultureIgnoreCase))
          return true;
        else
          return false;
      }
      else
        return false;
    }
  }
}
