/*
 * Produces one row per interest group from a response that is an array of groupings, copying each
 * grouping's id onto its groups. A list without interest groups gives an empty result instead of
 * an error.
 */
using System;
using System.Data.Common;
using Newtonsoft.Json.Linq;
using Devart.Common;
using Devart.Data.MailChimp;

namespace Devart.Data.MailChimpV2
{
  internal class InterestGroupsResultSet : MailChimpResultSet
  {
    internal InterestGroupsResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, MailChimpQuery query, IParameters parameters)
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
      JArray records = new JArray();
      // A response that is not an array gives an empty record set rather than null.
      JArray groupings = queryResponse as JArray;
      if (groupings != null)
        foreach (JToken item in groupings)
        {
          JArray groups = item["groups"] as JArray;
          if (groups != null)
            foreach(JObject group in groups)
            {
              // For grouping id 5 holding two groups, both rows get grouping_id 5.
              group.Add("grouping_id", item["id"]);              
              records.Add(group);
            }
        }
      return records;
    }  
  }
}
