/*
 * Turns column values into JSON literals for request payloads and carries the request settings: a
 * path builder seeded with the API root, page and limit parameter names, the root key "data" and a
 * filter. ToJsonLiteral gives object-like, multi-value and binary columns their own handling and
 * leaves the rest to the base writer. Array values from both ToJsonLiteral and RenderArray go
 * through TransformArrayValue. It formats each element either as a plain value or as an object
 * built from a referenced schema's fields.
 */
namespace Devart.Data.Zoho
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	internal sealed class ZohoJsonValueConverter : JsonPayloadWriter
	{
		private ZohoValueFormatter requestBuilder;
		private bool useAlternateFormat;
		private bool isSingleResult;
		private string pageParameterName;
		private string limitParameterName;
		private string resourceName;
		private string filterExpression;
		private Dictionary<string, string> parameters;
		private string rootKeyName;

		/// <summary>
		/// Results default to a single result, and Parameters starts empty; RequestBuilder can only
		/// be set here.
		/// </summary>
		internal ZohoJsonValueConverter(string resourceName)
		{
			this.RequestBuilder = new ZohoValueFormatter();
			// Every request path is taken under the API's root on the api_domain the sign-in answers
			// (a bare host such as https://www.zohoapis.com).
			this.RequestBuilder.AppendText("/crm/v2/");
			this.PageParameterName = ":page";
			this.LimitParameterName = ":limit";
			this.RootKeyName = "data";
			this.ResourceName = resourceName;
			this.IsSingleResult = true;
			this.Parameters = new Dictionary<string, string>();
		}

		public ZohoValueFormatter RequestBuilder
		{
			get
			{
				return this.requestBuilder;
			}

			private set
			{
				this.requestBuilder = value;
			}
		}

		public bool UseAlternateFormat
		{
			get
			{
				return this.useAlternateFormat;
			}

			set
			{
				this.useAlternateFormat = value;
			}
		}

		public bool IsSingleResult
		{
			get
			{
				return this.isSingleResult;
			}

			set
			{
				this.isSingleResult = value;
			}
		}

		public string PageParameterName
		{
			get
			{
				return this.pageParameterName;
			}

			set
			{
				this.pageParameterName = value;
			}
		}

		public string LimitParameterName
		{
			get
			{
				return this.limitParameterName;
			}

			set
			{
				this.limitParameterName = value;
			}
		}

		public string ResourceName
		{
			get
			{
				return this.resourceName;
			}

			set
			{
				this.resourceName = value;
			}
		}

		public string FilterExpression
		{
			get
			{
				return this.filterExpression;
			}

			set
			{
				this.filterExpression = value;
			}
		}

		public Dictionary<string, string> Parameters
		{
			get
			{
				return this.parameters;
			}

			set
			{
				this.parameters = value;
			}
		}

		/// <summary>
		/// T and Z are not custom format specifiers, so they are written as literal characters;
		/// nothing here converts the value to UTC.
		/// </summary>
		public override string GetDateTimeFormat()
		{
			return "yyyy-MM-ddTHH:mm:ssZ";
		}

		public override string GetDateFormat()
		{
			return "yyyy-MM-dd";
		}

		public override string GetTimeFormat()
		{
			return "HH:mm:ss";
		}

		public string RootKeyName
		{
			get
			{
				return this.rootKeyName;
			}

			set
			{
				this.rootKeyName = value;
			}
		}

		protected override string ToJsonLiteral(object val, DbType destDbType, Devart.Data.ColumnMetadata metaCol)
		{
			// Without both metadata and a value, everything falls through to the base writer.
			if (metaCol != null && val != null)
			{
				if (ZohoSchemaLoader.IsObjectLikeType((ZohoNativeType)metaCol.NativeType))
				{
					// A JObject is passed through. Any other value is parsed as JSON text and
					// written out again, and text that isn't a JSON object raises a ZohoException
					// naming the column and table.
					if (val is JObject)
						return val.ToString();

					try
					{
						return JObject.Parse(val.ToString()).ToString();
					}
					catch (JsonReaderException)
					{
						throw new ZohoException(string.Format("The value for property '{0}' of table '{1}' is not valid. The value must have a valid JSON object format.", metaCol.Name, metaCol.Parent.Name), null);
					}
				}

				if (ZohoSchemaLoader.IsMultiValueType((ZohoNativeType)metaCol.NativeType))
				{
					JArray jsonValue;
					try
					{
						if (val is JArray)
							jsonValue = (JArray)val;
						else
							jsonValue = JArray.Parse(val.ToString());
					}
					catch (JsonReaderException)
					{
						// For native type 13, text that doesn't parse becomes a one-element array
						// holding the raw value instead of an error.
						if (metaCol.NativeType == 13)
						{
							jsonValue = new JArray();
							jsonValue.Add(val);
						}
						else
							throw new ZohoException(string.Format("The value for property '{0}' of table '{1}' is not valid. The value must have a valid JSON array format.", metaCol.Name, metaCol.Parent.Name), null);
					}

					return this.TransformArrayValue(jsonValue, (ColumnMetadata)metaCol);
				}

				if (metaCol.DbType == DbType.Binary)
				{
					// An empty string becomes the JSON null literal. Other strings are decoded
					// from base64 and encoded again, so invalid base64 throws FormatException. Any
					// other value must be a byte array, or the cast throws.
					if (val is string && string.IsNullOrEmpty((string)val))
						return "null";

					if (val is string)
						return '\"' + Convert.ToBase64String(Convert.FromBase64String((string)val)) + '\"';

					return '\"' + Convert.ToBase64String((byte[])val) + '\"';
				}
			}

			return base.ToJsonLiteral(val, destDbType, metaCol);
		}

		protected override object GetDefaultValue(Devart.Data.ColumnMetadata metaCol)
		{
			if (metaCol != null)
			{
				// The multi-value check comes first, so a type that is both yields an empty array.
				if (ZohoSchemaLoader.IsMultiValueType((ZohoNativeType)metaCol.NativeType))
					return new JArray();

				if (ZohoSchemaLoader.IsObjectLikeType((ZohoNativeType)metaCol.NativeType))
					return new JObject();
			}

			return null;
		}

		protected override string RenderArray(ParameterCollection2.FieldReference row, object value)
		{
			// Because value as string is null for any non-string, only a non-empty string reaches
			// the parse; DBNull and every other value yield [].
			if (value is DBNull || string.IsNullOrEmpty(value as string))
				return "[]";

			ColumnMetadata metaProperty = (ColumnMetadata)row.GetMetadata();
			JArray jsonValue;

			try
			{
				jsonValue = JArray.Parse(value.ToString());
			}
			catch
			{
				throw new System.FormatException(string.Format("The value of the column {0} has incorrect JSON format.", metaProperty.Name));
			}

			return TransformArrayValue(jsonValue, metaProperty);
		}

		private string TransformArrayValue(JArray jsonValue, ColumnMetadata metaProperty)
		{
			if (jsonValue == null)
				return "[]";
			// With an empty ArrayObject, TryParse is not reached, so elements are formatted as
			// DbType.String. A numeric ArrayObject is taken as a DbType value, and any other text
			// names a schema object whose fields shape each element.
			int nativeType = (int)DbType.String;
			JArray tempJObject = new JArray();

			if (string.IsNullOrEmpty(metaProperty.ArrayObject) || Int32.TryParse(metaProperty.ArrayObject, out nativeType))
			{
				// The typed foreach casts each element to JValue, so a nested object or array
				// element throws InvalidCastException.
				foreach (JValue jtoken in jsonValue)
					tempJObject.Add(new JValue(FormatValue(jtoken.Value, (DbType)nativeType, metaProperty)));
			}
			else
			{
				ISchemaProvider metaObject = metaProperty.Owner.Database.GetColumn(metaProperty.ArrayObject);

				foreach (JToken jToken in jsonValue)
				{
					if (!(jToken is JObject))
						throw new ZohoException(string.Format("The value for property '{0}' of table '{1}' is not valid. The value must have a valid JSON array format.", metaProperty.Name, metaProperty.Owner.Name), null);

					List<KeyValuePair<ColumnMetadata, object>> propCollection = new List<KeyValuePair<ColumnMetadata, object>>();

					foreach (ColumnMetadata metaCol in metaObject.Fields)
					{
						// Fields missing from the element are skipped. A present field must hold a
						// plain value, or the JValue cast throws.
						if (jToken[metaCol.Name] != null)
						{
							object propVal = FormatValue(((JValue)jToken[metaCol.Name]).Value, metaCol.DbType, metaCol);
							propCollection.Add(new KeyValuePair<ColumnMetadata, object>(metaCol, propVal));
						}
					}

					// An element with none of the schema's fields adds nothing, so the output can
					// have fewer items than the input.
					if (propCollection.Count > 0)
					{
						JObject toInsert = new JObject();
						tempJObject.Add(toInsert);

						// Complex-type fields are grouped by the first segment of their API path
						// and nested under that key, and other fields go straight onto the
						// element; each is written under its ApiName. JObject.Add throws if a name
						// repeats.
						foreach (var propGroup in propCollection.GroupBy<KeyValuePair<ColumnMetadata, object>, string>(kvp => kvp.Key.IsComplexType ? kvp.Key.APIPath[0] : ""))
						{
							JObject addProp;

							if (!string.IsNullOrEmpty(propGroup.Key))
							{
								addProp = new JObject();
								toInsert.Add(propGroup.Key, addProp);
							}
							else
								addProp = toInsert;

							foreach (var prop in propGroup)
								addProp.Add(prop.Key.ApiName, new JValue(prop.Value));
						}
					}
				}
			}

			// JToken.ToString writes indented JSON text.
			return tempJObject.ToString();
		}
	}
}
