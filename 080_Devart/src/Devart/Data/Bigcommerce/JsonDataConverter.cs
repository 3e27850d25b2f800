/*
 * Turns column values into JSON text for request bodies, on top of JsonPayloadWriter.
 * ToJsonLiteral maps nulls by native type, parses type-9 values as JSON arrays and writes dates
 * with a +0000 label, first shifting them to UTC when a default offset was given. RenderArray
 * parses a column's JSON array text. It then either coerces each element to one scalar type or,
 * when ResourcePath names another table, rebuilds each element through BuildJSONObjectByMetadata,
 * which recurses into nested arrays. The nested JsonPropertyWriter joins a set of parameter values
 * into one named JSON object.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Devart.Data.Expressions;
using System.Globalization;

namespace Devart.Data.Bigcommerce
{
  internal class JsonDataConverter : JsonPayloadWriter
  {
    /// <summary>
    /// Offset used to shift dates to UTC before sending; null means dates are written as they
    /// stand.
    /// </summary>
    TimeSpan? _defaultTimeZoneOffset;
    /// <summary>
    /// Returned by GetMetadata. CustomerGroupInsertCommand's executor evaluates it next to the
    /// converter when sending the request.
    /// </summary>
    ParameterBase _metadata;

    public JsonDataConverter(TimeSpan? defaultTimeZoneOffset)
    {
      _metadata = new ParameterBase();
      _defaultTimeZoneOffset = defaultTimeZoneOffset;
    }

    public ParameterBase GetMetadata()
    {
      return _metadata;
    }

    protected override string ToJsonLiteral(object value, System.Data.DbType type, ColumnMetadata column)
    {
      if (value == null ||
        value is System.DBNull)
      {
        // A null becomes an empty JSON string for native types 1 and 2, an empty array for type 9,
        // and JSON null otherwise.
        if (column.NativeType == 1 || column.NativeType == 2)
          return Newtonsoft.Json.JsonConvert.SerializeObject(String.Empty);
        else if (column.NativeType == 9)
          return "[]";
        else
          return Newtonsoft.Json.JsonConvert.SerializeObject(null);
      }

      // A type-9 value must be a string holding a JSON array; the parsed array, not the text, goes
      // to the base writer.
      if (column.NativeType == 9)
        value = Newtonsoft.Json.Linq.JArray.Parse((string)value);
      else if (column.DbType == System.Data.DbType.Date || column.DbType == System.Data.DbType.DateTime)
      {
        // With a default offset, the value is taken as it stands, labelled with that offset and
        // shifted to UTC. For example, 10:00 at offset +02:00 is sent as 08:00 +0000.
        if (_defaultTimeZoneOffset != null)
        {
          DateTimeOffset d = new DateTimeOffset(((DateTime)value).Ticks, _defaultTimeZoneOffset.Value);
          value = d.UtcDateTime;
          return "\"" + ((DateTime)value).ToString("ddd, dd MMM yyyy HH:mm:ss +0000", CultureInfo.InvariantCulture) + "\"";
        }
        else
        {
          // Without a default offset the clock time is written unchanged but still labelled +0000.
          return "\"" + ((DateTime)value).ToString("ddd, dd MMM yyyy HH:mm:ss +0000", CultureInfo.InvariantCulture) + "\"";
        }
      }
      return base.ToJsonLiteral(value, type, column);
    }

    protected override string RenderArray(ParameterCollection2.FieldReference param, object value)
    {
      // DBNull, null, an empty string and any value that is not a string all give an empty array,
      // since "value as String" is null for non-strings.
      if (value is System.DBNull || String.IsNullOrEmpty(value as String))
        return "[]";      

      Newtonsoft.Json.Linq.JArray res = new Newtonsoft.Json.Linq.JArray(); 

      BigcommerceRequestOptions col = (BigcommerceRequestOptions)param.GetMetadata();

      Newtonsoft.Json.Linq.JArray jArray;
      try
      {
        // Any parse failure, including valid JSON that is not an array, becomes a FormatException
        // naming the column.
        jArray = Newtonsoft.Json.Linq.JArray.Parse(value.ToString());
      }
      catch
      {
        throw new FormatException(String.Format("The value of the column {0} has incorrect JSON format.", col.Name));
      }

      // columnType starts as String. An empty ResourcePath keeps it, while a numeric ResourcePath
      // is read as a DbType value for every element. Any other ResourcePath names the table that
      // describes each element. In the scalar branch each element must be a JValue, so a nested
      // object or array fails the cast.
      int columnType = (int)System.Data.DbType.String;      
      if (String.IsNullOrEmpty (col.ResourcePath) || Int32.TryParse(col.ResourcePath, out columnType))
      {
        res = new Newtonsoft.Json.Linq.JArray();
        foreach (Newtonsoft.Json.Linq.JValue jValue in jArray)
        {
          res.Add(new Newtonsoft.Json.Linq.JValue(CoerceValue(jValue.Value, (System.Data.DbType)columnType, (ColumnMetadata)col)));
        }
      }
      else
        res = BuildJSONObjectByMetadata(col, jArray);

      return res.ToString();
    }

    private Newtonsoft.Json.Linq.JArray BuildJSONObjectByMetadata(BigcommerceRequestOptions column, Newtonsoft.Json.Linq.JArray value)
    {
      Newtonsoft.Json.Linq.JArray res = new Newtonsoft.Json.Linq.JArray();

      BigcommerceTable type;
      // The element table is looked up among the metadata's columns first, and otherwise through
      // GetObject, which requires the metadata to be a Metadata instance.
      if (column.Table.Metadata.Contains(column.ResourcePath))
        type = (BigcommerceTable)column.Table.Metadata.GetColumn(column.ResourcePath);
      else
        type = ((Metadata)column.Table.Metadata).GetObject(column.ResourcePath);

      // Every element must be a JSON object. For each one, only fields that are not hidden and
      // have a property of the same name, matched ignoring case in the current culture, are
      // collected.
      foreach (Newtonsoft.Json.Linq.JObject record in value)
      {
        List<KeyValuePair<BigcommerceRequestOptions, object>> values = new List<KeyValuePair<BigcommerceRequestOptions, object>>();

        foreach (BigcommerceRequestOptions typeColumn in type.Fields)
        {
          Newtonsoft.Json.Linq.JToken token = record.GetValue(typeColumn.Name, StringComparison.CurrentCultureIgnoreCase);
          if (!typeColumn.IsHidden && token != null)
          {
            object val = null;

            // A field with Ordinal 9 is taken as a nested array of objects and built recursively
            // from its own ResourcePath; any other field is coerced as a scalar.
            if (typeColumn.Ordinal == 9)          
              val = BuildJSONObjectByMetadata(typeColumn, (Newtonsoft.Json.Linq.JArray)token);
            else          
              val = CoerceValue(((Newtonsoft.Json.Linq.JValue)token).Value, typeColumn.DbType, (ColumnMetadata)typeColumn);

            values.Add(new KeyValuePair<BigcommerceRequestOptions, object>(typeColumn, val));
          }
        }

        // Elements with no matching fields add nothing, so the output array can be shorter than
        // the input.
        if (values.Count > 0)
        {
          Newtonsoft.Json.Linq.JObject row = new Newtonsoft.Json.Linq.JObject();
          res.Add(row);
          foreach (KeyValuePair<BigcommerceRequestOptions, object> pair in values)
          {
            // Property names come from each field's StoreHash, except ProductOptionId on
            // OrderProductOptions, which is written as id.
            string propName = pair.Key.StoreHash;
            if (pair.Key.Table.Name == "OrderProductOptions" && pair.Key.Name == "ProductOptionId")
              propName = "id";
            row.Add(propName, pair.Value is Newtonsoft.Json.Linq.JArray ?
              (Newtonsoft.Json.Linq.JToken)pair.Value :
              new Newtonsoft.Json.Linq.JValue(pair.Value));
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Gathers several parameters, keyed by their index in the parameter collection, into one JSON
    /// property named by the constructor argument.
    /// </summary>
    internal class JsonPropertyWriter : JsonPayloadWriter.ComputedPlaceholder
    {
      private string _tableValueParamName;
      public JsonPropertyWriter(string tableValueParamName)
      {
        _tableValueParamName = tableValueParamName;
      }

      /// <summary>
      /// The class adds no entries itself; the map is handed out through GetFieldMap.
      /// </summary>
      private Dictionary<int, BigcommerceRequestOptions> _tableValueColumns = new Dictionary<int, BigcommerceRequestOptions>();
      public Dictionary<int, BigcommerceRequestOptions> GetFieldMap()
      {
        return _tableValueColumns;
      }

      /// <summary>
      /// Writes "name": {...} with every non-empty value as a quoted string, or "name": null when
      /// none are set. Values are JSON-escaped.
      /// </summary>
      public override string ResolveJson(IParameterCollection paramdata)
      {
        bool isEmpty = true;
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<int, BigcommerceRequestOptions> pair in GetFieldMap())
        {
          object val = paramdata[pair.Key].Value;
          // A value counts only when it is not null and, for a string, not empty. Values such as 0
          // or false are kept and converted with the invariant culture.
          if (val != null && (!(val is string) || !String.IsNullOrEmpty((string)val)))
          {
            if (sb.Length == 0)
              sb.Append("{");
            else
              sb.Append(",");
            sb.AppendFormat("\"{0}\": {1}", pair.Value.StoreHash, Newtonsoft.Json.JsonConvert.ToString(Convert.ToString(val, CultureInfo.InvariantCulture)));
            isEmpty = false;
          }
        }
        // The closing brace is always added, but when nothing was set the text is dropped for
        // null. One set value gives, for example, "tv": {"key": "5"}.
        sb.Append("}");
        return String.Format("\"{0}\": {1}", _tableValueParamName, isEmpty ? "null" : sb.ToString());
      }
    }
  }
}
