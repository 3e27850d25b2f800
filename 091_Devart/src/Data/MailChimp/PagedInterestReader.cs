/*
 * Pages member records from the API and turns each member's interests map into rows, one for each
 * interest flagged true. LoadNextPage sets offset and limit parameters, sends the request and
 * keeps fetching while a page produces no rows but more pages may exist. A not-found error on a
 * single-result request ends reading with no rows instead of throwing.
 */
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
    internal class PagedInterestReader : PagedDataReader
    {
        internal PagedInterestReader(IApiConnection connection, Devart.Data.ISchemaProvider entity, Devart.Data.ColumnInfoCollection fields, ApiRequestSettings settings, Devart.Data.IParameterCollection command)
            : base(connection, entity, fields, settings, command)
        { }

        protected override bool LoadNextPage()
        {
            isUnpaged = this.settings.SingleResult;
            // The page size is reset to 1000 on every call.
            pageSize = 1000;

            try
            {
                do
                {
                    if (!isUnpaged)
                    {
                        // The offset is a record count, not a page number: pageIndex 2 with
                        // pageSize 1000 requests records from 2000.
                        this.command[this.settings.ApiPageParam].Value = pageIndex * pageSize;
                        this.command[this.settings.ApiLimitParam].Value = pageSize;
                    }

                    JToken mainObj = this.connection.SendRequest(this.settings, this.command);
                    // The page is measured in raw member records, not flattened rows, because one
                    // member can yield zero or several rows; 1000 members with no true interests
                    // give count 1000 and an empty _rows, so the loop fetches the next page.
                    int count = base.ExtractResultObject(mainObj).Count;

                    _rows = ExtractResultObject(mainObj);

                    // Fewer raw records than pageSize marks the last page; for example, 640
                    // records means no further request.
                    hasMorePages = !(isUnpaged || count < pageSize);

                    pageIndex++;
                } while (_rows.Count == 0 && hasMorePages);

                if (_rows.Count > 0)
                {
                    rowCount = _rows.Count;
                    // The position is set to -1 so that the first Read advances to row 0 of the
                    // new page.
                    position = -1;
                    return true;
                }
                else
                    return false;
            }
            catch (MailChimpException ex)
            {
                // Matching relies on the exact message text; any other MailChimpException is
                // rethrown.
                if (ex.Message == "The requested resource could not be found." && this.settings.SingleResult)
                {
                    rowCount = 0;
                    hasMorePages = false;
                    return false;
                }
                else
                    throw;
            }
        }

        protected override JArray ExtractResultObject(JToken jsonResults)
        {
            //Parse results for MailChimp spec
            JArray result = new JArray();
            
            var _rows = base.ExtractResultObject(jsonResults);
            if (_rows != null)
            {
                foreach (JToken listObj in _rows)
                {
                    JObject interestsGroups = listObj["interests"] as JObject;
                    if (interestsGroups != null)
                    {
                        // Each interest value is cast to bool, so only interests flagged true
                        // produce a row.
                        foreach (var intervestGroup in interestsGroups.Properties())
                            if ((bool)intervestGroup.Value)
                            {
                                JObject t = new JObject();
                                // The key joins the list id and the member id with "$": list "a1"
                                // and member "m9" give "a1$m9". The "id" field below also carries
                                // the list id.
                                t.Add("unique_email_id", (JToken)((string)listObj["list_id"] + "$" + (string)listObj["unique_email_id"]));
                                t.Add("list_id", listObj["list_id"]);
                                t.Add("id", listObj["list_id"]);
                                t.Add("email_address", listObj["email_address"]);
                                t.Add("interest_group_id", (JToken)intervestGroup.Name);

                                result.Add(t);
                            }
                    }
                }
            }
            return result;
        }
    }
}
