/*
 * Connection to the MailChimp REST API. Execute routes each parsed SQL statement to a select,
 * insert, update, delete or procedure command, and those commands call back into ExecuteRequest.
 * ExecuteRequest builds the URL from urlFormat and the request's Uri, attaches a JSON body for
 * write methods, and sends it with RestClient inside ExecuteWithRetry. Opening a session builds
 * the schema and loads the Lists and ListMergeFields tables up front.
 */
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
		/// Both unions and plain selects go to MailChimpSelectCommand. Any other node type is left
		/// to the base class.
		/// </summary>
		public override IDataReaderCore Execute(SqlNode node, bool flag = false)
		{
			switch (node.Type)
			{
			case SqlNodeType.Union:
				return new MailChimpSelectCommand((IApiConnection)this, (SqlUnion)node, flag);
			case SqlNodeType.Select:
				return new MailChimpSelectCommand((IApiConnection)this, (SqlSelect)node, flag);
			case SqlNodeType.Delete:
				return new DeleteCommand2(this, (SqlDelete)node);
			case SqlNodeType.Insert:
				return new InsertCommand2(this, (SqlInsert)node);
			case SqlNodeType.Update:
				return new MailChimpUpdateBuilder(this, (SqlUpdate)node);
			case SqlNodeType.StoredProcedure:
				return new FakeDeletedProcedure(this, (SqlStoredProcedure)node);
			default:
				return base.Execute(node, flag);
			}
		}

		public string GetApiKey()
		{
			return Options.GetApiKey();
		}

		/// <summary>
		/// Only POST, PUT and PATCH carry a body, taken from the request's JSON writer. An empty or
		/// null body is sent as no stream at all. The disposable memory stream lives only for the
		/// duration of the call.
		/// </summary>
		public JToken ExecuteRequest(ApiRequestSettings request, IParameterCollection parameters)
		{
			string body = null;
			if (request.WebRequestMethod == "POST" || request.WebRequestMethod == "PUT" || request.WebRequestMethod == "PATCH")
			{
				body = (string)request.GetValue(parameters);
			}
			if (!string.IsNullOrEmpty(body))
			{
				using (Stream stream = ToMemoryStream(body))
				{
					return PerformRequest(string.Format(urlFormat, request.Uri.GetValue(parameters)), request.WebRequestMethod, stream);
				}
			}
			return PerformRequest(string.Format(urlFormat, request.Uri.GetValue(parameters)), request.WebRequestMethod, null);
		}

		/// <summary>
		/// SendRequest and SendQuery both just return ExecuteRequest's result, while Submit
		/// discards it.
		/// </summary>
		public JToken SendRequest(ApiRequestSettings request, IParameterCollection parameters)
		{
			return ExecuteRequest(request, parameters);
		}

		public JToken SendQuery(ApiRequestSettings request, IParameterCollection parameters)
		{
			return ExecuteRequest(request, parameters);
		}

		public void Submit(ApiRequestSettings request, IParameterCollection parameters)
		{
			ExecuteRequest(request, parameters);
		}

		/// <summary>
		/// A PATCH request goes out as POST with an X-HTTP-Method-Override header of PATCH. The
		/// response is parsed into a JToken.
		/// </summary>
		private JToken PerformRequest(string url, string method, Stream body)
		{
			return ExecuteWithRetry<JToken>(delegate
			{
				Dictionary<string, string> headers = new Dictionary<string, string>();
				if (method == "PATCH")
				{
					method = "POST";
					headers.Add("X-HTTP-Method-Override", "PATCH");
				}
				HttpWebResponse response = client.SendRequest(url, method, body, null, headers, requestOptions, null, null, null, null);
				return client.ParseResponseToken(response, true);
			});
		}

		public MailChimpConnection(MailChimpConnection2 options)
			: base(options, "mailchimp")
		{
		}

		/// <summary>
		/// Dropping the client and the request filter leaves the connection unable to send
		/// requests.
		/// </summary>
		protected override void Disconnect()
		{
			requestOptions = null;
			client = null;
		}

		/// <summary>
		/// Lists and ListMergeFields are loaded eagerly before the schema is returned to the
		/// caller.
		/// </summary>
		protected override IColumnCollection CreateSession(INameMapper metadataClient)
		{
			MailChimpSchemaBuilder metadata = new MailChimpSchemaBuilder(this, metadataClient, Options);
			EntityDefinition lists = (EntityDefinition)metadata.GetColumn("Lists");
			lists.EnsureLoaded();
			EntityDefinition mergeFields = (EntityDefinition)metadata.GetColumn("ListMergeFields");
			mergeFields.EnsureLoaded();
			return metadata;
		}

		/// <summary>
		/// No exception is treated as a lost session.
		/// </summary>
		protected override bool IsSessionLost(Exception exception)
		{
			return false;
		}

		protected override int GetRetryLimit(ConnectionOptions connectionOptions)
		{
			MailChimpConnection2 options = (MailChimpConnection2)connectionOptions;
			return options.GetApiKey().GetHashCode();
		}

		/// <summary>
		/// Request filter that authenticates with the API key. Empty or null keys are rejected at
		/// construction, and Apply adds "Authorization: apikey &lt;key&gt;" to each request.
		/// </summary>
		private class ApiKeyAuthenticator : IRestRequestFilter
		{
			private const string HeaderName = "Authorization";

			private string apiKey;

			public ApiKeyAuthenticator(string key)
			{
				if (string.IsNullOrEmpty(key))
				{
					throw new ArgumentException("API key cannot be null or empty.");
				}
				apiKey = key;
			}

			public void Apply(WebRequest webRequest)
			{
				webRequest.Headers.Add(HeaderName, "apikey " + apiKey);
			}
		}
	}
}
