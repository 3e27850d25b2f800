using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json.Linq
{
    /// <summary>
    /// Query helpers over sequences of JSON tokens. The Select* methods return IJEnumerable so
    /// calls can be chained, and every method here is lazy.
    /// </summary>
    internal static class JTokenExtensions
    {
        /// <summary>
        /// Returns a collection of tokens that contains the ancestors of every token in the source collection.
        /// </summary>
        /// <typeparam name="T">The type of the objects in source, constrained to <see cref="JToken"/>.</typeparam>
        /// <param name="source">An <see cref="IEnumerable{T}"/> of <see cref="JToken"/> that contains the source collection.</param>
        /// <returns>An <see cref="IJEnumerable{T}"/> of <see cref="JToken"/> that contains the ancestors of every token in the source
        /// collection.</returns>
        public static IJEnumerable<JToken> SelectChildren<T>(this IEnumerable<T> source) where T : JToken
        {
            ValidationUtils.ArgumentNotNull(source, "source");

            // Each token's ancestors come nearest first, one token after another. Tokens that
            // share ancestors yield those ancestors more than once, since SelectMany never removes
            // duplicates.
            return source.SelectMany(j => j.Ancestors()).AsJEnumerable();
        }

        public static IJEnumerable<JToken> SelectValues<T>(this IEnumerable<T> source) where T : JToken
        {
            ValidationUtils.ArgumentNotNull(source, "source");

            // This is like the method above, but each token comes before its own ancestors.
            return source.SelectMany(j => j.AncestorsAndSelf()).AsJEnumerable();
        }

        /// <summary>
        /// Returns a collection of tokens that contains the descendants of every token in the source collection.
        /// </summary>
        /// <typeparam name="T">The type of the objects in source, constrained to <see cref="JContainer"/>.</typeparam>
        /// <param name="source">An <see cref="IEnumerable{T}"/> of <see cref="JToken"/> that contains the source collection.</param>
        /// <returns>An <see cref="IJEnumerable{T}"/> of <see cref="JToken"/> that contains the descendants of every token in the
        /// source collection.</returns>
        public static IJEnumerable<JToken> SelectContainerChildren<T>(this IEnumerable<T> source) where T : JContainer
        {
            ValidationUtils.ArgumentNotNull(source, "source");

            // Descendants come in document order. If one container in the source is nested in
            // another, its tokens appear once per enclosing source item.
            return source.SelectMany(j => j.Descendants()).AsJEnumerable();
        }

        public static IJEnumerable<JToken> SelectContainerValues<T>(this IEnumerable<T> source) where T : JContainer
        {
            ValidationUtils.ArgumentNotNull(source, "source");

            return source.SelectMany(j => j.DescendantsAndSelf()).AsJEnumerable();
        }

        /// <summary>
        /// Returns a collection of child properties of every object in the source collection.
        /// </summary>
        /// <param name="source">An <see cref="IEnumerable{T}"/> of <see cref="JObject"/> that contains the source collection.</param>
        /// <returns>An <see cref="IJEnumerable{T}"/> of <see cref="JProperty"/> that contains the properties of every object in the
        /// source collection.</returns>
        public static IJEnumerable<JProperty> AsJEnumerable(this IEnumerable<JObject> source)
        {
            ValidationUtils.ArgumentNotNull(source, "source");

            // The properties of each object come in order, with objects following one another.
            return source.SelectMany(d => d.Properties()).AsJEnumerable();
        }

        /// <summary>
        /// Returns a collection of child values of every object in the source collection with the given key.
        /// </summary>
        /// <param name="source">An <see cref="IEnumerable{T}"/> of <see cref="JToken"/> that contains the source collection.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>An <see cref="IJEnumerable{T}"/> of <see cref="JToken"/> that contains the values of every token in the source collection.</returns>
        public static IJEnumerable<JToken> SelectByKey(this IEnumerable<JToken> source, object propertyName)
        {
            return EnumerateByKey<JToken, JToken>(source, propertyName).AsJEnumerable();
        }

        /// <summary>
        /// Returns a collection of child values of every object in the source collection.
        /// </summary>
        /// <param name="source">An <see cref="IEnumerable{T}"/> of <see cref="JToken"/> that contains the source collection.</param>
        /// <returns>An <see cref="IJEnumerable{T}"/> of <see cref="JToken"/> that contains the values of every token in the source collection.</returns>
        public static IJEnumerable<JToken> SelectAll(this IEnumerable<JToken> source)
        {
            // A null key means each token's children, or the token itself if it is a JValue,
            // rather than a property lookup.
            return source.SelectByKey(null);
        }

        /// <summary>
        /// Returns a collection of child values of every object in the source collection with the given key.
        /// </summary>
        /// <typeparam name="U">The type of the result.</typeparam>
        /// <param name="source">An <see cref="IEnumerable{T}"/> of <see cref="JToken"/> that contains the source collection.</param>
        /// <param name="propertyName">The name of the token.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> that contains the converted values of every token in the source collection.</returns>
        public static IEnumerable<U> EnumerateByKey<U>(this IEnumerable<JToken> source, object propertyName)
        {
            return source.EnumerateByKey<JToken, U>(propertyName);
        }

        /// <summary>
        /// Returns a collection of child values of every object in the source collection.
        /// </summary>
        /// <typeparam name="U">The type of the result.</typeparam>
        /// <param name="source">An <see cref="IEnumerable{T}"/> of <see cref="JToken"/> that contains the source collection.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> that contains the converted values of every token in the source collection.</returns>
        public static IEnumerable<U> EnumerateAll<U>(this IEnumerable<JToken> source)
        {
            return source.EnumerateByKey<JToken, U>(null);
        }

        public static U IterateConverted<U>(this IEnumerable<JToken> source)
        {
            return source.ConvertValue<JToken, U>();
        }

        public static U ConvertValue<T, U>(this IEnumerable<T> source) where T : JToken
        {
            ValidationUtils.ArgumentNotNull(source, "source");

            // This accepts only a sequence that is itself a JToken, such as a JArray or JObject. A
            // plain List<JToken> throws ArgumentException.
            JToken token = source as JToken;
            if (token == null)
                throw new ArgumentException("Source value must be a JToken.");

            return token.ConvertToken<JToken, U>();
        }

        /// <summary>
        /// This is an iterator, so the null check on source runs at the first MoveNext, not when
        /// the method is called.
        /// </summary>
        internal static IEnumerable<U> EnumerateByKey<T, U>(this IEnumerable<T> source, object key) where T : JToken
        {
            ValidationUtils.ArgumentNotNull(source, "source");

            foreach (JToken token in source)
            {
                // With no key, a JValue yields its own converted value and a container yields each
                // direct child.
                if (key == null)
                {
                    JValue value = token as JValue;
                    if (value != null)
                    {
                        yield return value.ConvertToken<JValue, U>();
                    }
                    else
                    {
                        foreach (JToken child in token.Children())
                            yield return child.ConvertToken<JToken, U>();
                    }
                }
                else
                {
                    // A missing key gives null and is skipped, so absent properties produce
                    // nothing rather than default(U).
                    JToken value = token[key];
                    if (value != null)
                        yield return value.ConvertToken<JToken, U>();
                }
            }
        }

        public static IJEnumerable<JToken> SelectAll<T>(this IEnumerable<T> source) where T : JToken
        {
            return source.EnumerateAll<T, JToken>().AsJEnumerable();
        }

        public static IEnumerable<U> EnumerateAll<T, U>(this IEnumerable<T> source) where T : JToken
        {
            ValidationUtils.ArgumentNotNull(source, "source");

            // The cast gives SelectMany one element type, because Children() returns a struct.
            return source.SelectMany(c => (IEnumerable<JToken>)c.Children()).IterateConverted<JToken, U>();
        }

        /// <summary>
        /// This is an iterator, so the argument check is deferred until enumeration.
        /// </summary>
        internal static IEnumerable<U> IterateConverted<T, U>(this IEnumerable<T> source) where T : JToken
        {
            ValidationUtils.ArgumentNotNull(source, "source");

            foreach (T token in source)
                yield return ((JToken)token).ConvertToken<JToken, U>();
        }

        /// <summary>
        /// A null token gives default(U). A non-JValue token that is not a U throws
        /// InvalidCastException. Otherwise the raw value is converted with the invariant culture.
        /// Example: a JValue holding the string "42", read as int, gives 42. A null JValue read as
        /// int? gives null.
        /// </summary>
        internal static U ConvertToken<T, U>(this T token) where T : JToken
        {
            if (token == null)
                return default(U);

            // JValue implements IComparable and IFormattable. Without this exclusion, asking for
            // those types would return the JValue itself instead of its inner value.
            if ((object)token is U && typeof(U) != typeof(IComparable) && typeof(U) != typeof(IFormattable))
                return (U)(object)token;

            JValue value = token as JValue;
            if (value == null)
                throw new InvalidCastException(MessageFormatter.FormatWith("Cannot cast {0} to {1}.", CultureInfo.InvariantCulture, token.GetType(), typeof(T)));

            if (value.Value is U)
                return (U)value.Value;

            Type targetType = typeof(U);
            if (TypeUtils.IsNullableType(targetType))
            {
                if (value.Value == null)
                    return default(U);

                // int? becomes int here because Convert.ChangeType does not accept Nullable types.
                targetType = Nullable.GetUnderlyingType(targetType);
            }

            // A null raw value with a non-nullable value type target throws InvalidCastException
            // from ChangeType.
            return (U)Convert.ChangeType(value.Value, targetType, CultureInfo.InvariantCulture);
        }

        public static IJEnumerable<JToken> AsJEnumerable(this IEnumerable<JToken> source)
        {
            return source.AsJEnumerable<JToken>();
        }

        /// <summary>
        /// Returns the input typed as <see cref="IJEnumerable{T}"/>.
        /// </summary>
        /// <typeparam name="T">The type of object.</typeparam>
        /// <param name="source">The input sequence.</param>
        /// <returns>The input sequence typed as <see cref="IJEnumerable{T}"/>.</returns>
        public static IJEnumerable<T> AsJEnumerable<T>(this IEnumerable<T> source) where T : JToken
        {
            // A null source passes through as null instead of throwing.
            if (source == null)
                return null;

            // A sequence that is already an IJEnumerable is returned as it is, with no wrapper
            // added.
            IJEnumerable<T> jEnumerable = source as IJEnumerable<T>;
            if (jEnumerable != null)
                return jEnumerable;

            return new JEnumerable<T>(source);
        }
    }
}
