/*
 * Talks to the FreshBooks classic XML API. Each request is an XML string, posted as UTF-8 to a
 * fixed path under the configured URL. It goes through a REST client and OAuth authenticator that
 * ResetConnection creates and Disconnect clears, so sending works only between those calls.
 * Responses pass through Check, which throws FreshBooksException for error statuses other than
 * some tolerated codes. Execute routes SQL nodes to select, insert, update and delete executors.
 */
#region Using Directives
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Devart.Data.Rest;
using Devart.Data.Expressions;
#endregion

namespace Devart.Data.FreshBooksClassic
{
	internal class ClassicConnection : ConnectionBase, RecordContext, IDataCommand, IDisposable
	{
		private const string API_PATH = "api/2.1/xml-in";
		private const string ERROR_FIELD_REQUIRED = "50010";
		private const string ERROR_DUPLICATE = "40040";

		private Devart.Data.FreshBooks.FreshBooksOptions options;
		private IRestRequestFilter authenticator;
		private RestClient2 client;
		private string endpointUrl;
		private static string[] languages;
		private TimeZoneInfo timeZone;

		public ClassicConnection(Devart.Data.FreshBooks.FreshBooksOptions options)
			: base(options, "freshbooks")
		{
			this.options = options;
			// The API path is appended to Url by string concatenation, and Uri then turns the
			// result into an absolute address.
			endpointUrl = new Uri(options.Url + API_PATH).AbsoluteUri;
			// An empty or missing TimeZoneId falls back to the machine's local zone, and an
			// unknown id makes FindSystemTimeZoneById throw here.
			if (!String.IsNullOrEmpty(options.TimeZoneId))
				timeZone = TimeZoneInfo.FindSystemTimeZoneById(options.TimeZoneId);
			else
				timeZone = TimeZoneInfo.Local;
		}

		public string[] Languages
		{
			get
			{
				// The list is cached in a static field, so it is fetched once on first use and
				// then shared by every connection. This request is sent without retry or Check.
				if (languages == null)
				{
					byte[] td = Encoding.UTF8.GetBytes("<request method=\"language.list\"/>");
					using (MemoryStream ms = new MemoryStream())
					{
						ms.Write(td, 0, td.Length);
						ms.Position = 0;

						XDocument doc = client.SendForXml(endpointUrl, "POST", ms, null, authenticator, null);
						// Codes are read from every code element in the namespace of the root
						// response element.
						languages = doc.Descendants(
								XName.Get("code", ((XElement)doc.FirstNode).GetDefaultNamespace().NamespaceName)
							).Select<XElement, string>(element => element.Value).ToArray<string>();
					}
				}

				return languages;
			}
		}

		public TimeZoneInfo TimeZone
		{
			get { return timeZone; }
		}

		public XDocument SendRawRequest(string request)
		{
			byte[] td = Encoding.UTF8.GetBytes(request);
			using (MemoryStream ms = new MemoryStream())
			{
				ms.Write(td, 0, td.Length);
				ms.Position = 0;
				XDocument doc = ExecuteWithRetry<XDocument>(() => client.SendForXml(endpointUrl, "POST", ms, null, authenticator, null));
				Check(doc);
				return doc;
			}
		}

		public string SendAndReadValue(string request)
		{
			XDocument doc = SendRequest(request);
			Check(doc, checkDuplicationError: true);
			// Duplication checking is on here, so even the codes Check would otherwise tolerate
			// still throw. On success, this returns the text of the response element's first
			// child.
			return ((XElement)((XElement)doc.FirstNode).FirstNode).Value;
		}

		public int SendAndCheckStatusFor(string request, string tableName)
		{
			XDocument doc = SendRequest(request);
			Check(doc, false, tableName);
			// Returns 1 when status is ok and 0 otherwise, which happens only when Check tolerated
			// an error code.
			return (((XElement)doc.FirstNode).Attribute(XName.Get("status")).Value == "ok") ? 1 : 0;
		}

		public int SendAndCheckStatus(string request)
		{
			XDocument doc = SendRequest(request);
			Check(doc);
			return (((XElement)doc.FirstNode).Attribute(XName.Get("status")).Value == "ok") ? 1 : 0;
		}

		private XDocument SendRequest(string request)
		{
			byte[] td = Encoding.UTF8.GetBytes(request);
			using (MemoryStream ms = new MemoryStream())
			{
				ms.Write(td, 0, td.Length);
				ms.Position = 0;
				XDocument doc = ExecuteWithRetry<XDocument>(() => client.SendForXml(endpointUrl, "POST", ms, null, authenticator, null));
				return doc;
			}
		}

		public override IDataReaderCore Execute(SqlNode node, bool flag = false)
		{
			switch (node.Type)
			{
				case SqlNodeType.Union: return new SelectQueryBuilder(this, (SqlUnion)node, flag);
				case SqlNodeType.Select: return new SelectQueryBuilder(this, (SqlSelect)node, flag);
				case SqlNodeType.Delete: return new DeleteExecutor(this, (SqlDelete)node);
				case SqlNodeType.Insert: return new InsertExecutor(this, (SqlInsert)node);
				case SqlNodeType.Update: return new UpdateExecutor(this, (SqlUpdate)node);
				default:
					return base.Execute(node, flag);
			}
		}

		/**
		 * Overrided methods
		 */

		protected override void ResetConnection()
		{
			authenticator = new OAuthAuthenticator(options.AuthenticationToken);
			client = new RestClient2(options.GetRestProxy(), false, false);

			byte[] td = Encoding.UTF8.GetBytes("<request method=\"system.current\"/>");
			using (MemoryStream ms = new MemoryStream())
			{
				ms.Write(td, 0, td.Length);
				ms.Position = 0;
				client.SendForXml(endpointUrl, "POST", ms, null, authenticator, null);
			}
		}
		
		protected override void Disconnect()
		{
			authenticator = null;
			client = null;
		}

		protected override IColumnCollection CreateSession(INameMapper credentials)
		{
			return FreshBooksModel.Instance;
		}

		protected override int GetRetryLimit(ConnectionOptions parameters)
		{
			Devart.Data.FreshBooks.FreshBooksOptions au = (Devart.Data.FreshBooks.FreshBooksOptions)parameters;
			return au.AuthenticationToken.GetHashCode() ^ au.Url.GetHashCode();
		}

		protected override bool IsSessionLost(Exception exception)
		{
			return false;
		}

		protected override System.Data.Common.DbException WrapException(Exception exception)
		{
			return new Devart.Data.FreshBooks.FreshBooksException(exception.Message, exception);
		}

		/**
		 * Private methods
		 * */

		private void Check(XDocument response, bool checkDuplicationError = false, string tableName = null)
		{
			// More than two top-level nodes are treated as several error messages and rejected.
			if (response.Nodes().Count<XNode>() > 2)
				throw new Exception("The response body contain more then one error messages.");

			XElement res = response.FirstNode as XElement;
			if (res == null || res.Name.LocalName != "response")
				throw new InvalidOperationException("Invalid response.");
			if (res.Attribute(XName.Get("status")).Value == "ok")
				return;

			// An error response is read by position: message first, then code, then field name.
			XElement error = (XElement)res.FirstNode;
			XElement code = (XElement)res.FirstNode.NextNode;
			XElement field = (XElement)res.FirstNode.NextNode.NextNode;

			if (!checkDuplicationError)
			{
				// Without duplication checking, a required-field error (50010) is ignored when no
				// table is given or its message mentions table_id. A duplicate error (40040) is
				// ignored when no table is given or the field equals table_id. For example, with
				// table invoice, a duplicate on invoice_id returns quietly.
				if (code.Value == ERROR_FIELD_REQUIRED &&
					(string.IsNullOrEmpty(tableName) || (!string.IsNullOrEmpty(tableName) && error.Value.Contains(tableName + "_id"))) ||
					(code.Value == ERROR_DUPLICATE && (string.IsNullOrEmpty(tableName) || (!string.IsNullOrEmpty(tableName) && string.Compare(field.Value, tableName + "_id") == 0))))
					return;
			}

			throw new Devart.Data.FreshBooks.FreshBooksException(error.Value, code.Value);
		}
	}
}
