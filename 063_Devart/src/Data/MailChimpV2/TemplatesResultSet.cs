/*
 * Merges the user, gallery and base template arrays from one response into a single row set,
 * adding a type column that names the array each template came from.
 */
using System.Data.Common;
using Devart.Common;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  internal class TemplatesResultSet : MailChimpResultSet
  {

    internal TemplatesResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, MailChimpQuery query, IParameters parameters)
      :base(nativeService, mdObject, fields, query, parameters)
    {
      
    }
  
    protected override JArray ExtractRecords(JToken queryResponse)
    {
      JArray result = new JArray();
      // With a missing key the cast gives null and that section is skipped, but a present
      // non-array value makes the cast throw.
      JArray jUser = (JArray)queryResponse["user"];
      JArray jGallery = (JArray)queryResponse["gallery"];
      JArray jBase= (JArray)queryResponse["base"];

      if (jUser != null)
        foreach (JObject item in jUser)
        {
          // User rows come first, so a response with 2 user and 3 base templates gives rows typed
          // user, user, base, base, base.
          item.Add("type", "user");
          result.Add(item);
        }

      if (jGallery != null)
        foreach (JObject item in jGallery)
        {
          item.Add("type", "gallery");
          result.Add(item);
        }

      if (jBase != null)        
        foreach (JObject item in jBase)        
        {
          item.Add("type", "base");
          result.Add(item);
        }        
      return result;
    }
  }
}
