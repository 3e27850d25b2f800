/*
 * Argument guards that throw ArgumentNullException with the given name; the string guard also
 * rejects empty and whitespace-only text.
 */
namespace Devart.SSIS
{
    using System;

    internal static class Check
    {
        public static void ThrowIfNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void ThrowIfNullOrEmpty(string value, string name)
        {
            if (string.IsNullOrEmpty(value) || (value.Trim().Length == 0))
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
