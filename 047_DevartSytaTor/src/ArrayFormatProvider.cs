using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.SytaTor
{
    /// <summary>
    /// Formats any enumerable, strings included, as a brace-wrapped, comma-separated list; other
    /// values fall back to ToString.
    /// </summary>
    public class ArrayFormatProvider : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// The method to format an array as a string.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="arg"></param>
        /// <param name="formatProvider"></param>
        /// <returns></returns>
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            var enumerable = arg as IEnumerable;
            if (enumerable != null)
            {
                // An empty enumerable yields "{}"; a list of 1, 2, 3 yields "{1,2,3}".
                return "{" + string.Join(",", GetStringsFromArray(enumerable)) + "}";
            }
            // Null stays null rather than becoming an empty string.
            return arg == null ? null : arg.ToString();
        }

        public object GetFormat(Type formatType)
        {
            // Returns itself only for ICustomFormatter so string.Format routes arguments to Format
            // above.
            return formatType == typeof (ICustomFormatter) ? this : null;
        }

        /// <summary>
        /// This method creates new list of strings from source array of objects using ToString() method.
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetStringsFromArray(IEnumerable array)
        {
            foreach (var obj in array)
            {
                // A null element throws NullReferenceException here.
                yield return obj.ToString();
            }
        }
    }
}
