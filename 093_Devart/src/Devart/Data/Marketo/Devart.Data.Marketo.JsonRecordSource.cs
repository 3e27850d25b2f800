/*
 * Reads the rows of one already-downloaded JSON array as a single page. When the object defines a
 * default path, the rows are taken from the array found at that path inside the first record
 * instead. Row counting is optional, and there are never further pages to fetch.
 */
namespace Devart.Data.Marketo
{
    using System.Linq;
    using Newtonsoft.Json.Linq;

    internal class JsonRecordSource : MarketoJsonReader
    {
        public JsonRecordSource(IMarketoClient client, MarketoObject marketoObject, JArray records, ColumnInfoCollection columns, bool countRows)
            : base(client, marketoObject, columns ?? new ColumnInfoCollection(), records.Count<JToken>())
        {
            // With no path configured, the records themselves are the rows.
            if (string.IsNullOrEmpty(marketoObject.DefaultValue))
            {
                items = records;
            }
            else if (records != null && records.Count > 0)
            {
                JToken first = records[0];
                // The configured value is used as a JSON path into the first record only. A
                // missing path yields an empty row set.
                JToken nested = first.SelectToken(marketoObject.DefaultValue);
                items = nested == null ? new JArray() : nested as JArray;
            }
            else
            {
                items = new JArray();
            }

            // When counting is off, the row count stays 0 rather than reflecting the data.
            rowCount = countRows ? items.Count<JToken>() : 0;
            // Starts before the first row, so the first advance lands on index 0.
            position = -1;
            hasMorePages = false;
        }

        /// <summary>
        /// Every row arrives through the constructor, so there is never a next page to load.
        /// </summary>
        protected override bool LoadNextPage()
        {
            return false;
        }
    }
}
