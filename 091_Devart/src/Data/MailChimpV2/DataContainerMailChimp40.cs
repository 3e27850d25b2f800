/*
 * Row readers for specific API responses, each a small subclass of the paged reader. Some override
 * ExtractResults to turn a response of a non-standard shape into a flat JArray of row objects, for
 * example by merging several arrays and tagging each row with its origin. Others override
 * LoadNextPage to turn one known error message into an empty result instead of an exception.
 * ListMemberRecordReader changes how empty CountryCode strings read. The base reader drives paging
 * and calls these overrides.
 */
using System;
using System.Data;
using Devart.Data.MailChimp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// Turns a single response into one row whose html property holds the response's source value.
  /// </summary>
  internal class HtmlResultProcessor : PagedMailChimpReader
  {    
    internal HtmlResultProcessor(IMailChimpConnection command, ISchemaProvider contRes, ColumnInfoCollection res, ApiRequestConfig schema, IParameterCollection parameters)
      : base(command, contRes, res, schema, parameters)
    {
    }

    protected override JArray ExtractResults(JToken jsonObject)
    {
      JArray textOptSection = new JArray();
      JObject html = new JObject();
      html.Add("html", jsonObject["source"]);
      textOptSection.Add(html);
      return textOptSection;
    }
  }

  internal class ImageResultProcessor : PagedMailChimpReader
  {
    internal ImageResultProcessor(IMailChimpConnection command, ISchemaProvider contRes, ColumnInfoCollection res, ApiRequestConfig schema, IParameterCollection parameters)
      : base(command, contRes, res, schema, parameters)
    {
    }

    /// <summary>
    /// Merges the user, gallery and base arrays, in that order, into one row set and adds a type
    /// property naming each row's origin array. For example, 2 user items, no gallery array and 1
    /// base item give 3 rows. The source objects are changed in place before they are added.
    /// </summary>
    protected override JArray ExtractResults(JToken jsonObject)
    {
      JArray answer = new JArray();
      JArray userCont = (JArray)jsonObject["user"];
      JArray galery = (JArray)jsonObject["gallery"];
      JArray baseCont = (JArray)jsonObject["base"];

      if (userCont != null)
      {
        foreach (JObject t in userCont)
        {
          t.Add("type", JToken.FromObject("user"));
          answer.Add(t);
        }
      }
      if (galery != null)
      {
        foreach (JObject t in galery)
        {
          t.Add("type", JToken.FromObject("gallery"));
          answer.Add(t);
        }
      }
      if (baseCont != null)
      {
        foreach (JObject t in baseCont)
        {
          t.Add("type", JToken.FromObject("base"));
          answer.Add(t);
        }
      }
      return answer;
    }
  }

  internal class DefaultResultProcessor : PagedMailChimpReader
  {
    internal DefaultResultProcessor(IMailChimpConnection command, ISchemaProvider contRes, ColumnInfoCollection res, ApiRequestConfig schema, IParameterCollection parameters)
      : base(command, contRes, res, schema, parameters)
    {
    }
  }

  internal class InterestGroupProcessor : PagedMailChimpReader
  {
    internal InterestGroupProcessor(IMailChimpConnection command, ISchemaProvider contRes, ColumnInfoCollection res, ApiRequestConfig schema, IParameterCollection parameters)
      : base(command, contRes, res, schema, parameters)
    {
    }

    /// <summary>
    /// Flattens an array of groupings into one row per group and copies each parent grouping's id
    /// onto its groups as grouping_id; a grouping with id 7 and two groups gives two rows, each
    /// with grouping_id 7. A response that is not an array gives no rows.
    /// </summary>
    protected override JArray ExtractResults(JToken jsonObject)
    {
      JArray answer = new JArray();
      var interestGroups = jsonObject as JArray;
      if (interestGroups != null)
        foreach (JToken intGroup in interestGroups)
        {
          var groups = intGroup["groups"] as JArray;
          if (groups != null)
            foreach (JObject groug in groups)
            {
              groug.Add("grouping_id", intGroup["id"]);
              answer.Add(groug);
            }
        }
      return answer;
    }

    /// <summary>
    /// This exact error message (ordinal, case-sensitive comparison) means the list has no interest
    /// groups, so paging stops and the query returns no rows. Any other MailChimpException is
    /// rethrown with its stack trace kept.
    /// </summary>
    protected override bool LoadNextPage()
    {
      try
      {
        return base.LoadNextPage();
      }
      catch (MailChimpException exception)
      {
        if(string.Equals(exception.Message, "This list does not have interest groups enabled"))
        {
          hasMorePages = false;
          return false;
        }
        throw;
      }
    }
  }

  internal class InterestGroupsOptionalProcessor : PagedMailChimpReader
  {
    internal InterestGroupsOptionalProcessor(IMailChimpConnection command, ISchemaProvider contRes, ColumnInfoCollection res, ApiRequestConfig schema, IParameterCollection parameters)
      : base(command, contRes, res, schema, parameters)
    {
    }

    /// <summary>
    /// Same handling as InterestGroupProcessor.LoadNextPage, but the rows are extracted by the
    /// default base logic.
    /// </summary>
    protected override bool LoadNextPage()
    {
      try
      {
        return base.LoadNextPage();
      }
      catch (MailChimpException exception)
      {
        if (string.Equals(exception.Message, "This list does not have interest groups enabled"))
        {
          hasMorePages = false;
          return false;
        }
        throw;
      }
    }
  }

  internal class DeviceImageProcessor : PagedMailChimpReader
  {
    internal DeviceImageProcessor(IMailChimpConnection command, ISchemaProvider contRes, ColumnInfoCollection res, ApiRequestConfig schema, IParameterCollection parameters)
      : base(command, contRes, res, schema, parameters)
    {
    }

    /// <summary>
    /// Desktop rows come first, then mobile rows, each tagged with a type property. Either section
    /// may be an array or a single object; a single object is wrapped as a one-item array, and a
    /// missing section adds nothing.
    /// </summary>
    protected override JArray ExtractResults(JToken jsonObject)
    {
      JArray answer = new JArray();
      JArray desktop;
      if (jsonObject["desktop"] is JArray)
        desktop = (JArray) jsonObject["desktop"];
      else
      {
        desktop = jsonObject["desktop"] != null ? new JArray {jsonObject["desktop"]} : null;
      }
      if (desktop != null)
        foreach (JObject desktopItems in desktop)
        {
          desktopItems.Add("type", JToken.FromObject("desktop"));
          answer.Add(desktopItems);
        }
      JArray mobile;
      if (jsonObject["mobile"] is JArray)
        mobile = (JArray)jsonObject["mobile"];
      else
      {
        mobile = jsonObject["mobile"] != null ? new JArray { jsonObject["mobile"] } : null;
      }
      if (mobile != null)
        foreach (JObject mobileItems in mobile)
        {
          mobileItems.Add("type", JToken.FromObject("mobile"));
          answer.Add(mobileItems);
        }
      return answer;
    }
  }

  internal class CampaignOptionalProcessor : PagedMailChimpReader
  {
    internal CampaignOptionalProcessor(IMailChimpConnection command, ISchemaProvider contRes, ColumnInfoCollection res, ApiRequestConfig schema, IParameterCollection parameters)
      : base(command, contRes, res, schema, parameters)
    {
    }

    /// <summary>
    /// Any error whose message starts with this prefix ends paging with no rows instead of failing
    /// the query; other errors are rethrown.
    /// </summary>
    protected override bool LoadNextPage()
    {
      try
      {
        return base.LoadNextPage();
      }
      catch (MailChimpException exception)
      {
        if (exception.Message.StartsWith("Invalid Campaign ID:"))
        {
          hasMorePages = false;
          return false;
        }
        throw;
      }
    }
  }

  internal class MergeVarsProcessor : PagedMailChimpReader
  {
    internal MergeVarsProcessor(IMailChimpConnection command, ISchemaProvider contRes, ColumnInfoCollection res, ApiRequestConfig schema, IParameterCollection parameters)
      : base(command, contRes, res, schema, parameters)
    {
    }

    /// <summary>
    /// Takes the rows the base reader extracts and returns the merge_vars array of the first one;
    /// any further rows are dropped, and an empty result is returned as it is.
    /// </summary>
    protected override JArray ExtractResults(JToken jsonObject)
    {
      JArray retVal = base.ExtractResults(jsonObject);
      if (retVal.Count > 0)
        return (JArray)retVal[0]["merge_vars"];
      return retVal;
    }
  }

  internal class ListMemberRecordReader : PagedMailChimpReader
  {
    internal ListMemberRecordReader(IMailChimpConnection command, ISchemaProvider contRes, ColumnInfoCollection res, ApiRequestConfig schema, IParameterCollection parameters)
      : base(command, contRes, res, schema, parameters)
    {
    }

    /// <summary>
    /// An empty CountryCode string is returned as an empty string here instead of going to the base
    /// getter, which matches IsDBNull always reporting CountryCode as not null.
    /// </summary>
    public override string GetString(int i)
    {
      if (String.Equals(Schema[i].Name, "CountryCode", StringComparison.OrdinalIgnoreCase))
      {
        var jToken = GetToken(i);
        if (jToken != null && jToken.Type == JTokenType.String && string.IsNullOrEmpty((string)jToken))
          return string.Empty;
      }
      return base.GetString(i);
    }

    /// <summary>
    /// Null, missing, undefined, empty-string and empty-array tokens count as null, and any other
    /// token does not. For example, "" and [] count as null, while "US" and [1] do not. CountryCode
    /// is never null, so an empty country code reads as "".
    /// </summary>
    public override bool IsDBNull(int i)
    {
      if(String.Equals(Schema[i].Name, "CountryCode", StringComparison.OrdinalIgnoreCase)) //CountryCode field may have "" value
        return false;

      var jToken = GetToken(i);
      if (jToken != null)
        if (jToken.Type != JTokenType.Null && 
          jToken.Type != JTokenType.None &&
          jToken.Type != JTokenType.Undefined && 
          (jToken.Type != JTokenType.String || 
          !string.IsNullOrEmpty((string)jToken) ||
          String.Equals(Schema[i].Name, "CountryCode", StringComparison.OrdinalIgnoreCase)))
          if (jToken.Type == JTokenType.Array)
            return ((JArray) jToken).Count == 0;
        else
        return false;
      return true;
    }
  }
}
