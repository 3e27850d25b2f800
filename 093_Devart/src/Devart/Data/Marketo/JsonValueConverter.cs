using System;
using System.Data;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Marketo
{
	/// <summary>
	/// Turns JSON text for structured array fields into compact JSON checked against the field's
	/// structure object.
	/// </summary>
	internal class JsonValueConverter : QueryStringBuilder
	{
		private MarketoObject marketoObject;
		public JsonValueConverter(MarketoObject owner, JsonMode mode)
		{
			marketoObject = owner;
			Mode = mode;
			QuoteStrings = true;
		}

		private JsonMode mode;

		public JsonMode Mode
		{
			get { return mode; }
			private set { mode = value; }
		}

		protected override string FormatValue(object value, DbType dbType, ColumnMetadata field)
		{
			// Null and DBNull become an empty string instead of going to the base formatter.
			if (value == null || value == DBNull.Value)

				return string.Empty;

			return base.FormatValue(value, dbType, field);

		}

		protected override string FormatArrayPlaceholder(ValueFormatterBase.ArrayPlaceholder placeholder, object value)
		{
			// DBNull, null and empty text give null; a non-string value also gives null because
			// the as cast yields null.
			if (value is DBNull || string.IsNullOrEmpty(value as string))
				return null;

			MarketoFieldMetadata marketoField = placeholder.Descriptor as MarketoFieldMetadata;
			JObject resultJsonSqlField = null;
			try
			{
				// Property names are lowercased after parsing; string values keep their case.
				resultJsonSqlField = (JObject)LowerPropertyNames(JObject.Parse((string)value));
				// In Empty (update) mode an empty object such as {} yields null, the same as no value.
				if (this.Mode == JsonMode.Empty && resultJsonSqlField.Count == 0)
					return null;

				if (!string.IsNullOrEmpty(marketoField.StructureType))
				{
					MarketoObject structure = marketoObject.GetContext().GetObject2(marketoField.StructureType);
					resultJsonSqlField = JsonStructureMerger.MergeStructure(resultJsonSqlField, structure);
				}
			}
			catch (Exception)
			{
				// Any failure while parsing or merging, including a placeholder whose descriptor
				// is not a MarketoFieldMetadata, is reported as a format error.
				throw new FormatException(string.Format(Strings.ExcJsonFormat, marketoField.Name));
			}

			if (marketoField.IsArrayType)
				return resultJsonSqlField.ToString().Replace("\n", string.Empty).Replace("\r", string.Empty);
			else
				throw new NotImplementedException("Wrong combination field - placeholder");
		}

		private static JToken LowerPropertyNames(JToken token)
		{
			JObject obj = token as JObject;
			if (obj != null)
			{
				JObject result = new JObject();
				foreach (JProperty property in obj.Properties())
					result[property.Name.ToLower()] = LowerPropertyNames(property.Value);
				return result;
			}
			JArray array = token as JArray;
			if (array != null)
			{
				JArray result = new JArray();
				foreach (JToken item in array)
					result.Add(LowerPropertyNames(item));
				return result;
			}
			return token;
		}
	}
}
