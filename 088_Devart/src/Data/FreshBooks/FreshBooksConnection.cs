/*
 * Connects to a REST API using OAuth tokens and maps its failures to FreshBooksException.
 * ResetConnection takes an access token from a temp file or the settings, refreshes it when
 * needed, builds a RestClient and checks it by fetching the current user. GetResource runs GET
 * requests through ExecuteWithRetry with that authorizer and turns optional errors into a null
 * result. Execute maps SQL node types to command classes. GetUpdatedIds builds a SELECT for rows
 * marked Deleted within a time window.
 */
namespace Devart.Data.FreshBooks {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Data.Common;
	using Devart.Data;
	using Devart.Data.Rest;
	using Devart.Data.Expressions;
	using Newtonsoft.Json.Linq;

	internal partial class FreshBooksConnection : ConnectionBase, RequestContext, IDataCommand, IDisposable {
		public FreshBooksConnection(FreshBooksOptions settings)
			: base(settings, "freshbooks") { 
			this.settings = settings;
		}

		private const string BaseUri = "https://api.freshbooks.com";
		private FreshBooksOptions settings;
		private RestClient restClient;
		private IRestRequestFilter oAuthHeader;
		private string serverVersion;
		private string host;

		public string GetAccountId() {
			return serverVersion;
		}
		public string GetAccessToken() {
			return host;
		}
		public bool HasSettings() {
			if (settings == null)
				return false;
			// False when settings is null, otherwise the IncludeDeleted flag.
			return settings.IncludeDeleted;
		}

		public JObject GetResource(DateUtcAdapter request, IParameterCollection command) {

			// The path comes from request.GetValue(command) and is appended to ApiUri, not to the
			// BaseUri constant.
			string requestUri = string.Format("{0}/{1}", ApiUri, request.GetValue(command));

			JObject result = null;
			// When the request value is null, no call is made and null is returned.
			if (!request.IsNullValue) {
				try {

					result = ExecuteWithRetry<JObject>(() => (JObject)restClient.RequestJson(requestUri, "GET", request.FormatString, oAuthHeader));
				}
				catch(FreshBooksException ex) {
					// Codes accepted by IsOptionalException leave result null. Any other
					// FreshBooksException is rethrown with its stack intact.
					if (!IsOptionalException(ex)) {
						throw;
					}
				}
			}

			return result;
		}

		public int[] GetUpdatedIds(string tableName, DateTime dateFrom, DateTime dateTo, bool includeFrom, bool includeTo) {
			List<int> result = new List<int>();

			
			TableDefinition table = (TableDefinition)Parameters.GetColumn(tableName);
			// Tables that are not cacheable, or have no State column, yield an empty array.
			if (table.IsCacheable && table.HasTable("State")) {

				// Selects the single primary-key column where State = 'Deleted' and Updated lies
				// between the bounds. For example, includeFrom true and includeTo false give
				// Updated >= dateFrom AND Updated < dateTo. Single throws unless exactly one field
				// is primary.
				SqlSelect sqlTable = new SqlSelect() {
					From = new SqlTable(tableName),
					Columns = new List<SqlColumn>() { new SqlColumn() { Name = table.Fields.Single(c => c.Primary).Name }  },
					Where = new SqlBinary(BinaryOperation.And,
							new SqlBinary(BinaryOperation.Equals, new SqlColumn() { Name = "State", TableName = tableName }, new SqlConstant() { Value = "Deleted", ValueType = SqlDataType.String }),
							new SqlBinary(BinaryOperation.And,
								new SqlBinary(includeFrom ? BinaryOperation.GreaterThanOrEquals : BinaryOperation.GreaterThan, new SqlColumn() { Name = "Updated", TableName = tableName }, new SqlConstant() { Value = dateFrom, ValueType = SqlDataType.DateTime }),
								new SqlBinary(includeTo ? BinaryOperation.LessThanOrEquals : BinaryOperation.LessThan, new SqlColumn() { Name = "Updated", TableName = tableName }, new SqlConstant() { Value = dateTo, ValueType = SqlDataType.DateTime })))
				};

				bool nested = table.GetTable("Updated").Filterable;
				SelectCommand2 cmd = new SelectCommand2(this, sqlTable, nested);
				IDataRecordReader r = cmd.Read(null, FetchMode.Buffered);
				// Each row's first column, the primary key, is read as an Int32.
				while(r.NextResult()) {
					result.Add(r.GetInt32(0));
				}
			}

			return result.ToArray();			
		}

		/// <summary>
		/// Any node type not listed falls back to the base Execute.
		/// </summary>
		public override IDataReaderCore Execute(SqlNode node, bool nested = false) {
			switch (node.Type) {
				case SqlNodeType.Union:
					return new SelectCommand2(this, (SqlUnion)node, nested);
				case SqlNodeType.Select:
					return new SelectCommand2(this, (SqlSelect)node, nested);
				case SqlNodeType.Delete:
					return new DeleteCommand2(this, (SqlDelete)node);
				case SqlNodeType.Insert:
					return new InsertCommand2(this, (SqlInsert)node);
				case SqlNodeType.Update:
					return new UpdateCommand2(this, (SqlUpdate)node);
				case SqlNodeType.StoredProcedure:
					return new GetDeletedProcedure(this, (SqlStoredProcedure)node);
				default:
					return base.Execute(node, nested);
			}
		}

		#region ConnectionBase2 implementation

		protected override void ResetConnection() {
			if (restClient != null) {
				try {
					CheckCredentials();
					return;
				} catch {
				}
			}

			string acccessToken = null;
			string tokenSecret = null;

			if (File.Exists(this.settings.TempFile)) {
				int maxLength = 100;
				string[] parts = FileHelper.ReadAllLinesRetry(this.settings.TempFile, 100, maxLength);

				if (parts.Length > 0)
					acccessToken = parts[0].Trim();
				if (parts.Length > 1)
					tokenSecret = parts[1].Trim();
			}

			if (string.IsNullOrEmpty(tokenSecret))
				tokenSecret = settings.PartnerToken;

			if (string.IsNullOrEmpty(acccessToken))
				acccessToken = settings.OAuthToken;

			// Example: an existing client fails, and the file holds both tokens. The secret is
			// present and restClient is non-null, so AuthToken fetches new tokens and writes them
			// back to the file.
			if (!string.IsNullOrEmpty(tokenSecret) && (string.IsNullOrEmpty(acccessToken) || restClient != null)) {

				// Retrieve new tokens
				string secret;
				acccessToken = AuthToken(settings.ClientId, settings.ClientSecret, tokenSecret, out secret);

				if (!string.IsNullOrEmpty(settings.TempFile)) {
					int maxLength = 100;
					FileHelper.WriteAllLinesRetry(settings.TempFile, new string[] { acccessToken, secret }, 100, maxLength);
				}
			}

			oAuthHeader = new AccessTokenAuthorizer(acccessToken);

			// The client is replaced and checked once more. Any failure in CheckCredentials
			// propagates to the caller.
			restClient = new RestClient(settings.GetRestProxy(), false, false);

			CheckCredentials();
		}

		/// <summary>
		/// Clearing restClient means the next ResetConnection skips the quick check. It refreshes
		/// only if no access token can be found.
		/// </summary>
		protected override void Disconnect() {
			oAuthHeader = null;
			restClient = null;
			serverVersion = null;
			host = null;
		}

		protected override IColumnCollection CreateSession(INameMapper credentials) {
			return FreshBooksModel.Instance;
		}

		protected override int GetRetryLimit(ConnectionOptions model) {
			FreshBooksOptions s = (FreshBooksOptions)model;
			return s.UserName.GetHashCode() ^ s.Password.GetHashCode();
		}

		/// <summary>
		/// Only a RestException with status 401 counts as a lost session, which lets the base retry
		/// logic log in again.
		/// </summary>
		protected override bool IsSessionLost(Exception ex) {
			// Workaround for unauthorized request
			if (ex is RestException && ((RestException)ex).StatusCode() == HttpStatusCode.Unauthorized) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Example: a 401 with body message "x" gives "Authorization failed: x", code "0". A 404
		/// keeps the message with code "404". Other JSON bodies let ParseErrorMessage replace the
		/// message and code. Non-REST exceptions are wrapped with the original as inner.
		/// </summary>
		protected override DbException WrapException(Exception ex) {
			if (ex is FreshBooksException)
				return (FreshBooksException)ex;

			if (ex is RestResponseException) {
				var re = (RestResponseException)ex;
				string message = re.Message;
				string code = "0";

				if (re.StatusCode() == HttpStatusCode.Unauthorized) {
					message = "Authorization failed";
					if (re.Response() != null) {
						string errorMesage = (string)re.Response()["message"];
						if (!string.IsNullOrEmpty(errorMesage))
							message = string.Format("{0}: {1}", message, errorMesage);
					}
				} else if (re.StatusCode() == HttpStatusCode.NotFound) {
					code = "404";
				} else if (re.Response() != null && re.Response() is JObject) {
					string serverMessage = ParseErrorMessage((JObject)re.Response(), ref code);
					if (!string.IsNullOrEmpty(serverMessage))
						message = serverMessage;
				}

				return new FreshBooksException(message, code);
			}

			return new FreshBooksException(ex.Message, ex);
		}

		#endregion


		#region Additional methods

		/// <summary>
		/// Code "404", which WrapException sets on NotFound, and code "13009" are treated as
		/// optional.
		/// </summary>
		private bool IsOptionalException(FreshBooksException ex, string entityName = "") {
			// Ignore unsupported requests
			if (ex.Code == "404")
				return true;

			if (ex.Code == "13009")
				return true;
			return false;
		}

		/// <summary>
		/// Fails before any request if no client exists. Otherwise it fetches the current user with
		/// the authorizer and passes the reply to ParseVersion with the configured account name.
		/// </summary>
		private void CheckCredentials() {
			if (restClient == null)
				throw new ArgumentNullException("RestClient");

			JObject response = restClient.RequestObject(ApiUri + "/auth/api/v1/users/me", "GET", null, oAuthHeader);

			ParseVersion(response, this.settings.AccountName);
		}
		#endregion
	}
}
