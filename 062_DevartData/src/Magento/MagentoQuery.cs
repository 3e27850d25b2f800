/*
 * Builds the XML bodies of SOAP requests on top of the generic XML query builder.
 * AppendMainMagentoHeader opens the action element, declares the urn:Magento namespace and writes
 * a sessionId child typed as xsd:string whose text is a parameter placeholder. When placeholders
 * are formatted, ArrayOfString parameters are parsed from a bracketed, comma-separated string into
 * SOAP-encoded arrays. Null values become empty elements when NullAsEmpty is set, and every other
 * case is handed back to the base formatter. Date, date-time and time parameters use the fixed
 * format strings at the end of the class.
 */
namespace Devart.Data.Magento
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Text;
	using Devart.Data;
	using Devart.Data.Magento.Soap;

	internal sealed class MagentoQuery : XmlQuery
	{
		bool nullAsEmpty;
		string responseTag;
		string returningAttributeName;
		StaticRowsQuery staticReturning;

		internal MagentoQuery()
		{
			this.ResponseTag = "item";
			this.ReturningAttributeName = "result";
		}

		public void AppendMainMagentoHeader(string actionTagName, int sessionIdPlaceholder, string tagPrefix = "q1")
		{
			this.BeginTag(actionTagName, tagPrefix);
			// An empty or null prefix declares urn:Magento as the default namespace, and any other
			// prefix is bound through xmlns:prefix.
			this.AppendAttributeValue(string.IsNullOrEmpty(tagPrefix) ? "xmlns" : "xmlns:" + tagPrefix, "urn:Magento", DbType.String);
			this.StartTagBody();
			this.BeginTagValue("sessionId", "");
			this.AppendAttributeValue("xsi:type", "xsd:string", DbType.String);
			this.StartTagBody();
			this.AppendPlaceholder(sessionIdPlaceholder);
			this.EndTag();
		}

		protected override string FormatSimpleXmlValuePlaceholder(SimpleXmlValuePlaceholder placeholder, IParameters parameters)
		{
			MetadataField mdField = placeholder.MetadataField;
			// A null or DBNull argument falls back to the placeholder's DefaultValue, so only a
			// missing default reaches the null branch below.
			object paramValue = parameters[placeholder.Index].Value;
			if ((paramValue == null) || (paramValue is DBNull))
				paramValue = placeholder.DefaultValue;
			if ((paramValue != null) && !(paramValue is DBNull))
			{
				if (mdField.NativeType == (int)MagentoDataType.ArrayOfString)
				{
					List<string> itemArrayOfString = new List<string>();
					string valueString = string.Empty;
					bool contained = false;
					// The value must be a string or the cast throws. All leading '[' and trailing
					// ']' characters are stripped before splitting.
					string value = ((string)paramValue).TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' }).Trim();
					if (!string.IsNullOrEmpty(value))
					{
						// Quotes toggle a flag and are themselves dropped, and outside quotes
						// whitespace is skipped and commas split items. For example, ["a b", c]
						// yields the items "a b" and "c".
						foreach (char valueChar in value)
						{
							if (valueChar == ',' && !contained)
							{
								itemArrayOfString.Add(valueString);
								valueString = string.Empty;								
							}
							else if (valueChar == '"')
							{
								contained = !contained;
							}
							else if (contained || !(valueChar == ' ' || valueChar == '\r' || valueChar == '\n' || valueChar == '\t'))
							{
								valueString += valueChar;
							}
						}
						// The last item is added after the loop, so "a," produces "a" and an empty
						// item, while an empty input produces no items at all.
						itemArrayOfString.Add(valueString);
					}
					StringBuilder builder = new StringBuilder();
					builder.AppendLine(string.Format("<{0} SOAP-ENC:arrayType=\"xsd:string[{1}]\" xsi:type=\"ns1:ArrayOfString\" xmlns:ns1=\"urn:Magento\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\">", placeholder.TagName, itemArrayOfString.Count));
					foreach (string item in itemArrayOfString)
					{
						// SecurityElement.Escape replaces XML special characters such as < and &
						// so item text cannot break the markup.
						builder.AppendLine(string.Format("  <item xsi:type=\"xsd:string\">{0}</item>", System.Security.SecurityElement.Escape(item)));
					}
					builder.AppendLine(string.Format("</{0}>", placeholder.TagName));
					return builder.ToString();
				}
			}
			else
			{
				// With NullAsEmpty an absent value still emits its element: a zero-length array
				// for ArrayOfString, or an empty xsd:string element for anything else.
				if (NullAsEmpty)
				{
					if (mdField.NativeType == (int)MagentoDataType.ArrayOfString)
						return string.Format("<{0} SOAP-ENC:arrayType=\"xsd:string[0]\" xsi:type=\"ns1:ArrayOfString\" xmlns:ns1=\"urn:Magento\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\">\r\n</{0}>", placeholder.TagName);
					return string.Format("<{0} xsi:type=\"xsd:string\" />", placeholder.TagName);
				}
			}

			return base.FormatSimpleXmlValuePlaceholder(placeholder, parameters);
		}

		public bool NullAsEmpty 
		{ 
			get { return this.nullAsEmpty; } 
			set { this.nullAsEmpty = value; } 
		}

		public string ResponseTag
		{
			get { return responseTag; }
			set { responseTag = value; }
		}

		public string ReturningAttributeName
		{
			get { return this.returningAttributeName; }
			set { this.returningAttributeName = value; }
		}

		public StaticRowsQuery StaticReturning
		{
			get { return this.staticReturning; }
			set { this.staticReturning = value; }
		}

		public override string DateTimeFormat
		{
			// In .NET custom formats, T and Z are not specifiers and are copied literally into the
			// output.
			get { return "yyyy-MM-ddTHH:mm:ssZ"; }
		}

		public override string DateFormat
		{
			get { return "yyyy-MM-dd"; }
		}

		public override string TimeFormat
		{
			// The z specifier writes the UTC offset in hours without a leading zero, for example
			// +3.
			get { return "HH:mm:ssz"; }
		}
	}
}
