using System;
using Newtonsoft.Json.Schema;

namespace Newtonsoft.Json
{
    /// <summary>
    /// Converts an object to and from JSON.
    /// </summary>
    internal abstract class ValueConverter
    {
        /// <summary>
        /// Writes the JSON representation of the object.
        /// </summary>
        /// <param name="writer">The <see cref="TokenWriter"/> to write to.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The calling serializer.</param>
        public abstract void WriteJson(TokenWriter writer, object value, ConverterContext serializer);

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="JsonSerializer"/> to read from.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value of object being read.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <returns>The object value.</returns>
        public abstract object ReadJson(JsonSerializer reader, System.Type objectType, object existingValue, ConverterContext serializer);

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        ///     <c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public abstract bool CanConvert(System.Type objectType);
        /// <summary>
        /// Supplies no schema unless overridden, so callers must handle null.
        /// </summary>
        public virtual SchemaDescriptor GetSchema() => null;
        
        /// <summary>
        /// Gets a value indicating whether this <see cref="ValueConverter"/> can read JSON.
        /// </summary>
        /// <value><c>true</c> if this <see cref="ValueConverter"/> can read JSON; otherwise, <c>false</c>.</value>
        public virtual bool CanRead
        {
            // True by default. An override returns false to declare that this converter does not
            // read.
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ValueConverter"/> can write JSON.
        /// </summary>
        /// <value><c>true</c> if this <see cref="ValueConverter"/> can write JSON; otherwise, <c>false</c>.</value>
        public virtual bool CanWrite
        {
            // True by default. An override returns false to declare that this converter does not
            // write.
            get { return true; }
        }
    }
}
