/*
 * Holds a JSON fragment as raw text instead of as parsed tokens. Serialize renders whatever token
 * a reader is positioned on into that text, and CloneToken copies it through the copy constructor.
 */
namespace Newtonsoft.Json.Linq
{
    using System.Globalization;
    using System.IO;
    using Newtonsoft.Json;

    internal class FilteredPair : JsonValue
    {
        public FilteredPair(FilteredPair other)
            : base(other)
        {
        }

        /// <summary>
        /// Marks the value as Raw, so it is written out verbatim rather than quoted as a string.
        /// </summary>
        public FilteredPair(object value)
            : base(value, JTokenType.Raw)
        {
        }

        /// <summary>
        /// Writes the reader's current token, with any children, to a string using the invariant
        /// culture, so numbers and dates render the same on every locale.
        /// </summary>
        public static FilteredPair Serialize(JsonReader source)
        {
            using (StringWriter stringWriter = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (JsonTextWriter jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    jsonTextWriter.WriteToken(source);
                    return new FilteredPair(stringWriter.ToString());
                }
            }
        }

        internal override JsonNode CloneToken()
        {
            return new FilteredPair(this);
        }
    }
}
