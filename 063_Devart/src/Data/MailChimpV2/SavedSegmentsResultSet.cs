/*
 * Returns the saved segments from the response's "saved" array, lifting match and conditions out
 * of each segment's segment_opts object so they appear as top-level columns.
 */
using System.Data.Common;
using Newtonsoft.Json.Linq;
using Devart.Common;
using Devart.Data.MailChimp;

namespace Devart.Data.MailChimpV2
{
  internal class SavedSegmentsResultSet : MailChimpResultSet
  {
    internal SavedSegmentsResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, MailChimpQuery query, IParameters parameters)
      : base(nativeService, mdObject, fields, query, parameters)
    {
     
    }

    protected override JArray ExtractRecords(JToken queryResponse)
    {      
      JArray records = queryResponse["saved"] as JArray;
      if (records != null)      
        foreach (JObject item in records)
        {
          // Each item is expected to carry segment_opts; when "saved" is absent or not an array,
          // the method returns null.
          item.Add("match", item["segment_opts"]["match"]);
          item.Add("conditions", item["segment_opts"]["conditions"]);
        }
      return records;
    }  
  }
}
