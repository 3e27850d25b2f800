/*
 * Per-endpoint request settings that also control how values are written into JSON request bodies.
 * The constructor sets the default paging parameter names and the property name that holds
 * results. The date and time format overrides fix how temporal values are written. ToJsonLiteral
 * special-cases a few columns: JSON-typed columns must hold a JSON object, two array-typed
 * properties are re-parsed as arrays, and the list id of the merge-vars call is wrapped in an
 * array. Every other value goes to the base writer.
 */
using System;
using System.Data;
using Devart.Data.MailChimp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  internal sealed class ApiRequestConfig: JsonPayloadWriter
  {
    internal ApiRequestConfig()
    {
      // Default names for the paging and limit placeholders and for the response property that
      // holds the rows; callers can replace each one through its setter.
      ApiPageParam = ":page";
      ApiLimitParam = ":limit";
      Uri = new MailChimpDateFormat();
      RetrieveResultName = "data";
    }

    public MailChimpDateFormat Uri { get; private set; }
    public string MethodUrl { get; set; }
    public bool SupportLimit { get; set; }
    public string ApiPageParam { get; set; }
    public string ApiLimitParam { get; set; }
    /// <summary>
    /// Temporal values are written as year-month-day, a space, then 24-hour hours:minutes:seconds;
    /// dates and times alone use the matching halves.
    /// </summary>
    public override string GetDateTimeFormat()
    {
      return "yyyy-MM-dd HH:mm:ss";
    }

    public override string GetDateFormat()
    {
      return "yyyy-MM-dd";
    }

    public override string GetTimeFormat()
    {
      return "HH:mm:ss";
    }
    public string ReturningIdColumnName { get; set; }

    public RowBuffer StaticReturning { get; set; }

    public bool IsAPIv3 { get; set; }

    public string RetrieveResultName { get; set; }

    /// <summary>
    /// Each special case applies only when both the column metadata and the value are present;
    /// otherwise the base writer decides.
    /// </summary>
    protected override string ToJsonLiteral(object value, DbType type, ColumnMetadata columnSchema)
    {
      if (columnSchema != null && value != null)
      {
        if (columnSchema.NativeType == (int)Devart.Data.MailChimp.MailChimpNativeType.Json)
        {
          // A value that is already a JObject is written as it is; any other value must parse as a
          // JSON object, and a parse error is reported as a MailChimpException naming the property
          // and its table.
          if (value is JObject)
            return value.ToString();
          try
          {
            return JObject.Parse(value.ToString()).ToString();
          }
          catch (JsonException)
          {
            throw new MailChimpException(string.Format("The value for property '{0}' of table '{1}' is not valid. The value must have a valid JSON object format.", columnSchema.Name, columnSchema.Parent.Name), null);
          }
        }
        // These two properties are sent as JSON arrays, so their text is parsed with JArray.Parse
        // and written back out.
        if (string.Equals(columnSchema.Parent.Name, "savedsegments", StringComparison.InvariantCultureIgnoreCase) &&
          string.Equals(columnSchema.Name, "Conditions", StringComparison.InvariantCultureIgnoreCase))
          return JArray.Parse(value.ToString()).ToString();
        if (string.Equals(columnSchema.Parent.Name, "listmergefields", StringComparison.InvariantCultureIgnoreCase) &&
            string.Equals(columnSchema.Name, "Choices", StringComparison.InvariantCultureIgnoreCase))
          return JArray.Parse(value.ToString()).ToString();
        // For this call the ListId value is sent as a one-element array, so a value abc is written
        // as ["abc"].
        if ((string.Equals(MethodUrl, "lists/merge-vars", StringComparison.InvariantCultureIgnoreCase) &&
          string.Equals(columnSchema.Name, "ListId", StringComparison.InvariantCultureIgnoreCase)))
        {
          return new JArray
          {
            value
          }.ToString();          
        }
      }
      return base.ToJsonLiteral(value, type, columnSchema);
    }
  }
}
