/*
 * Returns a list's merge fields as rows by taking the merge_vars array of the first record the
 * base extraction gives; with no records, the empty set is returned.
 */
using System.Data.Common;
using Devart.Common;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  internal class ListMergeFieldsResultSet : MailChimpResultSet
  {

    internal ListMergeFieldsResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, MailChimpQuery query, IParameters parameters)
      : base(nativeService, mdObject, fields, query, parameters)
    {
    }
  
    protected override JArray ExtractRecords(JToken queryResponse)
    {
      var records = base.ExtractRecords(queryResponse);
      return records.Count > 0 ? (JArray) records[0]["merge_vars"] : records;
    }
  }
}
