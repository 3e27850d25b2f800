/*
 * Connects the SQL layer to the MailChimp web API. CreateOperation turns parsed statement nodes
 * into operation objects that receive this service, and Execute, Create, Update and Delete each
 * format a MailChimpQuery against the parameters and send it through the REST client.
 * InternalLogin must run first, because it builds the authorizer, the REST client and the baseUrl
 * template that every call formats; InternalLogout clears the first two. Create and Update also
 * issue extra subscribe or unsubscribe calls when a statement's static returning values carry a
 * Subscribed or Unsubscribed status. Failures reach callers as MailChimpException through
 * WrapException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Devart.Data.MailChimp;
using Devart.Data.Rest;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
	#region MailChimpService

	internal class MailChimpService : ServiceBase, IMailChimpService
	{
		#region Constructors

		public MailChimpService(MailChimpConnectionOptions connectOptions) :
			base(connectOptions, "mailchimp")
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Hides the base property with the concrete type. The constructor hands a
		/// MailChimpConnectionOptions to the base, so the cast matches what was passed.
		/// </summary>
		internal new MailChimpConnectionOptions ConnectOptions
		{
			get
			{
				return (MailChimpConnectionOptions)base.ConnectOptions;
			}
		}

		#endregion

		#region Override

		/// <summary>
		/// Union and Select both become select operations, and they are the only cases that pass
		/// byPassCache on. Any other node type falls back to ServiceBase.
		/// </summary>
		public override IOperation CreateOperation(Devart.Data.Expressions.SqlNode statement, bool byPassCache = false)
		{
			switch (statement.Type)
			{
				case Devart.Data.Expressions.SqlNodeType.Union:
					return new MailChimpSelectOperation(this, (Devart.Data.Expressions.SqlUnion)statement, byPassCache);
				case Devart.Data.Expressions.SqlNodeType.Select:
					return new MailChimpSelectOperation(this, (Devart.Data.Expressions.SqlSelect)statement, byPassCache);
				case Devart.Data.Expressions.SqlNodeType.Delete:
					return new MailChimpDeleteOperation(this, (Devart.Data.Expressions.SqlDelete)statement);
				case Devart.Data.Expressions.SqlNodeType.Insert:
					return new MailChimpInsertOperation(this, (Devart.Data.Expressions.SqlInsert)statement);
				case Devart.Data.Expressions.SqlNodeType.Update:
					return new MailChimpUpdateOperation(this, (Devart.Data.Expressions.SqlUpdate)statement);
				case Devart.Data.Expressions.SqlNodeType.StoredProcedure:
					return new MailChimpCallOperation(this, (Devart.Data.Expressions.SqlStoredProcedure)statement);
				default:
					return base.CreateOperation(statement, byPassCache);
			}
		}

		public string GetAPIKey()
		{
			return ConnectOptions.APIKey;
		}

		#endregion

		#region Data Access

		/// <summary>
		/// Format template with one {0} slot for the version path, for example the host root
		/// followed by {0}, filled with 3.0/lists. It is set by InternalLogin, so no call can build
		/// a URL before login.
		/// </summary>
		private string baseUrl;
		/// <summary>
		/// Both stay null until InternalLogin and are cleared again by InternalLogout.
		/// </summary>
		private JsonRestClient restClient;
		private IAuthorizer authorizer = null;

		/// <summary>
		/// Adds an Authorization header of the form "apikey &lt;key&gt;" to each request sent
		/// through MailChimpFailoverApiCall.
		/// </summary>
		private class Authorizer : IAuthorizer
		{
			private const string AuthorizationHeader = "Authorization";
			private string apiKey;

			public Authorizer(string apiKey)
			{
				if (string.IsNullOrEmpty(apiKey))
					throw new ArgumentException("API key cannot be null or empty.");
				this.apiKey = apiKey;
			}

			public void Authorize(System.Net.WebRequest webRequest)
			{
				webRequest.Headers.Add(AuthorizationHeader, "apikey " + apiKey);
			}
		}

		/// <summary>
		/// Sets :apikey before formatting, so a key placeholder in the body resolves. A non-empty
		/// formatted body is sent as POST, and an empty one as GET with no body. For a v3 query the
		/// URL takes 3.0/ plus the formatted Uri; otherwise it takes 2.0/ plus MethodUrl, so
		/// MethodUrl lists/subscribe yields the base followed by 2.0/lists/subscribe.
		/// </summary>
		public JToken Execute(MailChimpQuery query, IParameters parameters)
		{
			parameters[":apikey"].Value = ConnectOptions.APIKey;
			string entity = (string)query.Format(parameters);
			if (!string.IsNullOrEmpty(entity))
			{
				// The body stream is disposed once the API call returns.
				using (Stream requestBody = CreateDataStream(entity))
					return MailChimpFailoverApiCall(string.Format(baseUrl, query.IsAPIv3 ? "3.0/" + query.Uri.Format(parameters) :
						"2.0/" + query.MethodUrl), "POST", requestBody);
			}
			else
				return MailChimpFailoverApiCall(string.Format(baseUrl, query.IsAPIv3 ? "3.0/" + query.Uri.Format(parameters) :
					"2.0/" + query.MethodUrl), "GET", null);
		}

		/// <summary>
		/// Runs the insert. For a lists/subscribe insert whose static values give status
		/// Unsubscribed, it then unsubscribes the new member, taking the list id from static column
		/// 1 and the member id from the reply's returning id column. An Unsubscribed insert is
		/// therefore a subscribe followed by an unsubscribe.
		/// </summary>
		public JToken Create(MailChimpQuery query, IParameters parameters)
		{
			parameters[":apikey"].Value = ConnectOptions.APIKey;
			JToken result = Execute(query, parameters);
			if (query.MethodUrl == "lists/subscribe" && query.StaticReturning != null)
			{
				FieldInfoCollection returningFields = new FieldInfoCollection();
				returningFields.Add(new FieldInfo(Metadata.GetObject("ListMembers").GetField("Status")));
				returningFields.Add(new FieldInfo(Metadata.GetObject("ListMembers").GetField("ListId")));
				StaticRowsResultSet staticResultSet = new StaticRowsResultSet(query.StaticReturning, returningFields, parameters);
				// Read moves onto the first row of static values before the column getters below
				// are used.
				staticResultSet.Read();
				if (!staticResultSet.IsDBNull(0) && staticResultSet.GetString(0) == "Unsubscribed")
					UnsubscribeListMember(staticResultSet.GetString(1), (string)result[query.ReturningIdColumnName], parameters);
			}
			return result;
		}

		public JToken Update(MailChimpQuery query, IParameters parameters)
		{
			parameters[":apikey"].Value = ConnectOptions.APIKey;
			StaticRowsResultSet staticResultSet = null;
			// Four static columns are read: 0 Status, 1 ListId, 2 Id and 3 IsEmpty. A Subscribed
			// status triggers a subscribe before the update, and an Unsubscribed status triggers
			// an unsubscribe after it.
			if (query.MethodUrl == "lists/update-member" && query.StaticReturning != null)
			{
				FieldInfoCollection returningFields = new FieldInfoCollection();
				returningFields.Add(new FieldInfo(Metadata.GetObject("ListMembers").GetField("Status")));
				returningFields.Add(new FieldInfo(Metadata.GetObject("ListMembers").GetField("ListId")));
				returningFields.Add(new FieldInfo(Metadata.GetObject("ListMembers").GetField("Id")));
				returningFields.Add(new FieldInfo { Name = "IsEmpty", DbType = DbType.Boolean });
				staticResultSet = new StaticRowsResultSet(query.StaticReturning, returningFields, parameters);
				staticResultSet.Read();
				if (!staticResultSet.IsDBNull(0) && staticResultSet.GetString(0) == "Subscribed")
					SubscribeListMember(staticResultSet.GetString(1), staticResultSet.GetString(2), parameters);
			}
			// When IsEmpty is true, the update call is skipped and an empty JObject is returned,
			// though the status handling around it still runs.
			JToken result = new JObject();
			if (staticResultSet == null || !staticResultSet.GetBoolean(3))
			{
				result = Execute(query, parameters);
				// A reply with a non-empty errors array becomes a MailChimpException carrying the
				// first entry's error text.
				if (result["errors"] != null && result["errors"] is JArray && ((JArray)result["errors"]).Count > 0)
					throw new MailChimpException(result["errors"].First()["error"].ToString());
			}
			if (staticResultSet != null && !staticResultSet.IsDBNull(0) && staticResultSet.GetString(0) == "Unsubscribed")
				UnsubscribeListMember(staticResultSet.GetString(1), staticResultSet.GetString(2), parameters);
			return result;
		}

		/// <summary>
		/// Builds a v2 lists/unsubscribe body by hand. The key is a placeholder bound to :apikey,
		/// the member is addressed by leid, and the delete, goodbye and notify flags are all false.
		/// </summary>
		private void UnsubscribeListMember(string listId, string id, IParameters parameters)
		{
			MailChimpQuery query = new MailChimpQuery();
			query.MethodUrl = "lists/unsubscribe";
			query.BeginObject();
			query.AppendPropertyName("apikey");
			query.AppendPlaceholder(parameters.GetOrdinal(":apikey"), null, null);
			query.AppendPropertyName("id");
			query.AppendValue(listId, DbType.String, null);
			query.AppendPropertyName("email");
			query.BeginObject();
			query.AppendPropertyName("leid");
			query.AppendValue(id, DbType.String, null);
			query.EndObject();
			query.AppendPropertyName("delete_member");
			query.AppendValue(false, DbType.Boolean, null);
			query.AppendPropertyName("send_goodbye");
			query.AppendValue(false, DbType.Boolean, null);
			query.AppendPropertyName("send_notify");
			query.AppendValue(false, DbType.Boolean, null);
			query.EndObject();

			try
			{
				Execute(query, parameters);
			}
			catch (MailChimpException e)
			{
				// A member who is already off the list is not treated as an error, so repeating
				// the unsubscribe succeeds; any other MailChimpException propagates.
				if (!e.Message.Contains(" is not subscribed to list "))
					throw;
			}
		}

		/// <summary>
		/// Resubscribes the member by leid with double_optin off and update_existing on.
		/// </summary>
		private void SubscribeListMember(string listId, string id, IParameters parameters)
		{
			MailChimpQuery query = new MailChimpQuery();
			query.MethodUrl = "lists/subscribe";
			query.BeginObject();
			query.AppendPropertyName("apikey");
			query.AppendPlaceholder(parameters.GetOrdinal(":apikey"), null, null);
			query.AppendPropertyName("id");
			query.AppendValue(listId, DbType.String, null);
			query.AppendPropertyName("double_optin");
			query.AppendValue(false, DbType.Boolean, null);
			query.AppendPropertyName("update_existing");
			query.AppendValue(true, DbType.Boolean, null);
			query.AppendPropertyName("email");
			query.BeginObject();
			query.AppendPropertyName("leid");
			query.AppendValue(id, DbType.String, null);
			query.EndObject();
			query.EndObject();

			try
			{
				Execute(query, parameters);
			}
			catch (MailChimpException e)
			{
				// An already-subscribed member counts as success; the check matches only the end
				// of the message.
				if (!e.Message.EndsWith(" is already subscribed to the list."))
					throw;
			}
		}

		/// <summary>
		/// Applies the same errors-array check as Update, but the reply itself is discarded.
		/// </summary>
		public void Delete(MailChimpQuery query, IParameters parameters)
		{
			parameters[":apikey"].Value = ConnectOptions.APIKey;
			JToken reply = Execute(query, parameters);
			if (reply["errors"] != null && reply["errors"] is JArray && ((JArray)reply["errors"]).Count > 0)
				throw new MailChimpException(reply["errors"].First()["error"].ToString());
		}

		/// <summary>
		/// Sends through the base InvokeApiCall, attaching the authorizer to the request and
		/// parsing the reply as a JSON object or array.
		/// </summary>
		private JToken MailChimpFailoverApiCall(string url, string method, Stream requestBody)
		{
			return InvokeApiCall(() =>
			{
				System.Net.HttpWebResponse httpResponse = restClient.SendRequestBase(url, method, requestBody, null, null, authorizer);
				return restClient.ReadJObjectOrArray(httpResponse);
			});
		}

		#endregion

		#region ServiceBase implementation

		protected override void InternalLogin()
		{
			if (string.IsNullOrEmpty(ConnectOptions.APIKey))
				throw new JsonRestServiceException("API Key is invalid.");
			authorizer = new Authorizer(ConnectOptions.APIKey);
			restClient = new JsonRestClient(ConnectOptions.GetWebProxy(), false, false);
			// If the key's last dash sits at index 0 or is absent, the OAuth branch below is
			// taken. For a key ending in -us5, apiDomain is us5: a v2 helper/ping POST goes to
			// that host, and baseUrl becomes that host's root plus {0}.
			int domainIndex = ConnectOptions.APIKey.LastIndexOf('-');
			if (domainIndex > 0)
			{
				string apiDomain = ConnectOptions.APIKey.Substring(domainIndex + 1);
				string oldVersionRequest = string.Format("https://{0}.api.mailchimp.com/2.0/", apiDomain) + "{0}";
				JObject headers = new JObject();
				headers.Add("apikey", ConnectOptions.APIKey);
				using (Stream requestBody = CreateDataStream(headers.ToString()))
				{
					// The ping reply is not read. No authorizer is passed because the key travels
					// in the JSON body.
					JObject reply = restClient.SendRequest(string.Format(oldVersionRequest, "helper/ping"), "POST", requestBody, "application/json", (IAuthorizer)null, ConnectOptions.ConnectionTimeout);
				}
				baseUrl = string.Format("https://{0}.api.mailchimp.com/", apiDomain) + "{0}";
			}
			else
			{
				// Otherwise the key is used as an OAuth token. An error_description string in the
				// metadata reply is thrown as its text. A string api_endpoint is required, and it
				// becomes baseUrl with /{0} appended.
				Dictionary<string, string> headers = new Dictionary<string, string>();
				headers["Authorization"] = "OAuth " + ConnectOptions.APIKey;
				JObject reply = restClient.SendRequest("https://login.mailchimp.com/oauth2/metadata", "GET", headers, (string)null, ConnectOptions.ConnectionTimeout);
				JToken errorDescription = reply["error_description"];
				if (errorDescription != null && errorDescription.Type == JTokenType.String)
					throw new InvalidOperationException((string)errorDescription);
				JToken apiEndpoint = reply["api_endpoint"];
				if (apiEndpoint == null || apiEndpoint.Type != JTokenType.String || string.IsNullOrEmpty((string)apiEndpoint))
					throw new InvalidOperationException("Login failed.");
				baseUrl = (string)apiEndpoint + "/{0}";
			}
		}

		protected override void InternalLogout()
		{
			authorizer = null;
			restClient = null;
		}

		protected override IServiceMetadata CreateMetadata(IMetadataStore store)
		{
			MailChimpMetadata metadata = new MailChimpMetadata(this, store, ConnectOptions);
			return metadata;
		}

		/// <summary>
		/// This service classifies no exception as unauthorized.
		/// </summary>
		protected override bool IsUnauthorizedException(Exception ex)
		{
			return false;
		}

		/// <summary>
		/// Prefers the error string from the REST reply body over the exception message. It drops
		/// the inner exception when that exception carries only the generic HTTP 500 text.
		/// </summary>
		protected override DbException WrapException(Exception ex)
		{
			if (ex is JsonRestServiceException)
			{
				JsonRestServiceException restException = (JsonRestServiceException)ex;
				string errorMessage = restException.Message;
				if (restException.Error != null)
				{
					JToken message = restException.Error["error"];
					if (message != null && message.Type == JTokenType.String)
						errorMessage = (string)message;
				}
				Exception innerException = null;
				if (restException.InnerException != null && restException.InnerException.Message != "The remote server returned an error: (500) Internal Server Error.")
					innerException = restException.InnerException;
				return new MailChimpException(errorMessage, innerException);
			}
			else
				return new MailChimpException(ex.Message, ex);
		}

		/// <summary>
		/// Only the API key feeds the hash, so options that differ in proxy or timeout but share a
		/// key hash the same.
		/// </summary>
		protected override int HashConnectOptions(SqlShimConnectionOptions options)
		{
			MailChimpConnectionOptions connectionOptions = (MailChimpConnectionOptions)options;
			int hash = connectionOptions.APIKey.GetHashCode();
			return hash;
		}

		#endregion
	}
	#endregion
}
