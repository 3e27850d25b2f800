/*
 * Flattens a response holding desktop and mobile entries into one record array for the result set,
 * tagging each entry with the section it came from.
 */
using System.Data.Common;
using Devart.Common;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  internal class ClientsResultSet : MailChimpResultSet
  {

    internal ClientsResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, MailChimpQuery query, IParameters parameters)
      :base(nativeService, mdObject, fields, query, parameters)
    {
      
    }
  
    protected override JArray ExtractRecords(JToken queryResponse)
    {
      JArray records = new JArray();
      // A "desktop" value that is a single object rather than an array is wrapped in a one-element
      // array, and a missing value gives null, so the loop is skipped.
      JArray desktopInfo = queryResponse["desktop"] is JArray ? (JArray)queryResponse["desktop"] : queryResponse["desktop"] != null ? new JArray() { queryResponse["desktop"] } : null;
      if (desktopInfo != null)
        foreach (JObject item in desktopInfo)
        {
          // JObject.Add throws if the entry already has a "type" property.
          item.Add("type", "desktop");
          records.Add(item);          
        }

      JArray mobileInfo = queryResponse["mobile"] is JArray ? (JArray)queryResponse["mobile"] : queryResponse["mobile"] != null ? new JArray() { queryResponse["mobile"] } : null;
      if (mobileInfo != null)        
        foreach (JObject item in mobileInfo)
        {
          item.Add("type", "mobile");
          records.Add(item);
        }

      return records;
    }
  }
}
