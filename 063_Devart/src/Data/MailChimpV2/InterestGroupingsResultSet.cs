/*
 * Reads interest groupings through the base result set. A list without interest groups gives an
 * empty result, and each grouping gets a count of the groups it holds.
 */
using System;
using System.Data.Common;
using Devart.Common;
using Newtonsoft.Json.Linq;
using Devart.Data.MailChimp;

namespace Devart.Data.MailChimpV2
{
  internal class InterestGroupingsResultSet : MailChimpResultSet
  {
    internal InterestGroupingsResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, MailChimpQuery query, IParameters parameters)
      : base(nativeService, mdObject, fields, query, parameters)
    {
    }

    protected override bool Retrieve()
    {
      try
      {
        return base.Retrieve();
      }
      catch (MailChimpException ex)
      {
        // The match is exact and case-sensitive, so any other wording of the message is rethrown.
        if (string.Equals(ex.Message, "This list does not have interest groups enabled"))
        {
          hasMoreRecords = false;
          return false;
        }
        throw;
      }
    }

    protected override JArray ExtractRecords(JToken queryResponse)
    {
      var records = base.ExtractRecords(queryResponse);
      if (records != null)
        foreach (JObject item in records)        
          item.Add("groups_count", item["groups"] is JArray ? ((JArray)item["groups"]).Count : 0);        
      return records;
    }    
  }
}
