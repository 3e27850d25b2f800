/*
 * Configures a JSON query for MailChimp and controls how field values are formatted. The
 * constructor sets the paging parameter names, the result name and the request method, and creates
 * a new MailChimpUri. Fields of certain native types are checked and rewritten as JSON object or
 * array text. Nulls for some native types get replacement values. All other values fall through to
 * JsonQuery.
 */
namespace Devart.Data.MailChimp {
using System;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Devart.Data;

internal sealed class MailChimpQuery : JsonQuery {

  /// <summary>
  /// SupportLimit starts true and SingleResult starts false, and callers may change either one
  /// after construction.
  /// </summary>
  internal MailChimpQuery(string webRequestMethod) {
    ApiPageParam = ":page";
    ApiLimitParam = ":limit";
    Uri = new MailChimpUri();
    RetrieveResultName = "data";
    WebRequestMethod = webRequestMethod;
    SupportLimit = true;
  }

  public MailChimpUri Uri { get; private set; }

  public bool SingleResult { get; set; }

  public bool SupportLimit { get; set; }

  public string ApiPageParam { get; set; }

  public string ApiLimitParam { get; set; }

  public string WebRequestMethod { get; set; }

  public override string DateTimeFormat {
    get {
      return "yyyy-MM-dd HH:mm:ss";
    }
  }

  public override string DateFormat {
    get {
      return "yyyy-MM-dd";
    }
  }

  public override string TimeFormat {
    get {
      return "HH:mm:ss";
    }
  }

  public string RetrieveResultName { get; set; }

  protected override string FormatValue(object value, DbType type, IMetadataField mdField) {
    if (mdField != null && value != null)
    {
      // Native types 8 and 2 must hold a JSON object. A JObject passes through as its text, and
      // any other value is reparsed from its string, so {"a":1} comes back reformatted, while
      // malformed or non-object text raises MailChimpException naming the field and its parent
      // table.
      if (mdField.NativeType == 8 || mdField.NativeType == 2)
      {
        if (value is JObject)
          return value.ToString();
        try
        {
          return JObject.Parse(value.ToString()).ToString();
        }
        catch (JsonReaderException)
        {
          string format = "The value for property \'{0}\' of table \'{1}\' is not valid. The value must have a valid JSON object format.";
          throw new MailChimpException(string.Format(format, mdField.Name, mdField.Parent.Name), (Exception)null);
        }
      }
      // Native type 9 follows the same rule for JSON arrays.
      if (mdField.NativeType == 9)
      {
        if (value is JArray)
          return value.ToString();
        try
        {
          return JArray.Parse(value.ToString()).ToString();
        }
        catch (JsonReaderException)
        {
          string format = "The value for property \'{0}\' of table \'{1}\' is not valid. The value must have a valid JSON array format.";
          throw new MailChimpException(string.Format(format, mdField.Name, mdField.Parent.Name), (Exception)null);
        }
      }
    }
    // Null values, fields without metadata and all other native types get the base formatting.
    return base.FormatValue(value, type, mdField);
  }

  /// <summary>
  /// Substitutes for null are -1 for native type 4, an empty JArray for 9 and an empty JObject for
  /// 8. Native type 2 gets no substitute here and falls to the base.
  /// </summary>
  protected override object FormatNullValue(IMetadataField mdField) {
    if (mdField != null)
    {
      if (mdField.NativeType == 4)
        return -1;
      if (mdField.NativeType == 9)
        return new JArray();
      if (mdField.NativeType == 8)
        return new JObject();
    }
    return base.FormatNullValue(mdField);
  }
}
}
