/*
 * Turns a template-info response into exactly one row whose html column holds the response's
 * source value, whatever other properties the response carries.
 */
using System.Data.Common;
using Devart.Common;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  internal class TemplatesInfoResultSet : MailChimpResultSet
  {

    internal TemplatesInfoResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, MailChimpQuery query, IParameters parameters)
      :base(nativeService, mdObject, fields, query, parameters)
    {
      
    }
  
    protected override JArray ExtractRecords(JToken queryResponse)
    {
      JObject resObj = new JObject();
      resObj.Add("html", queryResponse["source"]);
      return new JArray() { resObj };
    }
  }
}
