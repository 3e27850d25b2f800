/*
 * Turns parameter values into request XML. The constructor sets booleans to 1/0, dates to
 * "yyyy-MM-dd HH:mm:ss" and nulls to empty text, and it writes the XML declaration first.
 * FormatValue substitutes column defaults for nulls and moves dates from UTC into a target zone.
 * RenderArray parses a JSON array column, and getChildArray expands each object into nested row
 * elements using the fields of a lookup table, recursing into nested arrays. SetIdColumnIndex must
 * be called before GetIdValue. AutoBillWriter renders an autobill block from five columns that it
 * finds by element name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Devart.Data.FreshBooksClassic
{
	internal class JsonToXmlConverter : Devart.Data.TagXmlWriter
	{
        /// <summary>
        /// The zone that dates are converted into: Local by default, or the zone passed to the
        /// second constructor.
        /// </summary>
        private TimeZoneInfo provider;
        int columnIndex;
        string rootName;
        
        public JsonToXmlConverter()
        {
            SetTrueText("1");
            SetFalseText("0");
            SetDateTimeFormat("yyyy-MM-dd HH:mm:ss");
            SetNullText("");
            provider = TimeZoneInfo.Local;
            // Appended during construction, so the declaration comes before any content written
            // later.
            AppendText("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
            ColumnIndex = -1;
        }

        /// <summary>
        /// Runs the parameterless constructor first so the formats and the declaration are applied,
        /// and only then replaces the Local zone.
        /// </summary>
        public JsonToXmlConverter(TimeZoneInfo provider) : this()
        {
            this.provider = provider;
        }

        public int ColumnIndex
        {
            get
            {
                return columnIndex;
            }
            set
            {
                columnIndex = value;
            }
        }

        public string RootName
        {
            get
            {
                return rootName;
            }
            set
            {
                rootName = value;
            }
        }

        protected override string FormatValue(object value, DbType paramType, ColumnMetadata descriptor)
        {
            // A null value whose column has a default is written as that default through plain
            // string formatting with no descriptor, so the date handling below never applies to
            // it.
            if (value == null && descriptor != null && descriptor.HasDefault && descriptor.DefaultValue != null)
                return base.FormatValue(descriptor.DefaultValue, DbType.String, null);
            if (value != null && paramType == DbType.DateTime && descriptor != null)
            {
                // String dates are parsed with the current culture before conversion; a Local-kind
                // value is taken to UTC, and any other kind is treated as UTC.
                if (value is string)
                    value = DateTime.Parse((string)value);
                // This must happen first because ConvertTimeFromUtc rejects a Local-kind value.
                if (((DateTime)value).Kind == DateTimeKind.Local)
                    value = ((DateTime)value).ToUniversalTime();
                // The column named "Updated" is always written in the "Eastern Standard Time"
                // zone, whatever provider holds. For example, 17:00 UTC becomes 12:00 when that
                // zone is five hours behind UTC.
                if (descriptor.Name == "Updated")
                    value = TimeZoneInfo.ConvertTimeFromUtc((DateTime)value, TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time"));
                else
                    value = TimeZoneInfo.ConvertTimeFromUtc((DateTime)value, provider);

                return ((DateTime)value).ToString(GetDateTimeFormat());
            }
            return base.FormatValue(value, paramType, descriptor);
        }

        protected override string RenderArray(ParameterCollection2.FieldReference column, object value)
        {
            // Only a non-empty string gets past this check: DBNull, null, empty text and any
            // non-string value (for which "as string" gives null) all render as empty content.
            if (value is DBNull || String.IsNullOrEmpty(value as string))
                return "";
            XmlNodeInfo metadata = (XmlNodeInfo)column.GetMetadata();
            JArray item;
            try
            {
                item = JArray.Parse(value.ToString());
            }
            catch
            {
                // Any parse failure surfaces as a FormatException that names the column.
                throw new FormatException(String.Format("The value of the column {0} has incorrect JSON format.", metadata.Name));
            }
            int res = 16;
            string val;
            // Even after a successful parse, the array is written as empty text unless LookupKey
            // is a non-numeric name.
            if (String.IsNullOrEmpty(metadata.LookupKey) || Int32.TryParse(metadata.LookupKey, out res))
                val = "";
            else
                val = getChildArray(metadata, item);
            return val.ToString();
        }

        string getChildArray(XmlNodeInfo meta, JArray item)
        {
            StringBuilder res = new StringBuilder();
            XmlTableInfo tableMetadata;
            // The key is first looked up as a column of the owning table's metadata and otherwise
            // as a table of the whole model; either result is cast to XmlTableInfo.
            if (meta.Table.Metadata.Contains(meta.LookupKey))
                tableMetadata = (XmlTableInfo)meta.Table.Metadata.GetColumn(meta.LookupKey);
            else
                tableMetadata = ((FreshBooksModel)meta.Table.Metadata).GetTable(meta.LookupKey);
            // Each element is cast to JObject, so an array that holds a plain value throws
            // InvalidCastException.
            foreach (JObject arrayNode in item)
            {

                List<KeyValuePair<XmlNodeInfo, object>> arrayItems = new List<KeyValuePair<XmlNodeInfo, object>>();
                // Fields named "Order" are skipped. The others are matched to JSON properties
                // without regard to case, and a field missing from the object is left out rather
                // than written empty.
                foreach (XmlNodeInfo columnMetadata in tableMetadata.Fields)
                    if (columnMetadata.Name != "Order")
                    {
                        JToken val = arrayNode.GetValue(columnMetadata.Name, StringComparison.CurrentCultureIgnoreCase);
                        if (val != null)
                        {
                            string arrVal = null;
                            // A field with Ordinal 7 must hold a JArray and is expanded
                            // recursively with its own lookup key. Other fields must be JValue and
                            // go through base.FormatValue, which skips this class's date override.
                            if (columnMetadata.Ordinal == 7)
                                arrVal = getChildArray(columnMetadata, (JArray)val);
                            else
                                arrVal = base.FormatValue(((JValue)val).Value, columnMetadata.DbType, (ColumnDefinition)columnMetadata);
                            arrayItems.Add(new KeyValuePair<XmlNodeInfo, object>(columnMetadata, arrVal));
                        }
                    }

                // Objects with no matching fields produce no row. For [{"a":1}] with field A whose
                // element is a, the output is a newline, "      <row>", a newline, "
                // <a>1</a>", a newline, then "      </row>", where row is RowName.
                if (arrayItems.Count > 0)
                {
                    res.Append(Environment.NewLine + "      <" + tableMetadata.RowName + ">");
                    foreach(KeyValuePair<XmlNodeInfo, object> nodeItem in arrayItems)
                    {
                        res.Append(Environment.NewLine + "        <" + nodeItem.Key.ElementName + ">");
                        res.Append(nodeItem.Value);
                        res.Append("</" + nodeItem.Key.ElementName + ">");
                    }
                    res.Append(Environment.NewLine + "      </" + tableMetadata.RowName + ">");
                }
            }

            // Non-empty output ends with a newline and four spaces so that the parent's closing
            // tag is indented; empty output stays empty.
            if (res.Length > 0)
            {
                res.AppendLine();
                res.Append("    ");
            }
            return res.ToString();
        }

        /// <summary>
        /// -1 means unset, which makes GetIdValue throw.
        /// </summary>
        int idIndex = -1;
        public void SetIdColumnIndex(int paramIndex)
        {
            idIndex = paramIndex;
        }

        public string GetIdValue(IParameterCollection param)
        {
            if (idIndex == -1)
                throw new InvalidOperationException("Invalid parameter index for ID column.");
            // The cast expects the id parameter to hold a string.
            return (string)param[idIndex].Value;
        }

        internal class AutoBillWriter : Devart.Data.TagXmlWriter.RenderableNode
        {
            private bool isEnable;
            Dictionary<int, XmlNodeInfo> cols;
            public AutoBillWriter(bool value)
            {
                isEnable = value;
                ColumnsByIndex = new Dictionary<int, XmlNodeInfo>(); 
            }
            public Dictionary<int, XmlNodeInfo> ColumnsByIndex
            {
                get { return cols; }
                private set { cols = value; }
            }
            public override string RenderContent(IParameterCollection args)
            {
                string template = "<autobill/>";
                // Single requires exactly one column for each of the five element names; a missing
                // or repeated name throws InvalidOperationException.
                var yearKV = ColumnsByIndex.Single(kv => kv.Value.ElementName == "year");
                var monthKV = ColumnsByIndex.Single(kv => kv.Value.ElementName == "month");
                var nameKV = ColumnsByIndex.Single(kv => kv.Value.ElementName == "name");
                var numberKV = ColumnsByIndex.Single(kv => kv.Value.ElementName == "number");
                var gatewayKV = ColumnsByIndex.Single(kv => kv.Value.ElementName == "gateway_name");
                // The filled block is produced only when the gateway_name parameter is a non-empty
                // string; otherwise the self-closing <autobill/> is kept.
                if (!String.IsNullOrEmpty(args[gatewayKV.Key].Value as string))
                {
                    string autobill = "    <autobill>\r\n      <gateway_name>{0}</gateway_name>\r\n      <card>\r\n        <number>{1}</number>\r\n        <name>{2}</name>\r\n        <expiration>\r\n          <month>{3}</month>\r\n          <year>{4}</year>\r\n        </expiration>\r\n      </card>\r\n    </autobill>";
                    template = string.Format(autobill, args[gatewayKV.Key].Value, 
                                                            args[numberKV.Key].Value, 
                                                            args[nameKV.Key].Value, 
                                                            args[monthKV.Key].Value, 
                                                            args[yearKV.Key].Value);
                }
                // A writer constructed with false returns empty text, but only after the lookups
                // above have run.
                if (!isEnable)
                    return "";
                return template;
            }

        }
	}
}
