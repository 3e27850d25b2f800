/*
 * Enumerates a fixed array of JSON nodes, storing its length and starting at index -1, unstarted,
 * so the first advance reaches element zero.
 */
namespace Devart.Data {
    using Newtonsoft.Json.Linq;
    using System;
    
    
    internal class JsonArrayEnumerator : JsonEnumeratorBase {

        internal JsonArrayEnumerator(JsonNode[] items, TraversalOptions options, int depth = 0) : 
                base(options, depth) {
            this.Items = new JsonNodeList(((object[])(items)));
            this.Count = items.Length;
            this.Index = -1;
            this.Started = false;
        }
        
        /// <summary>
        /// Reports elements only when the captured array length is positive; an empty array gives
        /// Count 0, so this returns false.
        /// </summary>
        protected override bool HasElements() {
            return (this.Count > 0);
        }
    }
}
