using System.Data.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data
{
    /// <summary>
    /// Reads a forward-only stream of JSON data that is already loaded in memory.
    /// </summary>
    internal class ArrayTokenReader : DataReaderBase
    {
        internal ArrayTokenReader(JToken[] array, ConnectionString connectionString, int cursorType = 0) : base(
            connectionString, cursorType)
        {
            tokens = new JArray(array);
            tokenCount = array.Length;
            // Minus one places the reader before the first token, so no token is current yet.
            currentIndex = -1;
            isExhausted = false;
        }

        protected override bool HasTokens()
        {
            // An empty array reports no tokens.
            return tokenCount > 0;
        }
    }
}
