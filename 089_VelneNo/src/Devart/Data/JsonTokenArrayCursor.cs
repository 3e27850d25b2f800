/*
 * Wraps a fixed token array as the reader's rows, setting the row count up front and flagging that
 * no further pages exist.
 */
namespace Devart.Data
{
        internal class JsonTokenArrayCursor : JsonDataReader
        {
            internal JsonTokenArrayCursor(Newtonsoft.Json.Linq.n[] tokens, ColumnInfoCollection context, int level = 0)
                : base(context, level)
            {
                _rows = new Newtonsoft.Json.Linq.o((object[])tokens);
                rowCount = tokens.Length;
                position = -1;
                hasMorePages = false;
            }
    
            protected override bool LoadNextPage()
            {
                // True only if the array held at least one token, so an empty array yields false.
                return (rowCount > 0);
            }
        }
}
