/*
 * Formats values for Magento REST requests that are built as JSON queries. JSON and JSON-array
 * fields are normalized by parsing them. Integer-backed booleans become "1" or "0", and
 * enum-backed array strings are split and mapped from names to values; every other case falls back
 * to the base formatter. Null JSON fields become empty containers. Array placeholders are rebuilt
 * as JSON arrays of either converted scalars or objects, and the nested placeholder builds the
 * custom_attributes list by reusing the same formatting through a throwaway query instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Devart.Data.Expressions;
using Devart.Data.Magento;

namespace Devart.Data.Magento2
{
    internal sealed class MagentoQuery : JsonQuery
    {
        /// <summary>
        /// Paging is on by default and uses ":page" and ":limit" as its parameter names. The
        /// request method is stored as given; StaticFormatValue passes an empty string because that
        /// instance only formats values.
        /// </summary>
        internal MagentoQuery(string webRequestMethod)
        {
            ApiPageParam = ":page";
            ApiLimitParam = ":limit";

            Uri = new MagentoUri();
            WebRequestMethod = webRequestMethod;
            SupportPaging = true;
        }

        public MagentoUri Uri { get; private set; }
        public bool SingleResult { get; set; }
        public bool SupportPaging { get; set; }
        public string ApiPageParam { get; set; }
        public string ApiLimitParam { get; set; }
        public string WebRequestMethod { get; set; }

        public override string DateTimeFormat
        {
            get
            {
                // Date-times are written without a time-zone part, using the same pattern as
                // MagentoUri so URL values and body values agree.
                string format = "yyyy-MM-dd HH:mm:ss";
                return format;
            }
        }

        public override string DateFormat
        {
            get
            {
                string format = "yyyy-MM-dd";
                return format;
            }
        }

        public override string TimeFormat
        {
            get
            {
                string format = "HH:mm:ss";
                return format;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first match returns: JSON object, JSON array,
        /// integer-backed boolean, then enum-backed array. A null value or null metadata skips them
        /// all and goes straight to the base formatter.
        /// </summary>
        protected override string FormatValue(object value, System.Data.DbType type, IMetadataField mdField)
        {
            string result;
            if (mdField != null && value != null)
            {
                if (mdField.NativeType == PropertyType.Json)
                {
                    if (value is JObject)
                    {
                        result = value.ToString();
                        return result;
                    }
                    // A value that is not already a JObject is parsed from its string form, so the
                    // result is always re-serialized JSON text. A parse failure becomes a
                    // MagentoException naming the property and its table.
                    try
                    {
                        result = JObject.Parse(value.ToString()).ToString();
                    }
                    catch (JsonReaderException)
                    {
                        throw new MagentoException($"The value for property '{mdField.Name}' of table '{mdField.Parent.Name}' is not valid. The value must have a valid JSON object format.", null);
                    }
                    return result;
                }

                if (mdField.NativeType == PropertyType.JsonArray)
                {
                    if (value is JArray)
                    {
                        result = value.ToString();
                        return result;
                    }
                    try
                    {
                        result = JArray.Parse(value.ToString()).ToString();
                    }
                    catch (JsonReaderException)
                    {
                        throw new MagentoException($"The value for property '{mdField.Name}' of table '{mdField.Parent.Name}' is not valid. The value must have a valid JSON array format.", null);
                    }
                    return result;
                }

                // The cast requires the field to be a MagentoMetadataField, or it throws
                // InvalidCastException. ConvertValue must yield a bool here, so true is sent as
                // "1" and false as "0".
                if (type == System.Data.DbType.Boolean && ((MagentoMetadataField)mdField).IntBackendType)
                {
                    result = (bool)ConvertValue(value, type, mdField) ? "1" : "0";
                    return result;
                }
                // This applies only to a non-empty string value on an Array field that has enum
                // values; other array values fall through to the base formatter.
                if (mdField.NativeType == PropertyType.Array &&
                    !string.IsNullOrEmpty(value as string) && mdField.EnumValues != null)
                {
                    // The outer brackets are stripped, then the text is split on commas outside
                    // braces. Braces are dropped, and whitespace outside braces is skipped. For
                    // example, "[Red, {A, B}]" gives the items "Red" and "A, B".
                    string stringValue = ((string)value).TrimStart('[').TrimEnd(']');
                    var jarray = new JArray();
                    var items = new List<string>();
                    
                    string s = string.Empty;
                    bool openBracket = false;
                    foreach (char c in stringValue) 
                    {
                        if (c == ',' && !openBracket)
                        {
                            items.Add(s);
                            s = string.Empty;
                        }
                        else if (c == '{' && !openBracket)
                        {
                            openBracket = true;
                        }
                        else if (c == '}' && openBracket)
                        {
                            openBracket = false;
                        }
                        else
                        {
                            if (!openBracket && (c == ' ' || c == '\r' || c == '\n' || c == '\t'))
                                continue;
                            s += c;
                        }
                    }
                    // A trailing empty segment is not added, so "a," gives one item, but "a,,b"
                    // keeps an empty middle item.
                    if (!string.IsNullOrEmpty(s))
                    {
                        items.Add(s);
                    }

                    // An item that exactly equals an enum entry's Name is replaced by that entry's
                    // Value, and the first match wins. Unmatched items are kept as they are, so
                    // "Red" stays "Red" if no entry has that name.
                    foreach (var item in items)
                    {
                        string name = item;
                        for (int i = 0; i < mdField.EnumValues.Length; i++)
                        {
                            if (mdField.EnumValues[i].Name == name)
                            {
                                name = mdField.EnumValues[i].Value;
                                break;
                            }
                        }
                        jarray.Add(name);
                    }
                    result = jarray.ToString();
                    return result;
                }
            }
            result = base.FormatValue(value, type, mdField);
            return result;
        }

        /// <summary>
        /// Lets the static nested placeholder reuse the instance formatting overrides by formatting
        /// through a new query object.
        /// </summary>
        private static string StaticFormatValue(object value, System.Data.DbType type, IMetadataField mdField)
        {
            MagentoQuery obj = new MagentoQuery("");
            string result = obj.FormatValue(value, type, mdField);

            return result;
        }

        /// <summary>
        /// For JSON fields a null becomes an empty array or object, so the request carries [] or {}
        /// instead of whatever the base formatter returns for null.
        /// </summary>
        protected override object FormatNullValue(IMetadataField mdField)
        {
            object result;
            if (mdField != null)
            {
                if (mdField.NativeType == PropertyType.JsonArray)
                {
                    result = new JArray();
                    return result;
                }

                if (mdField.NativeType == PropertyType.Json)
                {
                    result = new JObject();
                    return result;
                }
            }
            result = base.FormatNullValue(mdField);
            return result;
        }

        protected override string FormatArrayPlaceholder(Query.ArrayPlaceholder arrayPlaceholder, object value)
        {
            string result;
            // Null, DBNull and the empty string all serialize as "[]" without consulting the field
            // metadata.
            if (value == null || value is DBNull || (value is string && ((string)value).Length == 0))
            {
                result = "[]";
            }
            else
            {
                MagentoMetadataField field = (MagentoMetadataField)arrayPlaceholder.MetadataField;
                JArray array;
                try
                {
                    // Any failure to parse the value as a JSON array becomes a FormatException
                    // naming the column.
                    array = JArray.Parse(value.ToString());
                }
                catch
                {
                    throw new FormatException(string.Format("The value of the column {0} has incorrect JSON format.", field.Name));
                }


                // When ArrayObject is empty, items are converted as strings. When it parses as an
                // integer, that number is used as the DbType for each item. Elements must be
                // JValue, or the foreach cast throws.
                int target = (int)System.Data.DbType.String;
                JArray resultArray = new JArray();

                if (string.IsNullOrEmpty(field.ArrayObject) || int.TryParse(field.ArrayObject, out target))
                {
                    foreach (JValue item in array)
                    {
                        resultArray.Add(new JValue(ConvertValue(item.Value, (System.Data.DbType)target, field)));
                    }
                }
                else if (!string.IsNullOrEmpty(field.ArrayObject))
                {
                    // Otherwise ArrayObject names a metadata object, and every element must be a
                    // JObject. Each of that object's fields present in the item is converted by
                    // the field's DbType; a non-scalar token is converted from its JSON text.
                    var mdObject = field.Parent.Metadata.GetObject(field.ArrayObject);
                    foreach (JObject item in array)
                    {
                        var pairs = new List<KeyValuePair<MagentoMetadataField, object>>();
                        foreach (MagentoMetadataField property in mdObject.Fields)
                        {
                            if (item[property.Name] != null)
                            {   
                                object pVal = ConvertValue(item[property.Name] is JValue ? ((JValue)item[property.Name]).Value : item[property.Name].ToString(), (System.Data.DbType)property.DbType, property);
                                pairs.Add(new KeyValuePair<MagentoMetadataField, object>(property, pVal));
                            }
                        }
                        // An item that contains none of the object's fields is left out of the
                        // result array entirely.
                        if (pairs.Count > 0)
                        {
                            var jarray = new JObject();
                            resultArray.Add(jarray);
                            // Complex-type properties are grouped by the first segment of their
                            // APIPath and nested under that key, while the rest go directly on the
                            // item. For example, a property with path ["ext", "x"] and value 5
                            // ends up as {"ext": {ApiName: 5}}.
                            foreach (var group in pairs.GroupBy(x => x.Key.IsComplexType ? x.Key.APIPath[0] : ""))
                            {
                                JObject container;
                                if (!string.IsNullOrEmpty(group.Key))
                                {
                                    container = new JObject();
                                    jarray.Add(group.Key, container);
                                }
                                else
                                {
                                    container = jarray;
                                }
                                foreach (var kv in group)
                                {
                                    if (kv.Key.NativeType == PropertyType.JsonArray)
                                    {
                                        // A JsonArray property's converted value is cast to string
                                        // and re-parsed, so it nests as a real array rather than a
                                        // quoted string.
                                        container.Add(kv.Key.ApiName, JArray.Parse((string)kv.Value));
                                    }
                                    else
                                    {
                                        container.Add(kv.Key.ApiName, new JValue(kv.Value));
                                    }
                                }
                            }
                        }
                    }
                }

                result = resultArray.ToString();
            }
            return result;
        }

        /// <summary>
        /// Serializes the mapped columns as the custom_attributes list, where each entry is an
        /// object with attribute_code and value.
        /// </summary>
        internal class СustomAttributesPlaceholder : CustomPlaceholder
        {
            /// <summary>
            /// When this is false, null and DBNull entries are omitted. When it is true, nulls are
            /// sent as an empty string, except for String, Object or integer-backed fields, which
            /// are still skipped.
            /// </summary>
            private bool keepNullValues;
            internal const string JPropertyName = "custom_attributes";
            public СustomAttributesPlaceholder(bool keepNullValues)
                : base(-1)
            {
                this.PropertyName = JPropertyName;
                this.keepNullValues = keepNullValues;
                FieldsMap = new Dictionary<SqlNode, MagentoMetadataField>();
            }
            /// <summary>
            /// Each key is either a SqlParameter, whose value is looked up by name in the
            /// parameters, or a SqlConstant; any other node type fails the cast.
            /// </summary>
            public Dictionary<SqlNode, MagentoMetadataField> FieldsMap { get; private set; }
            public override string FormatValue(IParameters parameters)
            {
                JArray jArray = new JArray();

                foreach (var pair in FieldsMap)
                {
                    object val = pair.Key is SqlParameter ? parameters[parameters.GetOrdinal(((SqlParameter)pair.Key).Name)].Value : ((SqlConstant)pair.Key).Value;
                    if (!keepNullValues &&( val == null || val == DBNull.Value))
                        continue;
                    JObject jObject;
                    if (val == null || val == DBNull.Value)
                    {
                        if (pair.Value.NativeType == PropertyType.String || pair.Value.NativeType == PropertyType.Object || pair.Value.IntBackendType)
                            continue;
                        jObject = new JObject();
                        jObject.Add("attribute_code", pair.Value.ApiName);
                        jObject.Add("value", new JValue(string.Empty));
                    }
                    else
                    {
                        // The formatted value is spliced into the JSON text unquoted and then
                        // parsed, so the outcome depends on StaticFormatValue producing a JSON
                        // literal. For example, a JSON-array field yields a nested array.
                        jObject = JObject.Parse("{ " +
                            String.Format("\"attribute_code\": \"{0}\", \"value\": {1}",
                                            pair.Value.ApiName,
                                            MagentoQuery.StaticFormatValue(val, pair.Value.DbType, pair.Value)) + " }");
                    }
                    jArray.Add(jObject);
                }

                // Returns null rather than "[]" when every entry was skipped.
                return jArray.Count == 0 ? null : jArray.ToString();
            }
        }
    }
}
