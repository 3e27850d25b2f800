/*
 * Two MailChimp result sets that change what their shared base class reads from a service
 * response. One returns null for a single field on some rows and otherwise defers to the base
 * lookup. The other flattens each member's nested activity list into one row per activity, copying
 * that member's identifying fields onto each row.
 */
using System;
using Devart.Common; 
using Devart.Data.MailChimp.RecordObjects;

using Devart.Data.MailChimp.Entities;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{ 
    internal class CampaignsResultSet : MailChimpResultSet
    {
        internal CampaignsResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, 
            MailChimpQuery query, IParameters parameters)
            : base (nativeService, mdObject, fields, query, parameters)
        {
        }

        protected override JToken GetToken(int i)
        {
            // The column index is mapped to its metadata field, so the check below matches on the
            // metadata name.
            FieldInfo fieldInfo = FieldsInfo[i];
            MailChimpMetadataField mdField = ((MailChimpMetadataField)mdObject.GetField(fieldInfo.Name));
            
            // Only Tracking_TextClicks reads "type", because && stops early for every other field.
            // For variate campaigns that field is always null, whatever the service returned.
            bool nullData = ((mdField.Name == "Tracking_TextClicks") && string.Equals((string)currentRecord["type"], "variate"));
            // When nullData is false, the base class resolves the token as usual.
            return nullData ? null : base.GetToken(i);
        }
    }

    internal class CampaignEmailActivitiesResultSet : MailChimpResultSet
    {
        internal CampaignEmailActivitiesResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields,
            MailChimpQuery query, IParameters parameters)
            : base(nativeService, mdObject, fields, query, parameters)
        {
        }

        protected override JArray ExtractRecords(JToken queryResponse)
        {
            // An empty array is returned when the base yields null, so callers get zero rows
            // rather than null.
            JArray r = new JArray();
            JArray users = base.ExtractRecords(queryResponse);
            if (users != null)
                foreach (JToken user in users)
                    foreach (JToken activity in (JArray)user["activity"])
                    {
                        JObject jo = new JObject();
                        jo.Add("campaign_id", user["campaign_id"]);
                        jo.Add("list_id", user["list_id"]);
                        jo.Add("email_id", user["email_id"]);
                        jo.Add("email_address", user["email_address"]);
                        // The remaining values come from the current activity entry.
                        jo.Add("action", activity["action"]);
                        jo.Add("type", activity["type"]);
                        jo.Add("timestamp", activity["timestamp"]);
                        jo.Add("url", activity["url"]);
                        jo.Add("ip", activity["ip"]);
                        r.Add(jo);
                    }
            return r;
        }

    }

}
