/*
 * Builds the XML request text for FreshBooks commands on top of XmlQuery, with the constructor
 * writing the XML declaration before anything else is appended. Values reach the overrides here:
 * FormatValue substitutes field defaults for nulls and moves DateTime values into a target time
 * zone before formatting. FormatArrayPlaceholder parses a JSON array column, and FormatArray turns
 * each object into nested XML elements named by the metadata, recursing for array-typed fields.
 * AddIdIndex must be called before FormatId, which reads the ID parameter at that index. The
 * nested AutobillNodePlaceholder assembles the autobill card block from five mapped parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using Devart.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;

namespace Devart.Data.FreshBooks
{
  internal class FreshBooksQuery : XmlQuery
  {
    /// <summary>
    /// The zone into which DateTime values, except those of the "Updated" field, are converted. It
    /// is the local zone unless the second constructor supplies one.
    /// </summary>
    private TimeZoneInfo timeZone;

    private int filterIdParamIndex;
    private string filterId;
    /// <summary>
    /// -1 means no ID parameter has been registered, and FormatId throws in that state.
    /// </summary>
    private int idIndex = -1;

    public FreshBooksQuery()
    {
      // Booleans become 1 or 0 and nulls become empty text. Dates use a format with no zone
      // designator, so the zone conversion in FormatValue decides their meaning.
      TrueLiteral = "1";
      FalseLiteral = "0";
      DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
      NullLiteral = "";
      timeZone = TimeZoneInfo.Local;

      Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");

      FilterIdParamIndex = -1;
    }

    public FreshBooksQuery(TimeZoneInfo timeZone)
      : this()
    {
      // This runs after the parameterless constructor, so it replaces the local zone set there.
      this.timeZone = timeZone;
    }

    public int FilterIdParamIndex
    {
      get => filterIdParamIndex;
      set => filterIdParamIndex = value;
    }

    public string FilterId
    {
      get => filterId;
      set => filterId = value;
    }


    protected override string FormatValue(object value, DbType type, IMetadataField mdField)
    {
      // A null with a non-null default is written as that default, formatted as a string whatever
      // the column type.
      if ((value == null) && (mdField != null) && (mdField.HasDefault) && (mdField.DefaultValue != null))
        return base.FormatValue(mdField.DefaultValue, DbType.String, null);

      if ((value != null) && (type == DbType.DateTime) && (mdField != null))
      {
        if (value is string)
          value = DateTime.Parse((string)value);
        // ConvertTimeFromUtc rejects Local values, so they are moved to UTC first. Unspecified
        // values, including strings parsed without an offset, are taken as already UTC.
        if (((DateTime)value).Kind == DateTimeKind.Local)
          value = ((DateTime)value).ToUniversalTime();

        // Only the field named Updated goes to Eastern time. "Eastern Standard Time" is a Windows
        // zone ID and must exist on the host, or the lookup throws.
        if (mdField.Name == "Updated")
        {
          //API accepts requests only with EST TimeZone ID
          value = TimeZoneInfo.ConvertTimeFromUtc((DateTime)value,
            TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time"));
        }
        else
        { 
          value = TimeZoneInfo.ConvertTimeFromUtc((DateTime)value, timeZone);
        }

        return ((DateTime)value).ToString(DateTimeFormat);
      }

      return base.FormatValue(value, type, mdField);
    }

    protected override string FormatArrayPlaceholder(ArrayPlaceholder arrayPlaceholder, object value)
    {
      // DBNull, null and empty strings all produce no array content.
      if ((value is DBNull) || string.IsNullOrEmpty(value as string))
        return "";

      FreshBooksMetadataField mdField = (FreshBooksMetadataField)arrayPlaceholder.MetadataField;
      JArray jArray;
      try
      {
        jArray = JArray.Parse(value.ToString());
      }
      catch
      {
        // Any parse failure, including valid JSON that is not an array, surfaces as a
        // FormatException naming the column.
        throw new FormatException(string.Format("The value of the column {0} has incorrect JSON format.", mdField.Name));
      }

      int temp;
      // With no array object name, or a numeric one, nothing is emitted even though the JSON
      // parsed.
      if (string.IsNullOrEmpty(mdField.ArrayObject) || int.TryParse(mdField.ArrayObject, out temp))
        return "";

      return FormatArray(mdField, jArray).ToString();
    }

    /// <summary>
    /// Finds the element metadata among real objects and falls back to a virtual object. It writes
    /// one XML element per JSON object, and its children are the fields whose names match JSON
    /// keys, ignoring case.
    /// </summary>
    private string FormatArray(FreshBooksMetadataField mdField, JArray jArray)
    {
      StringBuilder sb = new StringBuilder();
      FreshBooksMetadataObject metaObject;
      if (mdField.Parent.Metadata.ObjectExists(mdField.ArrayObject))
      {
        metaObject = (FreshBooksMetadataObject) mdField.Parent.Metadata.GetObject(mdField.ArrayObject);
      }
      else
      {
        metaObject = ((FreshBooksMetadata) mdField.Parent.Metadata).GetVirtualObject(mdField.ArrayObject);
      }
      
      foreach (JObject obj in jArray)
      {
        List<KeyValuePair<FreshBooksMetadataField, object>> 
          keyValuePairs = new List<KeyValuePair<FreshBooksMetadataField, object>>();
        
        foreach (FreshBooksMetadataField field in metaObject.Fields)
        {
          // Order is never written, even if the JSON carries it.
          if (field.Name == "Order")
            continue;

          var jToken = obj.GetValue(field.Name, StringComparison.CurrentCultureIgnoreCase);
          if (jToken != null)
          {
            string tempStr = null;
            // Nested array fields recurse using their own ArrayObject, so their token must be a
            // JArray. Scalar tokens must be JValue, or the casts throw.
            if (field.NativeType == (int) FreshBooksType.Array)
            {
              tempStr = FormatArray(field, (JArray) jToken);
            }
            else
            {
              // This calls base.FormatValue directly, so the default and time zone handling of the
              // override above does not apply to array items.
              tempStr = base.FormatValue(((JValue) jToken).Value, field.DbType, field);
            }

            keyValuePairs.Add(new KeyValuePair<FreshBooksMetadataField, object>(field, tempStr));
          }
        }

        // An object with no matching keys is dropped instead of being written as an empty element.
        if (keyValuePairs.Count > 0)
        {
          sb.Append(Environment.NewLine + "      <" + metaObject.ApiName + ">");
          foreach (var pair in keyValuePairs)
          {
            sb.Append(Environment.NewLine + "        <" + pair.Key.ApiName + ">");
            sb.Append(pair.Value);
            sb.Append("</" + pair.Key.ApiName + ">");
          }
          sb.Append(Environment.NewLine + "      </" + metaObject.ApiName + ">");          
        }              
      }
      // The trailing newline and four spaces align the closing tag of the enclosing element. An
      // empty result stays empty.
      if (sb.Length > 0)
      {
        sb.AppendLine();
        sb.Append("    ");
      }

      return sb.ToString();
    }

    public void AddIdIndex(int index)
    {
      idIndex = index;
    }

    /// <summary>
    /// Returns the raw ID text; a value that is not a string makes the cast throw.
    /// </summary>
    public string FormatId(IParameters parameters)
    {
      if (idIndex == -1)
        throw new InvalidOperationException("Invalid parameter index for ID column.");

      string id = (string)parameters[idIndex].Value;
      return id;
    }

    #region Nested type: AutobillPlaceholder

    internal class AutobillNodePlaceholder : CustomNodePlaceholder
    {
      private bool update = false;

      private Dictionary<int, FreshBooksMetadataField> fieldsMap;

      public AutobillNodePlaceholder(bool update)
      {
        this.update = update;
        FieldsMap = new Dictionary<int, FreshBooksMetadataField>();
      }

      /// <summary>
      /// Maps parameter index to field. Format needs exactly one entry each for year, month, name,
      /// number and gateway_name, or Single throws.
      /// </summary>
      public Dictionary<int, FreshBooksMetadataField> FieldsMap
      {
        get => (fieldsMap);
        private set => fieldsMap = value;
      }


      public override string Format(IParameters parameters)
      {
        string result = "<autobill/>";

        var year = FieldsMap.Single(x => x.Value.ApiName == "year");
        var month = FieldsMap.Single(x => x.Value.ApiName == "month");
        var name = FieldsMap.Single(x => x.Value.ApiName == "name");
        var number = FieldsMap.Single(x => x.Value.ApiName == "number");
        var gateway_name = FieldsMap.Single(x => x.Value.ApiName == "gateway_name");

        // Without a gateway name, the empty <autobill/> element is kept.
        if (!string.IsNullOrEmpty(parameters[gateway_name.Key].Value as string))
        {
          result = string.Format("    <autobill>\r\n" +
            "      <gateway_name>{0}</gateway_name>\r\n" +
            "      <card>\r\n" +
            "        <number>{1}</number>\r\n" +
            "        <name>{2}</name>\r\n" +
            "        <expiration>\r\n" +
            "          <month>{3}</month>\r\n" +
            "          <year>{4}</year>\r\n" +
            "        </expiration>\r\n" +
            "      </card>\r\n" +
            "    </autobill>", EscapeValue(parameters[gateway_name.Key].Value), EscapeValue(parameters[number.Key].Value),
            EscapeValue(parameters[name.Key].Value), EscapeValue(parameters[month.Key].Value), EscapeValue(parameters[year.Key].Value));
        }

        // A placeholder built for insert writes nothing whatever the parameters hold.
        return update ? result : "";
      }

      private static string EscapeValue(object value)
      {
        if (value == null)
          return null;

        // Escapes &, <, >, quotes and apostrophes so the values sit as XML text.
        return SecurityElement.Escape(Convert.ToString(value));
      }
    }

    #endregion
  }
}
