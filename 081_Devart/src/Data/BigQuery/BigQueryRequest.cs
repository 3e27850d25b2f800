namespace Devart.Data.BigQuery
{
    class BigQueryRequest : BqJsonRequestBuilder
    {
        private HttpRequest request;
        private string httpMethod;

        internal BigQueryRequest()
            : this(@"https://www.googleapis.com/bigquery/v2")
        {
        }

        internal BigQueryRequest(string url)
            : base()            
        {
            this.Builder = new HttpRequest();
            this.Builder.SetAddress(url);
            // New requests default to GET. Query requests switch this to POST.
            this.HttpMethod = "GET";
        }

        public HttpRequest Builder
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
        /// None of these date and time formats carries fractional seconds or a time zone offset.
        /// </summary>
        public override string DateTimeFormat
        {
            get { return "yyyy-MM-dd HH:mm:ss"; }
        }

        public override string DateFormat
        {
            get { return "yyyy-MM-dd"; }
        }

        public override string TimeFormat
        {
            get { return "HH:mm:ss"; }
        }

        /// <summary>
        /// No column is ever given a client read-only value.
        /// </summary>
        protected override object GetClientReadonlyValue(Devart.Data.ColumnInfo parameter)
        {
            return null;
        }
    }
}
