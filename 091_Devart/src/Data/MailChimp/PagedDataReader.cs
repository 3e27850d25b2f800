/*
 * Data reader that fetches API results page by page. The constructor works out the paging mode
 * from the request settings and parameters, then loads the first page right away. Each
 * LoadNextPage writes the page offset and limit into the parameters, sends the request through the
 * connection, and extracts the rows. A second constructor wraps rows that are already loaded.
 * GetString and GetDateTime adjust enum and date values.
 */
using System;
using System.Globalization;
using System.Linq;
using Devart.Common.Devart.Data.SqlShim1294312;
using Devart.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
	internal partial class PagedDataReader : JsonDataReader
	{
		protected MailChimpConnection connection;

		protected ISchemaProvider context;

		protected ApiRequestSettings settings;

		protected IParameterCollection command;

		protected int pageIndex;

		protected int pageSize;

		protected int customOffset;

		protected bool isUnpaged;

		protected bool isSingleResult;

		internal PagedDataReader(IApiConnection apiConnection, ISchemaProvider schema, ColumnInfoCollection columns, ApiRequestSettings requestSettings, IParameterCollection parameters) : base(columns, 0)
		{
			connection = (MailChimpConnection)apiConnection;
			context = schema;
			settings = requestSettings;
			command = parameters;
			// Single-result requests and requests without limit support always run as one unpaged
			// request.
			isUnpaged = requestSettings.SingleResult || !requestSettings.SupportLimit;
			if (!isUnpaged)
			{
				// With ":customlimit", exactly one request is made. For example, limit 50 and
				// offset 2500 give pageIndex 2, page parameter 2500 and limit 50. With no offset,
				// the page parameter is pageIndex × pageSize, which is 0.
				if (parameters.Contains(":customlimit"))
				{
					pageSize = (int)parameters[":customlimit"].Value;
					customOffset = 0;
					if (parameters.Contains(":customoffset"))
					{
						customOffset = (int)parameters[":customoffset"].Value;
					}
					pageIndex += customOffset / 1000;
					isUnpaged = true;
					parameters[requestSettings.ApiPageParam].Value = (customOffset > 0) ? customOffset : (pageIndex * pageSize);
					parameters[requestSettings.ApiLimitParam].Value = pageSize;
				}
				else
				{
					// Default paging uses pages of 1000, and customOffset -1 makes LoadNextPage
					// use pageIndex × pageSize.
					pageIndex = 0;
					pageSize = 1000;
					customOffset = -1;
				}
			}
			LoadNextPage();
		}

		/// <summary>
		/// Wraps preloaded rows, so no request is ever made. The settings and parameters stay
		/// unset, and hasMorePages is false.
		/// </summary>
		internal PagedDataReader(IApiConnection apiConnection, ISchemaProvider schema, ColumnInfoCollection columns, JArray rows) : base(columns, rows.Count())
		{
			connection = (MailChimpConnection)apiConnection;
			context = schema;
			isUnpaged = true;
			_rows = rows;
			rowCount = rows.Count;
			position = -1;
			pageIndex = 0;
			hasMorePages = false;
			isSingleResult = true;
		}

		protected override bool LoadNextPage()
		{
			if (!isUnpaged && command.Contains(settings.ApiPageParam))
			{
				// With default paging the offset advances by page: pageIndex 2 sends offset 2000
				// with limit 1000.
				command[settings.ApiPageParam].Value = (customOffset > 0) ? customOffset : (pageIndex * pageSize);
				command[settings.ApiLimitParam].Value = pageSize;
			}
			try
			{
				JToken response = connection.ExecuteRequest(settings, command);
				_rows = ExtractResultObject(response);
				hasMorePages = _rows != null && _rows.Count > 0;
				if (hasMorePages)
				{
					rowCount = _rows.Count;
					position = -1;
					pageIndex++;
					// Another page is fetched only while pages come back full. For example, 1000
					// rows with a size of 1000 means continue, and 999 rows means stop.
					hasMorePages = !isUnpaged && !(rowCount < pageSize);
					return true;
				}
				return false;
			}
			catch (MailChimpException exception)
			{
				// For single-result requests, the exact "not found" message is turned into an
				// empty result instead of an error.
				if (exception.Message == "The requested resource could not be found." && settings.SingleResult)
				{
					rowCount = 0;
					hasMorePages = false;
					return false;
				}
				throw;
			}
		}

		/// <summary>
		/// Rows come from a bare array, or from the array under RetrieveResultName ("data" by
		/// default). A lone object is wrapped as one row only for single-result requests. In every
		/// other case null is returned, which LoadNextPage treats as no rows.
		/// </summary>
		protected virtual JArray ExtractResultObject(JToken response)
		{
			if (response is JArray)
			{
				return (JArray)response;
			}
			if (response[settings.RetrieveResultName] is JArray)
			{
				return (JArray)response[settings.RetrieveResultName];
			}
			if (response is JObject && settings.SingleResult)
			{
				JArray result = new JArray();
				result.Add(response);
				return result;
			}
			return null;
		}

		protected override void DisposeCore(bool disposing)
		{
			connection = null;
			base.DisposeCore(disposing);
		}

		public override string GetString(int i)
		{
			ColumnMetadata column = context.GetTable(Schema[i].Name);
			// Native type 1 values are passed through ResolveEnumName before being returned.
			if (column.NativeType == 1)
			{
				return ResolveEnumName(column, base.GetString(i));
			}
			return base.GetString(i);
		}

		/// <summary>
		/// Results are always UTC. A DateTimeOffset converts to its UTC time, and a Local DateTime
		/// is converted. Other kinds keep their ticks and are relabelled UTC. Text tokens are
		/// parsed as invariant-culture UTC, and a failed parse yields DateTime.MinValue.
		/// </summary>
		public override DateTime GetDateTime(int i)
		{
			JToken token = GetToken(i);
			if (token.Type == JTokenType.Date)
			{
				if (((JValue)token).Value is DateTimeOffset)
				{
					return ((DateTimeOffset)token).UtcDateTime;
				}
				if (((DateTime)token).Kind == DateTimeKind.Local)
				{
					return ((DateTime)token).ToUniversalTime();
				}
				return new DateTime(((DateTime)token).Ticks, DateTimeKind.Utc);
			}
			DateTime.TryParse(token.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var result);
			return result;
		}
	}
}
