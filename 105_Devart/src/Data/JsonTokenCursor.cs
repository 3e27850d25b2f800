/*
 * Cursor over an array of tokens, whose item check depends only on the array length recorded at
 * construction.
 */
namespace Devart.Data
{
    using Newtonsoft.Json.Linq;
    internal class JsonTokenCursor : DataCursorBase
    {
        internal JsonTokenCursor(n[] tokens, ColumnList columns, int startIndex = 0) : base(columns, startIndex)
        {
            eiz = new o(tokens);
            ejb = tokens.Length;
            ejc = -1;
            ejd = false;
        }
        protected override bool HasItems()
        {
            // An empty token array makes this false.
            return ejb > 0;
        }
    }
}
