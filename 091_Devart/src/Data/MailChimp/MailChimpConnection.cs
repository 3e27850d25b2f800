using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Devart.Data;
using Devart.Data.Expressions;
using Devart.Data.Rest;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
	internal partial class MailChimpConnection : ConnectionBase, IApiConnection, IDataCommand, IDisposable
	{
		private string urlFormat;

		private RestClient client;

		private IRestRequestFilter requestOptions;

		internal MailChimpConnection2 Options => (MailChimpConnection2)base.Options;

		/// <summary>
		/// Maps each statement kind to its command class; anything else goes to the base.
		/// </summary>
		public override IDataReaderCore Execute(SqlNode A_0, bool A_1 = false)
		{
			switch (A_0.Type)
			{
			case SqlNodeType.Union:
				return new MailChimpSelectCommand((IApiConnection)this, (SqlUnion)A_0, A_1);
			case SqlNodeType.Select:
				return new MailChimpSelectCommand((IApiConnection)this, (SqlSelect)A_0, A_1);
			case SqlNodeType.Delete:
				return new DeleteCommand2(this, (SqlDelete)A_0);
			case SqlNodeType.Insert:
				return new InsertCommand2(this, (SqlInsert)A_0);
			case SqlNodeType.Update:
				return new MailChimpUpdateBuilder(this, (SqlUpdate)A_0);
			case SqlNodeType.StoredProcedure:
				return new FakeDeletedProcedure(this, (SqlStoredProcedure)A_0);
			default:
				return base.Execute(A_0, A_1);
			}
		}

		public string GetApiKey()
		{
			return Options.GetApiKey();
		}

		public JToken ExecuteRequest(ApiRequestSettings A_0, IParameterCollection A_1)
		{
			string body = null;
			// Only POST, PUT and PATCH send a body; an empty body is sent as no stream.
			if (A_0.WebRequestMethod == "POST" || A_0.WebRequestMethod == "PUT" || A_0.WebRequestMethod == "PATCH")
			{
				body = (string)A_0.GetValue(A_1);
			}
			if (!string.IsNullOrEmpty(body))
			{
				// The stream is disposed once the request completes.
				using (Stream stream = ToMemoryStream(body))
				{
					return PerformRequest(string.Format(urlFormat, A_0.Uri.GetValue(A_1)), A_0.WebRequestMethod, stream);
				}
			}
			return PerformRequest(string.Format(urlFormat, A_0.Uri.GetValue(A_1)), A_0.WebRequestMethod, null);
		}

		public JToken SendRequest(ApiRequestSettings A_0, IParameterCollection A_1)
		{
			return ExecuteRequest(A_0, A_1);
		}

		public JToken SendQuery(ApiRequestSettings A_0, IParameterCollection A_1)
		{
			return ExecuteRequest(A_0, A_1);
		}

		public void Submit(ApiRequestSettings A_0, IParameterCollection A_1)
		{
			ExecuteRequest(A_0, A_1);
		}

		private JToken PerformRequest(string A_0, string A_1, Stream A_2)
		{
			return ExecuteWithRetry<JToken>(delegate
			{
				Dictionary<string, string> headers = new Dictionary<string, string>();
				// PATCH is sent as POST with a method-override header.
				if (A_1 == "PATCH")
				{
					A_1 = "POST";
					headers.Add("X-HTTP-Method-Override", "PATCH");
				}
				HttpWebResponse response = client.SendRequest(A_0, A_1, A_2, null, headers, requestOptions, null, null, null, null);
				// The response body is parsed as JSON.
				return client.ParseResponseToken(response, true);
			});
		}

		public MailChimpConnection(MailChimpConnection2 A_0)
			: base(A_0, "mailchimp")
		{
		}

		/// <summary>
		/// Client and options are dropped here and have to be set up again before the next request.
		/// </summary>
		protected override void Disconnect()
		{
			requestOptions = null;
			client = null;
		}

		protected override IColumnCollection CreateSession(INameMapper A_0)
		{
			// Lists and ListMergeFields are loaded up front.
			MailChimpSchemaBuilder metadata = new MailChimpSchemaBuilder(this, A_0, Options);
			EntityDefinition lists = (EntityDefinition)metadata.GetColumn("Lists");
			lists.EnsureLoaded();
			EntityDefinition mergeFields = (EntityDefinition)metadata.GetColumn("ListMergeFields");
			mergeFields.EnsureLoaded();
			return metadata;
		}

		protected override bool IsSessionLost(Exception A_0)
		{
			// Failed requests are never retried.
			return false;
		}

		protected override int GetRetryLimit(ConnectionOptions A_0)
		{
			MailChimpConnection2 options = (MailChimpConnection2)A_0;
			// Connections are grouped by a hash of the API key alone, so equal keys share a group.
			return options.GetApiKey().GetHashCode();
		}

		private class ApiKeyAuthenticator : IRestRequestFilter
		{
			private const string HeaderName = "Authorization";

			private string apiKey;

			public ApiKeyAuthenticator(string A_0)
			{
				// A null or empty key is rejected when the authenticator is created, not when a
				// request is sent.
				if (string.IsNullOrEmpty(A_0))
				{
					throw new ArgumentException("API key cannot be null or empty.");
				}
				apiKey = A_0;
			}

			public void Apply(WebRequest A_0)
			{
				// The header value is "apikey " followed by the key.
				A_0.Headers.Add(HeaderName, "apikey " + apiKey);
			}
		}
	}
}
