/*
 * Turns each result object into several rows, one per entry in its "activity" array. Each row
 * copies the parent's campaign, list and email fields and adds that entry's action, type,
 * timestamp, url and ip. Paging and requests are inherited unchanged; only the extraction of rows
 * from a JSON response is overridden.
 */
using Newtonsoft.Json.Linq;
namespace Devart.Data.MailChimp
{
    internal class ActivityReader : PagedDataReader
    {
        internal ActivityReader(IApiConnection connection, Devart.Data.ISchemaProvider entity, Devart.Data.ColumnInfoCollection fields, ApiRequestSettings settings, Devart.Data.IParameterCollection command)
            : base(connection, entity, fields, settings, command)
        { }

        protected override JArray ExtractResultObject(JToken jsonResults)
        {
            JArray result = new JArray();
            var jsonObjects = base.ExtractResultObject(jsonResults);
            if (jsonObjects != null)
            {
                foreach (JToken mainObj in jsonObjects)
                {
                    // A parent whose activity array is empty adds no rows, so the number of rows
                    // returned need not match the number of parent objects on the page.
                    foreach (JToken jaConta in (JArray)mainObj["activity"])
                    {
                        JObject t = new JObject();

                        t.Add("campaign_id", mainObj["campaign_id"]);
                        t.Add("list_id", mainObj["list_id"]);
                        t.Add("email_id", mainObj["email_id"]);
                        t.Add("email_address", mainObj["email_address"]);

                        t.Add("action", jaConta["action"]);
                        t.Add("type", jaConta["type"]);
                        t.Add("timestamp", jaConta["timestamp"]);
                        t.Add("url", jaConta["url"]);
                        t.Add("ip", jaConta["ip"]);

                        result.Add(t);
                    }
                }
            }
            // When the base extraction yields null, an empty array is returned rather than null.
            return result;
        }
    }
}
