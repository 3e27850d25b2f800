/*
 * Holds one BigQuery REST call. It carries the URL text, which starts at the v2 base and has paths
 * appended to it, the HTTP method, and a JSON body written through the inherited writer.
 */
namespace Devart.Data.BigQuery
{
    class BigQueryRequest : JsonPayloadWriter
    {
        private ParameterBase request;
        private string httpMethod;

        internal BigQueryRequest()
            : this(@"https://www.googleapis.com/bigquery/v2")
        {
        }

        /// <summary>
        /// Starts the URL at the given base and sets the method to GET. Callers such as the query
        /// builder change it to POST.
        /// </summary>
        internal BigQueryRequest(string url)
            : base()            
        {
            this.Builder = new ParameterBase();
            this.Builder.AppendText(url);
            this.HttpMethod = "GET";
        }

        public ParameterBase Builder
        {
            get { return this.request; }
            private set { this.request = value; }
        }

        public string HttpMethod
        {
            get { return this.httpMethod; }
            set { this.httpMethod = value; }
        }

        /// <summary>
        /// Date and time values written into the payload use these fixed patterns, for example
        /// "yyyy-MM-dd HH:mm:ss" for a full timestamp.
        /// </summary>
        public override string GetDateTimeFormat()
        {
            return "yyyy-MM-dd HH:mm:ss";
        }

        public override string GetDateFormat()
        {
            return "yyyy-MM-dd";
        }

        public override string GetTimeFormat()
        {
            return "HH:mm:ss";
        }

        /// <summary>
        /// No default is supplied for any parameter, so this always returns null.
        /// </summary>
        protected override object GetDefaultValue(ColumnMetadata parameter)
        {
            return null;
        }
    }
}
