namespace Devart.Data.Marketo
{
    using System.Linq;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Serves records already in hand as one page. No further pages are ever fetched.
    /// </summary>
    internal class JsonRecordSource : CommandBase
    {
        public JsonRecordSource(IMarketoClient client, MarketoObject marketoObject, JsonArray records, ColumnBindingList columns, bool countRows)
            : base(client, marketoObject, columns ?? new ColumnBindingList(), records.Count<JsonNode>())
        {
            // Without a DefaultValue the records are used as given.
            if (string.IsNullOrEmpty(marketoObject.DefaultValue))
            {
                items = records;
            }
            else if (records != null && records.Count > 0)
            {
                // Only the first record is read. Its child named by DefaultValue becomes the item
                // list, and a missing child gives an empty list.
                JsonNode first = records[0];
                JsonNode nested = first.GetChild(marketoObject.DefaultValue);
                items = nested == null ? new JsonArray() : nested as JsonArray;
            }
            else
            {
                items = new JsonArray();
            }

            // rowCount stays 0 unless countRows is set.
            rowCount = countRows ? items.Count<JsonNode>() : 0;
            rowIndex = -1;
            hasNextPage = false;
        }

        /// <summary>
        /// All data arrives through the constructor.
        /// </summary>
        protected override bool TryLoadNextPage()
        {
            return false;
        }
    }
}
