/*
 * Connects to the Marketo REST and bulk APIs. The constructor builds the REST, bulk and identity
 * URLs from the configured domain and sets up a rate limiter. ResetConnection logs in with client
 * credentials and stores the access token. Execute turns parsed SQL nodes into command objects,
 * which call back into the request methods here. Nearly every API call runs through
 * DoRateLimitAction (throttle, retry, record), and every JSON reply passes through HandleResponse,
 * which throws on failure. The shared RestClient and token are created by ResetConnection, so it
 * must run before any request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Devart.Data.Rest;
using Devart.Data.Expressions;
using Devart.Data.Marketo.Types;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Marketo
{
	internal sealed class MarketoConnection2 : ConnectionBase, IMarketoClient
	{
		internal MarketoConnection2(MarketoConnectionOptions connectionString) : base(connectionString, ProviderName)
		{
			_accessToken = new MarketoAuthorizer();
			_tunnelServiceUrl = connectionString.CreateProxy();
			_clientId = connectionString.get_ClientId();
			_clientSecret = connectionString.get_ClientSecret();
			_domain = connectionString.get_Domain();
			_apiEndpoint = $"https://{_domain}.mktorest.com/rest";
			_bulkApiEndpoint = $"https://{_domain}.mktorest.com/bulk/v1";
			_identityEndpoint = $"https://{_domain}.mktorest.com/identity";
			if (connectionString.get_LimitWindow() > 0 && connectionString.get_LimitCount() > 0)
			{
				_rateLimit = new RateLimiter(connectionString.get_LimitWindow(), connectionString.get_LimitCount());
			}
			else
			{
				_rateLimit = new RateLimiter(20, 100);
			}
		}

		#region Common
		public const string ProviderName = "Marketo";
		private IWebProxy _tunnelServiceUrl;
		private string _clientId;
		private string _clientSecret;
		private string _domain;
		private string _apiEndpoint;
		private string _bulkApiEndpoint;
		private string _identityEndpoint;
		/// <summary>
		/// Stays null until ResetConnection creates it, and every request method dereferences it.
		/// </summary>
		private RestClient _http;
		/// <summary>
		/// Passed to each authenticated request. Login and ValidateOptions set it, and Disconnect
		/// clears it.
		/// </summary>
		private MarketoAuthorizer _accessToken;
		private RateLimiter _rateLimit;
		/// <summary>
		/// The credentials travel in the query string of the identity request.
		/// </summary>
		private static readonly string loginUrlFormat = "/oauth/token?grant_type=client_credentials&client_id={0}&client_secret={1}";
		private static readonly string describeUrlFormat = "/{0}/describe.json";

		protected override IColumnCollection CreateSession(INameMapper storage)
		{
			return new MarketoObjectStore(this, storage);
		}

		internal MarketoConnectionOptions ToConnectionOptions()
		{
			return (MarketoConnectionOptions)this.Options;
		}

		/// <summary>
		/// Requests describe.json for the object's source name and converts the result array to T.
		/// ReadCustomObjects and DescribeObject both use it and differ only in T.
		/// </summary>
		private IEnumerable<T> GetODataObjects<T>(MarketoObject desc)
		{
			string requestUrl = _apiEndpoint + string.Format(describeUrlFormat, desc.SourceName);
			return DoRateLimitAction(() => {
				using (HttpWebResponse response = _http.SendRequest(requestUrl, "GET", null, null, null, _accessToken, null, null, null, null))
				{
					JObject json = _http.ParseJsonObject(response, true);
					MarketoResponse myResp = HandleResponse(json, desc);
					return myResp.GetResult<T>();
				}
			});
		}

		public IEnumerable<CustomObjMeta> ReadCustomObjects(MarketoObject desc)
		{
			return GetODataObjects<CustomObjMeta>(desc);
		}

		public IEnumerable<DescribeResponse> DescribeObject(MarketoObject desc)
		{
			return GetODataObjects<DescribeResponse>(desc);
		}


		private static readonly string customObjectType = "/v1/customobjects/{0}/describe.json";
		/// <summary>
		/// Works like GetODataObjects but uses the v1 custom objects describe path.
		/// </summary>
		public IEnumerable<CustomObjMeta> DescribeCustomObject(MarketoObject desc)
		{
			string requestUrl = _apiEndpoint + string.Format(customObjectType, desc.SourceName);
			return DoRateLimitAction(() => {
				using (HttpWebResponse response = _http.SendRequest(requestUrl, "GET", null, null, null, _accessToken, null, null, null, null))
				{
					JObject json = _http.ParseJsonObject(response, true);
					MarketoResponse myResp = HandleResponse(json, desc);
					return myResp.GetResult<CustomObjMeta>();
				}
			});
		}

		private static readonly string customObjectsAll = "/v1/customobjects.json";
		/// <summary>
		/// HandleResponse gets no object here, so a CRM-not-enabled failure is thrown as the plain
		/// error list rather than the message that names the object.
		/// </summary>
		public IEnumerable<CustomObjMeta> ListCustomObjects()
		{
			string requestUrl = _apiEndpoint + customObjectsAll;
			return DoRateLimitAction(() => {
				using (HttpWebResponse response = _http.SendRequest(requestUrl, "GET", null, null, null, _accessToken, null, null, null, null))
				{
					JObject json = _http.ParseJsonObject(response, true);
					MarketoResponse myResp = HandleResponse(json);
					return myResp.GetResult<CustomObjMeta>();
				}
			});
		}

		/// <summary>
		/// The keys must match the ones ValidateOptions checks. The limits are stored as strings
		/// and read back with Int32.Parse.
		/// </summary>
		protected override Dictionary<string, string> GetHeaders()
		{
			// These values let ValidateOptions rebuild the session, including the current
			// token, without logging in again.
			var props = new Dictionary<string, string> {
				{ "Client Id", _clientId },
				{ "Client secret", _clientSecret },
				{ "Domain", _domain },
				{ "LimitWindow", _rateLimit.GetWindowSeconds().ToString() },
				{ "LimitCount", _rateLimit.GetMaxRequests().ToString() },
				{ "accessToken", _accessToken.AccessToken }
			};
			return props;
		}

		/// <summary>
		/// State is restored only if all six keys are present. If any key is missing it returns
		/// false and changes nothing. Int32.Parse throws if a limit value is not numeric.
		/// </summary>
		protected override bool ValidateOptions(Dictionary<string, string> props)
		{
			if (props.ContainsKey("Client Id") && props.ContainsKey("Client secret") && props.ContainsKey("Domain") &&
				props.ContainsKey("LimitWindow") && props.ContainsKey("LimitCount") &&
				props.ContainsKey("accessToken"))
			{
				_domain = props["Domain"];
				_apiEndpoint = $"https://{_domain}.mktorest.com/rest";
				_clientId = props["Client Id"];
				_clientSecret = props["Client secret"];
				_rateLimit = new RateLimiter(Int32.Parse(props["LimitWindow"]), (Int32.Parse(props["LimitCount"])));
				_accessToken.SetAccessToken(props["accessToken"]);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks the credentials, creates a fresh RestClient, then logs in. The login is throttled
		/// and recorded directly rather than through DoRateLimitAction, so it does not go through
		/// ExecuteWithRetry. RecordRequest still runs in finally if the request or HandleResponse
		/// throws.
		/// </summary>
		protected override void ResetConnection()
		{
			if (String.IsNullOrEmpty(_clientId))
				throw new MarketoException("Сlient Id is invalid.");
			if (String.IsNullOrEmpty(_clientSecret))
				throw new MarketoException("Сlient Secret is invalid.");
			if (String.IsNullOrEmpty(_domain))
				throw new MarketoException("Domain endpoint is invalid.");

			_http = new RestClient(_tunnelServiceUrl, false, false);

			_rateLimit.Throttle();
			try
			{
				string loginRelUrl = _identityEndpoint + String.Format(loginUrlFormat, _clientId, _clientSecret);
				using (HttpWebResponse response = _http.SendRequest(loginRelUrl, "GET", null, null, null, null, null, null, null, null))
				{
					JObject json = _http.ParseJsonObject(response, true);
					HandleResponse(json);
					AuthResponse authToken = json.ToObject<AuthResponse>();
					// Every later request passes _accessToken, so from here on they use this
					// token.
					_accessToken.SetAccessToken(authToken.access_token);
				}
			}
			finally
			{
				_rateLimit.RecordRequest();
			}
		}

		/// <summary>
		/// The authorizer object is kept and only its token is emptied. The next ResetConnection
		/// fills it again.
		/// </summary>
		protected override void Disconnect()
		{
			this._accessToken.SetAccessToken(string.Empty);
		}

        /// <summary>
        /// Returns true if any error code in the list is ServerBusy or ConcurrencyLimitReached.
        /// Other exception types, and exceptions without codes, return false.
        /// </summary>
        protected override bool IsSessionLost(Exception ex)
        {
            MarketoException mex = ex as MarketoException;
            if (mex != null && mex.MarketoErrors != null)
            {
                foreach (var error in mex.MarketoErrors)
                {
                    switch (error)
                    {
                        case MarketoErrorCode.ServerBusy:
                        case MarketoErrorCode.ConcurrencyLimitReached:
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A MarketoException that carries error codes is returned unchanged. Anything else,
        /// including a MarketoException without codes, is wrapped with its message and inner
        /// exception.
        /// </summary>
        protected override DbException WrapException(Exception ex)
        {
            MarketoException mex = (ex as MarketoException);
            if (mex != null && mex.MarketoErrors != null)
                return mex;
            return new MarketoException(ex.Message,  ex);
        }

		/// <summary>
		/// Wraps the JSON in a MarketoResponse and throws when Success is false. If cmd is given
		/// and any error is CrmNotEnabled, the message names the object instead of listing the raw
		/// errors. The caller therefore only ever receives a successful response.
		/// </summary>
		private MarketoResponse HandleResponse(JObject json, MarketoObject cmd = null)
		{
			var result = new MarketoResponse(json);

			if (!result.Success)
			{
				if (result.Errors != null && result.Errors.Any(err => err.code == MarketoErrorCode.CrmNotEnabled) && cmd != null)
					throw new MarketoException(string.Format(Devart.Data.Marketo.Strings.MarketoCRMEnabled, cmd.Name()), MarketoErrorCode.CrmNotEnabled);
				throw new MarketoException(result.Errors);
			}

			return result;
		}
		#endregion

		#region Common
		protected override int GetRetryLimit(ConnectionOptions options)
		{
			MarketoConnectionOptions opts = (MarketoConnectionOptions)options;
			return opts.GetHashCode();
		}
		#endregion

		#region NodeHandling

		/// <summary>
		/// Every stored-procedure node becomes a DeletedLeadsProcedure. Node types not listed here
		/// go to the base implementation.
		/// </summary>
		public override IDataReaderCore Execute(SqlNode expNode, bool resetColCase = false)
		{
			switch (expNode.Type)
			{
				case SqlNodeType.Select:
					return new SelectCommand( this, (SqlSelect)expNode, resetColCase );
				case SqlNodeType.Insert:
					return new InsertCommand( this, (SqlInsert)expNode );
				case SqlNodeType.StoredProcedure:
					return new DeletedLeadsProcedure( this, (SqlStoredProcedure)expNode );
				case SqlNodeType.Update:
					return new MarketoUpdateCommand( this, (SqlUpdate)expNode );
				case SqlNodeType.Delete:
					return new MarketoDeleteCommand( this, (SqlDelete)expNode );
			}

			return base.Execute(expNode, resetColCase);
		}
		#endregion

		/// <summary>
		/// Returns null when Parameters is not a MarketoObjectStore, because the cast uses "as".
		/// </summary>
		public MarketoObjectStore ToDataReader()
		{
			return this.Parameters as MarketoObjectStore;
		}

		#region Rest API
		/// <summary>
		/// Fetches one page. On the first call (no token yet), a command with a SourceNode first
		/// turns that node's DateTime into a paging token, which costs an extra request. The
		/// reply's NextPageToken is written back to cmd, so calling again with the same cmd gets
		/// the next page.
		/// </summary>
		public MarketoResponse FetchPage(PagedGetRequest cmd, IParameterCollection parameters)
		{
			if (cmd.SourceNode != null && string.IsNullOrEmpty(cmd.NextPageToken))
			{
				DateTime since;
				switch (cmd.SourceNode.Type)
				{
					case SqlNodeType.Constant:
						var constNode = cmd.SourceNode as SqlConstant;
						// A constant that is not a DateTime throws InvalidCastException here.
						since = (DateTime)constNode.Value;
						break;
					case SqlNodeType.Parameter:
						var paramNode = cmd.SourceNode as SqlParameter;
						// The parameter is found by name. Its value must be a DateTime or the cast
						// throws.
						var index = parameters.IndexOf(paramNode.Name);
						since = (DateTime)parameters[index].Value;
						break;
					default:
						throw new NotImplementedException("GetPagingToken() requires DateTime");
				}
				cmd.NextPageToken = GetPagingToken(since);
			}

			string reqUrl = _apiEndpoint + cmd.BuildQueryString(parameters);
			var reqUri = new Uri(reqUrl);

			// A URL longer than 4096 characters that has a query is sent as a POST to the bare
			// path with _method=GET, with the query as a form body. For example, a 5000-character
			// Leads URL goes this way. LeadChanges always uses GET whatever the length.
			if ((reqUrl.Length > 4096) && reqUri.Query != null && reqUri.Query.Length > 0 &&
				cmd.GetObject().Name() != "LeadChanges")
			{
				return DoRateLimitAction(() => {
					MarketoResponse resp = null;
					// Uri.Query includes the leading '?', and that text is what gets passed to
					// ToMemoryStream.
					using (Stream mrStr = ToMemoryStream(reqUri.Query))
					{
						using (HttpWebResponse response = _http.SendRequest(
							string.Format("{0}://{1}{2}?_method=GET", reqUri.Scheme, reqUri.Host, reqUri.LocalPath),
							"POST", mrStr, "application/x-www-form-urlencoded;charset=\"utf-8\"", null, _accessToken, null, null, null, null))
						{
							JObject json = _http.ParseJsonObject(response, true);
							resp = HandleResponse(json, cmd.GetObject());
							cmd.NextPageToken = resp.NextPageToken;
						}
					}
					return resp;
				});
			}
			else
			{
				return DoRateLimitAction(() =>
				{
					MarketoResponse resp = null;
					using (HttpWebResponse response = _http.SendRequest(reqUrl, "GET", null, null, null, _accessToken, null, null, null, null))
					{
						JObject json = _http.ParseJsonObject(response, true);
						resp = HandleResponse(json, cmd.GetObject());
						cmd.NextPageToken = resp.NextPageToken;
					}
					return resp;
				});
			}
		}

		/// <summary>
		/// Posts the command's request stream to the rendered REST URL and returns the raw result
		/// array. The stream is opened before DoRateLimitAction and disposed only after the call
		/// and any retries have finished.
		/// </summary>
		public JArray CreateBulkExport(MarketoCommandBase cmd, IParameterCollection parameters)
		{
			JArray resp = null;
			using (Stream mrStr = cmd.GetRequestStream(parameters))
			{
				string reqUrl = _apiEndpoint + (cmd.GetUriBuilder().Render(parameters) as string);
				DoRateLimitAction(() => {
					using (HttpWebResponse response = _http.SendRequest(reqUrl, "POST", mrStr, null, null, _accessToken, null, null, null, null))
					{
						JObject json = _http.ParseJsonObject(response, true);
						MarketoResponse mktResp = HandleResponse(json);
						resp = mktResp.Result;
						}
					}
				);
			}
			return resp;
		}

		/// <summary>
		/// Like CreateBulkExport, except the HTTP method and method name come from the command and
		/// the result is converted to MarketoResult.
		/// </summary>
		public IEnumerable<MarketoResult> ReadExportResults(RequestBody cmd, IParameterCollection parameters)
		{
			IEnumerable<MarketoResult> results = null;
			using (Stream mrStr = cmd.GetRequestStream(parameters))
			{
				string reqUrl = _apiEndpoint + (cmd.GetUriBuilder().Render(parameters) as string);
				DoRateLimitAction(() => {
					using (HttpWebResponse response = _http.SendRequest(reqUrl, cmd.GetHttpMethod(), mrStr, cmd.GetMethodName(), null, _accessToken, null, null, null, null))
					{
						JObject json = _http.ParseJsonObject(response, true);
						results = HandleResponse(json, cmd.GetObject()).GetResult<MarketoResult>();
					}
				});
			}
			return results;
		}

		/// <summary>
		/// Sends batches until GetBatchStream reports a count of 0, collecting each batch's results
		/// in order. The URL is rendered once before the loop, and each batch is a separate
		/// throttled request.
		/// </summary>
		public IEnumerable<MarketoResult> ReadAllResults(RequestBody cmd, IReadOnlyParameterCollection parameters)
		{
			var results = new List<MarketoResult>();
			string reqUrl = _apiEndpoint + (cmd.GetUriBuilder().Render(parameters) as string);
			while (true)
			{
				int count;
				using (Stream batch = cmd.GetBatchStream(parameters, out count))
				{
					if (count == 0)
						break;
					DoRateLimitAction(() => {
						using (HttpWebResponse response = _http.SendRequest(reqUrl, cmd.GetHttpMethod(), batch, cmd.GetMethodName(), null, _accessToken, null, null, null, null))
						{
							JObject json = _http.ParseJsonObject(response, true);
							results.AddRange(HandleResponse(json, cmd.GetObject()).GetResult<MarketoResult>());
						}
					});
				}
			}
			return results;
		}

		/// <summary>
		/// Posts body to a bulk API path and returns exportId from the first result. First() throws
		/// if the result array is empty.
		/// </summary>
		public string FetchText(string relativeUrl, string body)
		{
			string exportId = "";
			using (Stream mrStr = ToMemoryStream(body))
			{
				string reqUrl = _bulkApiEndpoint + relativeUrl;
				DoRateLimitAction(() => {
					using (HttpWebResponse response = _http.SendRequest(reqUrl, "POST", mrStr, null, null, _accessToken, null, null, null, null))
					{
						JObject json = _http.ParseJsonObject(response, true);
						MarketoResponse mktResp = HandleResponse(json);
						exportId = mktResp.Result.First()["exportId"].Value<string>();
					}
				});
			}
			return exportId;
		}

		/// <summary>
		/// Posts with no body. Returns true only if the first result's status is exactly "Queued";
		/// any other status gives false.
		/// </summary>
		public bool IsExportQueued(string relativeUrl)
		{
			var queueable = false;
				string reqUrl = _bulkApiEndpoint + relativeUrl;
				DoRateLimitAction(() => {
					using (HttpWebResponse response = _http.SendRequest(reqUrl, "POST", null, null, null, _accessToken, null, null, null, null))
					{
						JObject json = _http.ParseJsonObject(response, true);
						MarketoResponse mktResp = HandleResponse(json);
						queueable = mktResp.Result.First()["status"].Value<string>() == "Queued";
					}
				}
				);
			return queueable;
		}

		/// <summary>
		/// Polls the export status. Size is read only when the status is "Completed" and is 0 in
		/// every other case. The return value says whether the export has completed.
		/// </summary>
		public bool TryGetFileSize(string relativeUrl, out Int32 size)
		{
			bool finished = false;
			var fileSize = 0;
			string reqUrl = _bulkApiEndpoint + relativeUrl;
			DoRateLimitAction(() => {
				using (HttpWebResponse response = _http.SendRequest(reqUrl, "GET", null, null, null, _accessToken, null, null, null, null))
				{
					JObject json = _http.ParseJsonObject(response, true);
					MarketoResponse mktResp = HandleResponse(json);
					finished = mktResp.Result.First()["status"].Value<string>() == "Completed";
					if (finished)
						fileSize = mktResp.Result.First()["fileSize"].ToObject<int>();
				}
			}
			);
			size = fileSize;
			return finished;
		}

		/// <summary>
		/// Returns the response stream, wrapped in a GZipStream when the content encoding is gzip.
		/// The response is not disposed here, so the caller owns the returned stream.
		/// </summary>
		public Stream OpenDownloadStream(string relativeUrl)
		{
			Stream contentStream = null;
			string reqUrl = _bulkApiEndpoint + relativeUrl;
			DoRateLimitAction(() => { 
				HttpWebResponse response = _http.SendRequest(reqUrl, "GET", null, null, null, _accessToken, 10800 * 1000, null, null, null);
				contentStream = response.GetResponseStream();
				if(response.ContentEncoding == "gzip") 
					contentStream = new System.IO.Compression.GZipStream(contentStream, System.IO.Compression.CompressionMode.Decompress);
			});
			return contentStream;
		}

		/// <summary>
		/// Downloads the file in ranged GETs of at most 31457280 bytes (30 MiB) into outFileName,
		/// replacing any existing file. With a fileSize of 70000000, the first request has start 0
		/// and end argument 31457279. The loop stops once nextPos reaches fileSize.
		/// </summary>
		public void DownloadFileInChunks(
			string relativeUrl,
			Int32 fileSize,
			String outFileName)
		{
			string reqUrl = _bulkApiEndpoint + relativeUrl;
			Int32 maxChunk = 31457280;
			var startPos = 0;
			using (var file = new FileStream(outFileName, FileMode.Create))
			{
				var nextPos = 0;
				do
				{
					nextPos = startPos + maxChunk;
					if (nextPos > fileSize)
						nextPos = fileSize;
					// Copies the bounds into locals captured by the lambda. The request's end
					// argument is one less than nextPos.
					var localStart = startPos;
					var localendPos = nextPos;
					DoRateLimitAction(() => {
						using (HttpWebResponse response = _http.SendRequest(reqUrl, "GET", null, null, null, _accessToken, 10800, localStart, localendPos - 1, null))
						{
							Stream contentStream = response.GetResponseStream();
							if (response.ContentEncoding == "gzip") 
								contentStream = new System.IO.Compression.GZipStream(contentStream, System.IO.Compression.CompressionMode.Decompress);

							// A body between 1 and 499 bytes may be a JSON error. If it contains
							// both requestId and success:false, HandleResponse throws. Otherwise
							// the text is written back as UTF-8 bytes, as ordinary data.
							if ((response.ContentLength > 0)&&(response.ContentLength < 500))
							{
								using (var sr = new StreamReader(contentStream))
								{
									string theRefusal = sr.ReadToEnd();
									if (theRefusal.Contains("\"requestId\":") && theRefusal.Contains("\"success\":false"))
										HandleResponse(JObject.Parse(theRefusal));
									else
									{
										byte[] buffer = Encoding.UTF8.GetBytes(theRefusal);
										file.Write(buffer, 0, buffer.Length);
									}
								}
							}
							else
								contentStream.CopyTo(file);
						}
					});
					startPos += (maxChunk - 1);
				}
				while (nextPos < fileSize);
			}
		}

		private static readonly string leadReadUrl = "/v1/activities.json?batchSize=1&activityTypeIds=12&fields=activityDate&nextPageToken=";

		/// <summary>
		/// Gets a paging token from a fixed early date, then asks for one activity. It parses that
		/// activity's activityDate with three accepted formats in invariant culture, adjusted to
		/// UTC. If no row comes back it returns a fixed fallback date.
		/// </summary>
		public DateTime GetLastActivityDate()
		{
			string token = GetPagingToken( new DateTime(2000, 1, 1));
			string reqUrl = _apiEndpoint + leadReadUrl + token;
			MarketoResponse response = DoRateLimitAction(() => {
				using (HttpWebResponse httpResp = _http.SendRequest(reqUrl, "GET", null, null, null, _accessToken, null, null, null, null))
				{
					JObject json = _http.ParseJsonObject(httpResp, true);
					return HandleResponse(json);
				}
			});
			// Success is always true at this point, because HandleResponse throws otherwise. The
			// real test is whether the result array has a row.
			if (response.Success && response.Result != null && response.Result.Count() > 0)
			{
				string row = response.Result[0]["activityDate"].Value<string>();
				return DateTime.ParseExact(row, 
					new string[] { "yyyy-MM-ddTHH:mm:ssZK", "MM/dd/yyyy HH:mm:ss", "yyyy-MM-dd"},
					System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat, 
					System.Globalization.DateTimeStyles.AdjustToUniversal);
			}
			return new DateTime(2008, 1, 1);
		}

		private static readonly string pagingTokenPath = "/v1/activities/pagingtoken.json?sinceDatetime=";
		/// <summary>
		/// The time is written as given with a literal Z appended, and DateTime.Kind is not
		/// converted. Returns the token from the reply.
		/// </summary>
		private string GetPagingToken(DateTime since)
		{
			var reqUrl = _apiEndpoint + pagingTokenPath + since.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
			return DoRateLimitAction(()=> {
				using (HttpWebResponse response = _http.SendRequest(reqUrl, "GET", null, null, null, _accessToken, null, null, null, null))
				{
					JObject json = _http.ParseJsonObject(response, true);
					MarketoResponse resp = HandleResponse(json);
					return (resp.Success) ? resp.NextPageToken : null;
				}
			});
		}

		/// <summary>
		/// AccessTokenExpired and ServiceUnavailable count as transient if either appears in the
		/// code list. Every other case falls back to the base rules.
		/// </summary>
		protected override bool IsTransientError(Exception ex)
		{
			var mex = ex as MarketoException;
			if (mex != null && mex.MarketoErrors != null)
			{
				foreach (var error in mex.MarketoErrors)
					switch (error)
					{
						case MarketoErrorCode.AccessTokenExpired:
						case MarketoErrorCode.ServiceUnavailable:
							return true;
						default:
							break;
					}
			}
			return base.IsTransientError(ex);
		}
		#endregion

		/// <summary>
		/// Wraps the void action in a Func returning 0 so it can share ExecuteWithRetry. Throttle
		/// runs once before and RecordRequest once after, so all retries inside count as one
		/// recorded request.
		/// </summary>
		private void DoRateLimitAction(Action action)
		{
			_rateLimit.Throttle();
			try
			{
				Func<int> withAction = delegate 
				{
					action();
					return 0;
				};
				ExecuteWithRetry(withAction);
			}
			finally
			{
				_rateLimit.RecordRequest();
			}
		}

		/// <summary>
		/// Returns the action's value. It throttles and records in the same order, and
		/// RecordRequest sits in finally so failed calls are counted too.
		/// </summary>
		private T DoRateLimitAction<T>(Func<T> action)
		{
			_rateLimit.Throttle();
			try
			{
				return ExecuteWithRetry(action);
			}
			finally
			{
				_rateLimit.RecordRequest();
			}
		}

	}
}
