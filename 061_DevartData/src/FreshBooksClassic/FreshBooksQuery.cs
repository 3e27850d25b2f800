/*
 * Builds the XML request text sent to the FreshBooks API and converts parameter values into that
 * text. The constructor sets the literals for booleans, nulls and dates, then writes the XML
 * declaration first so that anything appended later follows it. Date values are shifted from UTC
 * into a target zone before formatting. JSON array column values are expanded into nested XML
 * elements using the array's metadata object, and a nested placeholder writes the autobill card
 * block. The id parameter index recorded by AddIdIndex lets update operations read the row id
 * before the request is sent.
 */
#region Using Directives

using System;
using System.Text;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Security;
using System.Xml;
using Devart.Data;
using Newtonsoft.Json.Linq;

#endregion

namespace Devart.Data.FreshBooksClassic
{
  internal class FreshBooksQuery : XmlQuery
  {
    private TimeZoneInfo timeZone;
    /// <summary>
    /// -1 means no id parameter is registered; FormatId throws until AddIdIndex sets a real index.
    /// </summary>
    private int idIndex = -1;

    public FreshBooksQuery()
    {
      TrueLiteral = "1";
      FalseLiteral = "0";
      DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
      NullLiteral = "";
      timeZone = TimeZoneInfo.Local;
      Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
      FilterIdParamIndex = -1;
    }

    /// <summary>
    /// Does the same setup as the default constructor, then replaces the local zone used for date
    /// conversion.
    /// </summary>
    public FreshBooksQuery(TimeZoneInfo timeZone)
      : this()
    {
      this.timeZone = timeZone;
    }

    public int FilterIdParamIndex { get; set; }

    public string FilterId { get; set; }

    #region Formatting values

    protected override string FormatValue(object value, DbType type, IMetadataField mdField)
    {
      // A null value on a field that has a default is written as that default, formatted as a
      // string.
      if (value == null && mdField != null && mdField.HasDefault && mdField.DefaultValue != null)
        return base.FormatValue(mdField.DefaultValue, DbType.String, null);
      // Only DateTime values that have metadata take this path; everything else falls back to base
      // formatting.
      if (value != null && type == DbType.DateTime && mdField != null)
      {
        if (value is string)
          value = DateTime.Parse((string)value);
        if (((DateTime)value).Kind == DateTimeKind.Local)
          value = ((DateTime)value).ToUniversalTime();
        // Input is taken as UTC; Local-kind values are first converted to UTC. "Updated" is written in Eastern time, every other date in the
        // connection zone.
        if (mdField.Name == "Updated")
          value = TimeZoneInfo.ConvertTimeFromUtc((DateTime)value, TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time"));
        else
          value = TimeZoneInfo.ConvertTimeFromUtc((DateTime)value, timeZone);
        // For example, an Unspecified value of 10:00 with a connection zone two hours ahead of UTC
        // is written with the time 12:00:00.
        return ((DateTime)value).ToString(DateTimeFormat);
      }
      else
        return base.FormatValue(value, type, mdField);
    }

    protected override string FormatArrayPlaceholder(ArrayPlaceholder arrayPlaceholder, object value)
    {
      // Only a non-empty string continues. DBNull, null and any non-string value (which makes the
      // as-cast yield null) all give an empty string.
      if (value is DBNull || string.IsNullOrEmpty(value as string))
        return "";
      var field = (FreshBooksMetadataField)arrayPlaceholder.MetadataField;
      JArray jArray;
      try
      {
        jArray = JArray.Parse(value.ToString());
      }
      catch
      {
        // Any parse failure is rethrown as a FormatException that names the column instead of
        // passing on the parser's message.
        throw new FormatException(string.Format("The value of the column {0} has incorrect JSON format.", field.Name));
      }
      int temp = 16;
      // An array object name that is missing or parses as an integer also yields empty output, but
      // only after the JSON has been checked.
      if (string.IsNullOrEmpty(field.ArrayObject) || Int32.TryParse(field.ArrayObject, out temp))
        return "";
      return FormatArray(field, jArray);
    }

    /// <summary>
    /// Writes each JSON item as an element named by the array object's ApiName, with one child for
    /// each field found in the item; nested Object fields recurse. Items with no matching field are
    /// skipped. A non-empty result ends with a newline and four spaces so that the closing tag
    /// lines up.
    /// </summary>
    private string FormatArray(FreshBooksMetadataField mdField, JArray jArray)
    {
      var sb = new StringBuilder();
      FreshBooksMetadataObject arrayObject;
      // The array object is looked up among the regular metadata objects first, then among the
      // virtual ones.
      if (mdField.Parent.Metadata.ObjectExists(mdField.ArrayObject))
        arrayObject = (FreshBooksMetadataObject)mdField.Parent.Metadata.GetObject(mdField.ArrayObject);
      else
        arrayObject = ((FreshBooksMetadata)mdField.Parent.Metadata).GetVirtualObject(mdField.ArrayObject);
      foreach (var jItem in jArray)
      {
        var values = new List<KeyValuePair<FreshBooksMetadataField, object>>();
        foreach (FreshBooksMetadataField arrayField in arrayObject.Fields)
        {
          if (arrayField.Name == "Order")
            continue; // fixed value CRM-28658
          // Each item must be a JSON object or the cast throws; field names are matched with a
          // current-culture, case-insensitive comparison.
          var jToken = ((JObject)jItem).GetValue(arrayField.Name, StringComparison.CurrentCultureIgnoreCase);
          if (jToken != null)
          {
            string result = null;
            // Object-typed fields must hold a JSON array, which is expanded recursively; other
            // fields must hold a scalar JSON value.
            if (arrayField.NativeType == NativeDataType.Object)
              result = FormatArray(arrayField, (JArray)jToken);
            else
              result = base.FormatValue(((JValue)jToken).Value, arrayField.DbType, arrayField);
            values.Add(new KeyValuePair<FreshBooksMetadataField, object>(arrayField, result));
          }
        }
        if (values.Count > 0)
        {
          sb.Append(Environment.NewLine + "      <" + arrayObject.ApiName + ">");
          foreach (var pair in values)
          {
            sb.Append(Environment.NewLine + "        <" + pair.Key.ApiName + ">");
            sb.Append(pair.Value);
            sb.Append("</" + pair.Key.ApiName + ">");
          }
          sb.Append(Environment.NewLine + "      </" + arrayObject.ApiName + ">");
        }
      }
      if (sb.Length > 0)
      {
        sb.AppendLine();
        sb.Append("    ");
      }
      return sb.ToString();
    }

    #endregion

    public void AddIdIndex(int index)
    {
      idIndex = index;
    }

    public string FormatId(IParameters parameters)
    {
      if (idIndex == -1)
        throw new InvalidOperationException("Invalid parameter index for ID column.");
      // Returns the id parameter's value; a value that is not a string makes the cast throw.
      return (string)parameters[idIndex].Value;
    }

    /// <summary>
    /// Writes the autobill block from five parameters found in FieldsMap by ApiName; each ApiName
    /// must appear exactly once, or Single throws.
    /// </summary>
    internal class AutobillNodePlaceholder : CustomNodePlaceholder
    {
      private bool update = false;

      public AutobillNodePlaceholder(bool update)
      {
        this.update = update;
        FieldsMap = new Dictionary<int, FreshBooksMetadataField>();
      }

      public Dictionary<int, FreshBooksMetadataField> FieldsMap { get; private set; }

      public override string Format(IParameters parameters)
      {
        string result = "<autobill/>";
        var yearPair = FieldsMap.Single(x => x.Value.ApiName == "year");
        var monthPair = FieldsMap.Single(x => x.Value.ApiName == "month");
        var namePair = FieldsMap.Single(x => x.Value.ApiName == "name");
        var numberPair = FieldsMap.Single(x => x.Value.ApiName == "number");
        var gatewayPair = FieldsMap.Single(x => x.Value.ApiName == "gateway_name");
        // When a gateway name is present, the full card block is written with every value
        // XML-escaped; otherwise the result is an empty autobill element.
        if (!string.IsNullOrEmpty(parameters[gatewayPair.Key].Value as string))
          result = string.Format("    <autobill>\r\n      <gateway_name>{0}</gateway_name>\r\n      <card>\r\n        <number>{1}</number>\r\n        <name>{2}</name>\r\n        <expiration>\r\n          <month>{3}</month>\r\n          <year>{4}</year>\r\n        </expiration>\r\n      </card>\r\n    </autobill>",
            EscapeValue(parameters[gatewayPair.Key].Value), EscapeValue(parameters[numberPair.Key].Value), EscapeValue(parameters[namePair.Key].Value), EscapeValue(parameters[monthPair.Key].Value), EscapeValue(parameters[yearPair.Key].Value));
        // When the placeholder was not created for an update, nothing is written, whatever the
        // values.
        return update ? result : "";
      }

      private static string EscapeValue(object value)
      {
        var text = Convert.ToString(value);
        // Null or empty text is returned unchanged; any other text has its XML special characters
        // escaped.
        return string.IsNullOrEmpty(text) ? text : SecurityElement.Escape(text);
      }
    }
  }
}
