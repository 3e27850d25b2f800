/*
 * Builds MailChimp API requests as JSON queries. MailChimpQuery holds the per-request settings a
 * result set reads while paging: the method URL, whether a limit is supported, the names of the
 * page and limit parameters, the API v3 flag, and the JSON property that holds returned rows. It
 * also carries a companion MailChimpUri for URL parameters. Both types format dates and times as
 * yyyy-MM-dd HH:mm:ss style strings. FormatValue turns field values into the JSON text required
 * for a few special fields and otherwise defers to the base JSON formatting.
 */
using System;
using System.Data;

using Devart.Data;

using Devart.Data.Expressions;

using System.Data.Common;
using Devart.Data.MailChimp;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// Unless the setters change them, the paging parameters are named :page and :limit and rows are
  /// read from the data property.
  /// </summary>
  internal sealed class MailChimpQuery : JsonQuery
  {
    private MailChimpUri uri;
    private string methodUrl;
    private bool supportLimit;
    private string apiPageParam;
    private string apiLimitParam;
    private string returningIdColumnName;
    private StaticRowsQuery staticReturning;
    private bool isAPIv3;

    private string retriveResultName;

    internal MailChimpQuery()
      : base()
    {
      apiPageParam = ":page";
      apiLimitParam = ":limit";
      uri = new MailChimpUri();
      // Result sets look up rows under this property when the response is an object rather than a
      // bare array.
      retriveResultName = "data";
    }

    public MailChimpUri Uri
    {
      get { return uri; }
      private set { uri = value; }
    }
    public string MethodUrl
    {
      get { return methodUrl; }
      set { methodUrl = value; }
    }
    public bool SupportLimit
    {
      get { return supportLimit; }
      set { supportLimit = value; }
    }
    public string ApiPageParam
    {
      get { return apiPageParam; }
      set { apiPageParam = value; }
    }
    public string ApiLimitParam
    {
      get { return apiLimitParam; }
      set { apiLimitParam = value; }
    }

    public override string DateTimeFormat { get { return "yyyy-MM-dd HH:mm:ss"; } }
    public override string DateFormat { get { return "yyyy-MM-dd"; } }
    public override string TimeFormat { get { return "HH:mm:ss"; } }

    public string ReturningIdColumnName
    {
      get { return returningIdColumnName; }
      set { returningIdColumnName = value; }
    }
    public StaticRowsQuery StaticReturning
    {
      get { return staticReturning; }
      set { staticReturning = value; }
    }
    public bool IsAPIv3
    {
      get { return isAPIv3; }
      set { isAPIv3 = value; }
    }
    public string RetrieveResultName
    {
      get { return retriveResultName; }
      set { retriveResultName = value; }
    }



    /// <summary>
    /// The checks run in order and the first match wins. When either the field metadata or the
    /// value is null, all of them are skipped and base formatting is used.
    /// </summary>
    protected override string FormatValue(object value, DbType type, IMetadataField mdField)
    {
      if (mdField != null && value != null)
      {
        // For JSON-typed fields, a JObject is written as is. Any other value is parsed from its
        // string form, so invalid text is reported as a MailChimpException naming the field and
        // table.
        if (mdField.NativeType == (int)FieldType.JSON)
        {
          if (value is JObject)
          {
            return value.ToString();
          }
          else
          {
            try
            {
              return JObject.Parse(value.ToString()).ToString();
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
              throw new MailChimpException(String.Format("The value for property '{0}' of table '{1}' is not valid. The value must have a valid JSON object format.", mdField.Name, mdField.Parent.Name), null);
            }
          }
        }
        else if (String.Equals(mdField.Parent.Name, "savedsegments", StringComparison.InvariantCultureIgnoreCase) && String.Equals(mdField.Name, "Conditions", StringComparison.InvariantCultureIgnoreCase))
        {
          // The Conditions field of savedsegments must hold a JSON array; a parse failure here is
          // not wrapped and surfaces as the parser's own exception.
          return JArray.Parse(value.ToString()).ToString();
        }
        else if (String.Equals(mdField.Parent.Name, "listmergefields", StringComparison.InvariantCultureIgnoreCase) && String.Equals(mdField.Name, "Choices", StringComparison.InvariantCultureIgnoreCase))
        {
          // Same array handling for the Choices field of listmergefields.
          return JArray.Parse(value.ToString()).ToString();
        }
        else  if (String.Equals(MethodUrl, "lists/merge-vars", StringComparison.InvariantCultureIgnoreCase) && String.Equals(mdField.Name, "ListId", StringComparison.InvariantCultureIgnoreCase))
        {
          // For the lists/merge-vars method, a single ListId value is wrapped in a one-element
          // JSON array, e.g. a list id x is sent as an array holding just x.
          JArray array = new JArray();
          array.Add(value);
          return array.ToString();
        }
      }

      return base.FormatValue(value, type, mdField);
    }
  }

  /// <summary>
  /// URL-side counterpart of MailChimpQuery; it only fixes the date and time formats.
  /// </summary>
  internal class MailChimpUri : UriQuery
  {
    public MailChimpUri()
      : base()
    {
    }

    public override string DateTimeFormat { get { return "yyyy-MM-dd HH:mm:ss"; } }
    public override string DateFormat { get { return "yyyy-MM-dd"; } }
    public override string TimeFormat { get { return "HH:mm:ss"; } }
  }

}
