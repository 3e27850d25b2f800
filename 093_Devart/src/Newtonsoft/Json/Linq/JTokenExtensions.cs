/*
 * Extension methods that flatten sequences of JSON nodes and convert node values to CLR types. The
 * flattening methods expand each node into its ancestors, descendants, properties or children and
 * wrap the result with AsJsonList. The value methods run through two lazy iterators,
 * CreatePathIterator and CreateConvertIterator, and both of them call ConvertTokenValue for each
 * element. Because those iterators use yield, their null-argument check runs only when enumeration
 * starts, not when the method is called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json.Linq
{
    internal static class JTokenExtensions
    {
        /// <summary>
        /// Returns the ancestors of every token in the source collection.
        /// </summary>
        public static JsonNodeList<JsonNode> ChildTokens<T>(this IEnumerable<T> source) where T : JsonNode
        {
            ArgumentValidator.ArgumentNotNull(source, nameof(source));
            return AsJsonList(source.SelectMany<T, JsonNode>(j => j.Ancestors()));
        }

        /// <summary>
        /// Returns every token in the source collection together with its ancestors.
        /// </summary>
        public static JsonNodeList<JsonNode> DescendantTokens<T>(this IEnumerable<T> source) where T : JsonNode
        {
            ArgumentValidator.ArgumentNotNull(source, nameof(source));
            return AsJsonList(source.SelectMany<T, JsonNode>(j => j.AncestorsAndSelf()));
        }

        /// <summary>
        /// Returns the descendants of every container in the source collection.
        /// </summary>
        public static JsonNodeList<JsonNode> ChildrenOfContainers<T>(this IEnumerable<T> source) where T : JsonContainerNode
        {
            ArgumentValidator.ArgumentNotNull(source, nameof(source));
            return AsJsonList(source.SelectMany<T, JsonNode>(j => j.Descendants()));
        }

        /// <summary>
        /// Returns every container in the source collection together with its descendants.
        /// </summary>
        public static JsonNodeList<JsonNode> DescendantsOfContainers<T>(this IEnumerable<T> source) where T : JsonContainerNode
        {
            ArgumentValidator.ArgumentNotNull(source, nameof(source));
            return AsJsonList(source.SelectMany<T, JsonNode>(j => j.DescendantsAndSelf()));
        }

        /// <summary>
        /// Returns the properties of every object in the source collection.
        /// </summary>
        public static JsonNodeList<JsonPropertyNode> AsJsonList(this IEnumerable<JsonObjectNode> source)
        {
            ArgumentValidator.ArgumentNotNull(source, nameof(source));
            // Flattens the properties of each object into one list, in source order.
            return AsJsonList<JsonPropertyNode>(source.SelectMany<JsonObjectNode, JsonPropertyNode>(o => o.Properties()));
        }

        /// <summary>
        /// Returns the values found under the given key in every token of the source collection.
        /// </summary>
        public static JsonNodeList<JsonNode> SelectByPath(this IEnumerable<JsonNode> source, object key) => AsJsonList(CreatePathIterator<JsonNode, JsonNode>(source, key));

        /// <summary>
        /// Returns the values of every token in the source collection.
        /// </summary>
        public static JsonNodeList<JsonNode> SelectAllTokens(this IEnumerable<JsonNode> source) => SelectByPath(source, null);

        /// <summary>
        /// The one-type-argument form fixes the source element type to JsonNode and forwards to the
        /// general iterator.
        /// </summary>
        public static IEnumerable<T> CreatePathIterator<T>(this IEnumerable<JsonNode> source, object key) => CreatePathIterator<JsonNode, T>(source, key);

        /// <summary>
        /// Passing a null key means a value node yields its own converted value and a container
        /// yields each of its direct children converted.
        /// </summary>
        public static IEnumerable<T> ConvertAllValues<T>(this IEnumerable<JsonNode> source) => CreatePathIterator<JsonNode, T>(source, null);

        /// <summary>
        /// Converts the value.
        /// </summary>
        public static T CreateConvertIterator<T>(this IEnumerable<JsonNode> value) => CastTokenValue<JsonNode, T>(value);

        /// <summary>
        /// The sequence object itself must be a JsonNode, otherwise ArgumentException is thrown.
        /// Its value is then converted as a single token, not element by element.
        /// </summary>
        public static TResult CastTokenValue<TSource, TResult>(this IEnumerable<TSource> source) where TSource : JsonNode
        {
            ArgumentValidator.ArgumentNotNull(source, nameof(source));
            JsonNode token = source as JsonNode;
            if (token == null) throw new ArgumentException("Source value must be a JToken.");
            return ConvertTokenValue<JsonNode, TResult>(token);
        }

        internal static IEnumerable<TResult> CreatePathIterator<TSource, TResult>(this IEnumerable<TSource> source, object key) where TSource : JsonNode
        {
            ArgumentValidator.ArgumentNotNull(source, nameof(source));
            foreach (TSource item in source)
            {
                JsonNode token = item;
                // With no key, a value node gives one result and a container gives one result per
                // direct child. An empty container gives nothing.
                if (key == null)
                {
                    if (token is JsonValue)
                    {
                        yield return ConvertTokenValue<JsonValue, TResult>((JsonValue)token);
                    }
                    else
                    {
                        foreach (JsonNode child in token.Children())
                            yield return ConvertTokenValue<JsonNode, TResult>(child);
                    }
                }
                else
                {
                    // With a key, nodes that lack it are skipped. Over two objects where only one
                    // has "id", this yields one result.
                    JsonNode value = token[key];
                    if (value != null)
                        yield return ConvertTokenValue<JsonNode, TResult>(value);
                }
            }
        }

        /// <summary>
        /// Each token's direct children are converted to JsonNode. Because every child already is a
        /// JsonNode, the nodes come back as they are, one level deep.
        /// </summary>
        public static JsonNodeList<JsonNode> SelectAllTokens<T>(this IEnumerable<T> source) where T : JsonNode => AsJsonList(ConvertAllValues<T, JsonNode>(source));

        public static IEnumerable<TResult> ConvertAllValues<TSource, TResult>(this IEnumerable<TSource> source) where TSource : JsonNode
        {
            ArgumentValidator.ArgumentNotNull(source, nameof(source));
            return CreateConvertIterator<JsonNode, TResult>(source.SelectMany<TSource, JsonNode>(t => t.Children()));
        }

        internal static IEnumerable<TResult> CreateConvertIterator<TSource, TResult>(this IEnumerable<TSource> source) where TSource : JsonNode
        {
            ArgumentValidator.ArgumentNotNull(source, nameof(source));
            foreach (TSource token in source)
                yield return ConvertTokenValue<JsonNode, TResult>(token);
        }

        /// <summary>
        /// Converts the value.
        /// </summary>
        internal static TResult ConvertTokenValue<TSource, TResult>(this TSource token) where TSource : JsonNode
        {
            // A missing token converts to default, for example 0 for int and null for string.
            if (token == null) return default(TResult);
            // The node itself is returned when it already has the target type. IComparable and
            // IFormattable are excluded, so those targets always get the wrapped value instead of
            // the node.
            if (token is TResult && typeof(TResult) != typeof(IComparable) && typeof(TResult) != typeof(IFormattable)) return (TResult)(object)token;

            JsonValue v = token as JsonValue;
            // Only value nodes can be converted, so objects, arrays and properties throw
            // InvalidCastException here.
            if (v == null)
                throw new InvalidCastException(MessageFormatter.FormatWith("Cannot cast {0} to {1}.", CultureInfo.InvariantCulture, token.GetType(), typeof(TSource)));
            if (v.Value is TResult) return (TResult)v.Value;

            Type t = typeof(TResult);

            // For nullable targets a null value gives null. Otherwise conversion uses the
            // underlying type, so a long 5 read as int? becomes 5.
            if (TypeHelper.IsNullableType(t))
            {
                if (v.Value == null) return default(TResult);
                t = Nullable.GetUnderlyingType(t);
            }

            // The conversion uses the invariant culture, so the string "1.5" converts to the
            // double 1.5 whatever the current culture is. Values that cannot be converted throw
            // from Convert.ChangeType.
            return (TResult)Convert.ChangeType(v.Value, t, CultureInfo.InvariantCulture);
        }

        public static JsonNodeList<JsonNode> AsJsonList(this IEnumerable<JsonNode> source) => AsJsonList<JsonNode>(source);

        public static JsonNodeList<T> AsJsonList<T>(this IEnumerable<T> source) where T : JsonNode
        {
            // A null sequence gives null instead of throwing.
            if (source == null) return null;
            // A sequence that is already a JsonNodeList is returned as the same instance without
            // copying. Any other sequence is wrapped, not copied.
            if (source is JsonNodeList<T>) return (JsonNodeList<T>)source;

            return new JsonTokenWrapper<T>(source);
        }
    }
}
