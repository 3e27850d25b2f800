/*
 * Connects a SQL layer to a SOAP web service. Execute turns parsed SQL nodes into select, insert,
 * update, delete or procedure command objects, and those build request bodies that return here
 * through SendEnvelope, ExecuteSingle or ExecuteBatched. Every request passes through
 * ExecuteRequest, which runs SendSoapRequest inside the base class's retry wrapper;
 * SendSoapRequest adds either an OAuth-token header or a WS-Security username header, and
 * PostSoapEnvelope posts the envelope and parses the XML reply, which may be gzipped. In
 * AppCenterClient mode the token fields and service address are shared state: ValidateOptions
 * fills them from a saved dictionary, GetHeaders writes them back out, Disconnect clears them, and
 * IsSessionLost reports a 401 or expired-token fault. WrapException and ParseResults turn SOAP
 * faults and per-row Results into exceptions or SoapResult entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using System.IO;
using System.Net;
using System.IO.Compression;
using System.Threading;

namespace Devart.Data.ExactTarget
{
	internal sealed partial class ExactTargetConnection : ConnectionBase, IExactTargetConnection, IDataCommand, IDisposable
	{
		/// <summary>
		/// Partner API namespace; the methods below repeat the same literal when they build request
		/// elements and look up response elements.
		/// </summary>
		public const string ExactTargetNamespace = "http://exacttarget.com/wsdl/partnerAPI";

		/// <summary>
		/// Set to six hours by the static constructor.
		/// </summary>
		public static TimeSpan SessionLifetime;

		static ExactTargetConnection()
		{
			SessionLifetime = new TimeSpan(6, 0, 0);
		}

		/// <summary>
		/// The cast is valid because the only constructor takes IExactTargetSettings and passes it
		/// to the base as Options.
		/// </summary>
		public string DataSourceName
		{
			get
			{
				return ((IExactTargetSettings)base.Options).DataSource;
			}
		}

		internal ExactTargetConnection(IExactTargetSettings settings) : base(settings, "exacttarget")
		{
		}

		/// <summary>
		/// Only AppCenterClient mode holds session tokens. After this runs, GetHeaders reports
		/// empty tokens and a null service address until the fields are set again.
		/// </summary>
		protected override void Disconnect()
		{
			if (((IExactTargetSettings)base.Options).AuthenticationType == AuthenticationType.AppCenterClient)
			{
				accessToken = string.Empty;
				RefreshKey = string.Empty;
				legacyAuthToken = string.Empty;
				webServiceUri = null;
				iwebproxy = null;
			}
		}

		/// <summary>
		/// The keys match the ones ValidateOptions reads, so a session saved here can be restored
		/// there. A null webServiceUri is written as a null entry, and ValidateOptions rejects that
		/// entry.
		/// </summary>
		protected override Dictionary<string, string> GetHeaders()
		{
			if (((IExactTargetSettings)base.Options).AuthenticationType == AuthenticationType.AppCenterClient)
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary["accessToken"] = this.accessToken;
				dictionary["refreshKey"] = this.RefreshKey;
				dictionary["legacyAuthToken"] = this.legacyAuthToken;
				dictionary["webServiceUri"] = ((this.webServiceUri != null) ? this.webServiceUri.OriginalString : null);
				return dictionary;
			}
			return base.GetHeaders();
		}

		protected override bool ValidateOptions(Dictionary<string, string> values)
		{
			if (((IExactTargetSettings)base.Options).AuthenticationType == AuthenticationType.AppCenterClient)
			{
				string text;
				// TryGetValue writes into the fields as it goes, so a partial match still
				// overwrites the earlier fields before returning false. For example, if
				// accessToken is present but refreshKey is missing, accessToken is replaced and
				// RefreshKey is set to null.
				if (values.TryGetValue("accessToken", out accessToken) && values.TryGetValue("refreshKey", out this.RefreshKey) && values.TryGetValue("legacyAuthToken", out this.legacyAuthToken) && values.TryGetValue("webServiceUri", out text) && text != null)
				{
					// A stored malformed address makes this constructor throw.
					this.webServiceUri = new Uri(text);
					return true;
				}
				return false;
			}
			return base.ValidateOptions(values);
		}

		/// <summary>
		/// Builds the message from a SOAP Fault's faultstring when the error response is XML;
		/// otherwise it uses a generic text or the exception's own message.
		/// </summary>
		protected override DbException WrapException(Exception exception)
		{
			WebException ex = exception as WebException;
			if (ex != null)
			{
				string text = "Error accessing web service.";
				if (ex.Response != null)
				{
					try
					{
						HttpWebResponse httpWebResponse = (HttpWebResponse)ex.Response;
						// Only this exact content-type string is parsed. Any other response keeps
						// the generic text.
						if (httpWebResponse.ContentType == "text/xml; charset=utf-8")
						{
							Stream stream = httpWebResponse.GetResponseStream();
							if (httpWebResponse.ContentEncoding == "gzip")
							{
								stream = new GZipStream(stream, CompressionMode.Decompress);
							}
							XDocument xDocument = null;
							using (StreamReader streamReader = new StreamReader(stream))
							{
								xDocument = XDocument.Load(streamReader);
								XElement xelement = xDocument.Descendants(XName.Get("Fault", "http://schemas.xmlsoap.org/soap/envelope/")).FirstOrDefault<XElement>();
								if (xelement != null)
								{
									// The element name has no namespace, so it matches an
									// unqualified faultstring child. If the child is missing, the
									// resulting exception is swallowed below and the generic text
									// is kept.
									text = xelement.Element("faultstring").Value;
								}
							}
						}
					}
					catch
					{
					}
					// No inner exception is attached on this path; the fault text, or the generic
					// text, is the whole message.
					return new ExactTargetException(text);
				}
				// A WebException with no response, such as a timeout or a connection failure,
				// keeps the original exception as the inner one.
				return new ExactTargetException(text, exception);
			}
			return new ExactTargetException(exception.Message, exception);
		}

		/// <summary>
		/// Returns true only in AppCenterClient mode, for HTTP 401, or for a SOAP fault whose text
		/// contains either expired-token phrase. All other cases return false.
		/// </summary>
		protected override bool IsSessionLost(Exception exception)
		{
			if (((IExactTargetSettings)base.Options).AuthenticationType == AuthenticationType.AppCenterClient)
			{
				WebException ex = exception as WebException;
				if (ex != null && ex.Response is HttpWebResponse)
				{
					HttpWebResponse httpWebResponse = (HttpWebResponse)ex.Response;
					if (httpWebResponse.StatusCode == HttpStatusCode.Unauthorized)
					{
						return true;
					}
					if (httpWebResponse.ContentType == "text/xml; charset=utf-8")
					{
						Stream stream = httpWebResponse.GetResponseStream();
						if (httpWebResponse.ContentEncoding == "gzip")
						{
							stream = new GZipStream(stream, CompressionMode.Decompress);
						}
						XDocument xDocument = null;
						// There is no catch here. A reply that is not well-formed XML makes
						// XDocument.Load throw out of this method instead of returning false.
						StreamReader streamReader = new StreamReader(stream);
						try
						{
							xDocument = XDocument.Load(streamReader);
							XElement xelement = xDocument.Descendants(XName.Get("Fault", "http://schemas.xmlsoap.org/soap/envelope/")).FirstOrDefault<XElement>();
							if (xelement != null)
							{
								string value = xelement.Element("faultstring").Value;
								return value.Contains("Reason: Expired.") || value.Contains("An invalid security token was provided");
							}
						}
						finally
						{
							// When the stream can seek, it is rewound so a later read of the same
							// response starts at the beginning.
							if (stream.CanSeek)
							{
								stream.Seek(0L, SeekOrigin.Begin);
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Union and Select both become select queries and keep the isNested flag. The
		/// data-changing and procedure commands ignore the flag. Any other node type is left to the
		/// base class.
		/// </summary>
		public override IDataReaderCore Execute(Expressions.SqlNode node, bool isNested = false)
		{
			switch (node.Type)
			{
			case Expressions.SqlNodeType.Union:
				return new ExactTargetSelectQuery((IExactTargetConnection)this, (Expressions.SqlUnion)node, isNested);
			case Expressions.SqlNodeType.Select:
				return new ExactTargetSelectQuery((IExactTargetConnection)this, (Expressions.SqlSelect)node, isNested);
			case Expressions.SqlNodeType.Insert:
				return new ExactTargetInsertCommand(this, (Expressions.SqlInsert)node);
			case Expressions.SqlNodeType.Update:
				return new ExactTargetUpdateCommand(this, (Expressions.SqlUpdate)node);
			case Expressions.SqlNodeType.Delete:
				return new ExactTargetDeleteCommand(this, (Expressions.SqlDelete)node);
			case Expressions.SqlNodeType.StoredProcedure:
				return new ExactTargetProcedureCommand(this, (Expressions.SqlStoredProcedure)node);
			default:
				return base.Execute(node, isNested);
			}
		}

		public void DescribeLists()
		{
			string[] objectTypes = new string[]
			{
				"List"
			};
			this.BuildDescribeRequest(objectTypes);
		}

		/// <summary>
		/// Builds one ObjectDefinitionRequest per object type; for example, {"List", "Subscriber"}
		/// yields two. The status check stays on, so an OverallStatus of Error throws instead of
		/// being returned.
		/// </summary>
		public XDocument BuildDescribeRequest(string[] objectTypes)
		{
			XmlPropertyFormatter request = new XmlPropertyFormatter();
			request.Action = "Describe";
			request.StartBlockElement("DefinitionRequestMsg", "");
			request.WriteAttribute("xmlns", "http://exacttarget.com/wsdl/partnerAPI", DbType.String, null);
			request.CloseTagHeader();
			request.StartBlockElement("DescribeRequests", "");
			request.CloseTagHeader();
			string[] array = objectTypes;
			for (int i = 0; i < array.Length; i++)
			{
				string objectType = array[i];
				request.StartBlockElement("ObjectDefinitionRequest", "");
				request.CloseTagHeader();
				request.StartInlineElement("ObjectType", "");
				request.CloseTagHeader();
				request.WriteValue(objectType, DbType.String, null);
				// The first EndTag closes ObjectType and the second closes
				// ObjectDefinitionRequest. The two after the loop close DescribeRequests and
				// DefinitionRequestMsg.
				request.EndTag();
				request.EndTag();
			}
			request.EndTag();
			request.EndTag();
			return this.SendEnvelope(request, new ParameterCollection(), false);
		}

		/// <summary>
		/// Renders the formatter with the parameter values into the body text. The formatter's
		/// Action becomes the SOAPAction header.
		/// </summary>
		public XDocument SendEnvelope(XmlPropertyFormatter request, IParameterCollection parameters, bool skipStatusCheck = false)
		{
			return this.ExecuteRequest(request.Action, (string)request.GetValue(parameters), skipStatusCheck);
		}

		/// <summary>
		/// Asks the service for the next page of an earlier Retrieve, identified by its request id.
		/// The three EndTag calls close ContinueRequest, RetrieveRequest and RetrieveRequestMsg, in
		/// that order.
		/// </summary>
		public XDocument RetrieveContinuation(string requestId, bool skipStatusCheck = false)
		{
			XmlPropertyFormatter request = new XmlPropertyFormatter();
			request.Action = "Retrieve";
			request.StartBlockElement("RetrieveRequestMsg", "");
			request.WriteAttribute("xmlns", "http://exacttarget.com/wsdl/partnerAPI", DbType.String, null);
			request.CloseTagHeader();
			request.StartBlockElement("RetrieveRequest", "");
			request.CloseTagHeader();
			request.StartInlineElement("ContinueRequest", "");
			request.CloseTagHeader();
			request.WriteValue(requestId, DbType.String, null);
			request.EndTag();
			request.EndTag();
			request.EndTag();
			return this.ExecuteRequest(request.Action, (string)request.GetValue(new ParameterCollection()), skipStatusCheck);
		}

		/// <summary>
		/// The status check is skipped, so an error for the row comes back as a SoapResult and is
		/// not thrown. First throws if the reply has no Results element.
		/// </summary>
		public SoapResult ExecuteSingle(IRequestContext context, XmlPropertyFormatter request, IParameterCollection parameters)
		{
			List<RowBufferReader> list = new List<RowBufferReader>();
			if (request.Classification != null)
			{
				// Primary-key columns, in column order. ParseResults reads key values by this same
				// index.
				ExactTargetColumn[] array = context.GetColumns().Where((ColumnMetadata column) => column.Primary).OfType<ExactTargetColumn>().ToArray<ExactTargetColumn>();
				ColumnInfoCollection columns = new ColumnInfoCollection();
				ExactTargetColumn[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					ExactTargetColumn keyColumn = array2[i];
					columns.AddColumn(keyColumn.ApiName, context.GetObjectName(), "", DbType.String);
				}
				RowBufferReader record = new RowBufferReader(request.Classification, columns, parameters);
				// The record is advanced once so that GetString(i) in ParseResults reads the key
				// values for this row.
				record.NextResult();
				list.Add(record);
			}
			return this.ParseResults(context, request, this.SendEnvelope(request, parameters, true), list).First<SoapResult>();
		}

		/// <summary>
		/// Sends rows in batches of at most 200 per request. For example, 450 rows give three
		/// requests of 200, 200 and 50. The results are appended in send order.
		/// </summary>
		public List<SoapResult> ExecuteBatched(IRequestContext context, XmlPropertyFormatter request, IReadOnlyParameterCollection reader)
		{
			List<SoapResult> list = new List<SoapResult>();
			int num = 0;
			StringBuilder stringBuilder = new StringBuilder();
			ExactTargetColumn[] array = context.GetColumns().Where((ColumnMetadata column) => column.Primary).OfType<ExactTargetColumn>().ToArray<ExactTargetColumn>();
			List<RowBufferReader> list2 = new List<RowBufferReader>();
			// The wrapper element is named from the action; for example, "Create" gives a
			// CreateRequest element.
			stringBuilder.AppendLine(string.Format("    <{0}Request xmlns=\"{1}\">", request.Action, "http://exacttarget.com/wsdl/partnerAPI"));
			while (reader.IsReadOnly())
			{
				num++;
				stringBuilder.AppendLine((string)request.GetValue(reader));
				if (request.Classification != null)
				{
					ColumnInfoCollection columns = new ColumnInfoCollection();
					ExactTargetColumn[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						ExactTargetColumn keyColumn = array2[i];
						columns.AddColumn(keyColumn.ApiName, context.GetObjectName(), "", DbType.String);
					}
					// One key record per row, in the same order as the row fragments. This lets
					// ParseResults pair the n-th Results element with the n-th record.
					RowBufferReader record = new RowBufferReader(request.Classification, columns, reader);
					record.NextResult();
					list2.Add(record);
				}
				if (num >= 200)
				{
					stringBuilder.Append(string.Format("    </{0}Request>", request.Action));
					list.AddRange(this.ParseResults(context, request, this.ExecuteRequest(request.Action, stringBuilder.ToString(), true), list2));
					stringBuilder = new StringBuilder();
					stringBuilder.AppendLine(string.Format("    <{0}Request xmlns=\"{1}\">", request.Action, "http://exacttarget.com/wsdl/partnerAPI"));
					list2 = new List<RowBufferReader>();
					num = 0;
				}
			}
			stringBuilder.Append(string.Format("    </{0}Request>", request.Action));
			// If the row count is an exact multiple of 200, or zero, the last wrapper is empty and
			// is not sent.
			if (num > 0)
			{
				list.AddRange(this.ParseResults(context, request, this.ExecuteRequest(request.Action, stringBuilder.ToString(), true), list2));
			}
			return list;
		}

		/// <summary>
		/// Walks the Results elements in document order and builds one SoapResult per element. The
		/// key values come from the matching record, from the echoed Object, or, for Create, from
		/// the new ids the service returns.
		/// </summary>
		private List<SoapResult> ParseResults(IRequestContext context, XmlPropertyFormatter request, XDocument response, List<RowBufferReader> records)
		{
			List<SoapResult> list = new List<SoapResult>();
			ExactTargetColumn[] array = context.GetColumns().Where((ColumnMetadata column) => column.Primary).OfType<ExactTargetColumn>().ToArray<ExactTargetColumn>();
			int num = 0;
			foreach (XElement xelement in response.Descendants(XName.Get("Results", "http://exacttarget.com/wsdl/partnerAPI")))
			{
				// Single throws if a Results element has no StatusCode descendant or has more than
				// one.
				string value = xelement.Descendants(XName.Get("StatusCode", "http://exacttarget.com/wsdl/partnerAPI")).Single<XElement>().Value;
				string[] array2 = new string[array.Length];
				if (!string.Equals(request.Action, "Create", StringComparison.CurrentCultureIgnoreCase))
				{
					// Records are matched by position, so this depends on the service returning
					// Results in the same order the rows were sent.
					if (records != null && records.Count > num)
					{
						for (int i = 0; i < array.Length; i++)
						{
							array2[i] = records[num].GetString(i);
						}
					}
					else
					{
						XElement xelement2 = xelement.Descendants(XName.Get("Object", "http://exacttarget.com/wsdl/partnerAPI")).SingleOrDefault<XElement>();
						if (xelement2 != null)
						{
							for (int j = 0; j < array.Length; j++)
							{
								// Single throws if the echoed Object lacks the child for a key
								// column.
								array2[j] = xelement2.Elements(XName.Get(array[j].ApiName, "http://exacttarget.com/wsdl/partnerAPI")).Single<XElement>().Value;
							}
						}
					}
				}
				if (value != "OK")
				{
					string text = string.Empty;
					// Searches for a message in this order: the row's ErrorMessage, the row's
					// StatusMessage, then the same two names anywhere in the document.
					XElement xelement3 = xelement.Descendants(XName.Get("ErrorMessage", "http://exacttarget.com/wsdl/partnerAPI")).FirstOrDefault<XElement>();
					if (xelement3 == null)
					{
						xelement3 = xelement.Descendants(XName.Get("StatusMessage", "http://exacttarget.com/wsdl/partnerAPI")).FirstOrDefault<XElement>();
					}
					if (xelement3 == null)
					{
						xelement3 = response.Descendants(XName.Get("ErrorMessage", "http://exacttarget.com/wsdl/partnerAPI")).FirstOrDefault<XElement>();
					}
					if (xelement3 == null)
					{
						xelement3 = response.Descendants(XName.Get("StatusMessage", "http://exacttarget.com/wsdl/partnerAPI")).FirstOrDefault<XElement>();
					}
					if (xelement3 != null && !string.IsNullOrEmpty(xelement3.Value))
					{
						if (array2.Length > 0 && !string.IsNullOrEmpty(array2[0]))
						{
							// For example, keys {"12", "34"} and the message "X" give "Error
							// occurred for record with ID = 12, 34 : X".
							text = string.Format("Error occurred for record with ID = {0} : {1}", string.Join(", ", array2), xelement3.Value);
						}
						else
						{
							text = "An error occurred while processing the request: " + xelement3.Value;
						}
						if (xelement3.Value == "Exception occurred during [CreateList]")
						{
							text += ". Probably a List with the same CustomerKey already exists.";
						}
					}
					// If no non-empty message is found, the error result carries an empty string.
					list.Add(new SoapResult(text));
				}
				else
				{
					if (string.Equals(request.Action, "Create", StringComparison.CurrentCultureIgnoreCase))
					{
						if (!context.IsDataExtension())
						{
							// For example, if the first key's ApiName is "ID", the new id is read
							// from a NewID element. If there is no such element, the key stays
							// empty and becomes "0" below.
							XElement xelement4 = xelement.Descendants(XName.Get("New" + array.First<ExactTargetColumn>().ApiName, "http://exacttarget.com/wsdl/partnerAPI")).SingleOrDefault<XElement>();
							if (array2.Length > 0 && xelement4 != null)
							{
								array2[0] = xelement4.Value;
							}
						}
						else
						{
							for (int k = 0; k < array.Length; k++)
							{
								XElement xelement5 = null;
								// SingleOrDefault throws if a Results element holds more than one
								// Properties element. Within it, the first Property whose Name
								// equals the key's ApiName supplies the value.
								XElement xelement6 = xelement.Descendants(XName.Get("Properties", "http://exacttarget.com/wsdl/partnerAPI")).SingleOrDefault<XElement>();
								if (xelement6 != null)
								{
									foreach (XElement xelement7 in xelement6.Elements(XName.Get("Property", "http://exacttarget.com/wsdl/partnerAPI")))
									{
										XElement xelement8 = xelement7.Element(XName.Get("Name", "http://exacttarget.com/wsdl/partnerAPI"));
										if (xelement8 != null)
										{
											if (!xelement8.IsEmpty && xelement8.Value == array[k].ApiName)
											{
												xelement5 = xelement7.Element(XName.Get("Value", "http://exacttarget.com/wsdl/partnerAPI"));
												break;
											}
										}
									}
								}
								if (array2.Length > 0 && xelement5 != null)
								{
									array2[k] = xelement5.Value;
								}
							}
						}
					}
					if (context.GetObjectName() == "SubscriberList")
					{
						// This writes the second key slot, so SubscriberList needs at least two
						// primary-key columns. Single throws unless exactly one list ID is
						// present.
						array2[1] = (from el in xelement.Descendants(XName.Get("Lists", "http://exacttarget.com/wsdl/partnerAPI")).Descendants(XName.Get("ID", "http://exacttarget.com/wsdl/partnerAPI"))
						select el).Single<XElement>().Value;
					}
					for (int l = 0; l < array.Length; l++)
					{
						if (string.IsNullOrEmpty(array2[l]))
						{
							// An empty key is reported as "0"; for example, an update whose echoed
							// Object has no key values returns all zeros.
							array2[l] = "0";
						}
					}
					list.Add(new SoapResult(array2));
				}
				num++;
			}
			return list;
		}

		/// <summary>
		/// The whole send runs inside the delegate, so each retry rebuilds the header with the
		/// current token and a fresh timestamp.
		/// </summary>
		private XDocument ExecuteRequest(string soapAction, string body, bool skipStatusCheck = false)
		{
			return base.ExecuteWithRetry<XDocument>(() => this.SendSoapRequest(soapAction, body, skipStatusCheck));
		}

		protected override IColumnCollection CreateSession(INameMapper command)
		{
			return new MetadataLoader(this, command, (IExactTargetSettings)base.Options);
		}

		/// <summary>
		/// Combines the hash codes of the authentication type, every non-null credential, the
		/// server URL, the region and the mode with XOR, and returns the result. The value can be
		/// any int, including a negative one.
		/// </summary>
		protected override int GetRetryLimit(ConnectionOptions source)
		{
			IExactTargetSettings settings = (IExactTargetSettings)source;
			int num = settings.AuthenticationType.GetHashCode();
			if (settings.UserId != null)
			{
				num ^= settings.UserId.GetHashCode();
			}
			if (settings.Password != null)
			{
				num ^= settings.Password.GetHashCode();
			}
			if (settings.ClientId != null)
			{
				num ^= settings.ClientId.GetHashCode();
			}
			if (settings.ClientSecret != null)
			{
				num ^= settings.ClientSecret.GetHashCode();
			}
			if (settings.ServerUrl != null)
			{
				num ^= settings.ServerUrl.GetHashCode();
			}
			num ^= settings.Region.GetHashCode();
			return num ^ settings.Mode.GetHashCode();
		}

		/// <summary>
		/// Wraps the caller's body unchanged inside the envelope, so the body must already be
		/// well-formed XML in the partner namespace.
		/// </summary>
		private XDocument SendSoapRequest(string soapAction, string body, bool skipStatusCheck = false)
		{
			IExactTargetSettings settings = (IExactTargetSettings)base.Options;
			string text;
			if (settings.AuthenticationType == AuthenticationType.AppCenterClient)
			{
				// In OAuth mode the token travels in the oAuth element, and the UsernameToken
				// holds fixed "*" placeholders.
				text = string.Format("  <soap:Header>\r\n    <oAuth xmlns=\"http://exacttarget.com\">\r\n      <oAuthToken>{0}</oAuthToken>\r\n    </oAuth>\r\n    <o:Security soap:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\r\n      <o:UsernameToken u:Id=\"_0\">\r\n        <o:Username>*</o:Username>\r\n        <o:Password o:Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">*</o:Password>\r\n      </o:UsernameToken>\r\n    </o:Security>\r\n  </soap:Header>", this.legacyAuthToken);
			}
			else
			{
				// SecurityElement.Escape keeps characters such as & and < in credentials from
				// breaking the XML. Expires is five minutes after Created; for example, 10:00:00
				// gives 10:05:00 UTC.
				text = string.Format("  <soap:Header>\r\n    <o:Security soap:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">\r\n      <o:UsernameToken u:Id=\"_0\">\r\n        <o:Username>{0}</o:Username>\r\n        <o:Password o:Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">{1}</o:Password>\r\n      </o:UsernameToken>\r\n      <wsu:Timestamp wsu:Id=\"Timestamp-5d178d32-1379-477c-9818-c924ad8009e7\">\r\n        <wsu:Created>{2}</wsu:Created>\r\n        <wsu:Expires>{3}</wsu:Expires>\r\n      </wsu:Timestamp>\r\n    </o:Security>\r\n  </soap:Header>", new object[]
				{
					System.Security.SecurityElement.Escape(settings.UserId),
					System.Security.SecurityElement.Escape(settings.Password),
					DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"),
					DateTime.UtcNow.AddMinutes(5.0).ToString("yyyy-MM-ddTHH:mm:ssZ")
				});
			}
			// The u prefix is declared on the envelope because both header variants use u:Id.
			string envelope = string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">\r\n{0}\r\n  <soap:Body xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n{1}\r\n  </soap:Body>\r\n</soap:Envelope>", new object[]
			{
				text,
				body
			});
			return this.PostSoapEnvelope(soapAction, envelope, skipStatusCheck);
		}

		/// <summary>
		/// Posts the envelope and returns the parsed reply. Unless skipStatusCheck is set, an
		/// OverallStatus of Error is turned into an ExactTargetException.
		/// </summary>
		private XDocument PostSoapEnvelope(string soapAction, string envelope, bool skipStatusCheck)
		{
			// webServiceUri must be set before any request is sent; WebRequest.Create does not
			// accept a null Uri.
			HttpWebRequest httpWebRequest = this.CreateWebRequest(this.webServiceUri);
			httpWebRequest.Headers.Add("Accept-Encoding", "gzip");
			httpWebRequest.Headers.Add("SOAPAction", soapAction);
			httpWebRequest.Method = "POST";
			// CommandTimeout is in seconds and HttpWebRequest expects milliseconds; for example,
			// 30 becomes 30000. Zero or a negative value means no timeout (-1).
			httpWebRequest.Timeout = ((base.CommandTimeout > 0) ? (base.CommandTimeout * 1000) : -1);
			httpWebRequest.ReadWriteTimeout = ((base.CommandTimeout > 0) ? (base.CommandTimeout * 1000) : -1);
			httpWebRequest.ContentType = "text/xml;charset=\"utf-8\"";
			IExactTargetSettings settings = (IExactTargetSettings)base.Options;
			if (settings.AuthenticationType == AuthenticationType.AppCenterClient)
			{
				// OAuth mode sends the token both as this HTTP header and in the SOAP header built
				// by SendSoapRequest.
				httpWebRequest.Headers.Add("oAuthToken", this.legacyAuthToken);
			}
			else
			{
				httpWebRequest.Credentials = new NetworkCredential(settings.UserId, settings.Password);
			}
			byte[] bytes = Encoding.UTF8.GetBytes(envelope);
			// The length is the UTF-8 byte count, not the character count, so non-ASCII text is
			// counted correctly.
			httpWebRequest.ContentLength = (long)bytes.Length;
			using (Stream requestStream = httpWebRequest.GetRequestStream())
			{
				requestStream.Write(bytes, 0, bytes.Length);
			}
			// HttpWebRequest.GetResponse throws WebException for error status codes. WrapException
			// and IsSessionLost inspect that exception.
			HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			Stream stream = httpWebResponse.GetResponseStream();
			if (httpWebResponse.ContentEncoding == "gzip")
			{
				stream = new GZipStream(stream, CompressionMode.Decompress);
			}
			XDocument xDocument = null;
			try
			{
				using (StreamReader streamReader = new StreamReader(stream))
				{
					xDocument = XDocument.Load(streamReader);
				}
			}
			catch
			{
				// A body that cannot be parsed is treated as an invalid response and not passed
				// on.
				xDocument = null;
			}
			if (xDocument != null)
			{
				if (!skipStatusCheck)
				{
					XElement xelement = xDocument.Descendants(XName.Get("OverallStatus", "http://exacttarget.com/wsdl/partnerAPI")).FirstOrDefault<XElement>();
					if (xelement != null && xelement.Value.Equals("Error", StringComparison.InvariantCultureIgnoreCase))
					{
						string text = "An error occurred while processing the request";
						XElement xelement2 = xDocument.Descendants(XName.Get("ErrorMessage", "http://exacttarget.com/wsdl/partnerAPI")).FirstOrDefault<XElement>();
						if (xelement2 == null)
						{
							xelement2 = xDocument.Descendants(XName.Get("StatusMessage", "http://exacttarget.com/wsdl/partnerAPI")).FirstOrDefault<XElement>();
						}
						if (xelement2 != null)
						{
							text = text + ": \"" + xelement2.Value + "\"";
						}
						text += ".";
						XElement xelement3 = xDocument.Descendants(XName.Get("ErrorCode", "http://exacttarget.com/wsdl/partnerAPI")).FirstOrDefault<XElement>();
						if (xelement3 != null)
						{
							text += string.Format(Environment.NewLine + "The request failed with error code {0}. For more information about the error see the Home->Technical Library->Web Service Guide->Error Codes section of the documentation on the website http://help.exacttarget.com/.", xelement3.Value);
							// The numeric code is carried on the exception. int.Parse throws
							// FormatException if ErrorCode is not an integer.
							throw new ExactTargetException(text, int.Parse(xelement3.Value));
						}
						throw new ExactTargetException(text);
					}
				}
				return xDocument;
			}
			throw ExactTargetConnection.CreateInvalidResponseError();
		}

		/// <summary>
		/// Throws UriFormatException for a malformed address.
		/// </summary>
		private HttpWebRequest CreateWebRequest(string uri)
		{
			return this.CreateWebRequest(new Uri(uri));
		}

		private HttpWebRequest CreateWebRequest(Uri uri)
		{
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
			httpWebRequest.UserAgent = "Devart";
			// The default proxy is replaced only when one has been assigned.
			if (this.iwebproxy != null)
			{
				httpWebRequest.Proxy = this.iwebproxy;
			}
			return httpWebRequest;
		}

		/// <summary>
		/// Raised when the response body cannot be loaded as XML.
		/// </summary>
		private static Exception CreateInvalidResponseError()
		{
			return new InvalidOperationException("Invalid response from service.");
		}

		/// <summary>
		/// Like RefreshKey, this is only round-tripped through GetHeaders and ValidateOptions and
		/// cleared by Disconnect.
		/// </summary>
		private string accessToken = string.Empty;

		private string RefreshKey = string.Empty;

		/// <summary>
		/// The token actually sent in requests, in both the SOAP header and the oAuthToken HTTP
		/// header.
		/// </summary>
		public string legacyAuthToken = string.Empty;

		private Uri webServiceUri;

		/// <summary>
		/// When not null, CreateWebRequest applies it to every request; Disconnect clears it in
		/// AppCenterClient mode.
		/// </summary>
		private IWebProxy iwebproxy;
	}
}
