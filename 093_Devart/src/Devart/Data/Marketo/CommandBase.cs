/*
 * Reads Marketo records as typed column values on top of a JSON data reader, and fetches detail
 * data lazily while the reader sits on a row. The constructor matches the requested columns to
 * field metadata, and every typed getter resolves its column through GetColumns and GetToken.
 * GetData uses the row's key field and status to fetch a detail response and picks a value out of
 * it. The detail response is cached in items, keyed by loadedPageIndex, and LoadPageRecord uses
 * the same pair. Binary columns are downloaded from the row's url, and only the most recent
 * download is kept.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Globalization;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Devart.Data.Marketo.Types;

namespace Devart.Data.Marketo
{
    internal abstract partial class MarketoJsonReader : JsonDataReader
    {
        /// <summary>
        /// The table this reader is bound to. Its Name selects the snippet handling in
        /// GetStructureValue and the px stripping in GetInt32.
        /// </summary>
        private MarketoObject _tableApi;
        private MarketoObjectStore _api;
        private IMarketoClient _conection;

        /// <summary>
        /// These two fields form a one-entry download cache. Reading the same URL again, as
        /// IsDBNull followed by GetValue does, reuses the bytes and does not download them a second
        /// time.
        /// </summary>
        private string _lastUrl;
        private byte[] _lastBytes ;
        
        /// <summary>
        /// Field metadata in the same order as the reader's columns, so every getter indexes it
        /// with the ordinal i. It stays null when Schema is empty.
        /// </summary>
        private MarketoFieldMetadata[] _Columns;
        protected MarketoFieldMetadata[] GetColumns()
        {
            return _Columns;
        }

        /// <summary>
        /// The last fetched detail response. It is only valid for the key held in loadedPageIndex.
        /// </summary>
        protected JContainer items;
        /// <summary>
        /// Starts at -1 so that the first request is never served from the cache. It holds a page
        /// index after LoadPageRecord and an event id after GetData, so both methods share one
        /// cache slot.
        /// </summary>
        private int loadedPageIndex =-1;

        public MarketoJsonReader(IMarketoClient conection, MarketoObject api, Devart.Data.ColumnInfoCollection list, int bufferSize)
            : base(list, bufferSize)
        {
            _api = api.GetContext();
            _tableApi =  api;
            this._conection = conection;
            if (Schema.Count > 0)
            {
                // Every column is looked up in the table of the first schema entry, so all
                // requested columns must belong to that one table.
                MarketoObject lSourceTable = _api.GetObject2(Schema[0].Table);
                this._Columns = list.Select(f => lSourceTable.FindField(f.Name)).ToArray();
            }
        }    
        
        private JToken GetSourceColumn(JArray sourceValue, MarketoFieldMetadata column)
        {
            // Without a structure type the value is deep-copied by reparsing its text. With one,
            // it is merged with that structure's table definition.
            if (string.IsNullOrEmpty(column.StructureType))
            {
                return sourceValue != null ? JToken.Parse(sourceValue.ToString()) : null;
            }

            MarketoObject structureTable = _api.GetObject2(column.StructureType);
            return JsonStructureMerger.MergeStructureIfPresent(sourceValue, structureTable);
        }

        private JToken GetEmptySourceColumn(JToken srcValue)
        {
            if (srcValue == null)
                return JToken.Parse(string.Empty); 
            return JToken.Parse(srcValue.ToString());
        }

        public override DateTime GetDateTime(int i)
        {
            var data = GetToken(i);
            var str = data.Value<string>(); 
            // The value must match one of these three layouts exactly: ISO with a zone designator,
            // US month/day with time, or a date only. Any other text throws a FormatException, and
            // the result is adjusted to UTC.
            string[] formats ={"yyyy-MM-ddTHH:mm:ssZK", "MM/dd/yyyy HH:mm:ss", "yyyy-MM-dd"};
            return DateTime.ParseExact(str, formats, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }         

        private byte[] GetContentByUrl(string url)
        {
            if (_lastUrl != null && _lastBytes != null)
                if (_lastUrl == url) return _lastBytes;

            using (WebClient client= new WebClient()){
                client.Headers.Add("User-Agent", "devart");
                _lastBytes = client.DownloadData(url);
                _lastUrl = url;
                return _lastBytes;                
            }
        }

        protected JObject LoadPageRecord(MarketoObject api, int pageIndex)
        {
            // If the requested page is already cached, the stored object is returned with no
            // request. If the fetch fails, null is returned and the previous cache is kept.
            if (pageIndex!=loadedPageIndex)
            {
                // This call passes false and the default approval state, while the row-level fetch
                // in GetData passes true and the row's state.
                MemberStatusRequest request = new MemberStatusRequest(api, pageIndex, false, ApprovalState.Default);
                var response = _conection.FetchPage(request, null);
                if (response.Success == true)
                {                    
                    loadedPageIndex = pageIndex;
                    items = response.Result[0] as JObject;
                    return (JObject)items;
                }                
            }
            else
            if (loadedPageIndex==pageIndex) return (JObject)items;
            
            return null;
        }

        private JToken GetStructureValue(JContainer jObj, string columnName) 
        {
            JToken value = null;
            // Snippet tables treat the response container itself as the record. Every other table
            // reads from its first element, and an empty container yields null.
            switch (_tableApi.Name) {
                case "DraftSnippets":
                case "ApprovedSnippets":
                case "Snippets":
                    value = ((JToken) jObj).SelectToken(columnName);
                    break;
                default:
                    if (jObj.Count > 0) value = jObj[0].SelectToken(columnName);
                    break;
            }
            return value;
        }  
      
        private JToken GetData(string columnName)
        {
            MarketoFieldMetadata keyField = _tableApi.FindKeyField();
            // The row's status string chooses the visibility of the fetch. "draft" and "approved"
            // map to their states, and any other value or a missing status keeps Default.
            JToken statusToken = ((JToken) _result).SelectToken("status");
            ApprovalState visibility = ApprovalState.Default;
            if (statusToken != null)
            {
                switch (statusToken.Value<string>())
                {
                    case "draft":
                        visibility = ApprovalState.Draft;
                        break;
                    case "approved":
                        visibility = ApprovalState.Approved;
                        break;
                }
            }
            
            if (keyField != null)
            {
                // The current row's key value acts as the fetch id. For example, with id 42
                // already loaded, every column of that row is read from items without a new
                // request.
                int eventId = GetData(keyField).Value<int>();
                if (eventId != loadedPageIndex)
                {
                    MemberStatusRequest request = new MemberStatusRequest(_tableApi, eventId, true, visibility);
                    var response = _conection.FetchPage(request, null);
                    if (response.Success == true)
                    {
                        loadedPageIndex = eventId;
                        items = response.Result; 
                        return GetStructureValue(items, columnName);
                    }
                    // A failed fetch returns null, so the column reads as null, and the cache
                    // keeps its earlier key.
                    return null;
                }
                if (eventId == loadedPageIndex)
                    return GetStructureValue(items, columnName);
            }
            // Tables without a key field have no detail fetch, so every lookup through this method
            // returns null.
            return null;
         }

        public override bool IsDBNull(int i)
        {
            MarketoFieldMetadata col = GetColumns()[i];
            // Default columns are null when their token is missing or holds a JSON null, none or
            // undefined. Other modes go through GetValue, so a Binary column downloads its content
            // just to test for null.
            if (col.ContentReadMode == ContentReadMode.Default)
            {
                JToken data = GetToken(i);
                if (data == null || data.Type == JTokenType.Null || data.Type == JTokenType.None || data.Type == JTokenType.Undefined)
                    return true;
                return false;
            }

            object value = GetValue(i);
            return value == null;
        }

        public override object GetValue(int i)
        {
            MarketoFieldMetadata column = GetColumns()[i];
            switch (column.ContentReadMode)
            {
                case ContentReadMode.Binary:
                    {
                        // The download URL comes from the current row's "url" property, not from
                        // the column itself.
                        JToken urlToken = ((JToken) _result).SelectToken("url");
                        string url = null;
                        if (urlToken != null)
                            url = urlToken.Value<string>();

                        if (string.IsNullOrEmpty(url))
                            throw new Exception("URL field not exists or empty");

                        return GetContentByUrl(url);
                    }
            }
            return base.GetValue(i);
        }


        public override string GetString(int i)
        {
            MarketoFieldMetadata column = GetColumns()[i];
           
            string str = GetStringValue(i);
            if (str == null) return null;
           
            // Columns that have options turn the raw value into the matching option's Name,
            // compared case-insensitively. For example, a stored "abc" with an option Value "ABC"
            // and Name "Abc Option" reads as "Abc Option". Empty strings and values with no
            // matching option are returned unchanged.
            if ((column.Columns != null)  && (str !=""))
            {
                str = column.Columns.Where(e => string.Equals(e.Value, str, StringComparison.OrdinalIgnoreCase)).Select(e => e.Name).FirstOrDefault() ?? str; // the service value read as its option's name
            }
            return str;
        }

        private string GetStringValue(int i)
        {
            MarketoFieldMetadata pColumn = GetColumns()[i];
            
            switch (pColumn.ContentReadMode)
            {
                case ContentReadMode.Binary:
                    // Binary content is returned as Base64 text of the downloaded bytes.
                    return Convert.ToBase64String((byte[])GetValue(i));
            }
            JToken data = GetToken(i);
            if (data == null || data.Type == JTokenType.Null || data.Type == JTokenType.None || data.Type == JTokenType.Undefined)
                return null;

            // Objects and arrays come back as compact JSON text, so nested values keep their
            // structure.
            if (data.Type == JTokenType.Object || data.Type == JTokenType.Array)
                return data.ToString(Newtonsoft.Json.Formatting.None);
            return Convert.ToString(data);
        }

        protected override  JToken GetToken(int i)
        {
            MarketoFieldMetadata pColumn= GetColumns()[i];
            JToken fieldData = GetData(pColumn);
            return fieldData;
        }
        public override int GetInt32(int i)
        {
            var p = GetToken(i);
            if (p != null && p.Type == JTokenType.String)
            {
                // Landing page content tables can store sizes as text with a unit. Here "120px"
                // becomes "120" and then 120. Strings in other tables go straight to
                // Convert.ToInt32.
                if (_tableApi.Name == "DraftLandingPageContents" || _tableApi.Name == "ApprovedLandingPageContents")
                    return Convert.ToInt32(p.ToString().Replace("px", ""));
            }
            return Convert.ToInt32(p);
        }

        
        public static string GetVirtualFieldKey (MarketoFieldMetadata pColumn)
        {
            // For example, a field with ApiName "email" in table "Leads" gives "VFK_Leads_email".
            return "VFK_" + pColumn.Table.Name + "_" +
                                      pColumn.ApiName;
        }
    }
}
