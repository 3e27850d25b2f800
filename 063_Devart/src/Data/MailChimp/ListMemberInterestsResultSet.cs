/*
 * Turns list-member responses into one row for each interest that a member has set to true.
 * Retrieve fetches pages of members through the native service and flattens each page with
 * ExtractRecords. It moves on to the next page while a page yields no interest rows but is full.
 */
namespace Devart.Data.MailChimp
{
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Represents query result returned by the list_member_interests service.
    /// </summary>
    internal class ListMemberInterestsResultSet : MailChimpResultSet
    {
        internal ListMemberInterestsResultSet(IMailChimpService nativeService, IMetadataObject mdObject,
            FieldInfoCollection fields, MailChimpQuery query, IParameters parameters)
            : base(nativeService, mdObject, fields, query, parameters)
        {
        }

        protected override bool Retrieve()
        {
            // Single-result queries send no paging parameters and never report more records.
            withoutPaging = query.SingleResult;
            limit = 1000;
            try
            {
                bool noRecords;
                do
                {
                    if (!withoutPaging)
                    {
                        // The page parameter gets an offset, not a page number: with limit 1000,
                        // page 2 sends 2000.
                        parameters[query.ApiPageParam].Value = page * limit;
                        parameters[query.ApiLimitParam].Value = limit;
                    }

                    var jparent = nativeService.Execute(query, parameters);
                    var jresult = base.ExtractRecords(jparent);

                    records = ExtractRecords(jparent);
                    // More pages are judged from the raw member count, since a full page of
                    // members can flatten to few rows or none.
                    hasMoreRecords = !withoutPaging && (jresult.Count >= limit);

                    page++;

                    // Loops again only when this page produced no rows but more members may
                    // follow.
                    noRecords = records.Count == 0 && hasMoreRecords;
                } while (noRecords);

                if (records.Count > 0)
                {
                    count = records.Count;
                    position = -1;
                    return true;
                }
                return false;
            }
            catch (MailChimpException ex)
            {
                // A not-found error on a single-result query is reported as an empty result
                // instead of being thrown.
                if (ex.Message == "The requested resource could not be found." && query.SingleResult)
                {
                    count = 0;
                    hasMoreRecords = false;
                    return false;
                }
                throw;
            }
        }

        protected override JArray ExtractRecords(JToken queryResponse)
        {
            var result = new JArray();

            var jarray = base.ExtractRecords(queryResponse); // request for list members
            if (jarray != null)
            {
                foreach (var item in jarray)
                {
                    var interests = item["interests"] as JObject;
                    if (interests != null)
                    {
                        foreach (var prop in interests.Properties())
                        {
                            // Each interest value is cast to bool, and only interests set to true
                            // become rows.
                            var boolResult = (bool) prop.Value;
                            if (boolResult)
                            {
                                var obj = new JObject();
                                // Builds the compound key from list_id, a dollar sign and
                                // unique_email_id, so list "a1" and member "b2" give "a1$b2".
                                obj.Add("unique_email_id", (string) item["list_id"] + "$" + (string) item["unique_email_id"]);
                                obj.Add("list_id", item["list_id"]);
                                obj.Add("id", item["list_id"]);
                                obj.Add("email_address", item["email_address"]);
                                obj.Add("interest_group_id", prop.Name);

                                result.Add(obj);
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
