using System;
using System.Data;
using Devart.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
	/// <summary>
	/// Request description: URI, HTTP method, paging parameter names and the JSON member that holds
	/// results.
	/// </summary>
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

		internal ApiRequestSettings(string A_0)
		{
			// Defaults are ":page" and ":limit" parameters and a "data" result member, with limit
			// support on.
			ApiPageParam = ":page";
			ApiLimitParam = ":limit";
			Uri = new MailChimpDateFormat();
			RetrieveResultName = "data";
			WebRequestMethod = A_0;
			SupportLimit = true;
		}

		protected override string ToJsonLiteral(object A_0, System.Data.DbType A_1, ColumnMetadata A_2)
		{
			if (A_2 != null && A_0 != null)
			{
				switch (A_2.NativeType)
				{
				// Types 8 and 2 must hold a JSON object and type 9 a JSON array; text is parsed
				// and re-serialized, and a parse failure raises MailChimpException naming the
				// property and table.
				case 8:
				case 2:
					if (A_0 is JObject)
					{
						return A_0.ToString();
					}
					try
					{
						return JObject.Parse(A_0.ToString()).ToString();
					}
					catch (JsonReaderException)
					{
						throw new MailChimpException(string.Format("The value for property '{0}' of table '{1}' is not valid. The value must have a valid JSON object format.", A_2.Name, A_2.Parent.Name), null);
					}
				case 9:
					if (A_0 is JArray)
					{
						return A_0.ToString();
					}
					try
					{
						return JArray.Parse(A_0.ToString()).ToString();
					}
					catch (JsonReaderException)
					{
						throw new MailChimpException(string.Format("The value for property '{0}' of table '{1}' is not valid. The value must have a valid JSON array format.", A_2.Name, A_2.Parent.Name), null);
					}
				}
			}
			return base.ToJsonLiteral(A_0, A_1, A_2);
		}

		/// <summary>
		/// Default values: -1 for type 4, an empty array for type 9, an empty object for type 8.
		/// </summary>
		protected override object GetDefaultValue(ColumnMetadata A_0)
		{
			if (A_0 != null)
			{
				if (A_0.NativeType == 4)
				{
					return -1;
				}
				if (A_0.NativeType == 9)
				{
					return new JArray();
				}
				if (A_0.NativeType == 8)
				{
					return new JObject();
				}
			}
			return base.GetDefaultValue(A_0);
		}
	}
}
