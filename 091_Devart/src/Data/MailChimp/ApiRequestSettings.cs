/*
 * Describes one API request: the HTTP method, a Uri object that is resolved against the parameters
 * to build the URL path, paging parameter names, and where to find rows in the response. As a
 * JsonPayloadWriter it also formats parameter values into the JSON body, with MailChimp-specific
 * handling for JSON object and array columns.
 */
using System;
using System.Data;
using Devart.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
	internal sealed class ApiRequestSettings : JsonPayloadWriter
	{
		private MailChimpDateFormat uri;

		private bool singleResult;

		private bool supportLimit;

		private string apiPageParam;

		private string apiLimitParam;

		private string webRequestMethod;

		private string objectName;

		private object tag;

		private string retrieveResultName;

		public MailChimpDateFormat Uri
		{
			get
			{
				return uri;
			}
			private set
			{
				uri = value;
			}
		}

		public bool SingleResult
		{
			get
			{
				return singleResult;
			}
			set
			{
				singleResult = value;
			}
		}

		public bool SupportLimit
		{
			get
			{
				return supportLimit;
			}
			set
			{
				supportLimit = value;
			}
		}

		public string ApiPageParam
		{
			get
			{
				return apiPageParam;
			}
			set
			{
				apiPageParam = value;
			}
		}

		public string ApiLimitParam
		{
			get
			{
				return apiLimitParam;
			}
			set
			{
				apiLimitParam = value;
			}
		}

		public string WebRequestMethod
		{
			get
			{
				return webRequestMethod;
			}
			set
			{
				webRequestMethod = value;
			}
		}

		public string Object
		{
			get
			{
				return objectName;
			}
			set
			{
				objectName = value;
			}
		}

		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		/// <summary>
		/// Dates and times are written in these fixed invariant-style patterns, for example
		/// "2020-01-31 13:05:00" for a date-time.
		/// </summary>
		public override string GetDateTimeFormat() => "yyyy-MM-dd HH:mm:ss";

		public override string GetDateFormat() => "yyyy-MM-dd";

		public override string GetTimeFormat() => "HH:mm:ss";

		public string RetrieveResultName
		{
			get
			{
				return retrieveResultName;
			}
			set
			{
				retrieveResultName = value;
			}
		}

		/// <summary>
		/// Defaults: paging uses the ":page" and ":limit" parameters, rows are read from the "data"
		/// property, and limits are assumed to be supported.
		/// </summary>
		internal ApiRequestSettings(string method)
		{
			ApiPageParam = ":page";
			ApiLimitParam = ":limit";
			Uri = new MailChimpDateFormat();
			RetrieveResultName = "data";
			WebRequestMethod = method;
			SupportLimit = true;
		}

		/// <summary>
		/// Columns of native type 8 or 2 must hold a JSON object and type 9 a JSON array. A JToken
		/// is written as it is; any other value is parsed from its string form and re-serialised. A
		/// parse failure becomes a MailChimpException naming the column and its table. Every other
		/// case falls through to the base formatting.
		/// </summary>
		protected override string ToJsonLiteral(object value, System.Data.DbType dbType, ColumnMetadata column)
		{
			if (column != null && value != null)
			{
				switch (column.NativeType)
				{
				case 8:
				case 2:
					if (value is JObject)
					{
						return value.ToString();
					}
					try
					{
						return JObject.Parse(value.ToString()).ToString();
					}
					catch (JsonReaderException)
					{
						throw new MailChimpException(string.Format("The value for property '{0}' of table '{1}' is not valid. The value must have a valid JSON object format.", column.Name, column.Parent.Name), null);
					}
				case 9:
					if (value is JArray)
					{
						return value.ToString();
					}
					try
					{
						return JArray.Parse(value.ToString()).ToString();
					}
					catch (JsonReaderException)
					{
						throw new MailChimpException(string.Format("The value for property '{0}' of table '{1}' is not valid. The value must have a valid JSON array format.", column.Name, column.Parent.Name), null);
					}
				}
			}
			return base.ToJsonLiteral(value, dbType, column);
		}

		/// <summary>
		/// When no value is given, native type 4 defaults to -1, type 9 to an empty JArray, and
		/// type 8 to an empty JObject; other columns use the base default.
		/// </summary>
		protected override object GetDefaultValue(ColumnMetadata column)
		{
			if (column != null)
			{
				if (column.NativeType == 4)
				{
					return -1;
				}
				if (column.NativeType == 9)
				{
					return new JArray();
				}
				if (column.NativeType == 8)
				{
					return new JObject();
				}
			}
			return base.GetDefaultValue(column);
		}
	}
}
