namespace Devart.Data {
    internal class TokenArrayCursor : JsonDataReader {
        internal TokenArrayCursor(Newtonsoft.Json.Linq.JToken[] tokens, ColumnInfoCollection columns, int startRow = 0) : base(columns, startRow) {
            // Casting to object[] picks JArray's params overload, so each token becomes its own
            // element.
            this.items = new Newtonsoft.Json.Linq.JArray((object[]) tokens);
            this.totalRows = tokens.Length;
            this.rowIndex = -1;
            // Every token is already held here, so there are no further pages.
            this.hasMorePages = false;
        }

        /// <summary>
        /// Reports a page only when at least one token exists; an empty array gives false.
        /// </summary>
        protected override bool LoadNextPage() {
            return this.totalRows > 0;
        }
    }
}
